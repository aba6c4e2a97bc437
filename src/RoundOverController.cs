/*
 * Runs once when the single-player round-over screen opens. Start reports the score and time, and
 * awards the play-count, completion and score achievements. When this tunnel was completed it also
 * unlocks the next one, then fills the text fields through UpdateUI. The three public methods are
 * button handlers that play the select sound, so they depend on Start having fetched _SelectAudio.
 * NextLevel reads the GameCompleted flag that Start sets after the last tunnel.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundOverController : MonoBehaviour
{
	public Text GuiTitle;
	public Text GuiScore;
	public Text GuiSpeed;
	public Text GuiDistance;
	public Text GuiBestScore;
	public Text GuiBestSpeed;
	public Text GuiBestDistance;
	public GameObject UnlockPanel;
	public GameObject StatsPanel;
	public Image TunnelImage;
	public Text TunnelText;
	public Sprite[] TunnelSprites;
	public string[] TunnelNames;

	private AudioSource _SelectAudio;
	private AudioSource _ShieldPickupAudio;

	public void RestartLevel()
	{
		_SelectAudio.Play();

		// The value is unchanged, so this line only has an effect through whatever the
		// CurrentRound setter does.
		GameManager.Instance.CurrentRound = GameManager.Instance.CurrentRound;	// Attempt to ensure all variables are reset
	}

	public void NextLevel()
	{
		GameManager.Instance.HelpMe = false;

		_SelectAudio.Play();

		// Round 7 is the last tunnel; after it, the completion sequence runs only if Start set
		// GameCompleted, otherwise the game exits.
		if ( GameManager.Instance.CurrentRound >= 7 )
		{
			if ( GameManager.Instance.GameCompleted )
			{
				GameManager.Instance.GameComplete();
			}
			else
			{
				GameManager.Instance.ExitGame();
			}
		}
		else if ( GameManager.Instance.IsLevelLocked(GameManager.Instance.CurrentRound + 1) )
		{
			// Start unlocks the next tunnel after any completed round, so a still-locked next
			// tunnel here means this round failed.
			GameManager.Instance.ExitGame();
		}
		else
		{
			GameManager.Instance.CurrentRound++;
		}
	}

	private void UpdateUI()
	{
		if ( GameManager.Instance.LevelComplete )
		{
			GuiTitle.text = "DROP SUCCESS!";
		}
		else
		{
			GuiTitle.text = "DROP FAILED!";
		}

		GuiSpeed.text = "speed:" + GameManager.Instance.CurrentSpeed.ToString("F2") + "m/s";
		GuiScore.text = "score:" + GameManager.Instance.CurrentScore.ToString("F0");
		GuiDistance.text = "distance:" + GameManager.Instance.CurrentDistance.ToString("F0") + "m";

		GuiBestSpeed.text = "best:" + GameManager.Instance.GetBestSpeed().ToString("F2") + "m/s";
		GuiBestScore.text = "best:" + GameManager.Instance.GetBestScore().ToString("F0");
		GuiBestDistance.text = "best:" + GameManager.Instance.GetBestDistance().ToString("F0") + "m";
	}

	public void DismissUnlockPanel()
	{
		_SelectAudio.Play();

		UnlockPanel.SetActive(false);
		// Restores the stats panel that Start hid while showing the unlock.
		StatsPanel.SetActive(true);
	}

	private void Start()
	{
		GameManager.SocialController.SubmitLeaderboardScore(GameManager.Instance.CurrentRound, GameManager.Instance.CurrentScore);

		// Score achievements sit at a fixed offset after TrinRevered in eAchievement, so round 3
		// maps to 11 + 3 = 14, OrunRevered.
		if ( GameManager.Instance.CurrentScore > GameManager.SocialController.GetGoodTunnelScore(GameManager.Instance.CurrentRound) )
		{
			GameManager.SocialController.AwardAchievement((SocialController.eAchievement)(GameManager.Instance.CurrentRound + (int)SocialController.eAchievement.TrinRevered));
		}

		UpdateUI();

		AudioSource[] sources = GameManager.Instance.AudioSources;
		_SelectAudio = sources[GameManager.SFX_SELECT];
		_ShieldPickupAudio = sources[GameManager.SFX_SHIELD_PICKUP];

		// Counts every round-over screen; the exact-equality checks award each milestone only on
		// the play that reaches 1, 10 or 100.
		GameManager.Instance.TotalPlays++;
		if ( GameManager.Instance.TotalPlays == 1 )
		{
			GameManager.SocialController.AwardAchievement(SocialController.eAchievement.Noob);
		}
		else if ( GameManager.Instance.TotalPlays == 10 )
		{
			GameManager.SocialController.AwardAchievement(SocialController.eAchievement.Veteran);
		}
		else if ( GameManager.Instance.TotalPlays == 100 )
		{
			GameManager.SocialController.AwardAchievement(SocialController.eAchievement.Addict);
		}

		if ( GameManager.Instance.LevelComplete )
		{
			GameManager.Instance.Bravery += 2;
			// Completion achievements use the round number itself as the enum value, so round 0 is
			// TrinComplete.
			GameManager.SocialController.AwardAchievement((SocialController.eAchievement)GameManager.Instance.CurrentRound);
			GameManager.SocialController.SubmitLeaderboardTime(GameManager.Instance.CurrentRound, GameManager.Instance.CurrentTime);
		}

		// Only tunnels 0 to 6 have a next tunnel, and the lock check keeps a replayed tunnel from
		// showing the unlock panel again.
		if ( GameManager.Instance.LevelComplete && GameManager.Instance.CurrentRound < 7 && GameManager.Instance.IsLevelLocked(GameManager.Instance.CurrentRound + 1) )
		{
			GameManager.Instance.UnlockLevel(GameManager.Instance.CurrentRound + 1);

			UnlockPanel.SetActive(true);
			// Both arrays are indexed by tunnel, so they need an entry for every tunnel up to 7.
			TunnelImage.sprite = TunnelSprites[GameManager.Instance.CurrentRound + 1];
			TunnelText.text = TunnelNames[GameManager.Instance.CurrentRound+1];

			_ShieldPickupAudio.Play();

			StatsPanel.SetActive(false);
		}
		else
		{
			UnlockPanel.SetActive(false);
		}

		if ( GameManager.Instance.LevelComplete && GameManager.Instance.CurrentRound >= 7 )
		{
			GameManager.Instance.GameCompleted = true;
		}

		if ( GameManager.Replays.IsRecording() )
		{
			GameManager.Replays.StopRecording();
		}

		if ( GameManager.Instance.MusicOn )
		{
			AudioSource[] music = GetComponents<AudioSource>();
			if ( music.Length > 0 )
			{
				music[0].Play();
			}
		}

		GameManager.AdsController.ShowInterstitial();
	}
}
