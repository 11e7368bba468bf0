/*
 * Runs the host from startup through the splash and checks when the main menu scene loads, by
 * playing the intro, skipping it with a key, or in a non-Steam build.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void SplashPlaysTheIntroAndLoadsTheMainMenu()
	{
		string output = HostRun.Run("frames 30\nscreen\nwait 5\n");
		// Cutting the output at the first screen dump proves the menu had not loaded after 30
		// frames.
		Assert.DoesNotContain("[scene] MainMenu", output.Substring(0, output.IndexOf("[screen]")));
		Assert.Contains("[scene] MainMenu", output);
	}

	[Fact]
	public void HoldingThePauseKeySkipsTheIntroMovie()
	{
		string output = HostRun.Run("frames 10\nkey Escape down\nframes 10\n");
		Assert.Contains("[scene] MainMenu", output);
	}

	[Fact]
	public void WithoutSteamTheSplashGoesStraightOn()
	{
		string output = HostRun.Run("frames 10\n", "--gconst", "SteamBuild=false");
		Assert.Contains("[scene] MainMenu", output);
	}
}
