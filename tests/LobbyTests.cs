/*
 * Drives the menu scene's lobby with scripted input and checks the player configs, the rendered
 * screen text and the reloaded save after each step. Each test seeds profiles in the save, opens
 * the lobby, joins devices, then taps keys or buttons and asserts on PlayerConfigManager's list
 * and on banner lines read from Screen. The helpers below read live state on every call, so an
 * assertion always sees the configs and the screen as they stand after the last Run.
 */
using System;
using System.IO;
using System.Linq;
using ProtectedSaveFiles;
using ProtectedSaveFiles.Basic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Joining, profiles, monkey and hat, ready up, the lobby's how-to-play pages.
/// </summary>
public class LobbyTests : GameTest
{
    /// <summary>
    /// Re-reads the config at join position i from the manager on each call rather than keeping one
    /// across Run steps.
    /// </summary>
    private static PlayerConfig Config(int i) => PlayerConfigManager.instance.GetPlayerConfigs()[i];

    private static int Players => PlayerConfigManager.instance.GetPlayerConfigs().Count;

    /// <summary>
    /// Splits the rendered screen into trimmed lines so checks can match a whole line exactly, as
    /// the count of join prompts does.
    /// </summary>
    private static string[] Lines => Screen.Split('\n').Select(l => l.Trim()).ToArray();

    /// <summary>
    /// How many banners show this profile name ("+" for the new-profile slot).
    /// </summary>
    private static int Banners(string name) => Lines.Count(l => l.Contains("  " + name + "  ["));

    /// <summary>
    /// Opens the lobby of a menu scene whose ProfileManager fields the action sets first, as the scene does.
    /// </summary>
    private void OpenLobby(Action<ProfileManager> scene)
    {
        // The action edits ProfileManager before the next frame runs, so default profiles or
        // censor text are already in place when the menu clicks through play and normal to reach
        // the lobby.
        Game.Start(Folder, Server.Shared);
        scene(ProfileManager.instance);
        StandIn.Frame();
        Run("wait 1", "click play", "wait 1", "click normal", "wait 1");
    }

    [Fact]
    public void KeyboardAndGamepadJoinAndLeave()
    {
        // With no saved profiles, both joined players sit on the new-profile slot, hence two "+"
        // banners.
        OpenLobby();
        Join("keyboard", "enter");
        Join("gamepad1", "buttonSouth");
        Assert.Equal(2, Players);
        Assert.Equal(new[] { "PC", "Controller" }, PlayerConfigManager.instance.GetPlayerConfigs().Select(c => c.input.currentControlScheme));
        Assert.Equal(2, Banners("+"));

        // East on the gamepad removes only its own player; three of the four slots then show the
        // join prompt.
        Run("tap gamepad1 buttonEast");
        Assert.Equal(1, Players);
        Assert.Equal(3, Lines.Count(l => l == "PRESS A BUTTON TO JOIN"));

        Join("gamepad1", "buttonSouth");
        // Escape comes from the keyboard, which holds no slot at this point, yet it still backs
        // out of the lobby and removes the joined gamepad player with it.
        Run("tap keyboard escape", "wait 1");
        Assert.Equal(0, Players);
        Assert.StartsWith("panel 1: play", Screen);

        // The menu's keys work after each leave, twice in a row.
        Run("tap keyboard downArrow", "tap keyboard enter", "wait 1");
        Assert.StartsWith("panel 2: lobby", Screen);
        Join("gamepad1", "buttonSouth");
        // The first east press removes the gamepad's player; the two presses together end on the
        // main panel.
        Run("tap gamepad1 buttonEast", "wait 1", "tap gamepad1 buttonEast", "wait 1");
        Assert.StartsWith("panel 0: main", Screen);
    }

    [Fact]
    public void ProfilesCycleSkippingTakenOnes()
    {
        SaveProfile("ANA");
        SaveProfile("BOB");
        SaveController.Data.playerProfileData.registeredProfiles.Add(null); // an empty entry in the save
        SaveController.Save();
        OpenLobby(p => p.defaultProfiles = new[] { new PlayerProfileDataBundle.PlayerProfile("CY") }); // after the saved ones
        Join("keyboard", "enter");
        // The keyboard joins on the first saved profile, ANA; the gamepad then gets BOB because
        // ANA is taken.
        Assert.Equal(1, Banners("ANA"));
        Join("gamepad1", "buttonSouth");
        Assert.Equal("BOB", Config(1).GetProfile().profileName);

        // E steps forward past the null entry to CY, then to the new-profile slot; Q steps back
        // through the same order.
        Run("tap keyboard e");
        Assert.Equal("CY", Config(0).GetProfile().profileName);
        Run("tap keyboard e");
        Assert.Equal(1, Banners("+"));
        Run("tap keyboard q");
        Assert.Equal("CY", Config(0).GetProfile().profileName);
        Run("tap keyboard q");
        Assert.Equal("ANA", Config(0).GetProfile().profileName);
        // Reloading shows that cycling changed no saved entries: the null stays in place, and CY
        // from the defaults sits after it in the save.
        SaveController.Load();
        Assert.Equal(new[] { "ANA", "BOB", null, "CY" }, SaveController.Data.playerProfileData.registeredProfiles.Select(p => p?.profileName));
    }

    [Fact]
    public void RejoinedSlotOpensOnTheNewEntryWhenEveryProfileIsTaken()
    {
        SaveProfile("ANA");
        OpenLobby();
        Join("keyboard", "enter");
        Run("tap keyboard e");
        Join("gamepad1", "buttonSouth"); // takes ANA
        Run("tap gamepad1 buttonEast", "tap keyboard q"); // leaves; the keyboard takes ANA back
        Join("gamepad1", "buttonSouth"); // the same slot, nothing free
        // The rejoined slot opens on "+" because the only profile is held by the keyboard.
        Assert.Equal(1, Banners("+"));

        // Standard error is captured around the shoulder presses so that anything the cycle writes
        // would fail the empty-string check; the original writer is put back before asserting.
        TextWriter error = Console.Error;
        var errors = new StringWriter();
        Console.SetError(errors);
        // Right shoulder then left shoulder step forward and back from the new entry while ANA is
        // taken, so the slot should end where it started.
        Run("tap gamepad1 rightShoulder", "tap gamepad1 leftShoulder");
        Console.SetError(error);
        Assert.Equal("", errors.ToString()); // stepping back onto taken profiles finds none
        Assert.Equal(1, Banners("ANA"));
        Assert.Equal(1, Banners("+"));
    }

    [Fact]
    public void NewProfileIsCreatedByTypingItsName()
    {
        SaveProfile("ANA");
        OpenLobby(p => p.censorListCSV += "\n"); // the censor text's last line ends too
        Join("keyboard", "enter");
        // E moves to the new-profile slot, the first enter opens name entry and the second submits
        // an empty name.
        Run("tap keyboard e", "tap keyboard enter", "tap keyboard enter");
        Assert.Contains("CONFIRM", Lines); // empty name refused: still editing
        Run("type ANA", "tap keyboard enter");
        Assert.Contains("CONFIRM", Lines); // name in use refused
        // Three backspaces clear the typed ANA before ZED is submitted.
        Run("tap keyboard backspace", "tap keyboard backspace", "tap keyboard backspace", "type ZED", "tap keyboard enter");
        Assert.DoesNotContain("CONFIRM", Lines);
        Assert.Equal(1, Banners("ZED"));
        Assert.Equal("ZED", Config(0).GetProfile().profileName);
    }

    [Fact]
    public void ProfileIsDeletedFromTheSave()
    {
        SaveProfile("ANA");
        SaveProfile("BOB");
        OpenLobby();
        Join("keyboard", "enter");
        // Delete asks for confirmation first; enter then removes ANA, and the player moves on to
        // the next profile, BOB.
        Run("tap keyboard delete");
        Assert.Contains("DELETE THIS PROFILE?", Lines);
        Run("tap keyboard enter");
        Assert.Equal("BOB", Config(0).GetProfile().profileName);
        // Reloading from disk shows that the deletion was written to the save, not only applied in
        // memory.
        SaveController.Load();
        Assert.Equal(new[] { "BOB" }, SaveController.Data.playerProfileData.registeredProfiles.Select(p => p.profileName));
    }

    [Fact]
    public void DeleteAllProfilesAndResetSave()
    {
        SaveProfile("ANA");
        SaveController.Data.demoVersusGamesPlayed = 2;
        SaveController.Save();
        StartAtMenu();
        // Deleting all profiles clears only the profile list; the versus-games count saved beside
        // it survives.
        Run("click settings", "wait 1", "click save data", "wait 1", "click delete all profiles");
        SaveController.Load();
        Assert.Empty(SaveController.Data.playerProfileData.registeredProfiles);
        Assert.Equal(2, SaveController.Data.demoVersusGamesPlayed);

        // BOB is saved after the first wipe so that the reset has a profile to remove.
        SaveProfile("BOB");
        Restart();
        Run("click settings", "wait 1", "click save data", "wait 1", "click reset save data");
        SaveController.Load();
        Assert.Equal(0, SaveController.Data.demoVersusGamesPlayed);
        // Backing out to the lobby and joining shows the reset removed BOB as well as the count.
        Run("click back", "wait 1", "click back", "wait 1", "click play", "wait 1", "click normal", "wait 1");
        Join("keyboard", "enter");
        Assert.Equal(1, Banners("+")); // as after deleting all profiles: BOB is gone
        Assert.Equal(0, Banners("BOB"));
    }

    [Fact]
    public void MonkeyAndHatCycleSkippingLockedHats()
    {
        var profile = SaveProfile("ANA");
        // Hat 3 is stored as the last one used, so the join starts on it; unlocking 8 lets the up
        // presses reach it.
        profile.lastUsedHatSpriteUID = 3;
        profile.UnlockHat(8);
        SaveController.Save();
        OpenLobby();
        Join("keyboard", "enter");
        // Two steps right and one left end on monkey 1.
        Run("tap keyboard rightArrow", "tap keyboard rightArrow", "tap keyboard leftArrow");
        Assert.Equal(1, Config(0).monkeySpriteUID);

        Assert.Equal(3, Config(0).hatSpriteUID);
        var hats = new int[4];
        for (int i = 0; i < 4; i++)
        {
            Run("tap keyboard upArrow");
            hats[i] = Config(0).hatSpriteUID;
        }
        Assert.Equal(new[] { 5, 6, 7, 8 }, hats); // 4 locked, 8 unlocked on the profile
        // Four down presses retrace 8, 7, 6 and 5 back to 3, skipping the locked 4 in this
        // direction too.
        Run("tap keyboard downArrow", "tap keyboard downArrow", "tap keyboard downArrow", "tap keyboard downArrow");
        Assert.Equal(3, Config(0).hatSpriteUID);
    }

    [Fact]
    public void ReadyCountsDownThenLoadsTheScene()
    {
        SaveProfile("ANA");
        SaveProfile("BOB");
        OpenLobby();
        Join("keyboard", "enter");
        Join("gamepad1", "buttonSouth");
        Run("tap gamepad1 buttonSouth", "tap keyboard escape"); // player one leaves: all are kicked
        Assert.StartsWith("panel 1: play", Screen);
        // No countdown digit is left on screen after the kick.
        Assert.DoesNotContain("3", Lines);

        Run("wait 1", "click normal", "wait 1");
        Join("keyboard", "enter");
        // Enter readies the only player; with everyone ready the countdown shows 3, then 2 a
        // second later.
        Run("tap keyboard enter");
        Assert.Contains("3", Lines);
        Run("wait 1");
        Assert.Contains("2", Lines);
        Run("tap keyboard escape", "wait 4"); // unready stops the countdown
        Assert.StartsWith("panel 2: lobby", Screen);
        Assert.DoesNotContain("1", Lines);

        // After readying again, two seconds bring the count to 1, and another 1.5 seconds load
        // ArcadeScene.
        Run("tap keyboard enter", "wait 2");
        Assert.Contains("1", Lines);
        Run("wait 1.5");
        Assert.Equal("ArcadeScene", SceneManager.GetSceneAt(0).name);
        // Unity's implicit bool on the instance is true only when it exists and has not been
        // destroyed, so this checks that the scene created a session manager.
        Assert.True(PlaySessionManager.instance);
    }

    [Fact]
    public void HowToPlayPagesShowForANewProfile()
    {
        // OLD has reached wave 3, so joining on it shows no how-to-play page.
        SaveProfile("OLD", highestWave: 3);
        OpenLobby();
        Join("keyboard", "enter");
        Assert.DoesNotContain(Lines, l => l.StartsWith("Knock enemies"));

        // A freshly named profile shows the first page; after 6 seconds the lobby has moved on to
        // the next one.
        Run("tap keyboard e", "tap keyboard enter", "type NEW", "tap keyboard enter");
        Assert.Contains(Lines, l => l.StartsWith("Knock enemies"));
        Run("wait 6");
        Assert.DoesNotContain(Lines, l => l.StartsWith("Knock enemies"));
        Assert.Contains(Lines, l => l.StartsWith("Shoot bananas"));
    }
}
