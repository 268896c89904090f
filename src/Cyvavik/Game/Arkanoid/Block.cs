using Mirror;
using System.Collections;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Cyvavik.Game.Arkanoid
{
    /// <summary>
    /// Destructible block whose life count is changed through a server command, reported to local
    /// listeners and to the shared LevelController events, and mirrored to clients by RPC. When
    /// lives reach zero the server waits TimeToDestroy, tells clients, destroys the object and
    /// raises the destroy events once.
    /// </summary>
    public class Block : NetworkBehaviour
    {
        [SerializeField, SyncVar]
        private int _lives = 1;
        public int Network_lives { get => _lives; set => _lives = value; }
        [SerializeField, SyncVar]
        private bool _isDestroyed;
        public bool Network_isDestroyed { get => _isDestroyed; set => _isDestroyed = value; }

        /// <summary>
        /// Writes go through SetValue, so setting Lives from any peer runs on the server.
        /// </summary>
        public int Lives { get { return _lives; } set { SetValue(value); } }


        public UnityEvent<int> OnDamagedBlock = new UnityEvent<int>();
        public UnityEvent OnDestroyBlock = new UnityEvent();
        public float TimeToDestroy = 1f;

        protected void Start()
        {
            // Reports the starting life count so listeners such as a counter show it before any
            // hit.
            OnDamagedBlock.Invoke(_lives);
        }

        [Command(requiresAuthority = false)]
        private void SetValue(int value)
        {
            // Lives never drop below 0: 1 life hit for 3 damage stores 0.
            Network_lives = math.max(0, value);
            ClientChangeValue(_lives);
            OnDamagedBlock.Invoke(Lives);
            LevelController.OnDamagedBlock.Invoke(this, Lives);
            // The _isDestroyed flag keeps later hits during the destroy delay from starting a
            // second DestroyBlock coroutine.
            if (value <= 0 && !_isDestroyed)
            {
                Network_isDestroyed = true;
                StartCoroutine(DestroyBlock());
            }

        }
        [ClientRpc]
        private void ClientChangeValue(int value)
        {
            // Clients receive the clamped value sent by the server and raise the same damage
            // events with it.
            OnDamagedBlock.Invoke(value);
            LevelController.OnDamagedBlock.Invoke(this, value);
        }
        [Server]
        private IEnumerator DestroyBlock()
        {
            yield return new WaitForSeconds(TimeToDestroy);
            // Sent while the object is still spawned, so that clients get it.
            ClientDestroy();
            Destroy(gameObject);
            NetworkServer.Destroy(gameObject);
            OnDestroyBlock.Invoke();
            LevelController.OnDestroyBlock.Invoke(this);
        }
        [ClientRpc]
        private void ClientDestroy()
        {
            // The host has raised these events in DestroyBlock already.
            if (isServer) return;
            OnDestroyBlock.Invoke();
            LevelController.OnDestroyBlock.Invoke(this);
        }
    }
}
