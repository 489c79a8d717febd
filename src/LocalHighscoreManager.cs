/*
 * Writes a finished run into the matching local board in save data, then refreshes the cached
 * eligibility threshold.
 */
using System.Collections.Generic;
using System.Linq;
using ProtectedSaveFiles.Basic;
using static ProtectedSaveFiles.PlayerProfileDataBundle;
using ProtectedSaveFiles.SaveVariables;
using UnityEngine;

public class LocalHighscoreManager : HighscoreManager {

    public static LocalHighscoreManager instance;
    
    private void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    public override void RegisterHighscore(HighscoreDataBundle.HighscoreEntryData newEntry,
        PlayerConfig[] pConfigs) {

        // The board is chosen by the session's player count, not by pConfigs.Length.
        int playerCount = PlaySessionManager.instance.players.Count;
        
        if (playerCount == 1) {
            // A solo player whose existing one-player score is higher keeps the old entry and
            // nothing is written; a tie still goes through.
            if (GetHighscoreOfPlayer(pConfigs[0].GetProfile()) > newEntry.score) {
                return;
            }
        }
        
        List<HighscoreDataBundle.HighscoreEntryData> entries = new List<HighscoreDataBundle.HighscoreEntryData>(GetEntryListByPlayerCount(playerCount));

        // Removes this team's old entry first, so each team appears at most once after the insert.
        entries = GetEntryListWithoutDuplicates(entries, pConfigs);
        
        if (entries.Count < maxEntriesPerBoard) {
            entries.Add(newEntry);    
        } else {
            // On a full board the last entry, the lowest when the board is sorted, is overwritten
            // before re-sorting.
            entries[entries.Count - 1] = newEntry;
        }
        entries.Sort(new HighscoreSorter());

        switch (PlaySessionManager.instance.players.Count) {
            case 2:
                SaveController.Data.highscoreData.UpdateLeaderboard2P(entries.ToArray());
                break;
            case 3:
                SaveController.Data.highscoreData.UpdateLeaderboard3P(entries.ToArray());
                break;
            case 4:
                SaveController.Data.highscoreData.UpdateLeaderboard4P(entries.ToArray());
                break;
            default:
                SaveController.Data.highscoreData.UpdateLeaderboard1P(entries.ToArray());
                break;
        }

        // Recomputed from the updated board so the next check uses it.
        CacheHighscoreEligibilityThreshold(pConfigs);

    }

    /// <summary>
    /// Searches only the one-player board with an exact, untrimmed name match. The first match is
    /// returned, and no match gives 0.
    /// </summary>
    public int GetHighscoreOfPlayer(PlayerProfile profile) {
        var highscoreEntries = SaveController.Data.highscoreData.localLeaderboard1P
            .Where(entry => entry.displayedNames == profile.profileName).ToArray();
        
        if (highscoreEntries.Length == 0) {
            return 0;
        }

        return highscoreEntries[0].score;
    }
}
