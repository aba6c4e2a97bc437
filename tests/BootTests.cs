using Xunit;

public class BootTests
{
	[Fact]
	public void StartGameSignsInAndOpensTheMenu()
	{
		string output = new HostProcess().Run("click StartGame", "show");
		Assert.Contains("Play Games: signed in", output);
		Assert.Contains("Loading scene MainMenu", output);
	}
}
