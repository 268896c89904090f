/*
 * Exercises the Arkanoid example end to end through xUnit. Each test points Application.dataPath
 * at its own temporary folder, starts the program and feeds it text commands such as "create",
 * "run N", "next" or "disconnect" through Program.Run. It then finds scene objects by type or by
 * GameObject name and asserts their state. Saves are read back through a fresh PlayerInfo over the
 * same folder, so a test can seed values before Start or check them afterwards. Parallel runs are
 * turned off because the program and Mirror's network classes are static and shared by every test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Cyvavik.Game.Arkanoid;
using kcp2k;
using Mirror;
using TMPro;
using UnityEngine;
using Xunit;
using NetworkManager = Cyvavik.Game.Arkanoid.NetworkManager;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's own scenes and commands, each test saving into a folder of its own.</summary>
public class GameTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets an empty temporary folder of
	/// its own.
	/// </summary>
	string folder = Directory.CreateTempSubdirectory().FullName;

	void Start()
	{
		// This must be set before Program.Start so the menu and player saves load from and write
		// to this test's folder.
		Application.dataPath = folder;
		Program.Start();
		Run("run 1");
	}

	static void Run(params string[] commands)
	{
		foreach (var command in commands) Program.Run(command);
	}

	static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
	/// <summary>
	/// Passing true includes inactive objects, so hidden walls and levels can still be found; First
	/// throws if no object has the name.
	/// </summary>
	static GameObject Named(string name) => Object.FindObjectsOfType<GameObject>(true).First(g => g.name == name);
	/// <summary>
	/// Labels carry TMP_Text, while the IP, Port and Name inputs only have a TMP_InputField, hence
	/// the fallback.
	/// </summary>
	static string Text(string name) => Named(name).GetComponent<TMP_Text>()?.text ?? Named(name).GetComponent<TMP_InputField>().text;

	PlayerInfo Saved()
	{
		Application.dataPath = folder;
		// Each call builds a new PlayerInfo under "/Save"; the first test shows that a value set
		// on one instance is read by another, so these values pass through the save files.
		var info = ScriptableObject.CreateInstance<PlayerInfo>();
		info.name = "PlayerInfo";
		info.path = "/Save";
		return info;
	}

	/// <summary>Hosts a game and stops its ball, so that only the test moves it.</summary>
	void Host()
	{
		Start();
		Run("create", "run 1");
		Find<Ball>().GetComponent<Rigidbody2D>().velocity = default;
	}

	[Fact]
	public void SavedValuesSurviveInTheirFiles()
	{
		var info = Saved();
		info.Level = 2;
		info.Score = 7;
		Assert.Equal((2, 7), (Saved().Level, Saved().Score));
		var menu = ScriptableObject.CreateInstance<MenuField>();
		menu.field.game.PortAdress = "1234";
		// Loading a file that does not exist writes the object's current values, which is why
		// "1234" appears in the file.
		JSONController.Load(menu, "/Save", "Missing");
		Assert.Contains("\"1234\"", File.ReadAllText(folder + "/Save/Missing.json"));
		menu.field.game.PortAdress = "5678";
		// "Save" without a leading slash still reaches the same file.
		JSONController.Save(menu, "Save", "Missing");
		Assert.Contains("\"5678\"", File.ReadAllText(folder + "/Save/Missing.json"));
	}

	[Fact]
	public void MenuFillsItsFieldsFromTheSavedValues()
	{
		Start();
		Run("ip 10.1.2.3", "port 7781", "name Ann");
		// A second Start reloads the menu, proving the inputs come from Menu.json and not from
		// leftover objects.
		Start();
		Assert.Equal(new[] { "10.1.2.3", "7781", "Ann" }, new[] { "IP", "Port", "Name" }.Select(Text));
		Assert.Equal(AddressFamily.InterNetwork, IPAddress.Parse(Text("This IP")).AddressFamily);
	}

	[Fact]
	public void SettingsGoToTheMenuFileTheTransportAndThePlayer()
	{
		Start();
		Run("port 7781", "name Ann");
		Assert.Equal(7781, Find<KcpTransport>().port);
		var info = Find<StatsLoader>()._playerInfo;
		Assert.Equal((0, "Ann"), (info.Score, info.Name));
		// A non-numeric port leaves the transport at 0, yet the raw text is still saved.
		Run("port abc");
		Assert.Equal(0, Find<KcpTransport>().port);
		Assert.Contains("\"abc\"", File.ReadAllText(folder + "/Save/Menu.json"));
	}

	[Fact]
	public void CreateHostsTheGameWithOneRacketAtAStartPosition()
	{
		Host();
		var level = Find<LevelController>();
		var racket = Assert.Single(Object.FindObjectsOfType<Racket>());
		Assert.Contains(racket.transform.position.y, Object.FindObjectsOfType<NetworkStartPosition>().Select(p => p.transform.position.y));
		Assert.Single(level.Players);
		// A second "create" must neither add a racket nor replace the LevelController.
		Run("create", "run 2");
		Assert.Same(level, Find<LevelController>());
		Assert.Single(Object.FindObjectsOfType<Racket>());
		var manager = Find<NetworkManager>();
		// A bare connection stands in for another player; once there are two players, the top wall
		// is hidden.
		manager.OnCreateCharacter(new NetworkConnectionToClient(), default);
		Run("next", "run 3");
		manager.OnCreateCharacter(new NetworkConnectionToClient(), default);
		Assert.False(Named("Top wall").activeSelf);
	}

	[Fact]
	public void ClientInAnotherProcessJoinsAndLeaves()
	{
		Start();
		var disconnected = false;
		NetworkManager.OnPlayerDisconnect.AddListener(() => disconnected = true);
		// "ip" with no address makes "connect" fail quietly: no connection and no disconnect
		// event.
		Run("ip", "connect");
		Assert.False(disconnected || NetworkClient.isConnected);
		// Binding to port 0 borrows a port the OS reports free; after Stop nothing listens there,
		// so connecting to it raises the disconnect event.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		Run("port " + port, "ip 127.0.0.1", "connect");
		Assert.True(disconnected);

		Run("create", "run 1");
		var app = Directory.CreateTempSubdirectory().FullName;
		// Copies the test build so the example can run as a second process that reads its commands
		// from standard input.
		foreach (var file in Directory.GetFiles(AppContext.BaseDirectory)) File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
		using var client = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(app, "Example.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true });
		try
		{
			client.StandardInput.WriteLine($"port {port}\nip 127.0.0.1\nconnect");
			var level = Find<LevelController>();
			Until(() => level.Players.Count == 2);
			Assert.False(Named("Top wall").activeSelf);
			client.StandardInput.WriteLine("disconnect\nexit");
			Until(() => Object.FindObjectsOfType<Racket>().Length == 1);
			Assert.True(client.WaitForExit(10000));
		}
		finally
		{
			// Kill runs even after a normal exit, so a client stuck on a failed assert cannot
			// outlive the test.
			client.Kill();
			Directory.Delete(app, true);
		}
	}

	static void Until(Func<bool> done)
	{
		// It retries at most 200 times with 50 ms sleeps, about ten seconds, and steps the program
		// each time so network messages are handled.
		for (int i = 0; i < 200 && !done(); i++)
		{
			Run("run 1");
			Thread.Sleep(50);
		}
		Assert.True(done());
	}

	[Fact]
	public void DisconnectBringsTheMenuBackAndExitEndsTheProgram()
	{
		Host();
		Run("disconnect", "run 1");
		Assert.False(NetworkServer.active);
		Assert.NotNull(Find<RoomController>());
		Assert.Empty(Object.FindObjectsOfType<Racket>());
		Run("create", "run 1");
		Assert.Single(Object.FindObjectsOfType<Racket>());
		Run("exit");
		Assert.True(Program.quit);
	}

	[Fact]
	public void StatsShowTheSavedScoreAndLevel()
	{
		var info = Saved();
		info.Score = 5;
		info.Level = 1;
		Start();
		Assert.Equal(("5", "1"), (Text("Score"), Text("Level")));
	}

	[Theory, InlineData(1), InlineData(2)]
	public void GameShowsTheSavedLevelAndNonePastTheLast(int saved)
	{
		Saved().Level = saved;
		Host();
		// With saved 1 only "Level 2" is active; with saved 2 neither level shows, because no
		// level exists past the last.
		Assert.Equal(new[] { saved == 0, saved == 1 }, new[] { "Level 1", "Level 2" }.Select(n => Named(n).activeSelf));
	}

	[Fact]
	public void NextSavesTheNextLevelAndShowsIt()
	{
		Host();
		Run("next", "run 3");
		Assert.Equal(1, Saved().Level);
		Assert.True(Named("Level 2").activeSelf);
		Assert.False(Named("Level 1").activeSelf);
	}

	[Fact]
	public void ToggleSetsTheAnimatorBoolean()
	{
		Start();
		Run("toggle on");
		Assert.True(Find<Animator>().GetBool("Open"));
		Run("toggle off");
		Assert.False(Find<Animator>().GetBool("Open"));
	}

	[Fact]
	public void OwnRacketMovesAtHalfSpeedAndAtFullWithShift()
	{
		Host();
		var racket = Find<Racket>().transform;
		Run("hold right", "run 10");
		// Ten steps right reach x = 15, 1.5 per step; with shift, ten steps left go from 15 to
		// -15, 3 per step, double the speed.
		Assert.Equal(15, racket.position.x, 2);
		Run("hold left shift", "run 10");
		Assert.Equal(-15, racket.position.x, 2);
	}

	[Fact]
	public void BallBouncesOffTheRacketByWhereItHitAndSpeedsUpOnABlock()
	{
		Host();
		var ball = Find<Ball>();
		var body = ball.GetComponent<Rigidbody2D>();
		var racket = Find<Racket>().transform.position;
		// The ball starts 30 right of the racket's centre and 9 above it, moving down and left;
		// hitting right of centre must send it up and right.
		ball.transform.position = new Vector3(racket.x + 30, racket.y + 9);
		body.velocity = new Vector2(-50, -100);
		Run("run 1");
		Assert.True(body.velocity.x > 0 && body.velocity.y > 0);

		var block = Find<Block>();
		var speed = ball._speed;
		ball.transform.position = new Vector3(block.transform.position.x, block.transform.position.y - 16);
		body.velocity = new Vector2(0, 100);
		Run("run 1");
		Assert.Equal(speed + ball._speedAdd, ball._speed);
		Assert.Equal(0, block.Lives);
	}

	[Fact]
	public void BlockShowsItsLivesAndGoesTimeToDestroyAfterZero()
	{
		Host();
		var block = Find<Block>();
		var label = block.GetComponent<TMP_Text>();
		Assert.Equal("1", label.text);
		block.Lives = 0;
		Assert.Equal("0", label.text);
		// After 45 steps the zero-life block still exists; by step 55 it is destroyed.
		Run("run 45");
		Assert.True(block);
		Run("run 10");
		Assert.False(block);
	}

	[Fact]
	public void DestroyedBlockAddsToTheSavedScore()
	{
		Host();
		Run("next", "run 3");
		Find<Block>().Lives = 0;
		Run("run 55");
		Assert.Equal(1, Saved().Score);
	}

	[Fact]
	public void DestroyedBlockDropsABuffThatSpeedsAndScalesTheRacketItTouches()
	{
		Host();
		Find<Block>().Lives = 0;
		Run("run 55");
		var buff = Find<Buff>();
		Assert.NotEqual(0, buff.GetComponent<Rigidbody2D>().velocity.y);
		var racket = Find<Racket>();
		buff.transform.position = racket.transform.position;
		Run("run 1");
		// Touching the buff sets the racket speed to 200 and its x scale to 1.5, and the buff
		// itself is destroyed.
		Assert.Equal(200, racket._speed);
		Assert.Equal(1.5f, racket.transform.localScale.x);
		Assert.False(buff);
	}

	[Fact]
	public void BallInTheBottomTriggerReloadsTheGame()
	{
		Host();
		var level = Find<LevelController>();
		Find<Ball>().transform.position = Find<OnTriggerEnter>().transform.position;
		Run("run 1");
		// The ball in the bottom trigger brings up Reconnect first; two steps later a new
		// LevelController has replaced the old one.
		Assert.NotNull(Find<Reconnect>());
		Run("run 2");
		Assert.NotSame(level, Find<LevelController>());
		Assert.NotNull(Find<LevelController>());
	}
}
