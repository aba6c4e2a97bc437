/*
 * Runs the host in fresh processes on one data folder and checks what a boot does and what
 * gamedata.bin carries from one run to the next.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>Boot and progress: starts of the game on one data folder.</summary>
public class BootTests
{
	[Fact]
	public void EachBootIsCountedAndShowsTheBootAdStartGameSignsInLoadGameDoesNotEscapeQuits()
	{
		HostProcess game = new HostProcess();
		string load = game.Run("click LoadGame");
		// Escape on the boot screen quits before the show runs, so no screen is printed.
		string quit = game.Run("key Escape", "run 0.1", "show");
		string start = game.Run("click StartGame");
		Assert.Contains("AppLovin: interstitial shown", load);
		Assert.Contains("Loading scene MainMenu", load);
		Assert.DoesNotContain("Play Games: signed in", load);
		Assert.Contains("Application.Quit", quit);
		Assert.DoesNotContain("[scene", quit);
		Assert.Contains("Play Games: signed in", start);
		Assert.Contains("Loading scene MainMenu", start);
		// Three Run calls are three host processes, so three boots are counted.
		Assert.Equal(3, Read.Saved(game, "gamedata.bin", "TotalBoots"));
	}

	[Fact]
	public void WhatOneRunSetsTheNextRunShowsAndASaveOfAnotherTypeIsRefused()
	{
		HostProcess game = new HostProcess();
		// Coins start at 3 and one rewarded video adds 2, which gives the 5 coins the next run
		// shows.
		game.Run("click LoadGame", "click GoFromHelpToMainMenu", "run 5", "click ShowRewardedVideo", "click ToggleMusic",
			"click GoFromMainMenuToSettings", "run 1", "set TipsToggle off");
		string[] next = Read.Shows(game.Run("click LoadGame", "run 1", "click GoFromMainMenuToShop", "run 1", "show"))[0];
		// Help opens by itself only on the first menu load, so the second run shows none.
		Assert.False(Read.Has(next, "HelpPanel"));
		Assert.Equal("MainMenu", Read.Line(next, "MainMenu"));
		Assert.StartsWith("MusicButton sprite=MusicOffTexture", Read.Line(next, "MusicButton"));
		Assert.Equal("BraveryPointText text=\"5\"", Read.Line(next, "BraveryPointText"));

		// Overwrites the save with a list of ints, which the game refuses to load as its data.
		Read.Write(game, "gamedata.bin", new List<int> { 1, 2 });
		string refused = game.Run("click LoadGame", "run 1");
		Assert.Contains("SerializationException", refused);
		Assert.Contains("Loading scene MainMenu", refused);
		// The game goes on: its next save (the boot count) replaces the refused file.
		Assert.Equal("GameData", Read.Save(game, "gamedata.bin").GetType().Name);
	}
}
