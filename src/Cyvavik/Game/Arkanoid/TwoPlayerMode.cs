using Mirror;
using UnityEngine;
using Zenject;

namespace Cyvavik.Game.Arkanoid
{
    /// <summary>
    /// Hides this object once the LevelController reports two or more players, checking at start
    /// and after each player connection.
    /// </summary>
    public class TwoPlayerMode : MonoBehaviour
    {
        [Inject] private LevelController _levelController;

        void Start()
        {
            NetworkManager.OnPlayerConnected.AddListener(CheckWall);
            // Covers players who joined before this object started, since the listener only sees
            // later connections.
            CheckWall(null);
        }

        /// <summary>
        /// Removes the listener so the static event does not call into a destroyed object.
        /// </summary>
        void OnDestroy() => NetworkManager.OnPlayerConnected.RemoveListener(CheckWall);

        public void CheckWall(NetworkIdentity networkIdentity)
        {
            if (_levelController.Players.Count >= 2)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
