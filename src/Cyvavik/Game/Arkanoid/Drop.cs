using Mirror;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Cyvavik.Game.Arkanoid
{
    /// <summary>
    /// Spawns every prefab in _spawnes at this object's position and rotation, built through the
    /// Zenject container so their injected fields are filled.
    /// </summary>
    public class Drop : NetworkBehaviour
    {
        [Inject] public DiContainer diContainer = null;

        public GameObject[] _spawnes;
        public void Spawn()
        {
            foreach (var spawnObject in _spawnes)
            {
                // Instantiated with no parent, then registered with the server so clients also get
                // the object.
                NetworkServer.Spawn(diContainer.InstantiatePrefab(spawnObject, transform.position, transform.rotation, null));
            }
        }
    }
}
