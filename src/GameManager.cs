using ProtectedSaveFiles.Basic;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [HideInInspector] public PlaySessionManager psManager;
    [HideInInspector] public MusicPlayer musicPlayer;
    [Header("Components")]
    public GlobalSettingsManager gsManager;
    public GlobalSfxPlayer globalSfxPlayer;
    private LocalHighscoreManager localHighscoreManager;

    [TextArea]
    [Tooltip("BuildID format: VERSION.SUB_VERSION.DATE.BUILDNO")]
    public string buildVersion;

    [Header("Build variables")]
    public BuildType buildType;
    public int permittedVersusGamesInDemo;
    public string buildVersionURL = "https://raw.githubusercontent.com/velvelin/fmg-build-version/main/build-no.txt";

    public string fetchedBuildVersion { get; private set; } // the fetched one located in the remote repository
    private bool isFetchingBuildVersion = false; // so this is false and thus considered finished when the fetch has failed
    private bool hasCheckedForUpdates = false;

    // Colours
    public Color goodColour;
    public Color greatColour;
    public Color awesomeColour;

    public GameMode gameMode { get; private set; }

    /// <summary>
    /// A duplicate manager destroys its whole GameObject, child components included. The first
    /// instance keeps the references.
    /// </summary>
    private void Awake()
    {
        // Make this the singleton

        if (instance == null)
        {
            // If there is not already an instance of GameManager, set it to this.
            instance = this;

            musicPlayer = GetComponentInChildren<MusicPlayer>();
            gsManager = GetComponentInChildren<GlobalSettingsManager>();
            globalSfxPlayer = GetComponentInChildren<GlobalSfxPlayer>();
            localHighscoreManager = GetComponentInChildren<LocalHighscoreManager>();
        }
        else
        {
            //If instance already exists:
            //Destroy this, this enforces our singleton pattern so there can only be one instance of GameManager.
            Destroy(gameObject);
        }
    }


    public void StartGame()
    {
        // Notify all subscribers that the game starts.
        EventManager.Invoke(EventType.OnGameStart);

        if (gameMode == GameMode.Coop)
        {
            MySceneManager.instance.LoadScene("ArcadeScene");
        }
        else if (gameMode == GameMode.Versus)
        {
            MySceneManager.instance.LoadScene("VersusScene");
        }
    }

    public void OnReturnToMainMenu()
    {
        //   currently doesn't do anything!!
    }

    public void SetGameMode(GameMode gm)
    {
        gameMode = gm;
    }

    public bool IsDemoBuild()
    {
        return buildType == BuildType.Demo;
    }

     public bool IsLiveBuild()
    {
        return buildType == BuildType.Live;
    }

    /// <summary>
    /// The demo counter resets once 18 hours have passed since enableVersusAtDateTime. Full builds
    /// are always permitted.
    /// </summary>
    public bool IsVersusGamePermitted()
    {
        // Check if the demo has reset
        if (DateTime.Now >= SaveController.Data.enableVersusAtDateTime.AddHours(18))
            SaveController.Data.demoVersusGamesPlayed = 0;

        return !IsDemoBuild() 
            || (IsDemoBuild() && SaveController.Data.demoVersusGamesPlayed < permittedVersusGamesInDemo);
    }

    public int GetMinutesUntilNextVersusModeUnlock()
    {
        // Rounded up, so 30 s left reports 1 minute. The result is zero or negative once the time
        // has passed.
        return (int)Math.Ceiling((SaveController.Data.enableVersusAtDateTime - DateTime.Now).TotalMinutes);
    }

    public void FetchMostRecentBuildVersion()
    {
        StartCoroutine(_FetchMostRecentBuildVersion());
    }
    private IEnumerator _FetchMostRecentBuildVersion()
    {
        // Get most recently pushed build version from repository

        isFetchingBuildVersion = true;

        Debug.Log("Fetching most recent build version...");
        WWW webRequest = new(buildVersionURL);
        yield return webRequest;

        if (string.IsNullOrEmpty(webRequest.error))
        {
            // On success the text is stored with trailing CR/LF removed; on failure
            // fetchedBuildVersion keeps its previous value.
            // Cut off \r\n thats automatically added
            fetchedBuildVersion = webRequest.text.TrimEnd('\r', '\n');
            Debug.Log("Found version: " + fetchedBuildVersion);
        }
        else
        {
            Debug.LogWarning("Error fetching most recent build version: " + webRequest.error);
        }

        // Cleared on both success and failure, so "not fetching" does not imply success.
        isFetchingBuildVersion = false;
        hasCheckedForUpdates = true;
    }

    public bool IsFetchingBuildVersion()
    {
        return isFetchingBuildVersion;
    }
    public bool HasFetchingSucceeded()
    {
        // A failed first fetch leaves fetchedBuildVersion null, so this stays false.
        return !isFetchingBuildVersion && !string.IsNullOrEmpty(fetchedBuildVersion);
    }

    public bool HasCheckedForUpdates()
    {
        return hasCheckedForUpdates;
    }
}
