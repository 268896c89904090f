/*
 * Runs one networked Arkanoid level. Start publishes the inspector layer masks as static
 * properties, shows the level object picked by the saved player level and hooks the static events.
 * A destroyed block sends a score command to the server, a new player triggers a rebuild of the
 * synced Players list, and EndGame raises the saved level and reloads the scene.
 */
using Mirror;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Cyvavik.Game.Arkanoid
{
    public class LevelController : NetworkBehaviour
    {
        public PlayerInfo _playerInfo;
        [Inject] public NetworkManager _networkManager;
        [SerializeField] private GameObject[] _levels;
        /// <summary>
        /// Only the server sets this, from PlayerInfo.Level. Clients receive it through Mirror sync
        /// and use it to pick which level object to show.
        /// </summary>
        [SerializeField, SyncVar] private int _level;

        [SerializeField]
        private LayerMask
            _layerPlayerInspector,
            _layerBlockInspector,
            _layerWallInspector,
            _layerBallInspector;

        /// <summary>
        /// These events are static, so the listeners added in Start are taken off in OnDestroy when a
        /// scene reload destroys this object.
        /// </summary>
        public static UnityEvent<Block, int> OnDamagedBlock = new UnityEvent<Block, int>();
        public static UnityEvent<Block> OnDestroyBlock = new UnityEvent<Block>();
        /// <summary>
        /// Start fills these static copies of the inspector masks, so other code can read the
        /// layers without a reference to this controller.
        /// </summary>
        [field: SerializeField] public static LayerMask _layerPlayer { get; private set; }
        [field: SerializeField] public static LayerMask _layerBlock { get; private set; }
        [field: SerializeField] public static LayerMask _layerWall { get; private set; }
        [field: SerializeField] public static LayerMask _layerBall { get; private set; }
        public SyncList<NetworkIdentity> Players = new SyncList<NetworkIdentity>();

        private void Start()
        {
            NetworkManager.OnPlayerConnected.AddListener(ReloadPlayerList);

            _layerPlayer = _layerPlayerInspector;
            _layerBlock = _layerBlockInspector;
            _layerWall = _layerWallInspector;
            _layerBall = _layerBallInspector;

            GenerateLevel();

            OnDestroyBlock.AddListener(AddScore);
        }
        private void OnDestroy()
        {
            NetworkManager.OnPlayerConnected.RemoveListener(ReloadPlayerList);
            OnDestroyBlock.RemoveListener(AddScore);
        }
        public void GenerateLevel()
        {
            // The server reads the saved level, while a client keeps the synced value. Example:
            // with four level objects and _level 2, objects 0, 1 and 3 are hidden and object 2 is
            // shown. A level outside the array leaves all of them hidden.
            if(isServer) _level = _playerInfo.Level;

            for (int i = 0; i < _levels.Length; i++)
            {
                _levels[i].SetActive(false);
                if(i == _level) _levels[i].SetActive(true);
            }
        }
        /// <summary>
        /// Setting requiresAuthority to false lets any client call this. The server rebuilds the
        /// synced list and skips entries whose objects have been destroyed.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void CmdReloadPlayerList()
        {
            Players.Clear();
            foreach (var player in _networkManager.Players)
                if(player != null) Players.Add(player);
        }
        public void EndGame()
        {
            // The Level getter reloads from file and the setter saves, so the raised level is
            // stored before the scene reload builds it.
            _playerInfo.Level++;
            Reload();
        }
        public void AddScore(Block block)
        {
            CmdAddScore();
        }
        [Command]
        void CmdAddScore()
        {
            Server_AddScore();
        }
        [Server]
        void Server_AddScore()
        {
            _playerInfo.Score++;
            Client_AddScore();
        }
        [Client]
        void Client_AddScore()
        {
            // On the host the server method above has already counted this block.
            if (!isServer) _playerInfo.Score++;
        }
        public void ReloadPlayerList(NetworkIdentity networkIdentity) => CmdReloadPlayerList();
        public void Reload() => _networkManager.LoadScene("Reload");
    }
}
