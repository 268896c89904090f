// Stand-in for Mirror and kcp2k's KcpTransport: host mode in one process, and a client in another
// process that reaches the host over TCP, each message a line of its type's name and its JSON.
// The weaver is not here: [Command], [ClientRpc], [Server] and [Client] methods run in place, and
// nothing is replicated to a client.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using kcp2k;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace kcp2k
{
	public class KcpTransport : MonoBehaviour
	{
		public ushort port = 7777;
	}
}

namespace Mirror
{
	public interface NetworkMessage { }
	public class SyncVarAttribute : Attribute { public string hook; }
	public class CommandAttribute : Attribute { public bool requiresAuthority = true; }
	public class ClientRpcAttribute : Attribute { }
	public class ServerAttribute : Attribute { }
	public class ClientAttribute : Attribute { }
	public class SyncList<T> : List<T> { }

	public class NetworkIdentity : MonoBehaviour
	{
		public bool isOwned { get; internal set; }
	}

	public class NetworkBehaviour : MonoBehaviour
	{
		public bool isServer => NetworkServer.active;
		public bool isOwned => GetComponent<NetworkIdentity>()?.isOwned == true;
		protected virtual void OnValidate() { }
	}

	public class NetworkStartPosition : MonoBehaviour { }

	public class NetworkConnectionToClient
	{
		internal NetworkIdentity identity;
	}

	public static class NetworkServer
	{
		public static bool active { get; private set; }
		public static readonly NetworkConnectionToClient localConnection = new NetworkConnectionToClient();
		internal static readonly ConcurrentQueue<(NetworkConnectionToClient, string)> inbox = new ConcurrentQueue<(NetworkConnectionToClient, string)>();
		static readonly Dictionary<string, Action<NetworkConnectionToClient, string>> handlers = new Dictionary<string, Action<NetworkConnectionToClient, string>>();
		static readonly List<GameObject> spawned = new List<GameObject>();
		static TcpListener listener;

		public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler) where T : struct, NetworkMessage =>
			handlers[typeof(T).Name] = (conn, json) => handler(conn, JsonConvert.DeserializeObject<T>(json));

		/// <summary>Accepts clients in the background; each line that one sends waits in the inbox for the frame loop.</summary>
		internal static void Listen(ushort port)
		{
			var tcp = listener = new TcpListener(IPAddress.Any, port);
			tcp.Start();
			active = true;
			Background(() =>
			{
				for (;;)
				{
					var client = tcp.AcceptTcpClient();
					var conn = new NetworkConnectionToClient();
					Background(() =>
					{
						try
						{
							var reader = new StreamReader(client.GetStream());
							for (string line; (line = reader.ReadLine()) != null;) inbox.Enqueue((conn, line));
						}
						finally { inbox.Enqueue((conn, null)); }
					});
				}
			});
		}

		static void Background(ThreadStart work) => new Thread(() => { try { work(); } catch (Exception) { } }) { IsBackground = true }.Start();

		/// <summary>Hands every message that came in to its handler; a closed connection loses its player.</summary>
		internal static void Process()
		{
			while (inbox.TryDequeue(out var message))
			{
				var (conn, line) = message;
				if (line == null) { if (conn.identity) Destroy(conn.identity.gameObject); continue; }
				var space = line.IndexOf(' ');
				if (space > 0 && handlers.TryGetValue(line.Substring(0, space), out var handler)) handler(conn, line.Substring(space + 1));
			}
		}

		public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
		{
			conn.identity = player.GetComponent<NetworkIdentity>();
			conn.identity.isOwned = conn == localConnection;
			Object.DontDestroyOnLoad(player);
			Spawn(player);
			return true;
		}

		public static void Spawn(GameObject obj) => spawned.Add(obj);
		public static void Destroy(GameObject obj) => Object.Destroy(obj);

		public static void Shutdown()
		{
			listener?.Stop();
			listener = null;
			active = false;
			inbox.Clear();
			handlers.Clear();
			spawned.ForEach(Object.Destroy);
			spawned.Clear();
		}
	}

	public static class NetworkClient
	{
		public static bool isConnected { get; internal set; }
		static TcpClient client;
		static StreamWriter writer;

		internal static void Connect(string address, ushort port)
		{
			client = new TcpClient(address, port);
			writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
			isConnected = true;
		}

		/// <summary>On a host the message goes to the server's queue; on a client, to the host as a line.</summary>
		public static void Send<T>(T message) where T : struct, NetworkMessage
		{
			var line = typeof(T).Name + " " + JsonConvert.SerializeObject(message);
			if (writer == null) NetworkServer.inbox.Enqueue((NetworkServer.localConnection, line));
			else writer.WriteLine(line);
		}

		public static void Disconnect()
		{
			client?.Close();
			client = null;
			writer = null;
			isConnected = false;
		}
	}

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton { get; internal set; }
		public GameObject playerPrefab;
		public string onlineScene, offlineScene;
		public string networkAddress = "localhost";
		int startPositionIndex;

		public NetworkManager() => singleton = this;
		public bool isNetworkActive => NetworkServer.active || NetworkClient.isConnected;
		ushort port => GetComponent<KcpTransport>().port;

		void LateUpdate() => NetworkServer.Process();

		public void StartHost()
		{
			NetworkServer.Listen(port);
			OnStartServer();
			ServerChangeScene(onlineScene);
			NetworkClient.isConnected = true;
			OnClientConnect();
		}

		public void StartClient()
		{
			try { NetworkClient.Connect(networkAddress, port); }
			catch (SocketException) { OnClientDisconnect(); return; }
			OnClientConnect();
		}

		public void StopClient()
		{
			if (!NetworkClient.isConnected) return;
			NetworkClient.Disconnect();
			OnClientDisconnect();
		}

		public void StopHost()
		{
			StopClient();
			NetworkServer.Shutdown();
			SceneManager.LoadScene(offlineScene);
		}

		public virtual void ServerChangeScene(string newSceneName) => SceneManager.LoadScene(newSceneName);
		public virtual void OnStartServer() { }
		public virtual void OnClientConnect() { }
		public virtual void OnClientDisconnect() { }

		/// <summary>The scene's start positions in turn.</summary>
		public Transform GetStartPosition()
		{
			var positions = FindObjectsOfType<NetworkStartPosition>();
			return positions.Length == 0 ? null : positions[startPositionIndex++ % positions.Length].transform;
		}
	}
}
