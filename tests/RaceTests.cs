/*
 * Plays races and invitations in fresh host processes, where opponent lines act for the other
 * participant and "Play Games:" lines record the messages sent and received. The tests check the
 * order of those lines in the output and what each show printed. A race needs sign-in, a room the
 * opponent has joined, and the opponent's 31 before play starts.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Races and invitations, played through the host's opponent lines.</summary>
public class RaceTests
{
	/// <summary>
	/// StartGame signs in, while LoadGame does not; then the help is left for the main menu.
	/// </summary>
	static readonly string[] SignedIn = { "click StartGame", "click GoFromHelpToMainMenu", "run 1" };
	static readonly string[] Multiplayer = SignedIn.Concat(new[] { "click GoFromMainMenuToMultiplayer", "run 1" }).ToArray();
	/// <summary>
	/// A quick game is created, the opponent joins, and as first participant this side picks tunnel
	/// 3.
	/// </summary>
	static readonly string[] Race = Multiplayer.Concat(new[] { "click CreateQuickGame", "opponent join", "run 1", "click StartLevel 3" }).ToArray();

	static string[] Then(string[] first, params string[] more)
	{
		return first.Concat(more).ToArray();
	}

	/// <summary>What each `show` printed, in order.</summary>
	static string[] Screens(string output)
	{
		// Like Read.Shows, but each screen stays one untrimmed string, for Contains checks across
		// lines.
		return output.Split("[scene ").Skip(1).ToArray();
	}

	static bool HasLine(string output, string line)
	{
		// Matches a whole output line, allowing a trailing carriage return, so a line with more
		// text after it does not count.
		return Regex.IsMatch(output, "(?m)^" + Regex.Escape(line) + "\r?$");
	}

	[Fact]
	public void MultiplayerNeedsSignIn()
	{
		// LoadGame skips sign-in, so Multiplayer shows the login panel instead.
		string output = new HostProcess().Run("click LoadGame", "click GoFromHelpToMainMenu", "run 1", "click GoFromMainMenuToMultiplayer", "run 1", "show");
		string screen = Screens(output).Last();
		Assert.Contains("SocialLoginPanel", screen);
		Assert.DoesNotContain("MultiplayerPanel", screen);
	}

	[Theory]
	[InlineData("CreateQuickGame")]
	[InlineData("CreateInviteGame")]
	public void GameOpensTheLobbyAndCancelLeavesTheRoom(string create)
	{
		string output = new HostProcess().Run(Then(Multiplayer, "click " + create, "show", "click CancelMatchmaking", "show", "opponent join"));
		string[] screens = Screens(output);
		Assert.Contains("Play Games: room created, waiting for an opponent", output);
		Assert.Contains("MultiplayerPanel", screens[0]);
		Assert.Contains("LobbyPanel", screens[0]);
		Assert.Contains("Play Games: left the room", output);
		Assert.DoesNotContain("LobbyPanel", screens[1]);
		// After Cancel there is no room, so the later join finds none.
		Assert.Contains("Play Games: no room to join", output);
	}

	[Fact]
	public void FirstParticipantPicksTheTunnelWaitsFrozenThenSendsUpdatesAndShowsTheLead()
	{
		string output = new HostProcess().Run(Then(Race, "run 1", "show", "opponent send 31", "run 1",
			"opponent send 32 -100.0 90.0", "run 1.2", "show"));
		// The expected order is the 4C 33 message, the tunnel load, this side's 31, the opponent's
		// 31, then the opponent's 32.
		int level = output.IndexOf("Play Games: sent 4C 33");
		int scene = output.IndexOf("Loading scene Dropper3");
		int ready = output.IndexOf("Play Games: sent 31");
		int start = output.IndexOf("Play Games: received 31");
		int ghost = output.IndexOf("Play Games: received 32");
		Assert.True(level >= 0 && level < scene && scene < ready && ready < start && start < ghost, output);
		string waiting = output.Substring(scene, start - scene);
		Assert.DoesNotContain("Play Games: sent 32", waiting);
		// Until the opponent's 31 the ball sends no 32 and stays at (0, 20, 0).
		Assert.Contains("Player position=(0.0, 20.0, 0.0)", waiting);
		int updates = Regex.Matches(output.Substring(start, ghost - start), "Play Games: sent 32 ").Count;
		// About one 32 goes out each tenth of a second over the second between the start and the
		// opponent's update, hence 9 to 11.
		Assert.InRange(updates, 9, 11);
		// The last show comes 1.2 seconds after the opponent's 32, and 12 tenths at -100 each give
		// y = -1200.
		string hud = Screens(output).Last();
		// The ghost moves on at the reported pace, a report's change each tenth of a second:
		// 1000 down and 900 degrees round a second.
		Assert.Contains("Player2 position=(0.0, -1200.0, -32.5)", hud);
		Assert.Contains("BehindIcon", hud);
		Assert.DoesNotContain("AheadIcon", hud);
		Assert.Matches("HowMuchText text=\"[1-9][0-9]*\"", hud);
	}

	/// <summary>
	/// Each row gives the race's end as ';'-separated lines, the line this side must have sent
	/// (null to skip the check), and the title and reason on the round-over screen. The rows cover
	/// finishing first, 20 seconds unsteered ending in this side's 35, the opponent's 33, 34 or 35,
	/// a quit from the pause menu, the opponent leaving, and an opponent that never sends 31.
	/// </summary>
	[Theory]
	[InlineData("opponent send 31;axis Horizontal 1;run 20", "Play Games: sent 33", "YOU WON!", "You finished first")]
	[InlineData("opponent send 31;run 20", "Play Games: sent 35", "YOU LOST!", "")]
	[InlineData("opponent send 31;run 1;opponent send 33", null, "YOU LOST!", "")]
	[InlineData("opponent send 31;run 1;opponent send 34", null, "YOU WON!", "Opponent quit the race")]
	[InlineData("opponent send 31;run 1;opponent send 35", null, "YOU WON!", "Opponent was destroyed")]
	[InlineData("opponent send 31;run 3;show;click OnQuitClicked", "Play Games: sent 34", "YOU LOST!", "")]
	[InlineData("opponent send 31;run 1;opponent leave", "Play Games: sent 34", "DISCONNECTION!", "Disconnection occurred")]
	[InlineData("run 12", null, "DISCONNECTION!", "Disconnection occurred")]
	public void EachEndShowsTheOutcomeCountsAWinAndReturnsToTheMenu(string end, string sent, string title, string reason)
	{
		HostProcess host = new HostProcess();
		// After the end: show the result, NextLevel back to the menu, a join that must find no
		// room, then the level select.
		string output = host.Run(16, Then(Race, end.Split(';'))
			.Concat(new[] { "show", "click NextLevel", "opponent join", "click GoFromMainMenuToLevelSelect", "run 1", "show" }).ToArray());
		bool won = title == "YOU WON!";
		if (sent != null)
			Assert.True(HasLine(output, sent), output);
		string[] screens = Screens(output);
		// The round-over screen is second to last; the last is the level select shown after
		// returning.
		string screen = screens[screens.Length - 2];
		Assert.StartsWith("RoundOverMultiplayer]", screen);
		Assert.Contains("GuiTitle text=\"" + title + "\"", screen);
		Assert.Contains("GuiReason text=\"" + reason + "\"", screen);
		// A race quit from the pause menu shows the score the HUD had.
		if (screens.Length == 3)
			Assert.Contains("GuiScore text=\"score:" + Regex.Match(screens[0], "GuiScore text=\"([0-9]+)\"").Groups[1].Value + "\"", screen);
		Assert.Contains("Loading scene MainMenu", screen);
		Assert.Contains("Play Games: no room to join", screen);
		// Time runs again in the menu, however the race ended.
		Assert.Equal("LevelSelectPanel", Read.Line(Read.Lines(screens.Last()), "LevelSelectPanel"));
		// Only a win raises TotalMPWins and adds 2 coins to the first 3.
		Assert.Equal(won ? 1 : 0, SavedMultiplayerWins(host.Data));
		string shop = host.Run(16, "click LoadGame", "click GoFromHelpToMainMenu", "run 1", "click GoFromMainMenuToShop", "run 1", "show");
		Assert.Contains("BraveryPointText text=\"" + (won ? 5 : 3) + "\"", shop);
	}

	static int SavedMultiplayerWins(string data)
	{
#pragma warning disable SYSLIB0011
		using (FileStream file = File.OpenRead(Path.Combine(data, "gamedata.bin")))
		{
			object saved = new BinaryFormatter().Deserialize(file);
			return (int)saved.GetType().GetField("TotalMPWins").GetValue(saved);
		}
#pragma warning restore SYSLIB0011
	}

	[Fact]
	public void AcceptedInvitationJoinsAsSecondParticipantAndReceivesTheTunnel()
	{
		// As second participant this side never sends 4C; it loads the tunnel only after receiving
		// 4C 33, then sends its 31.
		string output = new HostProcess().Run(Then(SignedIn, "opponent invite Alice", "show", "click AcceptInvitation",
			"opponent join", "run 1", "show", "opponent send 4C 33", "run 0.1"));
		string[] screens = Screens(output);
		Assert.Contains("InviteMessage text=\"Alice challenged you to a race\"", screens[0]);
		Assert.Contains("joined Alice's room", output);
		Assert.DoesNotContain("LevelSelectPanel", screens[1]);
		Assert.DoesNotContain("Play Games: sent 4C", output);
		int received = output.IndexOf("Play Games: received 4C 33");
		int scene = output.IndexOf("Loading scene Dropper3");
		Assert.True(received >= 0 && received < scene && scene < output.IndexOf("Play Games: sent 31"), output);
	}

	[Fact]
	public void DeclinedInvitationIsDropped()
	{
		string output = new HostProcess().Run(Then(SignedIn, "opponent invite Alice", "click DeclineInvitation", "show"));
		Assert.Contains("Play Games: invitation inv1 declined", output);
		Assert.DoesNotContain("InvitationPanel", Screens(output).Last());
	}

	[Fact]
	public void AutoInvitationBeforeSignInIsAcceptedAtSignIn()
	{
		// The invitation arrives before sign-in and is accepted only once StartGame signs in.
		string output = new HostProcess().Run("opponent invite Bob auto", "click StartGame", "run 1", "show");
		int received = output.IndexOf("Play Games: invitation inv1 from Bob received (auto-accept)");
		int signedIn = output.IndexOf("Play Games: signed in");
		int accepted = output.IndexOf("Play Games: invitation inv1 accepted, joined Bob's room");
		Assert.True(received >= 0 && received < signedIn && signedIn < accepted, output);
		Assert.DoesNotContain("InvitationPanel", Screens(output).Last());
	}

	[Fact]
	public void BadLevelOrEmptyMessageIsIgnored()
	{
		// A 4C 39 and an empty message are logged and ignored; no tunnel loads until the valid 4C
		// 33.
		string output = new HostProcess().Run(Then(SignedIn, "opponent invite Alice", "click AcceptInvitation", "opponent join",
			"opponent send 4C 39", "opponent send", "run 1", "opponent send 4C 33"));
		Assert.Contains("Invalid level received 9", output);
		Assert.True(HasLine(output, "Invalid message received"), output);
		int load = output.IndexOf("Loading scene Dropper");
		Assert.True(load > output.IndexOf("Play Games: received 4C 33"), output);
		Assert.Contains("Loading scene Dropper3", output);
	}
}
