/*
 * Calls the game's managers directly, outside scripted input, to check score mod arithmetic and
 * bundles, local highscore ordering and eligibility, a save round trip with reset, and the demo's
 * limit on versus games.
 */
using System;
using System.Linq;
using ProtectedSaveFiles;
using ProtectedSaveFiles.Basic;
using Xunit;
using Entry = ProtectedSaveFiles.SaveVariables.HighscoreDataBundle.HighscoreEntryData;
using ModType = ScoreModLibrary.ModType;

/// <summary>
/// The rules the game rests on: score mods, local highscores, the save and the demo's versus limit.
/// </summary>
public class RulesTests : GameTest
{
    private static Entry Solo(string name, int score) => new Entry("1.0.0.0", new[] { name }, score, 0, 0);

    [Fact]
    public void ScoreModsAddPointsAndBundleKeepsOnePerType()
    {
        StartAtMenu();
        var library = ScoreModLibrary.instance;
        // The Bullet mod gives 10 whatever its argument, here 999, while OneShot's ×1.25 on 100
        // yields only the added 25.
        Assert.Equal(10, library.FetchMod(ModType.Bullet).DetermineTotalPointValue(999));
        Assert.Equal(25, library.FetchMod(ModType.OneShot).DetermineTotalPointValue(100)); // x1.25 adds a quarter

        // FetchMod hands out separate instances: raising basePoints to 99 on one fetched mod
        // leaves the next fetch at 5.
        var changed = library.FetchMod(ModType.Baited);
        changed.basePoints = 99;
        Assert.Equal(5, library.FetchMod(ModType.Baited).basePoints);

        // OneShot alone is not a base mod, but Tackle is; the second Baited replaces the changed
        // one, so the bundle holds one per type with 5 points.
        var bundle = new ScoreModBundle();
        bundle.AddScoreMod(library.FetchMod(ModType.OneShot));
        Assert.False(bundle.HasBaseMod());
        bundle.AddScoreMod(library.FetchMod(ModType.Tackle));
        bundle.AddScoreMod(changed);
        bundle.AddScoreMod(library.FetchMod(ModType.Baited));
        Assert.Equal(ModType.Tackle, bundle.GetBaseMod().data.type);
        Assert.Equal(5, bundle.GetModOfType(ModType.Baited).basePoints);
        // Sorting by the library's list index orders the mods Tackle, Baited, OneShot whatever
        // order they were added in.
        bundle.mods.Sort(library.SortByListIndex);
        Assert.Equal(new[] { ModType.Tackle, ModType.Baited, ModType.OneShot }, bundle.mods.Select(m => m.data.type));
        bundle.RemoveMod(ModType.Tackle);
        Assert.False(bundle.HasModOfType(ModType.Tackle));
    }

    [Fact]
    public void LocalHighscoresSortDedupeAndSetTheThreshold()
    {
        SaveProfile("ANA");
        SaveController.Data.highscoreData.UpdateLeaderboard1P(new[] { Solo("BOB", 300), Solo("CY", 200), Solo("ANA", 50) });
        SaveController.Save();
        OpenLobby();
        Join("keyboard", "enter");
        Run("tap keyboard enter", "wait 5");
        var manager = LocalHighscoreManager.instance;
        var configs = PlayerConfigManager.instance.GetPlayerConfigs().ToArray();
        Assert.Equal(51, manager.highscoreEligibilityThreshold); // one above the team's own entry
        Assert.False(manager.IsEligibleForHighscoreEntry(40, configs));
        Assert.True(manager.IsEligibleForHighscoreEntry(60, configs));

        // 250 lifts ANA above CY, and the later 100 leaves ANA once on the board, so the threshold
        // moves to one above 250.
        manager.RegisterHighscore(Solo("ANA", 250), configs);
        manager.RegisterHighscore(Solo("ANA", 100), configs); // below the personal best: ignored
        var board = SaveController.Data.highscoreData.localLeaderboard1P;
        Assert.Equal(new[] { "BOB 300", "ANA 250", "CY 200" }, board.Select(e => e.displayedNames + " " + e.score));
        Assert.Equal(251, manager.highscoreEligibilityThreshold);
    }

    [Fact]
    public void SaveRoundTripAndReset()
    {
        var profile = SaveProfile("ANA", highestWave: 7);
        profile.UnlockHat(8);
        profile.playerStats.arcade_fastestCompletionInSeconds = 123.5;
        // Five billion is beyond the int range, so this checks a 64-bit total survives the save.
        profile.playerStats.totalPointsEarned = 5_000_000_000;
        SaveController.Data.highscoreData.UpdateLeaderboard2P(new[] { new Entry("1.0.0.0", new[] { "ANA", "BOB" }, 70, 1, 8) });
        SaveController.Data.enableVersusAtDateTime = new DateTime(2030, 1, 2, 3, 4, 5);
        SaveController.Save();
        SaveController.Data.playerProfileData.registeredProfiles.Clear(); // unsaved change, dropped by Load

        SaveController.Load();
        var loaded = SaveController.Data.playerProfileData.registeredProfiles.Single();
        Assert.Equal("ANA", loaded.profileName);
        Assert.True(loaded.HasUnlockedHat(8));
        Assert.Equal(7, loaded.GetHighestWaveReached());
        Assert.Equal(123.5, loaded.GetFastestFullRunCompletion());
        Assert.Equal(5_000_000_000, loaded.playerStats.totalPointsEarned);
        // A time never set loads as double.MaxValue, the value for no recorded demo completion.
        Assert.Equal(double.MaxValue, loaded.playerStats.arcade_fastestDemoCompletionInSeconds);
        Assert.Equal("ANA & BOB", SaveController.Data.highscoreData.localLeaderboard2P.Single().displayedNames);
        Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5), SaveController.Data.enableVersusAtDateTime);

        // ResetSaves clears both profiles and boards, as the following load shows.
        SaveController.ResetSaves();
        SaveController.Load();
        Assert.Empty(SaveController.Data.playerProfileData.registeredProfiles);
        Assert.Empty(SaveController.Data.highscoreData.localLeaderboard2P);
    }

    [Fact]
    public void DemoLimitsVersusGamesUntil18HoursPass()
    {
        StartAtMenu();
        var gm = GameManager.instance;
        // The counter is at the permitted limit, and the unlock time is now.
        SaveController.Data.demoVersusGamesPlayed = gm.permittedVersusGamesInDemo;
        SaveController.Data.enableVersusAtDateTime = DateTime.Now;
        Assert.True(gm.IsVersusGamePermitted()); // full build

        // Only the demo build applies the limit; one game below it is allowed again.
        gm.buildType = BuildType.Demo;
        Assert.False(gm.IsVersusGamePermitted());
        SaveController.Data.demoVersusGamesPlayed--;
        Assert.True(gm.IsVersusGamePermitted());

        SaveController.Data.demoVersusGamesPlayed++;
        // With the stored time set 18 hours back, the check permits versus and resets the counter
        // to 0 as a side effect.
        SaveController.Data.enableVersusAtDateTime = DateTime.Now.AddHours(-18);
        Assert.True(gm.IsVersusGamePermitted());
        Assert.Equal(0, SaveController.Data.demoVersusGamesPlayed);
    }
}
