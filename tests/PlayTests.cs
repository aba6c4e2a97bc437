/*
 * Plays short tunnels in fresh host processes through typed input and reads each show's screen
 * lines. Each test runs one script and indexes its shows in order, so adding a show shifts every
 * index after it. The ring count passed to Run sets the length of the tunnel.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>Play, driven through the host's typed commands on short tunnels.</summary>
public class PlayTests
{
	[Fact]
	public void PlayATunnel()
	{
		HostProcess host = new HostProcess();
		// s[0] follows steering right, s[1] tilting left, s[2] half a second of Vertical, s[3]
		// nine seconds on, s[4] the round's end seven seconds later, and s[5] a restart steered
		// right for 16 seconds.
		string output = host.Run(16, "click LoadGame", "click StartLevel 1",
			"axis Horizontal 1", "run 0.1", "show", "axis Horizontal 0",
			"tilt -1 0 -1", "run 0.1", "show", "tilt 0 0 -1",
			"axis Vertical 1", "run 0.5", "show", "axis Vertical 0",
			"run 9", "show", "run 7", "show",
			"click RestartLevel", "axis Horizontal 1", "run 16", "show");
		List<string[]> s = Read.Shows(output);
		Assert.Contains("Loading scene Dropper1", output);
		Assert.Equal("RightIndicator sprite=RightPressed alpha=1", Read.Line(s[0], "RightIndicator"));
		Assert.Equal("LeftIndicator sprite=LeftPressed alpha=1", Read.Line(s[1], "LeftIndicator"));
		// Pickups rise towards the ball.
		Assert.True(Y(s[1], "SpeedPickup(Clone)") > Y(s[0], "SpeedPickup(Clone)"));
		// Holding Vertical spends one boost, not all three.
		Assert.Equal("GuiBoost3 sprite=GuiBoost3 alpha=0", Read.Line(s[2], "GuiBoost3"));
		Assert.Equal("GuiBoost2 sprite=GuiBoost2 alpha=1", Read.Line(s[2], "GuiBoost2"));
		// Trains cross the chamber; bombs and asteroids rise towards the ball.
		foreach (string hazard in new[] { "Train(Clone)", "Bomb(Clone)", "Asteroid(Clone)" })
			Assert.True(Read.Has(s[3], hazard), hazard);
		// The first line of a show block is the scene name, followed by the bracket that closes
		// "[scene ".
		Assert.Equal("RoundOver]", s[4][0]);
		Assert.Equal("GuiTitle text=\"DROP SUCCESS!\"", Read.Line(s[4], "GuiTitle"));
		Assert.NotEqual("GuiScore text=\"score:0\"", Read.Line(s[4], "GuiScore"));
		// Steering right all the way down hits platforms until the shields run out.
		Assert.Equal("GuiTitle text=\"DROP FAILED!\"", Read.Line(s[5], "GuiTitle"));

		// Same data folder: touch steering is switched on in settings, and a touch at x 100 steers
		// left.
		output = host.Run(16, "click LoadGame", "click GoFromMainMenuToSettings", "set TouchToggle on",
			"click StartLevel 1", "touch 100 540", "run 0.1", "show");
		Assert.Equal("LeftIndicator sprite=LeftPressed alpha=1", Read.Line(Read.Shows(output)[0], "LeftIndicator"));

		// A 60-ring tunnel has second platforms; it still builds whole, and steered clear of its
		// platforms the ball reaches the finish line.
		List<string> lines = new List<string> { "click LoadGame", "click StartLevel 1" };
		// Pairs of a Horizontal axis value and the seconds to hold it, ending with 6.5 seconds
		// straight down.
		string[] steer = "0 7.5 1 0.5 0 3 1 0.5 0 5 -1 0.5 0 1 1 0.5 0 0.5 1 0.5 -1 0.5 1 0.5 0 1.5 1 1 0 1 -1 0.5 0 0.5 1 1 -1 0.5 0 1.5 -1 1 1 1 0 6.5".Split(' ');
		for (int i = 0; i < steer.Length; i += 2)
			lines.AddRange(new[] { "axis Horizontal " + steer[i], "run " + steer[i + 1] });
		lines.Add("show");
		output = new HostProcess().Run(60, lines.ToArray());
		Assert.DoesNotContain("Exception", output);
		Assert.Equal("GuiTitle text=\"DROP SUCCESS!\"", Read.Line(Read.Shows(output)[0], "GuiTitle"));
	}

	static float Y(string[] show, string name)
	{
		// Takes the y from a line such as "Name position=(x, y, z)": the part after the first ",
		// ", parsed with the invariant culture so that "." is the decimal point.
		return float.Parse(Read.Line(show, name).Split(", ")[1], System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void PauseMenu()
	{
		// s[0] and s[1] are a second apart while paused, s[2] comes after resuming, s[3] and s[4]
		// are paused by Escape and s[5] is resumed by Escape; equal GuiTime lines mean the clock
		// stood still.
		string output = new HostProcess().Run(16, "click LoadGame", "click StartLevel 1", "run 1",
			"click OnPauseClicked", "run 1", "show", "run 1", "show",
			"click OnResumeClicked", "run 1", "show",
			"key Escape", "run 1", "show", "run 1", "show",
			"key Escape", "run 1", "show",
			"click OnRestartClicked", "click OnQuitClicked");
		List<string[]> s = Read.Shows(output);
		Assert.Equal("PauseMenuPanel", Read.Line(s[0], "PauseMenuPanel"));
		Assert.False(Read.Has(s[0], "PauseButton"));
		Assert.Equal(Read.Line(s[0], "GuiTime"), Read.Line(s[1], "GuiTime"));
		Assert.Equal("PauseMenuPanel y=-1000", Read.Line(s[2], "PauseMenuPanel"));
		Assert.NotEqual(Read.Line(s[1], "GuiTime"), Read.Line(s[2], "GuiTime"));
		Assert.Equal("PauseMenuPanel", Read.Line(s[3], "PauseMenuPanel"));
		Assert.Equal(Read.Line(s[3], "GuiTime"), Read.Line(s[4], "GuiTime"));
		Assert.Equal("PauseMenuPanel y=-1000", Read.Line(s[5], "PauseMenuPanel"));
		Assert.NotEqual(Read.Line(s[4], "GuiTime"), Read.Line(s[5], "GuiTime"));
		string after = output.Substring(output.LastIndexOf("[scene "));
		// The range from 0 to the MainMenu load's index proves that the restart's Dropper1 load
		// comes before the quit's MainMenu load.
		Assert.InRange(after.IndexOf("Loading scene Dropper1"), 0, after.IndexOf("Loading scene MainMenu"));
	}

	[Fact]
	public void RoundOverToGameComplete()
	{
		HostProcess host = new HostProcess();
		// Tunnel 4 is played twice, NextLevel then runs tunnels 5 to 8, and the NextLevel after
		// tunnel 8 gives GameComplete; the last show's block also holds all later output,
		// including that of BackToMainMenu.
		string output = host.Run(16, "click LoadGame", "click StartLevel 4", "run 16", "show",
			"click RestartLevel", "run 16", "show",
			"click NextLevel", "run 16", "click NextLevel", "run 16", "click NextLevel", "run 16",
			"click NextLevel", "run 16", "show",
			"click NextLevel", "show", "click BackToMainMenu");
		List<string[]> s = Read.Shows(output);
		// Completing tunnel 4 unlocks tunnel 5 (Alcaz), shown in place of the stats.
		Assert.Equal("TunnelText text=\"Alcaz\"", Read.Line(s[0], "TunnelText"));
		Assert.False(Read.Has(s[0], "StatsPanel"));
		// Splitting on the load line gives one more part than there are loads, so this counts 2
		// loads of Dropper4.
		Assert.Equal(2, output.Split("Loading scene Dropper4").Length - 1);
		Assert.False(Read.Has(s[1], "UnlockPanel"));
		Assert.Equal("GuiTitle text=\"DROP SUCCESS!\"", Read.Line(s[1], "GuiTitle"));
		// The part after ':' keeps the closing quote, so the best-score prefix matches the whole
		// number.
		string score = Read.Line(s[1], "GuiScore").Split(':')[1];
		Assert.Equal("GuiBestScore text=\"best:" + score, Read.Line(s[1], "GuiBestScore"));
		for (int tunnel = 5; tunnel <= 8; tunnel++)
			Assert.Contains("Loading scene Dropper" + tunnel, output);
		Assert.Equal("GuiTitle text=\"DROP SUCCESS!\"", Read.Line(s[2], "GuiTitle"));
		Assert.Equal("GameComplete]", s[3][0]);
		Assert.Contains("Loading scene MainMenu", s[3]);

		// The next start: six tunnels completed at 2 coins each on top of the first 3, and the
		// best score kept over a worse round.
		output = host.Run(16, "click LoadGame", "click GoFromMainMenuToShop", "run 1", "show",
			"click StartLevel 4", "axis Horizontal 1", "run 16", "show");
		s = Read.Shows(output);
		// The six completions are tunnel 4 twice and tunnels 5 to 8: 3 + 6 × 2 = 15.
		Assert.Equal("BraveryPointText text=\"15\"", Read.Line(s[0], "BraveryPointText"));
		Assert.Equal("GuiTitle text=\"DROP FAILED!\"", Read.Line(s[1], "GuiTitle"));
		Assert.NotEqual("GuiScore text=\"score:" + score, Read.Line(s[1], "GuiScore"));
		Assert.Equal("GuiBestScore text=\"best:" + score, Read.Line(s[1], "GuiBestScore"));
	}
}
