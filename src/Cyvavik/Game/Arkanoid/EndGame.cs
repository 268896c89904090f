using UnityEngine;
using Zenject;

namespace Cyvavik.Game.Arkanoid
{
    /// <summary>
    /// Lets a scene event end the game by forwarding to the injected LevelController.
    /// </summary>
    public class EndGame : MonoBehaviour
    {
        [Inject]
        public LevelController _levelController;

        public void End()
        {
            _levelController.EndGame();
        }
    }
}
