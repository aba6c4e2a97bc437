using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/*
This manager class handles the main game pausing, the pause menu, level restarting and quitting, replay recording and the level music.
*/

public class LevelManager : MonoBehaviour, ReplaysListener
{
	public GameObject PauseMenuPanel; // the panel that has all the buttons and whatnot for the pause menu. enable this to get it to appear!
	public GameObject PauseButton; // the pause button in the top left corner. Turn this off to get it to disappear, like when the pause menu is open
	public Button RecordButton;
	public Sprite RecordTexture;
	public Sprite StopTexture;

	bool _Recording;

	AudioSource _SelectAudio;
	bool _Paused;

	void ReplaysListener.ReplayRecordError()
	{
		_Recording = false;
		UpdateRecordButtons();
	}

	// Use this for initialization
	void Start ()
	{
		_MultiplayerIngameController = GetComponent<MultiplayerIngameController> ();

		AudioSource[] audioSources = GameManager.Instance.AudioSources;
		_SelectAudio = audioSources [GameManager.SFX_SELECT];
		
		if (GameManager.MultiplayerController.GameInProgress)
		{
			// Restart is removed during a running multiplayer match.
			GameObject.Find ("RestartButton").SetActive (false);
		}

		if (GameManager.Instance.MusicOn)
		{
			StartMusic();
		}

		if (RecordButton != null)
		{
			// The record button starts hidden, so ToggleRecord only runs once something else shows
			// it.
			RecordButton.gameObject.SetActive(false);
		}
	}

	void UpdateRecordButtons()
	{
		if (_Recording)
		{
			RecordButton.image.sprite = StopTexture;
			GameManager.Replays.StartRecording();
		}
		else
		{
			RecordButton.image.sprite = RecordTexture;
			GameManager.Replays.StopRecording();
		}
	}

	public void ToggleRecord()
	{
		_Recording = !_Recording;
		UpdateRecordButtons();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// A multiplayer pause never sets timeScale to 0, so _Paused tells that it is open.
			if (Time.timeScale == 0 || _Paused)
			{
				// resume the game
				OnResumeClicked();
			}
			else
			{
				// pause the game
				OnPauseClicked();
			}
		}
	}

	public void StartMusic()
	{
		AudioSource[] audioSources = GetComponents<AudioSource> ();
		// The first AudioSource on this object is taken as the level music.
		AudioSource bgm = audioSources [0];
		bgm.Play ();
	}

	public void RestartLevel()
	{
		// implement a bit of a robust restart system by accessing the setter instead of looking up scenes as strings
		GameManager.Instance.CurrentRound = GameManager.Instance.CurrentRound;
	}

	public void NextLevel()
	{
		GameManager.Instance.CurrentRound++;
	}

	// all the delightful button handlers for when you click the pause close/restart buttons
	#region PauseMenu
	public void OnPauseClicked()
	{
		// Time keeps running in a multiplayer match so this device stays in step with the others.
		if (!GameManager.MultiplayerController.GameInProgress)
		{
			Time.timeScale = 0f;
		}
		
		_Paused = true;
		_SelectAudio.Play ();
		
		// time to slide the pause menu in!
		SlidePauseMenuInCoroutine = SlidePauseMenuIn();
		StartCoroutine(SlidePauseMenuInCoroutine);
		PauseButton.SetActive(false);
	}


	public void OnQuitClicked()
	{
		// Time is restored before leaving so the next scene doesn't start frozen.
		Time.timeScale = 1f;

		_SelectAudio.Play ();

		// Quitting a running match tells the other side first, then records this player's loss.
		if (GameManager.MultiplayerController.GameInProgress)
		{
			_MultiplayerIngameController.SendQuit();
			GameManager.Instance.LevelWon = GameManager.eWinType.Lost;
			_MultiplayerIngameController.Player.GetComponent<PlayerController>().UpdateStats();
			GameManager.Instance.RoundFailed();
		}
		else
		{
			GameManager.AdsController.ShowInterstitial();
			
			GameManager.Instance.ExitGame();
		}

		// Recording is stopped on every quit path, multiplayer or not.
		if (GameManager.Replays.IsRecording())
		{
			GameManager.Replays.StopRecording();
		}
	}

	public void OnResumeClicked()
	{
		_Paused = false;
		// close the menu back up again and resume the game
		Time.timeScale = 1f;

		SlidePauseMenuOutCoroutine = SlidePauseMenuOut();
		_SelectAudio.Play ();
		StartCoroutine(SlidePauseMenuOutCoroutine);
		PauseButton.SetActive(true);
	}

	public void OnRestartClicked()
	{
		_Paused = false;
		GameManager.AdsController.ShowInterstitial();
		
		Time.timeScale = 1f;
		_SelectAudio.Play ();
		GameManager.Instance.CurrentRound = GameManager.Instance.CurrentRound;
	}
	
	// coroutines for the sliding of the pause menu as it drops in and out.
	IEnumerator SlidePauseMenuIn()
	{	
		RectTransform rect = PauseMenuPanel.GetComponent<RectTransform>();
		float angle = 0f;
		
		// The limit of 91 lets the 90-degree frame run, so the panel lands exactly on its end
		// position.
		while (angle <= 91)
		{
			// Angle steps 0..90 in 5-degree steps, so the panel rises from y=-1000 to y=0 over 19
			// frames, e.g. at 30 degrees y=-1000+500=-500.
			rect.localPosition = new Vector3(0, -1000 + (Mathf.Sin(angle * Mathf.PI/180 )* 1000), 0);
			
			angle = angle += 5;
			if (angle > 91)
			{
				StopCoroutine(SlidePauseMenuInCoroutine);
			}
			yield return null;
		}
	}
	
	// coroutines for the sliding of the pause menu as it drops in and out.
	IEnumerator SlidePauseMenuOut()
	{
		RectTransform rect = PauseMenuPanel.GetComponent<RectTransform>();
		float angle = 0f;
		
		while (angle <= 91)
		{
			// Mirror of the slide in: y goes from 0 down to -1000, e.g. at 30 degrees y=-500,
			// ending off screen at 90 degrees.
			rect.localPosition = new Vector3(0, -(Mathf.Sin(angle * Mathf.PI/180 )* 1000), 0);
			
			angle = angle += 5;
			if (angle > 91)
			{
				StopCoroutine(SlidePauseMenuOutCoroutine);
			}
			yield return null;
		}
	}

	IEnumerator SlidePauseMenuInCoroutine;
	IEnumerator SlidePauseMenuOutCoroutine;
	private MultiplayerIngameController _MultiplayerIngameController;
	#endregion
}
