// The host's scenes: each is built in code from the scripts' own fields and lookups, with plain
// placeholder objects; missing art is a blank sprite named after its field.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>Ring count of the Dropper scenes' tunnels (--rings).</summary>
	public static int Rings = 1000;

	/// <summary>
	/// Maps a scene name to the action that builds it, or null for a name with no scene. "Dropper3"
	/// gives Dropper(3), while "Dropper", "Dropper0" and "Dropper9" give null, because the text
	/// after the first 7 letters must parse and lie in 1 to 8.
	/// </summary>
	public static Action Builder(string name)
	{
		switch (name)
		{
		case "Boot":
			return Boot;
		case "MainMenu":
			return MainMenu;
		case "RoundOver":
			return RoundOver;
		case "RoundOverMultiplayer":
			return RoundOverMultiplayer;
		case "GameComplete":
			// GameComplete needs no layout: it is one object with its controller.
			return () => Obj("GameComplete").AddComponent<GameCompleteController>();
		}
		if (name.StartsWith("Dropper") && int.TryParse(name.Substring(7), out int mode) && mode >= 1 && mode <= 8)
			return () => Dropper(mode);
		return null;
	}

	// Placeholder helpers.

	public static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	public static GameObject Ui(string name, GameObject parent = null)
	{
		GameObject go = Obj(name, parent);
		// localPosition is zeroed so that a fresh UI object shows no y in Show until something
		// moves it.
		go.AddComponent<RectTransform>();
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	public static Text Label(string name, GameObject parent) { return Ui(name, parent).AddComponent<Text>(); }

	public static Image Picture(string name, GameObject parent)
	{
		Image image = Ui(name, parent).AddComponent<Image>();
		// The blank sprite takes the object's name, so Show prints sprite=<name> for it.
		image.sprite = new Sprite(name);
		return image;
	}

	public static Button Press(string name, GameObject parent)
	{
		Image image = Picture(name, parent);
		// The button's target graphic is its own picture, so a Press object carries an Image and a
		// Button on one GameObject.
		Button button = image.gameObject.AddComponent<Button>();
		button.targetGraphic = image;
		return button;
	}

	public static Toggle Switch(string name, GameObject parent, bool on, Action<bool> changed)
	{
		Toggle toggle = Ui(name, parent).AddComponent<Toggle>();
		// isOn is set before the listener is added, so the start value is not passed to changed.
		toggle.isOn = on;
		toggle.onValueChanged.AddListener(changed);
		return toggle;
	}

	public static void Sounds(GameObject go, int count)
	{
		// Adds count AudioSources to the one object; a count of 0 or less adds none.
		for (int i = 0; i < count; i++)
			go.AddComponent<AudioSource>();
	}

	/// <summary>The GameManager with its 13 sound effects, in the order of GameManager's SFX indices.</summary>
	static GameObject Manager(GameObject go)
	{
		go.AddComponent<GameManager>();
		Sounds(go, 13);
		return go;
	}

	/// <summary>
	/// Boot has two GameManagers, each with 13 AudioSources: one placed in the scene, and one made
	/// as a prefab and handed to the Loader.
	/// </summary>
	static void Boot()
	{
		Manager(Obj("GameManager"));
		Obj("Loader").AddComponent<Loader>().Manager = Manager(Engine.Prefab("GameManager"));
		Obj("BootController").AddComponent<BootController>();
	}

	/// <summary>The tunnel generators, started in creation order before the scripts that read them.</summary>
	public static GameObject Tunnel(int mode, int rings)
	{
		GameObject tunnel = Obj("Tunnel");
		TunnelGenerator generator = tunnel.AddComponent<TunnelGenerator>();
		generator.Mode = mode;
		generator.RingCount = rings;
		generator.Material = new Material();
		return tunnel;
	}

	static void MainMenu()
	{
		// The menu's background tunnel always uses mode 2 and 1000 rings, whatever --rings says.
		GameObject tunnel = Tunnel(2, 1000);
		TunnelLightsGenerator lights = Obj("TunnelLights").AddComponent<TunnelLightsGenerator>();
		lights.Tunnel = tunnel;
		ChevronsGenerator chevrons = Obj("Chevrons").AddComponent<ChevronsGenerator>();
		chevrons.Tunnel = tunnel;
		Camera camera = Obj("Main Camera").AddComponent<Camera>();
		Obj("TunnelSpinner").AddComponent<TunnelSpinner>()._Camera = camera;

		GameObject menu = Obj("MainMenu");
		MainMenuController m = menu.AddComponent<MainMenuController>();
		menu.AddComponent<AudioSource>();
		GameObject canvas = Ui("Canvas");
		m.MainMenuPanel = Ui("MainMenuPanel", canvas);
		m.LevelSelectPanel = Ui("LevelSelectPanel", canvas);
		m.HelpPanel = Ui("HelpPanel", canvas);
		m.MultiplayerPanel = Ui("MultiplayerPanel", canvas);
		m.LobbyPanel = Ui("LobbyPanel", canvas);
		m.InvitationPanel = Ui("InvitationPanel", canvas);
		m.SocialLoginPanel = Ui("SocialLoginPanel", canvas);
		m.MobilePanel = Ui("MobilePanel", canvas);
		m.ShopPanel = Ui("ShopPanel", canvas);
		m.UnlockPanel = Ui("UnlockPanel", canvas);
		m.QuitPanel = Ui("QuitPanel", canvas);
		m.NeedBraveryPanel = Ui("NeedBraveryPanel", canvas);
		m.SettingsPanel = Ui("SettingsPanel", canvas);

		// The main buttons sit under MainMenuPanel, and each later group sits under its own panel,
		// except BraveryPointText, which sits on the canvas.
		m.LeaderboardButton = Press("LeaderboardButton", m.MainMenuPanel);
		m.AchievementsButton = Press("AchievementsButton", m.MainMenuPanel);
		m.MultiplayerButton = Press("MultiplayerButton", m.MainMenuPanel);
		m.MusicButton = Press("MusicButton", m.MainMenuPanel);
		m.MoreAppsButton = Press("MoreAppsButton", m.MainMenuPanel);
		m.RateButton = Press("RateButton", m.MainMenuPanel);
		m.ShopButton = Press("ShopButton", m.MainMenuPanel);
		m.TipsText = Label("TipsText", m.MainMenuPanel);
		m.MusicOnTexture = new Sprite("MusicOnTexture");
		m.MusicOffTexture = new Sprite("MusicOffTexture");

		List<GameObject> locks = new List<GameObject>();
		// Eight lock pictures, Lock1 to Lock8, as many as the Dropper modes Builder accepts, kept
		// in that order in Locks.
		for (int i = 1; i <= 8; i++)
			locks.Add(Picture("Lock" + i, m.LevelSelectPanel).gameObject);
		m.Locks = locks.ToArray();
		m.LevelSelectBackButton = Press("LevelSelectBackButton", m.LevelSelectPanel).gameObject;
		// The listener drops the toggle's new value and just calls ToggleHelpMe, as the two
		// settings switches below also do with their own methods.
		m.HelpMeButton = Switch("HelpMeButton", m.LevelSelectPanel, false, on => m.ToggleHelpMe());

		m.QuickGameButtonText = Label("QuickGameButtonText", m.MultiplayerPanel);
		m.InviteButton = Press("InviteButton", m.MultiplayerPanel).gameObject;
		m.ConnectionProgressMessage = Label("ConnectionProgressMessage", m.LobbyPanel);
		m.CancelConnectButton = Press("CancelConnectButton", m.LobbyPanel);
		m.InviteMessage = Label("InviteMessage", m.InvitationPanel);
		m.SocialLoginButton = Press("SocialLoginButton", m.SocialLoginPanel);
		m.SocialoginMessage = Label("SocialoginMessage", m.SocialLoginPanel);
		m.UnlockLevelText = Label("UnlockLevelText", m.UnlockPanel);
		m.UnlockButton = Press("UnlockButton", m.UnlockPanel).gameObject;
		m.BraveryPointText = Label("BraveryPointText", canvas);

		m.TiltSensitivity = Ui("TiltSensitivity", m.SettingsPanel).AddComponent<Slider>();
		// The slider starts at 0.7 before its listener is added, so that start value is not
		// reported to TiltSensitivityChanged.
		m.TiltSensitivity.value = 0.7f;
		m.TiltSensitivity.onValueChanged.AddListener(m.TiltSensitivityChanged);
		// Touch control starts off and tips start on.
		m.TouchToggle = Switch("TouchToggle", m.SettingsPanel, false, on => m.ToggleTouch());
		m.TipsToggle = Switch("TipsToggle", m.SettingsPanel, true, on => m.ToggleTips());
		m.TiltImage = Picture("TiltImage", m.SettingsPanel).gameObject;
		m.KeysPanel = Ui("KeysPanel", m.SettingsPanel);
	}
}
