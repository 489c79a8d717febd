/*
 * Holds the ranked rows of one leaderboard, either local or global, for 1 to 4 players. Local
 * views fill themselves from the save in LoadHighscores, while global views are filled from
 * outside through AssignItems and the message methods. Rows are ranked by their order in the
 * hierarchy, so the first child item is #1.
 */
using System.Collections.Generic;
using System.Linq;
using ProtectedSaveFiles.SaveVariables;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardView : MonoBehaviour
{
    [Header("Variables")]
    [Range(1, 4)]
    public int amtOfPlayers;
    public bool isGlobal;

    protected List<HighscoreEntryItem> items;

    protected virtual void Awake()
    {
        items = GetComponentsInChildren<HighscoreEntryItem>().ToList();
    }

    public virtual void LoadHighscores(bool tryUploadToGlobal = false)
    {
        // Global boards are filled by the download coroutines, not from the save.
        if (isGlobal) return;

        List<HighscoreDataBundle.HighscoreEntryData> entries;

        // Any count other than 2, 3 or 4 falls back to the one-player list.
        switch (amtOfPlayers)
        {
            case 3:
                entries = ProtectedSaveFiles.Basic.SaveController.Data.highscoreData.localLeaderboard3P.ToList();
                break;
            case 4:
                entries = ProtectedSaveFiles.Basic.SaveController.Data.highscoreData.localLeaderboard4P.ToList();
                break;
            case 2:
                entries = ProtectedSaveFiles.Basic.SaveController.Data.highscoreData.localLeaderboard2P.ToList();
                break;
            default:
                entries = ProtectedSaveFiles.Basic.SaveController.Data.highscoreData.localLeaderboard1P.ToList();
                break;
        }

        // Rows beyond the saved entries are cleared: 10 rows and 3 entries give #1 to #3 and seven
        // blank rows.
        for (int i = 0; i < items.Count; i++)
        {
            if (i < entries.Count)
            {
                items[i].AssignTo(i + 1, entries[i]);
                // Only entries with a positive player count are offered for upload.
                if (tryUploadToGlobal && entries[i].amtOfPlayers > 0)
                {
                    GlobalHighscoreManager.instance.TryUploadCachedHighscore(entries[i]);
                }
            }
            else
            {
                items[i].Clear();
            }
        }
    }

    public void AssignItemToEntry(int index, HighscoreDataBundle.HighscoreEntryData entry)
    {
        items[index].AssignTo(index + 1, entry);
    }

    public void AssignItems(List<HighscoreDataBundle.HighscoreEntryData> entries)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (i < entries.Count)
                items[i].AssignTo(i + 1, entries[i]);
            else
                items[i].Clear();
        }
    }

    public void ClearItemsAndShowMessage(string message)
    {
        for (int i=0; i<items.Count; i++)
            items[i].ShowMessage(message);
    }

    /// <summary>
    /// Changes only the name labels and keeps sprites and scores, so it can animate loading text
    /// over rows that ClearItemsAndShowMessage has already blanked.
    /// </summary>
    public void ShowMessage(string message)
    {
        for (int i = 0; i < items.Count; i++)
            items[i].nameLabel.text = message;
    }
}
