/*
 * Stores a player's profile as a ScriptableObject. Setting Name, Level or Score writes the profile
 * to a file through JSONController, and the Level and Score getters reload from that file first.
 */
using UnityEngine;

namespace Cyvavik.Game.Arkanoid
{
    [CreateAssetMenu(fileName = "PlayerInfo", menuName = "Game/Entity/Player/Info", order = 1)]
    public class PlayerInfo : ScriptableObject
    {
        public string fileName;
        public string path;


        [SerializeField] private int _level;
        [SerializeField] private int _score;
        public int Kills;
        /// <summary>
        /// Kills and Deaths have no accessors of their own, so changing them loads or saves
        /// nothing.
        /// </summary>
        public int Deaths;

        [SerializeField] private string _name = "Player";
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                JSONController.Save(this, path, name);
            }
        }
        public int Level {
            get
            {
                // Because the getter loads first, an increment such as Level++ reads the stored
                // value, adds one and saves the result.
                JSONController.Load(this, path, name);
                return _level;
            }
            set
            {
                _level = value;
                JSONController.Save(this, path, name);
            }
        }
        public int Score
        {
            get
            {
                JSONController.Load(this, path, name);
                return _score;
            }
            set
            {
                _score = value;
                JSONController.Save(this, path, name);
            }
        }

    }
}
