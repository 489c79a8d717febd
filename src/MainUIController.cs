/*
 * Runs the main menu as a singleton that switches between indexed overlay panels, checks once for
 * a newer build, sets the game mode and starts the game. Panel changes go through _SetActivePanel,
 * which hides each active overlay and shows the chosen one; GoForwardToPanel also records where it
 * came from so the back event can return there. On enable it shows the update-check panel (7) or
 * the first panel (0), and the check then moves on to the update notice (9) or panel 0. Listeners
 * added in Awake and OnEnable are removed in OnDestroy and OnDisable respectively.
 */
using System.Collections;
using ProtectedSaveFiles;
using ProtectedSaveFiles.Basic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainUIController : MonoBehaviour
{
    public static MainUIController instance;
    private GameManager gm;

    public MenuOverlay[] panels;
    public bool pauseGameWhenOpened;
    public int emptyOverlayIndex;

    public EventSystem eventSystem;
    private int previousPanelIndex;
    private int currentPanelIndex;

    public TMP_Text gameModeLabel;

    [Header("Update check variables")] public TMP_Text fetchingBuildVersionLabel;

    public TMP_Text updateDescriptionLabel;
    public TMP_Text updateAvailableLabel;

    private void Awake()
    {
        // Only the first instance keeps itself and its listener; any later one destroys its own
        // object.
        if (instance == null)
        {
            instance = this;

            gm = FindObjectOfType<GameManager>();

            EventManager.AddListener(EventType.OnMenuSceneLoaded, ToggleUpdateAvailableLabel);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void RefreshEventSystem()
    {
        StartCoroutine(_RefreshEventSystem());
    }

    private IEnumerator _RefreshEventSystem()
    {
        // The event system is off for 0.25 s, so no UI input is processed during that gap.
        eventSystem.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.25f);
        eventSystem.gameObject.SetActive(true);
    }

    public void GoForwardToPanel(int index)
    {
        // Only forward moves record the previous panel. After 0→3→5, back returns to 3, and a
        // second back goes to 3 again.
        previousPanelIndex = currentPanelIndex;

        _SetActivePanel(index, true);
    }

    public void GoBackToPanel(int index)
    {
        _SetActivePanel(index, false);
    }

    public void StartGame()
    {
        // The empty overlay hides the menu panels, and the game starts after one second.
        _SetActivePanel(emptyOverlayIndex, false);

        StartCoroutine(_StartGame());
    }

    private IEnumerator _StartGame()
    {
        yield return new WaitForSeconds(1.0f);

        gm.StartGame();
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void ResetSaveData()
    {
        SaveController.ResetSaves();
        ProfileManager.instance.ClearProfiles();
    }

    public void DeleteAllProfiles()
    {
        ProfileManager.instance.ClearProfiles();
        // Replaces the saved profile bundle with a new one and writes the save immediately.
        SaveController.Data.playerProfileData = new PlayerProfileDataBundle();
        SaveController.Save();
    }

    private void _SetActivePanel(int indexOfNewActivePanel, bool slideForward)
    {
        currentPanelIndex = indexOfNewActivePanel;

        for (var i = 0; i < panels.Length; i++)
        {
            var isThePanelNew = i == indexOfNewActivePanel;

            var overlay = panels[i];

            // An overlay that is already active disappears first, so choosing the current panel
            // replays its appear animation.
            if (overlay)
                if (overlay.isCurrentlyActive)
                    overlay.Disappear(slideForward);

            if (isThePanelNew)
            {
                overlay.Appear(slideForward);
            }
        }
    }

    private void OnEnable()
    {
        RefreshEventSystem();
        PlayerConfigManager.instance.ResetConfigs();

        // The listener is added on each enable and removed in OnDisable, so repeated enables don't
        // stack listeners.
        EventManager.AddListener(EventType.OnMenuBack, ReturnToPreviousPanel);

        // The update panel appears only while no update check has been recorded; otherwise the
        // menu opens at panel 0.
        if (!GameManager.instance.HasCheckedForUpdates())
        {
            GoForwardToPanel(7);
            StartCoroutine(CheckForUpdates());
        }
        else
        {
            GoForwardToPanel(0);
        }
    }

    private IEnumerator CheckForUpdates()
    {
        var gm = GameManager.instance;

        gm.FetchMostRecentBuildVersion();

        fetchingBuildVersionLabel.text = "Checking for updates";

        // Polls every 0.5 s for at most 20 rounds, about 10 s, adding a dot each round. If the
        // fetch is still running after that, the success check below decides.
        var patience = 20;

        var periods = "";
        while (gm.IsFetchingBuildVersion() && patience > 0)
        {
            patience--;
            periods += ".";

            fetchingBuildVersionLabel.text = "Checking for updates" + periods;

            yield return new WaitForSeconds(0.5f);
        }

        if (gm.HasFetchingSucceeded())
        {
            // Any difference in the version strings counts, even one only in the fourth part; the
            // parsing below decides which notice to show.
            var hasUpdates = gm.fetchedBuildVersion != gm.buildVersion;

            updateAvailableLabel.gameObject.SetActive(hasUpdates);

            if (hasUpdates)
            {
                var fetchedMajor = 0;
                var fetchedMinor = 0;
                var fetchedPatch = 0;
                var fetchedExperimental = 0;

                var currentMajor = 0;
                var currentMinor = 0;
                var currentPatch = 0;
                var currentExperimental = 0;

                // Each version needs at least four dot-separated parts, and a part that isn't an
                // integer parses as 0.
                int.TryParse(gm.fetchedBuildVersion.Split('.')[0], out fetchedMajor);
                int.TryParse(gm.fetchedBuildVersion.Split('.')[1], out fetchedMinor);
                int.TryParse(gm.fetchedBuildVersion.Split('.')[2], out fetchedPatch);
                int.TryParse(gm.fetchedBuildVersion.Split('.')[3], out fetchedExperimental);

                int.TryParse(gm.buildVersion.Split('.')[0], out currentMajor);
                int.TryParse(gm.buildVersion.Split('.')[1], out currentMinor);
                int.TryParse(gm.buildVersion.Split('.')[2], out currentPatch);
                int.TryParse(gm.buildVersion.Split('.')[3], out currentExperimental);

                // major or minor is different, assume there is a major update
                if (fetchedMajor != currentMajor || fetchedMinor != currentMinor)
                {
                    GoForwardToPanel(9);

                    updateDescriptionLabel.text =
                        "Funny Monkey Game got a <color=#FFCD00><size=32>MAJOR</size> update</color>, bringing it to version <color=#F4A6FF><size=32>" +
                        gm.fetchedBuildVersion + "</size></color>! You're now on v" + gm.buildVersion +
                        ".\n\nWith big updates come big new features, so be sure to download the latest version!";
                }
                else
                {
                    if (fetchedPatch != currentPatch)
                    {
                        // not major
                        GoForwardToPanel(9);

                        updateDescriptionLabel.text = "Funny Monkey Game got updated to <color=#FFCD00>v" +
                                                      gm.fetchedBuildVersion + "</color> since you last played! You're now on v" +
                                                      gm.buildVersion +
                                                      ".\n\nBe sure to download the latest version for bugfixes and new content, or check out the patch notes on the <color=#00FF99>FMG Discord</color> to see what's new!";
                    }
                    else
                    {
                        // not major, probably just experimental
                        GoForwardToPanel(0);
                    }
                }
            }
            else
            {
                GoForwardToPanel(0);
            }
        }
        else
        {
            // The failure message stays for 1.5 s before the menu opens at panel 0.
            fetchingBuildVersionLabel.text = "Failed to check for updates :(";

            yield return new WaitForSeconds(1.5f);
            GoForwardToPanel(0);
        }
    }

    private void OnDisable()
    {
        EventManager.RemoveListener(EventType.OnMenuBack, ReturnToPreviousPanel);
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public void ReturnToPreviousPanel()
    {
        _SetActivePanel(previousPanelIndex, false);
    }

    public GameMode GetGameMode()
    {
        return gm.gameMode;
    }

    public void SetGameModeToArcade()
    {
        // The Coop mode is labelled NORMAL in the menu.
        gm.SetGameMode(GameMode.Coop);
        gameModeLabel.text = "NORMAL";
    }

    public void SetGameModeToVersus()
    {
        gm.SetGameMode(GameMode.Versus);
        gameModeLabel.text = "VERSUS";
    }

    private void ToggleUpdateAvailableLabel()
    {
        // This is the same condition that shows the label after a check, reapplied whenever the
        // menu scene loads.
        updateAvailableLabel.gameObject.SetActive(GameManager.instance.HasFetchingSucceeded() &&
            GameManager.instance.fetchedBuildVersion != GameManager.instance.buildVersion);
    }

    public void OnBack()
    {
        var overlayIndex = panels[currentPanelIndex].overlayIndexOnBack;
        // A negative overlayIndexOnBack means the panel has no back target, so Back does nothing.
        if (overlayIndex > -1)
            GoBackToPanel(overlayIndex);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener(EventType.OnMenuSceneLoaded, ToggleUpdateAvailableLabel);
    }
}
