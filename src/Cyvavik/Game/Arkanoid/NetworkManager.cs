/*
 * Extends Mirror's NetworkManager to spawn players by message. Each client that connects sends a
 * PosMessage, and the server's handler creates the player prefab through the Zenject container at
 * a start position, records it in Players and raises OnPlayerConnected. Create, Connect,
 * Disconnect and LoadScene wrap Mirror's start, stop and scene calls for the menu and level code.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Cyvavik.Game.Arkanoid
{
    public class NetworkManager : Mirror.NetworkManager
    {
        [Inject] public DiContainer diContainer;
        /// <summary>
        /// OnCreateCharacter fills this list on the server. An entry turns null once its object is
        /// destroyed, and such entries are pruned on client disconnect.
        /// </summary>
        public List<NetworkIdentity> Players = new List<NetworkIdentity>();

        public bool playerSpawned;
        public override void OnStartServer()
        {
            // Each start of the server registers the handler again, as shutting it down clears it.
            NetworkServer.RegisterHandler<PosMessage>(OnCreateCharacter);
        }
        public static UnityEvent<NetworkIdentity> OnPlayerConnected = new UnityEvent<NetworkIdentity>();
        public static UnityEvent OnPlayerDisconnect = new UnityEvent();
        public void OnCreateCharacter(NetworkConnectionToClient conn, PosMessage message)
        {
            Transform respawn = GetRespawn();
            // Instantiating through the container fills [Inject] fields on the player. The scene
            // needs a registered start position, because Mirror's GetStartPosition returns null
            // when there is none.
            GameObject player = diContainer.InstantiatePrefab(playerPrefab, respawn.position, respawn.rotation, null);
            Players.Add(player.GetComponent<NetworkIdentity>());
            NetworkServer.AddPlayerForConnection(conn, player);
            OnPlayerConnected.Invoke(player.GetComponent<NetworkIdentity>());
        }
        public override void OnClientDisconnect()
        {
            base.OnClientDisconnect();

            // Walking backwards keeps each removal from shifting entries that have not been
            // visited yet.
            for (int i = Players.Count - 1; i >= 0; i--)
                if (Players[i] == null) Players.Remove(Players[i]);

            OnPlayerDisconnect.Invoke();
        }
        
        public void SpawnPlayer()
        {
             NetworkClient.Send(new PosMessage()
            {
                PlayerName = "_playerInfo.Name",
            });
            playerSpawned = true;
        }

        public Transform GetRespawn() => GetStartPosition();

        public override void OnClientConnect()
        {
            base.OnClientConnect();
            SpawnPlayer();

        }
        public void Create()
        {
            try
            {
                // Refuses to start while a client or server is already running; a failure to start
                // is logged.
                if (!NetworkClient.isConnected && !NetworkServer.active)
                    StartHost();
            } catch (System.Exception e) { Debug.Log(e.Message); }
        }
        public void Connect(string ipAdress)
        {
            try
            {
                if (!NetworkClient.isConnected && !NetworkServer.active)
                    if (!string.IsNullOrWhiteSpace(ipAdress))
                    {
                        networkAddress = ipAdress;
                        StartClient();
                    }
            } catch { }
        }
        public void Disconnect()
        {
            // On a host both the client and the server are stopped; otherwise only the client is
            // stopped.
            if (NetworkServer.active && NetworkClient.isConnected)
            {
                singleton.StopClient();
                singleton.StopHost();
            }
            else
            {
                singleton.StopClient();
            }
        }

        public void LoadScene(string Scene)
        {
            // ServerChangeScene also moves connected clients to the new scene. The call is skipped
            // when neither a client nor a server is running.
            if (isNetworkActive) ServerChangeScene(Scene);
        }
    }
}
