/*
 * Runs the game's main menu: it slides full-screen panels in and out, tracks which screen is
 * showing so Escape can step back, copies settings controls into GameManager, sells tunnel unlocks
 * for bravery coins, and acts as the multiplayer listener during matchmaking. Start parks every
 * sliding panel at y = -1000 and hides it. Each GoFrom... method then activates the target panel,
 * stores a new slide enumerator in a field, starts it and records _CurrentScreen. In multiplayer,
 * the host picks a level and StartLevel sends it as a two-byte 'L' message that MessageReceived
 * decodes on the other side. Both sides then detach this listener and set
 * GameManager.Instance.CurrentRound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The MultiplayerListener callbacks are PlayersReady, GameDisconnected, MessageReceived and
/// InvitationReceived. They only reach this object while Start's assignment of
/// MultiplayerController.Listener stands; StartLevel and MessageReceived clear it.
/// </summary>
public class MainMenuController : MonoBehaviour, MultiplayerListener {
	/// <summary>
	/// Each value has a case in Update's Escape switch, which picks the matching back action, so a
	/// new screen needs both a value here and a case there.
	/// </summary>
	private enum eMenuScreen {
		MainMenu,
		TunnelSelect,
		Help,
		Multiplayer,
		MultiplayerLobby,
		MultiplayerInvitation,
		Shop,
		Settings
	};
	public GameObject LevelSelectPanel;
	public GameObject MainMenuPanel;
	public GameObject HelpPanel;
	public GameObject MultiplayerPanel;
	public GameObject LobbyPanel;
	public GameObject InvitationPanel;
	public GameObject SocialLoginPanel;
	public GameObject MobilePanel;
	public GameObject ShopPanel;
	public GameObject UnlockPanel;
	public GameObject QuitPanel;
	public GameObject NeedBraveryPanel;
	public GameObject SettingsPanel;
	public Slider TiltSensitivity;
	public GameObject[] Locks;
	public Button LeaderboardButton;
	public Button AchievementsButton;
	public Button MultiplayerButton;
	public Button MusicButton;
	public Button SocialLoginButton;
	public Button MoreAppsButton;
	public Button RateButton;
	public Button ShopButton;
	public Text QuickGameButtonText;
	public GameObject InviteButton;
	public Text ConnectionProgressMessage;
	public Text InviteMessage;
	public Text SocialoginMessage;
	public Text UnlockLevelText;
	public Text BraveryPointText;
	public Text TipsText;
	public Button CancelConnectButton;
	public GameObject LevelSelectBackButton;
	public GameObject UnlockButton;
	public Toggle HelpMeButton;
	public Sprite MusicOnTexture;
	public Sprite MusicOffTexture;
	public GameObject TiltImage;
	public GameObject KeysPanel;
	public Toggle TouchToggle;
	public Toggle TipsToggle;

	/// <summary>
	/// Each field holds the enumerator of a running slide, so the coroutine can end itself by
	/// passing that same reference to StopCoroutine. The combined slides reuse these fields:
	/// SlideLevelSelectOutShopIn is stored in SlideLevelSelectOutCoroutine and
	/// SlideLevelSelectInMultiplayerOut in SlideLevelSelectInCoroutine.
	/// </summary>
	private IEnumerator SlideLevelSelectInCoroutine;
	private IEnumerator SlideLevelSelectOutCoroutine;
    private IEnumerator SlideHelpInCoroutine;
    private IEnumerator SlideHelpOutCoroutine;
    private IEnumerator SlideShopInCoroutine;
    private IEnumerator SlideShopOutCoroutine;
    private IEnumerator SlideSettingsInCoroutine;
    private IEnumerator SlideSettingsOutCoroutine;
    private IEnumerator SlideMultiplayerInCoroutine;
    private IEnumerator SlideMultiplayerOutCoroutine;
    /// <summary>
    /// Starts true to match the half-alpha fade Start applies; Update flips it only when the login
    /// state changes, so each fade runs once per change rather than every frame.
    /// </summary>
    private bool _SocialButtonsDimmed = true;

	/// <summary>
	/// Shown one at a time by NextTip and cycled through GameManager.Instance.CurrentTip; the color
	/// tags rely on the Text component's rich text rendering.
	/// </summary>
	private static string[] Tips = {
		"Avoid obstacles, pick up <color=blue>blue stars</color> for points, <color=green>green stars</color> for shields and <color=yellow>yellow rings</color> for boosters",
		"Use booster to gain more speed. Complete a tunnel to unlock the next or use <color=red>bravery coins</color>",
		"Use <color=red>bravery coins</color> to gain the lucky shield buff. Lucky shield buff gives 50% chance to not take damage. Collect coins by completing tunnels or by watching videos",
		"You can play using either tilt or touch, to switch input go to the settings section in the main menu. You can also change sensitivity settings to make controls better fit your play style",
        "Pick up 5 <color=blue>blue stars</color> within 15 seconds to gain double score bonus for 5 seconds"
	};
    
    private AudioSource _SelectAudio;
    private AudioSource _UnlockLevelAudio;
	private eMenuScreen _CurrentScreen;
	private bool _InMultiplayer;
	private int SelectedLevel;
	/// <summary>
	/// Reused buffer for outgoing multiplayer messages; StartLevel clears it and writes two bytes
	/// before converting it to an array.
	/// </summary>
	private List<byte> _UpdateMessage = new List<byte> (9);
    /// <summary>
    /// Static, so it keeps its value across later loads of this menu; only the first Start in the
    /// process can open Help automatically.
    /// </summary>
    private static bool _Booted = true;
	
	void Start () {
		GameManager.Instance.HelpMe = false;
		GameManager.AdsController.CacheInterstitial ();
		GameManager.MultiplayerController.Listener = this;
		RectTransform tr = LevelSelectPanel.GetComponent<RectTransform> ();
		// y = -1000 is the off-screen start that every slide-in coroutine animates from, so panels
		// must begin here.
		tr.localPosition = new Vector3(0, -1000, 0);
		LevelSelectPanel.SetActive (false);

		tr = HelpPanel.GetComponent<RectTransform> ();
		tr.localPosition = new Vector3(0, -1000, 0);
		HelpPanel.SetActive (false);

		tr = MultiplayerPanel.GetComponent<RectTransform> ();
		tr.localPosition = new Vector3(0, -1000, 0);
		MultiplayerPanel.SetActive (false);

		tr = ShopPanel.GetComponent<RectTransform> ();
		tr.localPosition = new Vector3(0, -1000, 0);
		ShopPanel.SetActive (false);

		tr = SettingsPanel.GetComponent<RectTransform> ();
		tr.localPosition = new Vector3(0, -1000, 0);
		SettingsPanel.SetActive (false);
		
		UnlockPanel.SetActive (false);
		QuitPanel.SetActive (false);
		NeedBraveryPanel.SetActive (false);
		// If these controls' change events are wired to TiltSensitivityChanged, ToggleTouch or
		// ToggleTips, those handlers run here before _SelectAudio is assigned below; ToggleTouch
		// and ToggleTips guard for that null.
		TiltSensitivity.value = GameManager.Instance.TiltSensitivity;
		TouchToggle.isOn = GameManager.Instance.UseTouch;
		TipsToggle.isOn = GameManager.Instance.ShowTips;

		AudioSource[] aud = GameManager.Instance.AudioSources;
		_SelectAudio = aud[GameManager.SFX_SELECT];
		_UnlockLevelAudio = aud[GameManager.SFX_SHIELD_PICKUP];

		// Locks is indexed by zero-based level, while StartLevel receives a one-based level and
		// subtracts 1; for example, tunnel 1 maps to Locks[0].
		for (int i = 0; i < Locks.Length; i++) {
			if (GameManager.Instance.IsLevelLocked(i)) {
				Locks[i].SetActive (true);
			} else {
				Locks[i].SetActive (false);
			}
		}

		MobilePanel.SetActive (false);
		LobbyPanel.SetActive (false);
		InvitationPanel.SetActive (false);
		SocialLoginPanel.SetActive (false);
		
		// Dims the three login-dependent buttons to half alpha over 0.5 s, ignoring time scale;
		// Update restores full alpha once login succeeds.
		LeaderboardButton.targetGraphic.CrossFadeAlpha (0.5f, 0.5f, true);
		AchievementsButton.targetGraphic.CrossFadeAlpha (0.5f, 0.5f, true);
		MultiplayerButton.targetGraphic.CrossFadeAlpha (0.5f, 0.5f, true);

		UpdateMusicButton ();
		
		if (GameManager.Instance.MusicOn) {
			// The first AudioSource on this object is treated as the menu music, here and in
			// ToggleMusic.
			AudioSource[] aus = GetComponents<AudioSource>();

			if (aus.Length > 0) {
				aus[0].Play ();
			}
		}
		
		NextTip ();
        
        // Clearing the flag before the check means Help opens at most once per process, and only
        // when tips are enabled.
        if (_Booted) {
            _Booted = false;
            if(GameManager.Instance.ShowTips) {
                GoFromMainMenuToHelp();
            }
        }
	}

	void Update () {
		// Polled every frame; a successful login also closes the login prompt if it is still open.
		if (GameManager.SocialController.IsSocialLoggedIn ()) {
			if (SocialLoginPanel.active) {
				HideSocialLogin();
			}

			if (_SocialButtonsDimmed) {
				LeaderboardButton.targetGraphic.CrossFadeAlpha (1, 0.5f, true);
				AchievementsButton.targetGraphic.CrossFadeAlpha (1, 0.5f, true);
				MultiplayerButton.targetGraphic.CrossFadeAlpha (1, 0.5f, true);
				_SocialButtonsDimmed = false;
			}
		} else {
			if (!_SocialButtonsDimmed) {
				LeaderboardButton.targetGraphic.CrossFadeAlpha (0.5f, 0.5f, true);
				AchievementsButton.targetGraphic.CrossFadeAlpha (0.5f, 0.5f, true);
				MultiplayerButton.targetGraphic.CrossFadeAlpha (0.5f, 0.5f, true);
				_SocialButtonsDimmed = true;
			}
		}
		// Plays the select sound, then goes one step back according to _CurrentScreen. From the
		// main menu the quit panel appears after a 1 s delay through Invoke by method name, so
		// renaming ShowQuitPanel breaks this path.
		if (Input.GetKeyDown (KeyCode.Escape)) {
			_SelectAudio.Play ();
			switch (_CurrentScreen) {
				case eMenuScreen.MainMenu:
					Invoke("ShowQuitPanel", 1.0f);
					break;
				case eMenuScreen.TunnelSelect:
					GoFromLevelSelectToMainMenu();
					break;
				case eMenuScreen.Help:
					GoFromHelpToMainMenu();
					break;
				case eMenuScreen.Multiplayer:
					GoFromMultiplayerToMainMenu();
					break;
				case eMenuScreen.MultiplayerLobby:
					GoFromLobbyToMultiplayer();
					break;
				case eMenuScreen.MultiplayerInvitation:
					DeclineInvitation();
					break;
				case eMenuScreen.Shop:
					GoFromShopToMainMenu();
					break;
				case eMenuScreen.Settings:
					GoFromSettingsToMainMenu();
					break;
			}
		}
	}

	/// <summary>
	/// The slide is driven by an angle that rises 100 degrees per second until it passes 91, so it
	/// lasts about 0.91 s. The incoming panel's y is -1000 + sin(angle)·1000 and the main menu's is
	/// -sin(angle)·1000. For example, at 30 degrees sin is 0.5, so both sit at -500, and by 90
	/// degrees they reach 0 and -1000.
	/// </summary>
	IEnumerator SlideLevelSelectIn() {
		RectTransform lrect = LevelSelectPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MainMenuPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			lrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			mrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			angle += Time.deltaTime * 100;
			// Stops the coroutine through the enumerator stored by GoFromMainMenuToLevelSelect or
			// StartGame.
			if (angle > 91) {
				StopCoroutine(SlideLevelSelectInCoroutine);
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Mirror of the slide-in: level select moves from 0 down to -1000 while the main menu rises
	/// from -1000 back to 0, and the panel is deactivated once the angle passes 91.
	/// </summary>
	IEnumerator SlideLevelSelectOut() {
		RectTransform lrect = LevelSelectPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MainMenuPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			lrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			mrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideLevelSelectOutCoroutine);
				LevelSelectPanel.SetActive(false);
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Moves level select down to -1000 while the shop rises to 0. GoFromLevelSelectToShop stores
	/// this enumerator in SlideLevelSelectOutCoroutine, which is why that field is stopped here.
	/// </summary>
	IEnumerator SlideLevelSelectOutShopIn() {
		RectTransform lrect = LevelSelectPanel.GetComponent<RectTransform> ();
		RectTransform srect = ShopPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			lrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			srect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideLevelSelectOutCoroutine);
				LevelSelectPanel.SetActive(false);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Level select rises to 0 while the multiplayer panel drops to -1000 and is deactivated at the
	/// end. GoFromMultiplayerToLevelSelect stores this enumerator in SlideLevelSelectInCoroutine.
	/// </summary>
	IEnumerator SlideLevelSelectInMultiplayerOut() {
		RectTransform lrect = LevelSelectPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MultiplayerPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			lrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			mrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideLevelSelectInCoroutine);
				MultiplayerPanel.SetActive(false);
			}
			yield return null;
		}
	}

	/// <summary>
	/// level is one-based; the lock check and CurrentRound both use level - 1. A locked level opens
	/// the unlock offer instead of starting. In multiplayer the choice is sent reliably as 'L'
	/// followed by '0' + level; for example, level 3 gives bytes 76 and 51, which MessageReceived
	/// turns back into 3 with data[1] - '0'.
	/// </summary>
	public void StartLevel(int level) {
		if (GameManager.Instance.IsLevelLocked (level - 1)) {
			ShowUnlockPanel(level -1);
		} else {
			if (_InMultiplayer) {
				_UpdateMessage.Clear ();
				_UpdateMessage.Add((byte)'L');
				_UpdateMessage.Add((byte)('0' + level));
				byte[] bytes = _UpdateMessage.ToArray ();
				GameManager.MultiplayerController.SendMessage (true, bytes);
				// Clearing the listener stops further menu callbacks once the game is in progress.
				GameManager.MultiplayerController.Listener = null;
				GameManager.MultiplayerController.GameInProgress = true;
			}
			GameManager.Instance.CurrentRound = level - 1;
		}
	}

	/// <summary>
	/// Restarts whatever enumerator was last stored in SlideLevelSelectInCoroutine instead of
	/// creating a new one.
	/// </summary>
	public void StartGame() {
		StartCoroutine (SlideLevelSelectInCoroutine);
		_SelectAudio.Play ();
	}

	/// <summary>
	/// The panel is activated before sliding so it is visible from the first frame; the back button
	/// is shown here, while the multiplayer route to level select hides it.
	/// </summary>
	public void GoFromMainMenuToLevelSelect() {
		LevelSelectPanel.SetActive (true);
		SlideLevelSelectInCoroutine = SlideLevelSelectIn ();
		StartCoroutine (SlideLevelSelectInCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.TunnelSelect;
		LevelSelectBackButton.SetActive (true);
	}

	public void GoFromLevelSelectToMainMenu() {
		SlideLevelSelectOutCoroutine = SlideLevelSelectOut ();
		StartCoroutine (SlideLevelSelectOutCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.MainMenu;
	}

	/// <summary>
	/// Closes the need-bravery prompt and slides straight from level select to the shop without
	/// passing through the main menu.
	/// </summary>
	public void GoFromLevelSelectToShop() {
		NeedBraveryPanel.SetActive (false);
		ShopPanel.SetActive (true);
		SlideLevelSelectOutCoroutine = SlideLevelSelectOutShopIn ();
		StartCoroutine (SlideLevelSelectOutCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.Shop;
	}

	public void GoFromMainMenuToShop() {
		ShopPanel.SetActive (true);
		SlideShopInCoroutine = SlideShopIn ();
		StartCoroutine (SlideShopInCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.Shop;
	}

	public void GoFromShopToMainMenu() {
		SlideShopOutCoroutine = SlideShopOut ();
		StartCoroutine (SlideShopOutCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.MainMenu;
	}

    public void GoFromMainMenuToSettings() {
		SettingsPanel.SetActive (true);
		SlideSettingsInCoroutine = SlideSettingsIn ();
		StartCoroutine (SlideSettingsInCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.Settings;
	}
    
    /// <summary>
    /// Leaving settings also calls GameManager's SaveBraveryPoints after starting the slide.
    /// </summary>
    public void GoFromSettingsToMainMenu() {
		SlideSettingsOutCoroutine = SlideSettingsOut ();
		StartCoroutine (SlideSettingsOutCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.MainMenu;
        GameManager.Instance.SaveBraveryPoints();
	}

	public void GoFromMainMenuToHelp() {
		HelpPanel.SetActive (true);
		SlideHelpInCoroutine = SlideHelpIn ();
		StartCoroutine (SlideHelpInCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.Help;
	}

	public void GoFromHelpToMainMenu() {
		SlideHelpOutCoroutine = SlideHelpOut ();
		StartCoroutine (SlideHelpOutCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.MainMenu;
	}

	/// <summary>
	/// Multiplayer needs a social login; without one only the login prompt opens and _CurrentScreen
	/// stays unchanged.
	/// </summary>
	public void GoFromMainMenuToMultiplayer() {
		if (GameManager.SocialController.IsSocialLoggedIn()) {
			MultiplayerPanel.SetActive (true);
			SlideMultiplayerInCoroutine = SlideMultiplayerIn ();
			StartCoroutine (SlideMultiplayerInCoroutine);
			_SelectAudio.Play ();
			_CurrentScreen = eMenuScreen.Multiplayer;
		} else {
			ShowSocialLogin();
		}
	}

	public void GoFromMultiplayerToMainMenu() {
		SlideMultiplayerOutCoroutine = SlideMultiplayerOut ();
		StartCoroutine (SlideMultiplayerOutCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.MainMenu;
	}

	public void GoFromMultiplayerToLevelSelect() {
		LevelSelectPanel.SetActive (true);
		SlideLevelSelectInCoroutine = SlideLevelSelectInMultiplayerOut ();
		StartCoroutine (SlideLevelSelectInCoroutine);
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.TunnelSelect;
		LevelSelectBackButton.SetActive (false);
	}

	/// <summary>
	/// Switches panels instantly without a slide; CancelMatchmaking leaves the room and sets
	/// _CurrentScreen back to Multiplayer.
	/// </summary>
	public void GoFromLobbyToMultiplayer() {
		MultiplayerPanel.SetActive (true);
		LobbyPanel.SetActive (false);
		CancelMatchmaking ();
		_InMultiplayer = false;
	}

	IEnumerator SlideHelpIn() {
		RectTransform hrect = HelpPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MainMenuPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			hrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			mrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideHelpInCoroutine);
			}
			yield return null;
		}
	}
	
	IEnumerator SlideHelpOut() {
		RectTransform hrect = HelpPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MainMenuPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			hrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			mrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideHelpOutCoroutine);
				HelpPanel.SetActive(false);
			}
			yield return null;
		}
	}
    
    private void UpdateBraveryPointsText() {
        BraveryPointText.text = GameManager.Instance.Bravery.ToString();
    }
	
	/// <summary>
	/// Refreshes the coin count before the shop comes into view; the rest follows the same sine
	/// slide as SlideHelpIn.
	/// </summary>
	IEnumerator SlideShopIn() {
        UpdateBraveryPointsText();
		RectTransform hrect = ShopPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MainMenuPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			hrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			mrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideShopInCoroutine);
			}
			yield return null;
		}
	}
	
	IEnumerator SlideShopOut() {
		RectTransform hrect = ShopPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MainMenuPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			hrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			mrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideShopOutCoroutine);
				ShopPanel.SetActive(false);
			}
			yield return null;
		}
	}

    /// <summary>
    /// Settings also refreshes the bravery text before sliding in.
    /// </summary>
    IEnumerator SlideSettingsIn() {
        UpdateBraveryPointsText();
		RectTransform hrect = SettingsPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MainMenuPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			hrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			mrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideSettingsInCoroutine);
			}
			yield return null;
		}
	}
	
	IEnumerator SlideSettingsOut() {
		RectTransform hrect = SettingsPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MainMenuPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			hrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			mrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideSettingsOutCoroutine);
				SettingsPanel.SetActive(false);
			}
			yield return null;
		}
	}

	IEnumerator SlideMultiplayerIn() {
		RectTransform hrect = MultiplayerPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MainMenuPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			hrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			mrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideMultiplayerInCoroutine);
			}
			yield return null;
		}
	}
	
	IEnumerator SlideMultiplayerOut() {
		RectTransform hrect = MultiplayerPanel.GetComponent<RectTransform> ();
		RectTransform mrect = MainMenuPanel.GetComponent<RectTransform> ();
		float angle = 0;
		while (angle <= 91) {
			hrect.localPosition = new Vector3(0, -((Mathf.Sin (angle * Mathf.PI / 180)) * 1000), 0);
			mrect.localPosition = new Vector3(0, -1000 + (Mathf.Sin (angle * Mathf.PI / 180)) * 1000, 0);
			angle += Time.deltaTime * 100;
			if (angle > 91) {
				StopCoroutine(SlideMultiplayerOutCoroutine);
				MultiplayerPanel.SetActive(false);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Fills the invitation text with the inviter's display name from MultiplayerController.
	/// </summary>
	public void ShowMultiplayerInvitation() {
		InvitationPanel.SetActive (true);
		InviteMessage.text = GameManager.MultiplayerController.GetInvitorsPlayerDisplayName () + " challenged you to a race";

	}

	public void HideMultiplayerInvitation() {
		InvitationPanel.SetActive (false);
	}

	public void ShowLeaderboards() {
		_SelectAudio.Play ();
		if (GameManager.SocialController.IsSocialLoggedIn ()) {
			GameManager.SocialController.ShowLeaderboards();
		} else {
			ShowSocialLogin();
		}
	}

	public void ShowAchievements() {
		_SelectAudio.Play ();
		if (GameManager.SocialController.IsSocialLoggedIn ()) {
			GameManager.SocialController.ShowAchievements();
		} else {
			ShowSocialLogin();
		}
	}

	/// <summary>
	/// level is zero-based here and is kept in SelectedLevel for UnlockLevel. Cost is (level - 3) *
	/// 15; for example, index 5 costs 30, so a player with 20 coins is told they need 10 more and
	/// the Unlock button is hidden.
	/// </summary>
	public void ShowUnlockPanel(int level) {
		SelectedLevel = level;
		int cost = (level - 3) * 15;

		if (GameManager.Instance.Bravery < cost) {
			UnlockLevelText.text = "You need " + (cost - GameManager.Instance.Bravery) + " more bravery coins to unlock this tunnel";
			UnlockButton.SetActive (false);
		} else {
			UnlockLevelText.text = "Tap Unlock to spend " + cost + " bravery coins to unlock this tunnel, yuo will be left with " + (GameManager.Instance.Bravery - cost) + " coins";
			UnlockButton.SetActive (true);
		}
		_SelectAudio.Play ();
		UnlockPanel.SetActive (true);
	}

	public void HideUnlockPanel() {
		_SelectAudio.Play ();
		UnlockPanel.SetActive (false);
	}

	/// <summary>
	/// Recomputes the cost with the same formula as ShowUnlockPanel and subtracts it, so the two
	/// formulas must stay identical. ShowUnlockPanel shows UnlockButton only when Bravery is at
	/// least the cost.
	/// </summary>
	public void UnlockLevel() {
		GameManager.Instance.UnlockLevel (SelectedLevel);
		Locks [SelectedLevel].SetActive (false);
		_UnlockLevelAudio.Play ();
		GameManager.Instance.Bravery -= (SelectedLevel - 3) * 15;
        UpdateBraveryPointsText();
		UnlockPanel.SetActive (false);
	}

	/// <summary>
	/// Opens one of two store listings, chosen by whether ads are enabled.
	/// </summary>
	public void RateApp() {
		_SelectAudio.Play ();
		if (GameManager.AdsController.AdsEnabled) {
			Application.OpenURL("market://details?id=com.example.gravityrunner");
		} else {
			Application.OpenURL("market://details?id=com.example.gravityrunnerx");
		}
	}

	/// <summary>
	/// The callback is set before the video is shown, so a finished rewarded ad runs AwardBravery
	/// for +2 coins and a refreshed count.
	/// </summary>
	public void ShowRewardedVideo() {

		GameManager.AdsController.RewardedAdFinishedCallback = AwardBravery;
		GameManager.AdsController.ShowRewardedVideo ();
	}

	private void AwardBravery() {
		GameManager.Instance.Bravery += 2;
        UpdateBraveryPointsText();
	}
	
	public void GotoGooglePlay() {
		_SelectAudio.Play ();
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.gravityrunner");
	}
	
	public void GotoAppStore() {
		_SelectAudio.Play ();
		Application.OpenURL ("https://itunes.apple.com/us/app/rage-quit-racer-free/id0000000000");
	}

	/// <summary>
	/// Sets the button sprite from the current MusicOn flag; Start and ToggleMusic call it after
	/// any change.
	/// </summary>
	public void UpdateMusicButton() {
		Debug.Log ("NusicOn = " + GameManager.Instance.MusicOn);
		if (GameManager.Instance.MusicOn) {
			MusicButton.image.sprite = MusicOnTexture;
		} else {
			MusicButton.image.sprite = MusicOffTexture;
		}
	}

	/// <summary>
	/// Flips the flag, then plays or stops the first AudioSource to match it, and finally refreshes
	/// the icon.
	/// </summary>
	public void ToggleMusic() {
		_SelectAudio.Play ();
		GameManager.Instance.MusicOn = !GameManager.Instance.MusicOn;
		
		AudioSource[] aus = GetComponents<AudioSource>();
		
		if (aus.Length > 0) {
			if (GameManager.Instance.MusicOn) {
				aus[0].Play ();
			} else {
				aus[0].Stop ();
			}
		}

		UpdateMusicButton ();
	}

	/// <summary>
	/// _SelectAudio can still be null when this runs during Start, hence the guard.
	/// </summary>
	public void ToggleTouch() {
		if (_SelectAudio != null) {
			_SelectAudio.Play ();
		}
		GameManager.Instance.UseTouch = TouchToggle.isOn;
	}

	public void ShowMoreApps() {
		_SelectAudio.Play ();
		GameManager.AdsController.ShowMoreApps ();
	}

	/// <summary>
	/// Setting the lobby screen first means Escape now cancels matchmaking through
	/// GoFromLobbyToMultiplayer.
	/// </summary>
	public void CreateQuickGame() {
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.MultiplayerLobby;
		LobbyPanel.SetActive (true);
		GameManager.MultiplayerController.CreateQuickGame ();
	}

	public void CreateInviteGame() {
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.MultiplayerLobby;
		LobbyPanel.SetActive (true);
		GameManager.MultiplayerController.CreateInvitationGame ();
	}

	/// <summary>
	/// Leaves any room, hides the lobby and clears _InMultiplayer; GoFromLobbyToMultiplayer and
	/// GameDisconnected both end here.
	/// </summary>
	public void CancelMatchmaking() {
		_SelectAudio.Play ();
		_CurrentScreen = eMenuScreen.Multiplayer;
		GameManager.MultiplayerController.LeaveRoom ();
		LobbyPanel.SetActive (false);
		_InMultiplayer = false;
	}

	/// <summary>
	/// Hides the invitation and shows the lobby before asking MultiplayerController to accept.
	/// </summary>
	public void AcceptInvitation() {
		_SelectAudio.Play ();
		HideMultiplayerInvitation ();
		LobbyPanel.SetActive (true);
		GameManager.MultiplayerController.AcceptInvitation ();
	}

	public void DeclineInvitation() {
		_SelectAudio.Play ();
		GameManager.MultiplayerController.DeclineInvitation ();
		HideMultiplayerInvitation ();
		_InMultiplayer = false;
	}

	public void LoginSocial() {
		GameManager.SocialController.SocialLogin ();
		HideSocialLogin ();
	}

	public void CancelSocialLogin() {
		HideSocialLogin ();
	}
	
	public void ShowSocialLogin() {
		SocialLoginPanel.SetActive (true);
	}
	
	public void HideSocialLogin() {
		SocialLoginPanel.SetActive (false);
	}
	
	/// <summary>
	/// Calls ForceNextAd before ShowInterstitial when the quit panel opens.
	/// </summary>
	public void ShowQuitPanel() {
		QuitPanel.SetActive (true);
		GameManager.AdsController.ForceNextAd ();
		GameManager.AdsController.ShowInterstitial ();
	}
	
	public void HideQuitPanel() {
		QuitPanel.SetActive (false);
	}
	
	public void QuitGame() {
		Application.Quit();
	}

	public void ShowNeedBraveryPanel() {
		NeedBraveryPanel.SetActive (true);
	}
	
	public void HideNeedBraveryPanel() {
		NeedBraveryPanel.SetActive (false);
	}

	/// <summary>
	/// With zero or fewer coins the toggle is forced off, HelpMe is cleared and the need-bravery
	/// prompt opens; otherwise HelpMe flips without checking the toggle state.
	/// </summary>
	public void ToggleHelpMe() {
		if (GameManager.Instance.Bravery <= 0) {
			HelpMeButton.isOn = false;
			GameManager.Instance.HelpMe = false;
			ShowNeedBraveryPanel ();
		} else {
			GameManager.Instance.HelpMe = !GameManager.Instance.HelpMe;
		}
	}

	/// <summary>
	/// The float argument is ignored; the value is read from the slider itself.
	/// </summary>
	public void TiltSensitivityChanged(float v) {
		GameManager.Instance.TiltSensitivity = TiltSensitivity.value;
	}

	/// <summary>
	/// Shows the tip at the stored index, then advances and wraps; with 5 tips, index 4 is shown
	/// and the index returns to 0.
	/// </summary>
	public void NextTip() {
		TipsText.text = Tips [GameManager.Instance.CurrentTip];
		GameManager.Instance.CurrentTip++;
		if (GameManager.Instance.CurrentTip >= Tips.Length) {
			GameManager.Instance.CurrentTip = 0;
		}
	}

	public void ToggleTips() {
		if (_SelectAudio != null) {
			_SelectAudio.Play ();
		}
		GameManager.Instance.ShowTips = TipsToggle.isOn;
	}
	
	/// <summary>
	/// Marks the session as multiplayer so StartLevel sends the level; only when show_level_select
	/// is true does this side open level select.
	/// </summary>
	public void PlayersReady(bool show_level_select) {
		GameManager.DebugLog ("******* Players ready");
		_InMultiplayer = true;
		if (show_level_select) {
			GoFromMultiplayerToLevelSelect();
		}
	}
	
	/// <summary>
	/// Clears the in-progress flag, then CancelMatchmaking leaves the room and resets the lobby
	/// state.
	/// </summary>
	public void GameDisconnected() {
		GameManager.DebugLog ("******* Game disconnected");
		GameManager.MultiplayerController.GameInProgress = false;
		CancelMatchmaking (); 
	}
	
	/// <summary>
	/// Rejects null or empty data. Only an 'L' control byte is handled; for example, 'L' and '3'
	/// give level 3 and CurrentRound 2, and any level outside 1 to Locks.Length is logged and
	/// dropped.
	/// </summary>
	public void MessageReceived(bool isReliable, string senderId, byte[] data) {
		if (data == null || data.Length < 1) {
			GameManager.DebugLog("Invalid message received");
			return;
		}
		byte control_byte = data[0];
		if (control_byte == (byte)'L') {
			// Level info
			if (data.Length < 2) {
				GameManager.DebugLog("Invalid level message received");
				return;
			}
			int level = data [1] - '0';
			if (level < 1 || level > Locks.Length) {
				GameManager.DebugLog("Invalid level received " + level);
				return;
			}
			GameManager.DebugLog("####################################################");
			GameManager.DebugLog("Level info received " + level);
			GameManager.DebugLog("####################################################");
			GameManager.MultiplayerController.Listener = null;
			GameManager.MultiplayerController.GameInProgress = true;
			GameManager.Instance.CurrentRound = level - 1;
		} else {
			GameManager.DebugLog("####################################################");
			GameManager.DebugLog("Invalid message received " + control_byte);
			GameManager.DebugLog("####################################################");
		}
	}
	
	/// <summary>
	/// A prompt appears only when the invitation is not auto-accepted.
	/// </summary>
	public void InvitationReceived(bool shouldAutoAccept) {
		GameManager.DebugLog ("**** InvitationReceived");
		if (!shouldAutoAccept) {
			ShowMultiplayerInvitation();
		}
	}
}
