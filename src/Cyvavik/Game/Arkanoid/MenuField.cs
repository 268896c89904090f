/*
 * Holds the menu values that RoomController saves and loads through JSONController: the server
 * address and port, both as text, and the player name. The nested structs mirror RoomController's
 * input-field layout, so each input has a matching stored string.
 */
using UnityEngine;

namespace Cyvavik.Game.Arkanoid
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "MenuField", menuName = "Game/Menu", order = 1)]
    public class MenuField : ScriptableObject
    {
        public Field field;

        [System.Serializable]
        public struct Field
        {
            public Game game;
            public Settings settings;
            [System.Serializable]
            public struct Game
            {
                public string IpAdress;
                public string PortAdress;
            }
            [System.Serializable]
            public struct Settings
            {
                public Player player;
                [System.Serializable]
                public struct Player
                {
                    public string Name;
                }
            }
        }
    }
}
