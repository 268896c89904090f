using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Cyvavik.Game.Arkanoid
{
    /// <summary>
    /// Trigger zone that, when a ball-layer collider enters, raises OnEnter and then asks the
    /// LevelController to reload the level.
    /// </summary>
    public class OnTriggerEnter : MonoBehaviour
    {
        [SerializeField, Inject] private LevelController _levelController;

        public UnityEvent OnEnter = new UnityEvent();
        void OnTriggerEnter2D(Collider2D col)
        {
            if ((~LevelController._layerBall & (1 << col.gameObject.layer)) == 0)
            {
                Debug.Log("увы");
                // Listeners run before Reload is called.
                OnEnter.Invoke();
                _levelController.Reload();
            }
        }

    }
}
