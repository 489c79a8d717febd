/*
 * Drives the menu's highscore window, where each tab shows one LeaderboardView. Opening the window
 * reloads the save and shows tab 0. Each tab change hides every view and lets the chosen view load
 * its scores. For tab indexes 4 and up, it also starts a coroutine that downloads the matching
 * global board and polls until the download ends. A local view asks to upload its cached scores
 * only the first time it is shown after each opening, and uploadAttemptedViews tracks which views
 * have done so.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ProtectedSaveFiles.SaveVariables;

public class HighscoreOverlay : MenuOverlay
{
    private LeaderboardView[] leaderboardViews;
    private LeaderboardView activeLeaderboard;
    private HighscoreOverlayController controller;
    private WindowTabber windowTabber;

    private readonly List<LeaderboardView> uploadAttemptedViews = new List<LeaderboardView>();

    protected override void Awake()
    {
        base.Awake();
        // Passing true includes inactive children, which matters because SetActiveLeaderboard
        // leaves all views but one inactive.
        leaderboardViews = GetComponentsInChildren<LeaderboardView>(true);
        controller = GetComponentInChildren<HighscoreOverlayController>();
        windowTabber = GetComponentInChildren<WindowTabber>();

        // The listener stays for the object's whole lifetime and is removed in OnDestroy.
        EventManager<int>.AddListener(EventType.OnWindowTabChanged, OnTabChanged);
    }

    public override void Appear(bool slideForward)
    {
        base.Appear(slideForward);
        ProtectedSaveFiles.Basic.SaveController.Load();
        uploadAttemptedViews.Clear();
        OnTabChanged(0);
    }

    IEnumerator _LoadGlobalLeaderboards(int amtOfPlayers)
    {
        LeaderboardView lbView = leaderboardViews.FirstOrDefault(lbv => lbv.isGlobal && lbv.amtOfPlayers == amtOfPlayers);
        if (lbView != null)
        {
            // A download that is already running is not restarted; the loop below waits on it
            // instead.
            if (GlobalHighscoreManager.instance.IsNotAlreadyDownloading())
            {
                GlobalHighscoreManager.instance.DownloadHighscores(lbView.amtOfPlayers);
                lbView.ClearItemsAndShowMessage("(Loading...)");
            }

            // Polling every 0.5 s for at most 20 rounds caps the wait at about 10 s. Each round
            // adds a period, so "(Loading...)" becomes "(Loading.)", then "(Loading..)".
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
                var entries = GetDownloadedEntries(lbView.amtOfPlayers);
                if (entries != null && entries.Count > 0)
                {
                    lbView.AssignItems(entries);
                }
                else
                {
                    lbView.ClearItemsAndShowMessage("---");
                }
            }
            else
            {
                string message = "---";
                // Only an explicit DownloadFailed state shows the error text; any other
                // unsuccessful state shows dashes.
                if (GlobalHighscoreManager.instance.downloadProgress == GlobalHighscoreManager.DownloadProgress.DownloadFailed)
                    message = "(Could not download)";

                lbView.ClearItemsAndShowMessage(message);
            }
        }
    }

    List<HighscoreDataBundle.HighscoreEntryData> GetDownloadedEntries(int amtOfPlayers)
    {
        return GlobalHighscoreManager.instance.GetDownloadedHighscoreEntries(amtOfPlayers);
    }

    void SetActiveLeaderboard(LeaderboardView leaderboard)
    {
        foreach (var leaderboardView in leaderboardViews)
            leaderboardView.gameObject.SetActive(false);
        activeLeaderboard = leaderboard;
        activeLeaderboard.gameObject.SetActive(true);
        var tryUploadToGlobal = false;
        if (!activeLeaderboard.isGlobal && !uploadAttemptedViews.Contains(activeLeaderboard))
        {
            tryUploadToGlobal = true;
            uploadAttemptedViews.Add(activeLeaderboard);
        }
        activeLeaderboard.LoadHighscores(tryUploadToGlobal);
    }

    public void OnTabChanged(int tabIndex)
    {
        // Tab events that arrive while the overlay is hidden are ignored, because StartCoroutine
        // cannot run on an inactive object.
        if (!gameObject.activeSelf || !gameObject.activeInHierarchy) return;

        // The tab index picks the view by child order, so the tab order and the view hierarchy
        // must line up.
        SetActiveLeaderboard(leaderboardViews[tabIndex]);

        // Tab 4 loads the 1-player global board, tab 5 the 2-player board, and so on up to tab 7
        // for 4 players.
        if (tabIndex >= 4)
            StartCoroutine(_LoadGlobalLeaderboards(tabIndex-3));
    }

    private void OnDestroy()
    {
        EventManager<int>.RemoveListener(EventType.OnWindowTabChanged, OnTabChanged);
    }
}
