// The host's play scenes: the eight Dropper tunnels and the end-of-round screens, built in code
// with placeholder objects.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// RoundOver builds its sprites from these names in this order, so TunnelSprites[i] is the
	/// sprite named "Tunnel" plus TunnelNames[i].
	/// </summary>
	static readonly string[] TunnelNames = { "Trin", "Sigma5", "Gazen", "Orun", "Alcaz", "Friza", "Helio", "Goran" };

	/// <summary>
	/// Builds count pictures under parent, numbered from 1: ("GuiShield", 4, hud) gives GuiShield1
	/// to GuiShield4, each with a blank sprite of its own name, returned in that order.
	/// </summary>
	static Image[] Pictures(string name, int count, GameObject parent)
	{
		List<Image> images = new List<Image>();
		for (int i = 1; i <= count; i++)
			images.Add(Picture(name + i, parent));
		return images.ToArray();
	}

	/// <summary>An asset object with its controller and a sphere collider, for Instantiate.</summary>
	static GameObject Prefab<T>(string name, bool trigger) where T : Component, new()
	{
		GameObject prefab = Engine.Prefab(name);
		prefab.AddComponent<T>();
		// Every such prefab gets a sphere of radius 4. Pickups pass trigger true, so they only
		// register overlaps, while bombs and asteroids pass false and collide as solids.
		SphereCollider sphere = prefab.AddComponent<SphereCollider>();
		sphere.radius = 4;
		sphere.isTrigger = trigger;
		return prefab;
	}

	/// <summary>
	/// Builds the scene for mode 1 to 8, as Builder checks, with a tunnel of Rings rings. The
	/// tunnel comes first because every generator, the player and the race controller are handed
	/// that same object.
	/// </summary>
	static void Dropper(int mode)
	{
		GameObject tunnel = Tunnel(mode, Rings);
		// This same obstacles object holds ObstacleGenerator and is also handed to
		// TunnelFinishGenerator and the player.
		GameObject obstacles = Obj("Obstacles");
		ObstacleGenerator obstacleGenerator = obstacles.AddComponent<ObstacleGenerator>();
		obstacleGenerator.Tunnel = tunnel;
		obstacleGenerator.Material = new Material();
		TunnelLightsGenerator lights = Obj("TunnelLights").AddComponent<TunnelLightsGenerator>();
		lights.Tunnel = tunnel;
		TunnelFinishGenerator finish = Obj("TunnelFinish").AddComponent<TunnelFinishGenerator>();
		finish.Tunnel = tunnel;
		finish.Obstacles = obstacles;
		ChevronsGenerator chevrons = Obj("Chevrons").AddComponent<ChevronsGenerator>();
		chevrons.Tunnel = tunnel;

		GameObject canvas = Ui("Canvas");
		GameObject pause = Ui("PauseMenuPanel", canvas);
		// The pause panel starts far below the canvas, which Show prints as y=-1000 while it stays
		// there.
		pause.transform.localPosition = new Vector3(0, -1000, 0);
		Press("ResumeButton", pause);
		Press("RestartButton", pause);
		Press("QuitButton", pause);

		GameObject manager = Obj("LevelManager");
		LevelManager levelManager = manager.AddComponent<LevelManager>();
		// LevelManager and MultiplayerIngameController share one object, and the player is given
		// that object rather than the LevelManager component.
		MultiplayerIngameController race = manager.AddComponent<MultiplayerIngameController>();
		manager.AddComponent<AudioSource>();
		levelManager.PauseMenuPanel = pause;
		levelManager.PauseButton = Press("PauseButton", canvas).gameObject;
		levelManager.RecordButton = Press("RecordButton", canvas);
		levelManager.RecordTexture = new Sprite("RecordTexture");
		levelManager.StopTexture = new Sprite("StopTexture");

		GameObject ball = Obj("Player");
		// The ball starts 20 units up with its camera as a child 10 units above it; Show prints
		// the ball's position because it has a Rigidbody.
		ball.transform.position = new Vector3(0, 20, 0);
		Rigidbody body = ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>().radius = 2;
		PlayerController player = ball.AddComponent<PlayerController>();
		player._Camera = Obj("Main Camera", ball).AddComponent<Camera>();
		player._Camera.transform.localPosition = new Vector3(0, 10, 0);
		player.LevelManager = manager;
		player.Tunnel = tunnel;
		player.Obstacles = obstacles;

		GameObject train = Engine.Prefab("Train");
		train.AddComponent<TrainController>();
		// The train is the only entry in TrainPrefabs and uses a 40 by 20 by 20 box collider
		// instead of the sphere that Prefab gives.
		train.AddComponent<BoxCollider>().size = new Vector3(40, 20, 20);
		player.TrainPrefabs = new[] { train };
		player.ScorePickupPrefab = Prefab<PickupController>("ScorePickup", true);
		player.ShieldPickupPrefab = Prefab<ShieldController>("ShieldPickup", true);
		player.SpeedPickupPrefab = Prefab<SpeedController>("SpeedPickup", true);
		player.BombPrefab = Prefab<BombController>("Bomb", false);
		player.AsteroidPrefab = Prefab<AsteroidController>("Asteroid", false);
		// The asteroid prefab also gets a mesh of 12 vertices, all at the origin because the array
		// keeps its default values.
		player.AsteroidPrefab.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[12] };
		player.ExplosionPrefab = Engine.Prefab("Explosion");
		player.ScoreExplosionPrefab = Engine.Prefab("ScoreExplosion");
		player.ShieldExplosionPrefab = Engine.Prefab("ShieldExplosion");

		GameObject hud = Ui("Hud", canvas);
		player.GuiScore = Label("GuiScore", hud);
		player.GuiSpeed = Label("GuiSpeed", hud);
		player.GuiDistance = Label("GuiDistance", hud);
		player.GuiTime = Label("GuiTime", hud);
		player.RadBar = Picture("RadBar", hud);
		player.X2Indicator = Picture("X2Indicator", hud);
		player.GuiShields = Pictures("GuiShield", 4, hud);
		player.GuiBoosts = Pictures("GuiBoost", 3, hud);
		player.LeftIndicator = Picture("LeftIndicator", hud);
		player.RightIndicator = Picture("RightIndicator", hud);
		player.Left = new Sprite("Left");
		player.LeftPressed = new Sprite("LeftPressed");
		player.Right = new Sprite("Right");
		player.RightPressed = new Sprite("RightPressed");
		GameObject multiplayer = Ui("MultiplayerPanel", hud);
		// These three are not stored in any field here; only their names and their place under
		// MultiplayerPanel are set.
		Picture("AheadIcon", multiplayer);
		Picture("BehindIcon", multiplayer);
		Label("HowMuchText", multiplayer);

		// The race controller gets the ball's Rigidbody, not its GameObject, and Player2 is a bare
		// object with no components added.
		race.Player = body;
		race.Player2 = Obj("Player2");
		race.Tunnel = tunnel;
	}

	static void RoundOver()
	{
		// The screen holds its controller and one AudioSource; the stats labels sit under
		// StatsPanel, while GuiTitle sits straight on the canvas.
		GameObject screen = Obj("RoundOver");
		RoundOverController r = screen.AddComponent<RoundOverController>();
		screen.AddComponent<AudioSource>();
		GameObject canvas = Ui("Canvas");
		r.StatsPanel = Ui("StatsPanel", canvas);
		r.GuiTitle = Label("GuiTitle", canvas);
		r.GuiScore = Label("GuiScore", r.StatsPanel);
		r.GuiSpeed = Label("GuiSpeed", r.StatsPanel);
		r.GuiDistance = Label("GuiDistance", r.StatsPanel);
		r.GuiBestScore = Label("GuiBestScore", r.StatsPanel);
		r.GuiBestSpeed = Label("GuiBestSpeed", r.StatsPanel);
		r.GuiBestDistance = Label("GuiBestDistance", r.StatsPanel);
		r.UnlockPanel = Ui("UnlockPanel", canvas);
		r.TunnelImage = Picture("TunnelImage", r.UnlockPanel);
		r.TunnelText = Label("TunnelText", r.UnlockPanel);
		// One blank sprite per tunnel name, from "TunnelTrin" first to "TunnelGoran" last.
		List<Sprite> sprites = new List<Sprite>();
		foreach (string tunnel in TunnelNames)
			sprites.Add(new Sprite("Tunnel" + tunnel));
		r.TunnelSprites = sprites.ToArray();
		r.TunnelNames = TunnelNames;
	}

	static void RoundOverMultiplayer()
	{
		// The multiplayer screen has only a title, a score and a reason label, with no unlock
		// panel or best values.
		GameObject screen = Obj("RoundOverMultiplayer");
		RoundOverMultiplayerController r = screen.AddComponent<RoundOverMultiplayerController>();
		screen.AddComponent<AudioSource>();
		GameObject canvas = Ui("Canvas");
		r.GuiTitle = Label("GuiTitle", canvas);
		r.StatsPanel = Ui("StatsPanel", canvas);
		r.GuiScore = Label("GuiScore", r.StatsPanel);
		r.GuiReason = Label("GuiReason", r.StatsPanel);
	}
}
