/*
 * Fills the score and level labels once in Start. Each property read reloads the profile from file
 * before returning its value.
 */
using TMPro;
using UnityEngine;

namespace Cyvavik.Game.Arkanoid
{
    public class StatsLoader : MonoBehaviour
    {
        public PlayerInfo _playerInfo;
        public TMP_Text _score;
        public TMP_Text _level;

        private void Start()
        {
            _score.text = _playerInfo.Score.ToString();
            _level.text = _playerInfo.Level.ToString();
        }
    }
}
