/*
 * Runs once when the multiplayer round-over screen opens. Start clears the pending invitation and
 * records a win with its achievements unless the race was lost or disconnected. It then reports
 * the score, updates the play count, leaves the room and stops any replay recording. UpdateUI
 * fills the title, score and reason from LevelWon, and NextLevel returns to the main menu using
 * the select sound fetched in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundOverMultiplayerController : MonoBehaviour
{
	public Text GuiTitle;
	public Text GuiScore;
	public Text GuiReason;
	public GameObject StatsPanel;

	private AudioSource _SelectAudio;

	public void NextLevel()
	{
		_SelectAudio.Play();
		Application.LoadLevel("MainMenu");
	}

	private void UpdateUI()
	{
		// Disconnected is tested first because every outcome other than Lost would otherwise read
		// as a win.
		if ( GameManager.Instance.LevelWon == GameManager.eWinType.Disconnected )
		{
			GuiTitle.text = "DISCONNECTION!";
		}
		else if ( GameManager.Instance.LevelWon != GameManager.eWinType.Lost )
		{
			GuiTitle.text = "YOU WON!";
		}
		else
		{
			GuiTitle.text = "YOU LOST!";
		}
		GuiScore.text = "score:" + GameManager.Instance.CurrentScore.ToString("F0");

		// Lost has no case here, so GuiReason keeps whatever text it already had.
		switch ( GameManager.Instance.LevelWon )
		{
		case GameManager.eWinType.BestTime:
			GuiReason.text = "You finished first";
			break;

		case GameManager.eWinType.OtherKilled:	// Other player was killed
			GuiReason.text = "Opponent was destroyed";
			break;

		case GameManager.eWinType.OtherQuit:	// Other player quit the race
			GuiReason.text = "Opponent quit the race";
			break;

		case GameManager.eWinType.Disconnected:	// Unexpected disconnection
			GuiReason.text = "Disconnection occurred";
			break;
		}
	}

	private void Start()
	{
		// SocialLogin accepts any invitation still stored, so clearing it keeps an old invitation
		// from being accepted at the next login.
		GameManager.MultiplayerController.NullLastInvitation();

		if ( GameManager.Instance.LevelWon != GameManager.eWinType.Lost && GameManager.Instance.LevelWon != GameManager.eWinType.Disconnected )
		{
			GameManager.Instance.Bravery += 2;
			GameManager.SocialController.AwardAchievement(SocialController.eAchievement.Winner);

			GameManager.Instance.TotalMPWins++;
			// This runs on every win from the tenth on; AwardAchievement's flag skips the repeat
			// reports.
			if ( GameManager.Instance.TotalMPWins >= 10 )
			{
				GameManager.SocialController.AwardAchievement(SocialController.eAchievement.Unbeatable);
			}
		}

		// Multiplayer scores go to the same per-tunnel leaderboard as single-player scores.
		GameManager.SocialController.SubmitLeaderboardScore(GameManager.Instance.CurrentRound, GameManager.Instance.CurrentScore);
		if ( GameManager.Instance.CurrentScore > GameManager.SocialController.GetGoodTunnelScore(GameManager.Instance.CurrentRound) )
		{
			GameManager.SocialController.AwardAchievement((SocialController.eAchievement)(GameManager.Instance.CurrentRound + (int)SocialController.eAchievement.TrinRevered));
		}

		UpdateUI();

		AudioSource[] sources = GameManager.Instance.AudioSources;
		_SelectAudio = sources[GameManager.SFX_SELECT];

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

		GameManager.MultiplayerController.GameInProgress = false;
		GameManager.MultiplayerController.LeaveRoom();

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
