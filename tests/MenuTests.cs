/*
 * Drives the main menu in fresh host processes and reads the printed screens and the save files.
 * Each screen slides in while the main menu panel moves to y=-1000, and Escape reverses that.
 * Settings land in gamedata.bin, except tilt sensitivity, which lands in bravery.bin. Coins start
 * at 3 and each rewarded video adds 2, and the unlock tests check numbers built from that.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The main menu's screens, tips, settings and tunnels.</summary>
public class MenuTests
{
	/// <summary>
	/// Reaches the level select on a first run: it leaves the help that opens by itself, then waits
	/// a second before and after opening the level select.
	/// </summary>
	static readonly string[] ToLevelSelect = { "click LoadGame", "click GoFromHelpToMainMenu", "run 1", "click GoFromMainMenuToLevelSelect", "run 1" };

	[Fact]
	public void EachScreenSlidesInAndEscapeBacksOutOnTheMainMenuEscapeOpensTheQuitPanelASecondLater()
	{
		string[] screens = { "LevelSelect", "Help", "Shop", "Settings", "Multiplayer" };
		List<string> lines = new List<string> { "click StartGame", "run 1", "key Escape", "run 1" };
		foreach (string screen in screens)
			lines.AddRange(new[] { "click GoFromMainMenuTo" + screen, "run 1", "show", "key Escape", "run 1", "show" });
		lines.AddRange(new[] { "key Escape", "run 0.9", "show", "run 0.2", "show", "click QuitGame", "show" });
		string output = new HostProcess().Run(lines.ToArray());
		List<string[]> shows = Read.Shows(output);
		for (int i = 0; i < screens.Length; i++)
		{
			Assert.Equal(screens[i] + "Panel", Read.Line(shows[2 * i], screens[i] + "Panel"));
			Assert.Equal("MainMenuPanel y=-1000", Read.Line(shows[2 * i], "MainMenuPanel"));
			Assert.False(Read.Has(shows[2 * i + 1], screens[i] + "Panel"));
			Assert.Equal("MainMenuPanel", Read.Line(shows[2 * i + 1], "MainMenuPanel"));
		}
		// Escape on the main menu opens the quit panel between 0.9 and 1.1 seconds later, seen in
		// shows 10 and 11.
		Assert.False(Read.Has(shows[10], "QuitPanel"));
		Assert.True(Read.Has(shows[11], "QuitPanel"));
		// The show after QuitGame prints nothing, so the count stays at 12.
		Assert.Equal(12, shows.Count);
		Assert.Contains("Application.Quit", output);
	}

	[Fact]
	public void HelpOpensByItselfOnTheFirstMenuLoadAndNextTipCyclesFiveTipsAndWraps()
	{
		List<string> lines = new List<string> { "click LoadGame", "run 1", "show" };
		for (int i = 0; i < 5; i++)
			lines.AddRange(new[] { "click NextTip", "show" });
		List<string[]> shows = Read.Shows(new HostProcess().Run(lines.ToArray()));
		Assert.Equal("HelpPanel", Read.Line(shows[0], "HelpPanel"));
		List<string> tips = shows.Select(s => Read.Line(s, "TipsText")).ToList();
		// Five NextTip clicks give six shows: the first five tips differ and the sixth is the
		// first again.
		Assert.Equal(5, tips.Take(5).Distinct().Count());
		Assert.Equal(tips[0], tips[5]);
	}

	[Fact]
	public void SettingsSwitchMusicTouchTipsTiltAndHelpMeAndAreSaved()
	{
		HostProcess game = new HostProcess();
		string[] menu = Read.Shows(game.Run("click LoadGame", "click GoFromHelpToMainMenu", "run 1", "click ToggleMusic", "show",
			"click GoFromMainMenuToSettings", "run 1", "set TouchToggle on", "set TipsToggle off", "set TiltSensitivity 0.3",
			"key Escape", "run 1"))[0];
		Assert.StartsWith("MusicButton sprite=MusicOffTexture", Read.Line(menu, "MusicButton"));
		Assert.Equal("MainMenu", Read.Line(menu, "MainMenu"));
		Assert.Equal(false, Read.Saved(game, "gamedata.bin", "MusicOn"));
		Assert.Equal(true, Read.Saved(game, "gamedata.bin", "UseTouch"));
		Assert.Equal(false, Read.Saved(game, "gamedata.bin", "ShowTips"));
		Assert.Equal(0.3f, Read.Saved(game, "bravery.bin", "TiltSensitivity"));

		// A second process on the same folder with a 20-ring tunnel: with 3 saved coins, HelpMe
		// switches on without the need-coins panel.
		string[] levels = Read.Shows(game.Run(20, "click LoadGame", "run 1", "click GoFromMainMenuToLevelSelect", "run 1",
			"set HelpMeButton on", "show", "click StartLevel 1"))[0];
		Assert.Equal("HelpMeButton toggle=on", Read.Line(levels, "HelpMeButton"));
		Assert.False(Read.Has(levels, "NeedBraveryPanel"));
		// HelpMe on costs a coin at the tunnel's start.
		Assert.Equal(2, Read.Saved(game, "bravery.bin", "Bravery"));
	}

	[Fact]
	public void StartingAnUnlockedTunnelRequestsItsScene()
	{
		string output = new HostProcess().Run(20, ToLevelSelect.Append("click StartLevel 1").ToArray());
		Assert.Contains("Loading scene Dropper1", output);
	}

	[Fact]
	public void UnlockingTunnel5SpendsFifteenCoinsAndIsSavedThenHelpMeWithNoCoinsAsksForCoins()
	{
		HostProcess game = new HostProcess();
		List<string> lines = new List<string> { "click LoadGame", "click GoFromHelpToMainMenu" };
		for (int i = 0; i < 6; i++)
			lines.AddRange(new[] { "run 5", "click ShowRewardedVideo" });
		// Six videos give 3 + 6 × 2 = 15 coins, exactly the cost of tunnel 5, so unlocking leaves
		// 0 and HelpMe then has no coin to spend.
		lines.AddRange(new[] { "run 1", "click GoFromMainMenuToLevelSelect", "run 1", "click StartLevel 5", "show",
			"click UnlockLevel", "show", "set HelpMeButton on", "show" });
		List<string[]> shows = Read.Shows(game.Run(lines.ToArray()));
		Assert.StartsWith("UnlockLevelText text=\"Tap Unlock to spend 15 bravery coins", Read.Line(shows[0], "UnlockLevelText"));
		Assert.True(Read.Has(shows[0], "UnlockButton"));
		Assert.False(Read.Has(shows[1], "Lock5"));
		Assert.True(Read.Has(shows[1], "Lock6"));
		Assert.False(Read.Has(shows[1], "UnlockPanel"));
		Assert.Equal("BraveryPointText text=\"0\"", Read.Line(shows[1], "BraveryPointText"));
		Assert.True(Read.Has(shows[2], "NeedBraveryPanel"));
		// With no coins, switching HelpMe on shows the need-coins panel and turns the toggle back
		// off.
		Assert.Equal("HelpMeButton toggle=off", Read.Line(shows[2], "HelpMeButton"));

		// The unlock outlasts the process: the next run shows no Lock5, loads Dropper5 and spends
		// nothing from the saved 0.
		string next = game.Run(20, ToLevelSelect.Concat(new[] { "show", "click StartLevel 5" }).ToArray());
		Assert.False(Read.Has(Read.Shows(next)[0], "Lock5"));
		Assert.Contains("Dropper5", next);
		Assert.Equal(0, Read.Saved(game, "bravery.bin", "Bravery"));
	}

	[Fact]
	public void StartingALockedTunnelWithoutEnoughCoinsShowsTheShortfallAndNoUnlockButton()
	{
		string output = new HostProcess().Run(ToLevelSelect.Append("click StartLevel 5").Append("show").ToArray());
		string[] show = Read.Shows(output)[0];
		// With no videos watched, 15 − 3 = 12 coins are still needed.
		Assert.Equal("UnlockLevelText text=\"You need 12 more bravery coins to unlock this tunnel\"", Read.Line(show, "UnlockLevelText"));
		Assert.False(Read.Has(show, "UnlockButton"));
		Assert.DoesNotContain("Dropper5", output);
	}
}
