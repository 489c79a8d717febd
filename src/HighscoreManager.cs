/*
 * Shared rules for local leaderboards kept in save data, with one board for each player count.
 * Boards are read as copies through GetEntryListByPlayerCount. A team is matched to an entry by
 * comparing the set of its profile names with the entry's comma- or ampersand-separated names,
 * ignoring order. The eligibility check, the cached eligibility threshold and the duplicate
 * removal used when a subclass registers a score all rest on that match.
 */
using System.Collections.Generic;
using System.Linq;
using ProtectedSaveFiles.Basic;
using ProtectedSaveFiles.SaveVariables;
using UnityEngine;

public abstract class HighscoreManager : MonoBehaviour
{
    public abstract void RegisterHighscore(HighscoreDataBundle.HighscoreEntryData newEntry, PlayerConfig[] pConfigs);
    
    public int maxEntriesPerBoard = 10;

    public int highscoreEligibilityThreshold { get; private set; }

    protected virtual void Start() {
        // Loads save data before any board is read from SaveController.Data.
        SaveController.Load();
    }

    /// <summary>
    /// An empty board accepts any score. Otherwise the score must not be below this team's own
    /// entry and must beat the last entry strictly, which assumes the board is stored highest
    /// first; for example, a last entry of 40 rejects a score of 40.
    /// </summary>
    public bool IsEligibleForHighscoreEntry(int score, params PlayerConfig[] playerConfigs) {
        List<HighscoreDataBundle.HighscoreEntryData> entryList = GetEntryListByPlayerCount(playerConfigs.Length);
        bool isEligible = entryList.Count == 0 || 
                          (IsHighestPersonalScore(score, playerConfigs) && 
                           score > entryList.Last().score);
        return isEligible;
    }

    private bool IsHighestPersonalScore(int score, params PlayerConfig[] playerConfigs) {
        List<HighscoreDataBundle.HighscoreEntryData> entryList =
            GetEntryListByPlayerCount(playerConfigs.Length);
        foreach (HighscoreDataBundle.HighscoreEntryData entry in entryList) {
            if (HasIdenticalPlayerList(entry, playerConfigs)) {
                if (score < entry.score) {
                    return false;
                }
            }
        }

        return true;
    }

    public bool HasIdenticalPlayerList(HighscoreDataBundle.HighscoreEntryData entry, PlayerConfig[] playerConfigs) {
        if (string.IsNullOrEmpty(entry.displayedNames)) {
            return false;
        }
        string[] splitUpEntryNames = entry.displayedNames.Split(',','&');
        var trimmedUpEntryNames = new string[splitUpEntryNames.Length];
        var cachedPlayerNames = new string[playerConfigs.Length];
        // Different counts can never match, and this check also keeps the loop below within both
        // arrays.
        if (trimmedUpEntryNames.Length != cachedPlayerNames.Length) {
            return false;
        }
        for (int i = 0; i < playerConfigs.Length; i++) {
            trimmedUpEntryNames[i] = splitUpEntryNames[i].Trim();
            cachedPlayerNames[i] = playerConfigs[i].GetProfile().profileName;
        }
        // The set comparison ignores order, so "Bob, Ann" matches players Ann and Bob. Only entry
        // names are trimmed; profile names are compared as they are.
        HashSet<string> trimmedUpEntryNameSet = new HashSet<string>(trimmedUpEntryNames);
        return trimmedUpEntryNameSet.SetEquals(cachedPlayerNames);
    }

    protected List<HighscoreDataBundle.HighscoreEntryData> GetEntryListByPlayerCount(int playerCount) {
        // ToList returns a new list, so changes to the result do not touch save data.
        return playerCount switch {
            2 => SaveController.Data.highscoreData.localLeaderboard2P.ToList(),
            3 => SaveController.Data.highscoreData.localLeaderboard3P.ToList(),
            4 => SaveController.Data.highscoreData.localLeaderboard4P.ToList(),
            _ => SaveController.Data.highscoreData.localLeaderboard1P.ToList(),
        };
    }

    protected List<HighscoreDataBundle.HighscoreEntryData> GetEntryListWithoutDuplicates(List<HighscoreDataBundle.HighscoreEntryData> entries, PlayerConfig[] playerConfigs) {
        List<HighscoreDataBundle.HighscoreEntryData> newList = new List<HighscoreDataBundle.HighscoreEntryData>(entries);
        // Iterates the original list while removing from the copy, so the collection being
        // enumerated is never changed.
        foreach (HighscoreDataBundle.HighscoreEntryData entry in entries) {
            if (HasIdenticalPlayerList(entry, playerConfigs)) {
                newList.Remove(entry);
            }
        }

        return newList;
    }

    public HighscoreDataBundle.HighscoreEntryData GetNewEntryData(PlayerConfig[] playerConfigs) {
        // The MVP's monkey and hat represent the whole team on the board.
        var cachedCoopMvpIndex = CoopScoreManager.instance.GetMVPIndex();
        PlayerConfig pConfig = playerConfigs[cachedCoopMvpIndex];
        
        HighscoreDataBundle.HighscoreEntryData newEntry = new HighscoreDataBundle.HighscoreEntryData(
            GameManager.instance.buildVersion,
            GetPlayerNamesToStringArray(playerConfigs),
            0, //default score for now; this field must be set post-instantiation
            pConfig.monkeySpriteUID,
            pConfig.hatSpriteUID
        );
        return newEntry;
    }

    protected string[] GetPlayerNamesToStringArray(PlayerConfig[] pConfigs) {
        return pConfigs.Select(config => config.GetProfile().profileName).ToArray();
    }

    /// <summary>
    /// With a matching entry, the threshold is that entry's score plus one, and the last match
    /// wins. Without one, it is one above the lowest score on the board: scores 50, 30 and 20 give
    /// 21, and an empty board gives 10000.
    /// </summary>
    public void CacheHighscoreEligibilityThreshold(PlayerConfig[] pConfigs) {
        highscoreEligibilityThreshold = -1;
        List<HighscoreDataBundle.HighscoreEntryData> entryList = GetEntryListByPlayerCount(pConfigs.Length);
        foreach (HighscoreDataBundle.HighscoreEntryData entry in entryList) {
            if (HasIdenticalPlayerList(entry, pConfigs)) {
                highscoreEligibilityThreshold = entry.score + 1;
            }
        }

        if (highscoreEligibilityThreshold == -1) {
            int simplifiedThreshold = 9999;
            foreach (HighscoreDataBundle.HighscoreEntryData entry in entryList) {
                if (entry.score < simplifiedThreshold) {
                    simplifiedThreshold = entry.score;
                }
            }

            highscoreEligibilityThreshold = simplifiedThreshold + 1;
        }
        
    }
    /// <summary>
    /// Sorts the highest score first; equal scores compare as 0, and List.Sort may reorder them.
    /// </summary>
    protected class HighscoreSorter : IComparer<HighscoreDataBundle.HighscoreEntryData> {
        public int Compare(HighscoreDataBundle.HighscoreEntryData a, HighscoreDataBundle.HighscoreEntryData b) {
            if (a.score > b.score) {
                return -1;
            }else if (a.score < b.score) {
                return 1;
            }

            return 0;
        }
    }
}
