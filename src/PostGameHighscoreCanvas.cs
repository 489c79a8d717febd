/*
 * Runs the end-of-game leaderboard. It fills the local board for the session's player count from
 * the save and the global board from a download, chooses which board to show, records a qualifying
 * team score, and adds a "climbing" row that moves up as UpdateClimbingItem receives rising shown
 * scores. OnShow must run before the climbing methods, because it sets dynamicLeaderboardView,
 * which climbingItem, CreateClimbingItem, UpdateClimbingItem and RemoveEntryFromItemList all read.
 * In a live build, each global board lookup and download uses the four-player board whatever the
 * team size.
 */
using ProtectedSaveFiles.SaveVariables;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PostGameHighscoreCanvas : MonoBehaviour
{
    private DynamicLeaderboardView[] leaderboards;
    private DynamicLeaderboardView dynamicLeaderboardView;
    private DynamicHighscoreEntryItem climbingItem { get { return dynamicLeaderboardView.climbingItem; } }
    /// <summary>
    /// The climbing row's position in the current view, where 0 is the top.
    /// </summary>
    private int climbingItemCurrentIndex;

    public ScrollRect scrollRect;
    public RectTransform contentPanel;

    private int oldHighscore;
    /// <summary>
    /// The team's existing row on the shown board, if it has one. OnShow sets it, and
    /// RemoveEntryFromItemList uses it to keep only the better of the old and new rows.
    /// </summary>
    private DynamicHighscoreEntryItem oldEntryItem;
    private DynamicHighscoreEntryItem itemToSnapTo;

    public TMP_Text canvasTitleLabel;
    public Color globalColour;
    public Color localColour;

    public Image spinningWheelThingy;

    private void Awake()
    {
        // Without includeInactive, only the boards that are active when Awake runs are collected.
        leaderboards = GetComponentsInChildren<DynamicLeaderboardView>();

        EventManager.AddListener(EventType.OnEntryItemRemoved, SnapToItemAtEnd);
    }

    public void LoadHighscores()
    {
        foreach (var leaderboardView in leaderboards)
            leaderboardView.ResetItems();

        // We always load local scores first since we're fetching them from local storage, which is faster
        LoadLocalLeaderboards(PlaySessionManager.instance.players.Count);

        // We then load the global scores, which is much slower since we need to fetch from our database servers
        StartCoroutine(_LoadGlobalLeaderboards(PlaySessionManager.instance.players.Count));
    }

    private void LoadLocalLeaderboards(int amtOfPlayers)
    {
        ProtectedSaveFiles.Basic.SaveController.Load();
        // Local boards follow the real player count, also in a live build (whose global board is
        // the four-player one), as OnShow and the local save do.
        LeaderboardView lbView = leaderboards.FirstOrDefault(lbv => !lbv.isGlobal && lbv.amtOfPlayers == amtOfPlayers);
        if (lbView != null)
        {
            List<HighscoreDataBundle.HighscoreEntryData> entries = null;

            // A count outside 1-4 leaves entries null, and nothing is assigned.
            switch (amtOfPlayers)
            {
                case 1:
                    entries = ProtectedSaveFiles.Basic.SaveController.Data.highscoreData.localLeaderboard1P.ToList();
                    break;
                case 2:
                    entries = ProtectedSaveFiles.Basic.SaveController.Data.highscoreData.localLeaderboard2P.ToList();
                    break;
                case 3:
                    entries = ProtectedSaveFiles.Basic.SaveController.Data.highscoreData.localLeaderboard3P.ToList();
                    break;
                case 4:
                    entries = ProtectedSaveFiles.Basic.SaveController.Data.highscoreData.localLeaderboard4P.ToList();
                    break;
            }

            if (entries != null && entries.Count > 0)
            {
                lbView.AssignItems(entries);
            }
        }
    }
    IEnumerator _LoadGlobalLeaderboards(int amtOfPlayers)
    {
        // For example, a 2-player session in a live build shows and downloads the 4-player global
        // board; other builds use the 2-player board.
        LeaderboardView lbView = leaderboards.FirstOrDefault(lbv => lbv.isGlobal && lbv.amtOfPlayers == (GameManager.instance.IsLiveBuild() ? 4 : amtOfPlayers));
        if (lbView != null)
        {
            // A download that is already running is left alone and waited on below.
            if (GlobalHighscoreManager.instance.IsNotAlreadyDownloading())
            {
                GlobalHighscoreManager.instance.DownloadHighscores(GameManager.instance.IsLiveBuild() ? 4 : lbView.amtOfPlayers);
                lbView.ClearItemsAndShowMessage("(Loading...)");
            }

            // Up to 20 polls 0.5 s apart, about 10 s in all, with one more period added each time.
            var patience = 20;

            string periods = "";
            while (GlobalHighscoreManager.instance.IsDownloadInProgress() && patience > 0)
            {
                patience--;
                periods += ".";
                lbView.ShowMessage("(Loading" + periods + ")");
                yield return new WaitForSeconds(0.5f);
            }

            if (GlobalHighscoreManager.instance.HasDownloadSucceeded())
            {
                var entries = GlobalHighscoreManager.instance.GetDownloadedHighscoreEntries(GameManager.instance.IsLiveBuild() ? 4 : lbView.amtOfPlayers);
                if (entries != null && entries.Count > 0)
                {
                    lbView.AssignItems(entries);
                }
            }
            else
            {
                string message = "---";
                // Only DownloadFailed shows the error text; other unsuccessful states show dashes.
                if (GlobalHighscoreManager.instance.downloadProgress == GlobalHighscoreManager.DownloadProgress.DownloadFailed)
                    message = "(Could not download)";
                
                lbView.ClearItemsAndShowMessage(message);
            }
        }
    }

    private void ShowUpdatedLeaderboard(DynamicLeaderboardView lbvToShow)
    {
        // All boards are hidden first, so a null argument leaves none of them visible.
        foreach (var leaderboardView in leaderboards)
            leaderboardView.gameObject.SetActive(false);

        if (lbvToShow != null)
        {
            lbvToShow.gameObject.SetActive(true);
            lbvToShow.LoadHighscores();

            // The title and the spinning wheel follow the board type, and the wheel shows only on
            // the global board.
            canvasTitleLabel.text = lbvToShow.isGlobal ? "Global Highscores" : "Local Highscores";
            spinningWheelThingy.gameObject.SetActive(lbvToShow.isGlobal);
        }
    }

    public void CreateClimbingItem(PlayerConfig[] pConfigs)
    {
        var totalScore = CoopScoreManager.instance.GetTotalScore();
        // A climbing row is made only when the view's IsScoreSufficient accepts the total.
        if (dynamicLeaderboardView.IsScoreSufficient(totalScore))
        {
            var newEntryData = LocalHighscoreManager.instance.GetNewEntryData(pConfigs);

            climbingItem.gameObject.SetActive(true);
            // A rank of -1 leaves the rank label blank and, once names are present, gives the
            // neutral face.
            climbingItem.AssignTo(-1, newEntryData);
            climbingItem.SetAsClimbingItem();
            climbingItem.Highlight(true);
            dynamicLeaderboardView.RegisterClimbingItem(climbingItem);
            // The new row is placed by this sort, and its index is read only afterwards.
            dynamicLeaderboardView.SortContainers();

            climbingItemCurrentIndex = dynamicLeaderboardView.GetClimbingItemIndex();
        }
    }

    public void UpdateClimbingItem(int shownScore)
    {
        // The entry data carries the shown score as well as the label does.
        climbingItem.entry.score = shownScore;
        climbingItem.scoreLabel.text = shownScore.ToString();

        // At index 0 the row is already on top and nothing is compared. Otherwise the board
        // re-sorts only when the shown score beats the next row's score.
        if (climbingItemCurrentIndex > 0 && dynamicLeaderboardView.GetEntryDataFromNextItem().score < shownScore)
        {
            dynamicLeaderboardView.SortContainers();
            climbingItemCurrentIndex = dynamicLeaderboardView.GetClimbingItemIndex();
            // The pitch rises as the row climbs, using 2 − 0.05 × index: index 9 gives 1.55 and
            // index 0 gives 2.0.
            GlobalSfxPlayer.instance.PlayPitched(GlobalSfxPlayer.SFX.LeaderboardClimb, 2f - climbingItemCurrentIndex * 0.05f);
        }
    }

    private void SnapScrollRectToClimbingItem(HighscoreEntryItem targetItem)
    {
        if (!targetItem) return;

        Canvas.ForceUpdateCanvases();

        contentPanel.anchoredPosition = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - (Vector2)scrollRect.transform.InverseTransformPoint(targetItem.transform.position);

        contentPanel.anchoredPosition = new Vector2(0, contentPanel.position.y - 360f);
    }

    public void RemoveEntryFromItemList(PlayerConfig[] pConfigs)
    {
        // Nothing is removed when the current view has no climbing row.
        if (climbingItem != null)
        {
            DynamicHighscoreEntryItem itemToRemove;
            // With cheats on, the new row is the one removed, matching OnShow, which registers
            // nothing then.
            if (PlaySessionManager.instance.AreCheatsEnabled())
            {
                itemToRemove = climbingItem;
            }
            else if (oldEntryItem)
            {
                // The team's old and new rows compete. With an old score of 1200, a total of 1500
                // removes the old row, while a total of 1200 or less removes the new one.
                if (CoopScoreManager.instance.GetTotalScore() > oldEntryItem.entry.score)
                {
                    itemToRemove = oldEntryItem;
                    itemToSnapTo = climbingItem;
                }
                else
                {
                    itemToRemove = dynamicLeaderboardView.climbingItem;
                    itemToSnapTo = oldEntryItem;
                }
            }
            else
            {
                // Without an old row, the row now at the end of the board is dropped.
                itemToRemove = dynamicLeaderboardView.GetLastItem();
            }

            dynamicLeaderboardView.RemoveItem(itemToRemove, false);
        }
    }

    private void SnapToItemAtEnd()
    {
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener(EventType.OnEntryItemRemoved, SnapToItemAtEnd);
    }

    public void OnShow(PlayerConfig[] pConfigs)
    {
        var totalScore = CoopScoreManager.instance.GetTotalScore();
        var localLeaderboard = leaderboards.FirstOrDefault(lb => lb.amtOfPlayers == pConfigs.Length && !lb.isGlobal);
        var globalLeaderboard = leaderboards.FirstOrDefault(lb => lb.amtOfPlayers == (GameManager.instance.IsLiveBuild() ? 4 : pConfigs.Length) && lb.isGlobal);

        var localOldEntryItem = localLeaderboard.TryGetCorrespondingItem(pConfigs);
        var globalOldEntryItem = globalLeaderboard.TryGetCorrespondingItem(pConfigs);

        if (!localOldEntryItem) Debug.Log("uh oh");

        var currentLocalScores = localLeaderboard.GetEntries();
        var currentGlobalScores = GlobalHighscoreManager.instance.GetDownloadedHighscoreEntries(GameManager.instance.IsLiveBuild() ? 4 : pConfigs.Length);

        // Global qualification needs a non-empty download, then either a total above the last
        // downloaded score or fewer than 10 entries. With 7 entries any total qualifies; with 10
        // entries whose last is 500, the total must be at least 501.
        var isScoreHigherThanGlobalScores = (currentGlobalScores != null && currentGlobalScores.Count > 0 && (totalScore > currentGlobalScores.Last().score || currentGlobalScores.Count < 10));

        // This needs a non-empty local board, because GetLastItem() is null on an empty one. A
        // team that already has a local entry must beat its own score.
        bool isScoreHigherThanLocalScores = (localOldEntryItem == null || totalScore > localOldEntryItem.entry.score) && (totalScore > localLeaderboard.GetLastItem().entry.score || currentLocalScores.Count < 10);

        var updateGlobal = isScoreHigherThanGlobalScores;
        // A qualifying global score shows the global board and uses the team's global row as the
        // old entry; otherwise the local board and local row are used.
        var preUpdateLBV = updateGlobal ? globalLeaderboard : localLeaderboard;
        oldEntryItem = updateGlobal ? globalOldEntryItem : localOldEntryItem;

        if (oldEntryItem)
            oldEntryItem.Highlight(true);

        dynamicLeaderboardView = preUpdateLBV;
        ShowUpdatedLeaderboard(dynamicLeaderboardView);

        // Cheats block saving. A global qualifier is also saved locally, because the local
        // RegisterHighscore call runs in both cases.
        if ((isScoreHigherThanGlobalScores || isScoreHigherThanLocalScores) && !PlaySessionManager.instance.AreCheatsEnabled())
        {
            var newEntryData = LocalHighscoreManager.instance.GetNewEntryData(pConfigs);
            newEntryData.score = totalScore;

            LocalHighscoreManager.instance.RegisterHighscore(newEntryData, pConfigs);

            if (isScoreHigherThanGlobalScores)
            {
                if (GameManager.instance.IsLiveBuild())
                {
                    GlobalHighscoreManager.instance.RegisterHighscoreForLiveBuild(newEntryData, pConfigs);
                }
                else
                {
                    GlobalHighscoreManager.instance.RegisterHighscore(newEntryData, pConfigs);
                }
            }
        }

        // Runs whether or not a score was saved, since CreateClimbingItem applies its own
        // IsScoreSufficient check.
        CreateClimbingItem(pConfigs);
    }
}
