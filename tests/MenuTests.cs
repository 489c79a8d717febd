/*
 * Starts the game against a version server that matches, is newer or is stopped, and checks which
 * panel and notices the menu shows as a result. The remaining tests walk between panels by
 * keyboard, gamepad and clicks, and choose a game mode.
 */
using Xunit;

/// <summary>
/// Start-up update check, menu navigation, game mode.
/// </summary>
public class MenuTests : GameTest
{
    [Fact]
    public void SameVersionGoesToMainPanelWithoutNotice()
    {
        Start();
        Run("wait 1");
        // The fetched version equals the build's, so no notice panel or update banner appears.
        Assert.Equal("1.0.0.0", GameManager.instance.fetchedBuildVersion);
        Assert.StartsWith("panel 0: main", Screen);
        Assert.DoesNotContain("Update available!", Screen);
    }

    [Fact]
    public void NewerVersionShowsUpdateNotice()
    {
        Start(Server.Start("1.1.0.0"));
        Run("wait 1");
        Assert.StartsWith("panel 9: update notice", Screen);
        Assert.Contains("MAJOR", Screen);
        Assert.Contains("1.1.0.0", Screen);
        Run("tap keyboard enter", "wait 1");
        Assert.StartsWith("panel 0: main", Screen);
        Assert.Contains("Update available!", Screen);
    }

    [Fact]
    public void StoppedServerReportsFailureThenMainPanel()
    {
        // With the server stopped, the failure text shows first, and the main panel follows within
        // two more seconds; global highscores then report that they could not download.
        Start(Server.Stopped);
        Run("wait 0.5");
        Assert.Contains("Failed to check for updates :(", Screen);
        Run("wait 2");
        Assert.StartsWith("panel 0: main", Screen);
        Assert.DoesNotContain("Update available!", Screen);
        Run("click highscores", "wait 1", "click global 1p", "wait 1");
        Assert.Contains("(Could not download)", Screen);
    }

    [Fact]
    public void PanelsOpenAndGoBack()
    {
        StartAtMenu();
        Run("tap keyboard enter", "wait 1");
        Assert.StartsWith("panel 1: play", Screen);
        // From main, two d-pad downs and south open the settings panel.
        Run("tap keyboard escape", "wait 1", "tap gamepad1 dpad/down", "tap gamepad1 dpad/down", "tap gamepad1 buttonSouth", "wait 1");
        Assert.StartsWith("panel 5: settings", Screen);
        Run("tap gamepad1 buttonEast", "wait 1");
        Assert.StartsWith("panel 0: main", Screen);
    }

    [Theory]
    [InlineData("normal", GameMode.Coop)]
    [InlineData("versus", GameMode.Versus)]
    public void GameModeIsChosenAndShown(string button, GameMode mode)
    {
        StartAtMenu();
        // Each mode button leads to the lobby, which shows the button's name in upper case and
        // sets the matching GameMode.
        Run("click play", "wait 1", "click " + button, "wait 1");
        Assert.StartsWith("panel 2: lobby", Screen);
        Assert.Contains(button.ToUpper(), Screen);
        Assert.Equal(mode, GameManager.instance.gameMode);
    }
}
