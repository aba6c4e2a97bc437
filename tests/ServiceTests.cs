/*
 * Drives the game host through scripted clicks and timed runs, then checks what it prints and what
 * it saves. Each test builds a HostProcess, feeds it one command script, and reads the result back
 * through Read helpers: "show" snapshots of the screen, logged service lines, and fields from
 * saved files. Checks cover social sign-in gating, score and achievement reporting, ads and
 * outbound links.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Social, ads and links, through the service stand-ins.</summary>
public class ServiceTests
{
	[Fact]
	public void SocialButtonsAreDimmedAndAskForSignInUntilSignedInThenOpenLeaderboardsAndAchievements()
	{
		// The script opens leaderboards and achievements before signing in, once cancelling the
		// login prompt, then signs in and opens both again, with a snapshot taken at each step.
		string output = new HostProcess().Run("click LoadGame", "click GoFromHelpToMainMenu", "run 1",
			"click ShowLeaderboards", "show", "click CancelSocialLogin", "click ShowAchievements", "show",
			"click LoginSocial", "run 1", "show", "click ShowLeaderboards", "click ShowAchievements");
		string[][] shows = Read.Shows(output).ToArray();
		string[] buttons = { "LeaderboardButton", "AchievementsButton", "MultiplayerButton" };
		// The first two snapshots come before sign-in, so the login panel must be up and each
		// social button must be dimmed to half fade.
		foreach (string[] before in shows.Take(2))
		{
			Assert.True(Read.Has(before, "SocialLoginPanel"));
			Assert.All(buttons, b => Assert.EndsWith("fade=0.5", Read.Line(before, b)));
		}
		Assert.False(Read.Has(shows[2], "SocialLoginPanel"));
		Assert.All(buttons, b => Assert.DoesNotContain("fade=", Read.Line(shows[2], b)));
		// IndexOf returns -1 when a line is missing, so checking that signIn is not -1 and that
		// the later lines sit past it also proves those later lines exist.
		int signIn = output.IndexOf("Play Games: signed in");
		Assert.NotEqual(-1, signIn);
		Assert.True(output.IndexOf("Play Games: leaderboards shown") > signIn);
		Assert.True(output.IndexOf("Play Games: achievements shown") > signIn);
	}

	[Fact]
	public void RoundEndReportsScoreAndTimeAndEachAchievementOnceThenSavesIt()
	{
		HostProcess game = new HostProcess();
		// One instance runs twice, so the second run starts from the data the first one saved.
		string first = game.Run(16, "click StartGame", "click StartLevel 1", "run 16", "click RestartLevel", "run 16");
		string next = game.Run(16, "click StartGame", "click StartLevel 1", "run 16");
		Assert.Matches("Play Games: score [1-9][0-9]* reported to LEADERBOARD_ID_01", first);
		Assert.Matches("Play Games: score [1-9][0-9]* reported to LEADERBOARD_ID_09", first);
		// The level is played twice because of the restart, yet the achievement is reported only
		// once.
		Assert.Single(Regex.Matches(first, "achievement ACHIEVEMENT_ID_01 progress 100 reported"));
		Assert.DoesNotContain("ACHIEVEMENT_ID_01", next);
		Assert.True(((bool[])Read.Saved(game, "gamedata.bin", "AchievmentAwarded"))[0]);
	}

	[Fact]
	public void BootAdShowsOnceInterstitialsAtMostOnceAMinuteRewardedVideoPaysTwoCoinsAndLinksOpen()
	{
		HostProcess game = new HostProcess();
		string output = game.Run(20, "click LoadGame", "click GoFromHelpToMainMenu", "run 5", "click ShowRewardedVideo",
			"click ShowMoreApps", "click RateApp", "click GotoGooglePlay", "click GotoAppStore",
			"click GoFromMainMenuToShop", "run 1", "show", "click StartLevel 1", "run 0.1",
			"click OnRestartClicked", "run 0.1", "click OnRestartClicked", "click OnPauseClicked", "run 60", "click OnRestartClicked");
		string[] lines = Read.Lines(output);
		// The text before the first Dropper1 line must hold exactly one interstitial.
		Assert.Single(Regex.Matches(output.Substring(0, output.IndexOf("Dropper1")), "AppLovin: interstitial shown"));
		Assert.Equal(3, Regex.Matches(output, "AppLovin: interstitial shown").Count);
		// The shop snapshot and the saved bravery file must both read 5.
		Assert.Equal("BraveryPointText text=\"5\"", Read.Line(Read.Shows(output)[0], "BraveryPointText"));
		Assert.Equal(5, Read.Saved(game, "bravery.bin", "Bravery"));
		Assert.Contains("Chartboost: more apps shown at Default", lines);
		Assert.Contains("Application.OpenURL market://details?id=com.example.gravityrunner", lines);
		Assert.Contains("Application.OpenURL https://play.google.com/store/apps/details?id=com.example.gravityrunner", lines);
		Assert.Contains("Application.OpenURL https://itunes.apple.com/us/app/rage-quit-racer-free/id0000000000", lines);
	}
}
