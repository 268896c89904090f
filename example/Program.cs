// The start: does the engine's part for the game's scripts. It builds the scenes and prefabs in
// code, runs the frame loop, reads typed commands that stand for the menu and the keyboard, and
// prints what the screen would show.
using System;
using System.Reflection;
using Cyvavik.Game.Arkanoid;
using HeathenEngineering.UX.Samples;
using kcp2k;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using NetworkManager = Cyvavik.Game.Arkanoid.NetworkManager;
using Object = UnityEngine.Object;

public static class Program
{
	const int PlayerLayer = 8, BlockLayer = 9, WallLayer = 10, BallLayer = 11;
	static PlayerInfo playerInfo;
	static MenuField menuField;
	static GameObject buff;
	static RoomController room;
	static TMP_InputField ip, port, playerName;
	static Toggle toggle;
	public static bool quit;

	public static void Main()
	{
		Start();
		Engine.Frame();
		Print();
		for (string line; !quit && (line = Console.ReadLine()) != null;)
		{
			Run(line);
			Engine.Frame();
			Print();
		}
	}

	/// <summary>Builds the kept objects, the shared assets and the prefabs, registers the scenes and loads the menu.</summary>
	public static void Start()
	{
		NetworkClient.Disconnect();
		NetworkServer.Shutdown();
		foreach (var g in Object.FindObjectsOfType<GameObject>(true)) Object.Destroy(g);
		Input.keys.Clear();
		quit = false;
		Application.quitting += () => quit = true;

		playerInfo = ScriptableObject.CreateInstance<PlayerInfo>();
		playerInfo.name = "PlayerInfo";
		playerInfo.path = "/Save";
		menuField = ScriptableObject.CreateInstance<MenuField>();

		var prefabs = Make("Prefabs");
		prefabs.SetActive(false);
		Object.DontDestroyOnLoad(prefabs);
		var racket = Make("Racket", 0, 0, PlayerLayer, prefabs);
		racket.AddComponent<NetworkIdentity>();
		racket.AddComponent<Rigidbody2D>().isKinematic = true;
		Box(racket, 80, 10);
		racket.AddComponent<Racket>();
		buff = Make("Buff", 0, 0, 0, prefabs);
		buff.AddComponent<NetworkIdentity>();
		buff.AddComponent<Rigidbody2D>().isKinematic = true;
		Box(buff, 10, 10).isTrigger = true;
		var buffScript = buff.AddComponent<Buff>();
		buffScript._speed = new Vector2(60, 90);
		buffScript._racketSpeed = 50;
		buffScript._racketScale = 1.5f;
		buff.SendMessage("OnValidate");

		var project = Make("NetworkManager");
		Object.DontDestroyOnLoad(project);
		var manager = project.AddComponent<NetworkManager>();
		manager.playerPrefab = racket;
		manager.onlineScene = "Game";
		manager.offlineScene = "Menu";
		project.AddComponent<KcpTransport>();
		project.AddComponent<ProjectInstaller>();
		project.AddComponent<ProjectContext>();

		Scene("Menu", Menu);
		Scene("Game", Game);
		Scene("Reload", () => Set(Make("Reconnect").AddComponent<Reconnect>(), "_name", "Game"));
		SceneManager.LoadScene("Menu");
	}

	static void Scene(string name, Action build) => SceneManager.scenes[name] = () =>
	{
		build();
		Make("SceneContext").AddComponent<SceneContext>();
	};

	static void Menu()
	{
		room = Make("Menu").AddComponent<RoomController>();
		Set(room, "_menuField", menuField);
		Set(room, "fileName", "Menu");
		Set(room, "path", "/Save");
		Set(room, "_playerInfo", playerInfo);
		Set(room, "_field", new RoomController.Field
		{
			IpAdress = Make("This IP").AddComponent<TMP_Text>(),
			game = new RoomController.Field.Game
			{
				IpAdress = ip = Make("IP").AddComponent<TMP_InputField>(),
				PortAdress = port = Make("Port").AddComponent<TMP_InputField>(),
			},
			settings = new RoomController.Field.Settings
			{
				player = new RoomController.Field.Settings.Player { Name = playerName = Make("Name").AddComponent<TMP_InputField>() },
			},
		});
		var stats = Make("Stats").AddComponent<StatsLoader>();
		stats._playerInfo = playerInfo;
		stats._score = Make("Score").AddComponent<TMP_Text>();
		stats._level = Make("Level").AddComponent<TMP_Text>();
		var panel = Make("Panel").AddComponent<ToggleSetAnimatorBoolean>();
		panel.animator = panel.gameObject.AddComponent<Animator>();
		panel.booleanName = "Open";
		toggle = Make("Toggle").AddComponent<Toggle>();
		toggle.onValueChanged.AddListener(panel.SetBoolean);
	}

	static void Game()
	{
		var level = Make("LevelController").AddComponent<LevelController>();
		level._playerInfo = playerInfo;
		Set(level, "_layerPlayerInspector", (LayerMask)(1 << PlayerLayer));
		Set(level, "_layerBlockInspector", (LayerMask)(1 << BlockLayer));
		Set(level, "_layerWallInspector", (LayerMask)(1 << WallLayer));
		Set(level, "_layerBallInspector", (LayerMask)(1 << BallLayer));
		var levels = new GameObject[2];
		for (int l = 0; l < levels.Length; l++)
		{
			levels[l] = Make("Level " + (l + 1));
			for (int i = 0; i < 5; i++)
			{
				var g = Make("Block " + (i + 1), 120 * (i % 3) - 120, 150 + 40 * (i / 3) + 20 * l, BlockLayer, levels[l]);
				Box(g, 50, 20);
				var block = g.AddComponent<Block>();
				block.Lives = l + 1;
				var counter = g.AddComponent<Counter>();
				counter._text = g.AddComponent<TMP_Text>();
				block.OnDamagedBlock.AddListener(counter.UpdateCount);
				var drop = g.AddComponent<Drop>();
				drop._spawnes = new[] { buff };
				block.OnDestroyBlock.AddListener(drop.Spawn);
			}
		}
		Set(level, "_levels", levels);
		Make("ScaneInstaller").AddComponent<ScaneInstaller>();
		Box(Make("Left wall", -210, 0, WallLayer), 20, 640);
		Box(Make("Right wall", 210, 0, WallLayer), 20, 640);
		Box(Make("Top wall", 0, 310, WallLayer), 440, 20).gameObject.AddComponent<TwoPlayerMode>();
		var bottom = Make("Bottom", 0, -320);
		Box(bottom, 440, 20).isTrigger = true;
		bottom.AddComponent<OnTriggerEnter>();
		var ball = Make("Ball", 0, -200, BallLayer);
		Box(ball, 10, 10);
		ball.AddComponent<Rigidbody2D>();
		ball.AddComponent<Ball>();
		Make("Start bottom", 0, -260).AddComponent<NetworkStartPosition>();
		Make("Start top", 0, 260).AddComponent<NetworkStartPosition>();
		Make("Next").AddComponent<EndGame>();
	}

	/// <summary>Carries out one typed command.</summary>
	public static void Run(string line)
	{
		var words = line.Split(' ', 2);
		var text = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "ip": ip.text = text; room.SetAdress(); break;
			case "port": port.text = text; room.SetPort(); break;
			case "name": playerName.text = text; room.SetPlayerName(); break;
			case "create": room.Create(); break;
			case "connect": room.Connect(); break;
			case "disconnect": room.Disconnect(); break;
			case "exit": room.Exit(); break;
			case "toggle": toggle.isOn = text == "on"; break;
			case "next": Object.FindObjectOfType<EndGame>()?.End(); break;
			case "hold":
				Input.keys.Clear();
				foreach (var key in text.Split(' '))
					if (Enum.TryParse(key == "shift" ? "LeftShift" : key + "Arrow", true, out KeyCode code)) Input.keys.Add(code);
				break;
			case "run":
				for (int i = int.TryParse(text, out var frames) ? frames : 0; i > 0; i--) Engine.Frame();
				break;
		}
	}

	/// <summary>One line per active object that shows a text or moves.</summary>
	static void Print()
	{
		foreach (var g in Object.FindObjectsOfType<GameObject>())
		{
			var label = g.GetComponent<TMP_Text>();
			var field = g.GetComponent<TMP_InputField>();
			var animator = g.GetComponent<Animator>();
			if (!label && !field && !animator && !g.GetComponent<Rigidbody2D>()) continue;
			var p = g.transform.position;
			var scale = g.transform.localScale.x == 1 ? "" : " scale " + g.transform.localScale.x;
			Console.WriteLine($"{g.name} ({p.x:0.#}, {p.y:0.#}){scale} {(label ? label.text : field ? field.text : animator ? "Open " + animator.GetBool("Open") : "")}");
		}
		Console.WriteLine();
	}

	static GameObject Make(string name, float x = 0, float y = 0, int layer = 0, GameObject parent = null)
	{
		var g = new GameObject(name) { layer = layer };
		g.transform.position = new Vector3(x, y);
		g.transform.parent = parent?.transform;
		return g;
	}

	static BoxCollider2D Box(GameObject g, float width, float height)
	{
		var box = g.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		return box;
	}

	static void Set(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
