/*
 * Wraps the Google Play Games platform behind Unity's Social API. SocialInit registers the
 * invitation callback and activates the platform, and after that the login, leaderboard and
 * achievement calls all go through Social. Every reporting and display method returns early unless
 * the local user is authenticated. Tunnels are indexed 0 to 7, which selects the score
 * leaderboard, the time leaderboard at that index plus 8 and the good-score threshold.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialController : MonoBehaviour
{
	public enum eAchievement			// Must correspond to LeaderboardIDs and AchievementIDs list
	{
		TrinComplete,						// 0..n are level complete
		Sigma5Complete,
		GazenComplete,
		OrunComplete,
		AlcazComplete,
		FrizaComplete,
		HelioComplete,
		GoranComplete,

		OnTheMove,
		Woohoo,
		SpeedDemon,

		TrinRevered,						// tunnel done in the good times
		Sigma5Revered,
		GazenRevered,
		OrunRevered,
		AlcazRevered,
		FrizaRevered,
		HelioRevered,
		GoranRevered,

		Noob,
		Veteran,
		Addict,
		Winner,
		Unbeatable
	};
	/// <summary>
	/// Sixteen entries: indexes 0 to 7 are the per-tunnel score boards, and 8 to 15 are the
	/// matching time boards used by SubmitLeaderboardTime.
	/// </summary>
	private readonly string[] LeaderboardIDs = { "LEADERBOARD_ID_01", "LEADERBOARD_ID_02", "LEADERBOARD_ID_03", "LEADERBOARD_ID_04", "LEADERBOARD_ID_05", "LEADERBOARD_ID_06", "LEADERBOARD_ID_07", "LEADERBOARD_ID_08", "LEADERBOARD_ID_09", "LEADERBOARD_ID_10", "LEADERBOARD_ID_11", "LEADERBOARD_ID_12", "LEADERBOARD_ID_13", "LEADERBOARD_ID_14", "LEADERBOARD_ID_15", "LEADERBOARD_ID_16" };
	/// <summary>
	/// One ID per eAchievement value, 24 in all, looked up by the enum's integer value.
	/// </summary>
	private readonly string[] AchievementIDs = { "ACHIEVEMENT_ID_01", "ACHIEVEMENT_ID_02", "ACHIEVEMENT_ID_03", "ACHIEVEMENT_ID_04", "ACHIEVEMENT_ID_05", "ACHIEVEMENT_ID_06", "ACHIEVEMENT_ID_07", "ACHIEVEMENT_ID_08", "ACHIEVEMENT_ID_09", "ACHIEVEMENT_ID_10", "ACHIEVEMENT_ID_11", "ACHIEVEMENT_ID_12", "ACHIEVEMENT_ID_13", "ACHIEVEMENT_ID_14", "ACHIEVEMENT_ID_15", "ACHIEVEMENT_ID_16", "ACHIEVEMENT_ID_17", "ACHIEVEMENT_ID_18", "ACHIEVEMENT_ID_19", "ACHIEVEMENT_ID_20", "ACHIEVEMENT_ID_21", "ACHIEVEMENT_ID_22", "ACHIEVEMENT_ID_23", "ACHIEVEMENT_ID_24" };

	/// <summary>
	/// One entry per tunnel index, 0 to 7.
	/// </summary>
	private readonly float[] GoodTunnelTimes = { 138f, 179f, 225f, 238f, 312f, 353f, 360f, 396f };
	private readonly long[] GoodTunnelScores= { 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000 };

	/// <summary>
	/// Sized to match the 24 eAchievement values.
	/// </summary>
	public bool[] AchievmentAwarded = new bool[24];

	public void SocialInit()
	{
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
		.WithInvitationDelegate(OnInvitationReceived)
		.Build();
		
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		// Activate makes Play Games the active Social platform, so the Social calls below reach
		// it.
		GooglePlayGames.PlayGamesPlatform.Activate();
	}

	public static void OnInvitationReceived(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept)
	{
		GameManager.DebugLog("================== OnInvitationReceived " + shouldAutoAccept.ToString());
		GameManager.MultiplayerController.InvitationReceived(invitation, shouldAutoAccept);
	}

	public bool IsSocialLoggedIn()
	{
		return Social.localUser.authenticated;
	}

	public void SocialLogin()
	{
		// If the player is already logged in, there's nothing to do.
		if ( IsSocialLoggedIn() )
		{
			GameManager.DebugLog("Already logged into Social");
			// A pending invitation is accepted as soon as the user is known to be signed in.
			if ( GameManager.MultiplayerController.LastInvitation != null )
			{
				GameManager.MultiplayerController.AcceptInvitation();
			}
			return;
		}

		// Ok, we're not already logged in. We must log in now.
		GameManager.DebugLog("Logging into Social");
		// Authentication completes asynchronously, and the callback checks for a pending
		// invitation whatever the success flag says.
		Social.localUser.Authenticate(delegate(bool success) {
			GameManager.DebugLog("Logged in to Social was " + success.ToString());

			if ( GameManager.MultiplayerController.LastInvitation != null )
			{
				GameManager.MultiplayerController.AcceptInvitation();
			}
		});
	}

	public void ShowLeaderboards()
	{
		if ( !IsSocialLoggedIn() ) return;

		Social.ShowLeaderboardUI();
	}

	public void ShowAchievements()
	{
		if ( !IsSocialLoggedIn() ) return;

		Social.ShowAchievementsUI();
	}

	public float GetGoodTunnelTime(int index)
	{
		return GoodTunnelTimes[index];
	}

	public float GetGoodTunnelScore(int index)
	{
		// The long threshold widens to float for the comparison against the float score.
		return GoodTunnelScores[index];
	}

	string GetLeaderboardID(int index)
	{
		return LeaderboardIDs[index];
	}

	string GetAchievementID(int index)
	{
		return AchievementIDs[index];
	}

	public void SubmitLeaderboardScore(int tunnel, float score)
	{
		if ( !IsSocialLoggedIn() ) return;

		string leaderboard = GetLeaderboardID(tunnel);
		// The score is truncated to a whole number, and the result callback does nothing.
		Social.ReportScore((long)score, leaderboard, delegate(bool success) {
		});
	}

	public void SubmitLeaderboardTime(int tunnel, float time)
	{
		if ( !IsSocialLoggedIn() ) return;

		// Time boards follow the eight score boards, and times are stored in hundredths, so
		// 138.257 seconds becomes 13825.
		string leaderboard = GetLeaderboardID(tunnel + 8);
		Social.ReportScore((long)(time*100), leaderboard, delegate(bool success) {
		});
	}

	public void AwardAchievement(eAchievement ach)
	{
		if ( !IsSocialLoggedIn() ) return;

		// The flag is set before reporting, so repeat calls in a session skip the network call.
		// The callback clears it again if the report failed, and saves it.
		if ( AchievmentAwarded[(int)ach] )
		{
			return;
		}

		AchievmentAwarded[(int)ach] = true;

		GameManager.DebugLog("Achievement awarded " + ach.ToString());

		string id = GetAchievementID((int)ach);
		Social.ReportProgress(id, 100.0f, delegate(bool success) {
			AchievmentAwarded[(int)ach] = success;
			GameManager.Instance.SaveGame();
		});
	}
}
