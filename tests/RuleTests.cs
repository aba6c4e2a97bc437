using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>One game session in this process: the host's scenes, started once (the engine and the game keep static state).</summary>
public sealed class GameSession
{
	public GameSession()
	{
		Host.Start(Path.Combine(Path.GetTempPath(), "dropper-rules-" + Guid.NewGuid().ToString("N")), 1000);
		Host.Command("click LoadGame");
	}

	/// <summary>Starts tunnel 1 from the menu (which switches HelpMe off), wherever the last test left off, and returns its ball.</summary>
	public PlayerController NewRound()
	{
		if (Engine.LoadedScene == "RoundOver")
			Host.Command("click RestartLevel");
		if (Engine.LoadedScene != "MainMenu")
			Host.Command("click OnQuitClicked");
		Host.Command("click StartLevel 1");
		Host.Command("run 0.1");
		return UnityEngine.Object.FindObjectOfType<PlayerController>();
	}
}

[CollectionDefinition("GameSession")]
public class GameSessionCollection : ICollectionFixture<GameSession>
{
}

/// <summary>The rules play rests on, through a script's public methods as the engine calls them, read from the HUD.</summary>
[Collection("GameSession")]
public class RuleTests
{
	readonly GameSession _Session;

	public RuleTests(GameSession session)
	{
		_Session = session;
	}

	/// <summary>A star's trigger: the score it added.</summary>
	static int Star(PlayerController ball)
	{
		int before = int.Parse(ball.GuiScore.text);
		ball.HitScorePickup();
		return int.Parse(ball.GuiScore.text) - before;
	}

	[Fact]
	public void FiveStarsWithin15SecondsDoubleTheScoreFor5Seconds()
	{
		PlayerController ball = _Session.NewRound();
		for (int i = 0; i < 5; i++)
			Assert.Equal(50, Star(ball));
		Host.Command("run 0.1");
		Assert.True(ball.X2Indicator.color.a > 0);
		Assert.Equal(100, Star(ball));
		Host.Command("run 6");
		Assert.Equal(0, ball.X2Indicator.color.a);
		Assert.Equal(50, Star(ball));
	}

	[Fact]
	public void StarsSpreadOverMoreThan15SecondsDoNotDouble()
	{
		PlayerController ball = _Session.NewRound();
		Star(ball);
		Host.Command("run 15.1");
		// The late star ends the streak and is not counted, so six stars start a new one.
		for (int i = 0; i < 6; i++)
			Assert.Equal(50, Star(ball));
	}

	[Fact]
	public void ShieldsAreCappedAtFour()
	{
		PlayerController ball = _Session.NewRound();
		ball.HitShieldPickup();
		ball.ApplyDamage(1);
		Host.Command("run 0.5");
		Assert.Equal(0, ball.GuiShields[3].color.a);
		Assert.Equal(1, ball.GuiShields[2].color.a);
	}

	[Fact]
	public void BoostsAreCappedAtThree()
	{
		PlayerController ball = _Session.NewRound();
		ball.HitSpeedPickup();
		for (int i = 0; i < 3; i++)
			ball.Boost();
		Host.Command("run 0.5");
		foreach (UnityEngine.UI.Image icon in ball.GuiBoosts)
			Assert.Equal(0, icon.color.a);
		ball.HitSpeedPickup();
		Host.Command("run 0.1");
		Assert.Equal(1, ball.GuiBoosts[0].color.a);
	}

	[Fact]
	public void TwoHitsInTheKillingStepEndTheRaceOnce()
	{
		_Session.NewRound();
		foreach (string line in new[] { "click OnQuitClicked", "click LoginSocial", "click GoFromMainMenuToMultiplayer", "run 1",
			"click CreateQuickGame", "opponent join", "run 1", "click StartLevel 3", "opponent send 31", "run 0.1" })
			Host.Command(line);
		PlayerController ball = UnityEngine.Object.FindObjectOfType<PlayerController>();
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		ball.ApplyDamage(4);
		ball.ApplyDamage(1);
		Host.Command("run 1.1");
		Console.SetOut(console);
		Host.Command("click NextLevel");
		Assert.Equal(1, output.ToString().Split("Play Games: sent 35").Length - 1);
	}

	[Fact]
	public void HelpMeCostsACoinAStartAndSwitchesOffFromZero()
	{
		_Session.NewRound();
		Host.Command("click OnQuitClicked");
		Host.Command("click GoFromMainMenuToLevelSelect");
		Host.Command("run 1");
		Host.Command("set HelpMeButton on");
		GameManager game = GameManager.Instance;
		Assert.Equal(3, game.Bravery);
		Host.Command("click StartLevel 1");
		Assert.Equal(2, game.Bravery);
		Host.Command("click OnRestartClicked");
		Host.Command("click OnRestartClicked");
		Assert.Equal(0, game.Bravery);
		Assert.True(game.HelpMe);
		Host.Command("click OnRestartClicked");
		Assert.Equal(0, game.Bravery);
		Assert.False(game.HelpMe);
	}
}
