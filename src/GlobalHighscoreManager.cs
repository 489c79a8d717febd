/*
 * Sends finished runs to an online leaderboard and pulls the boards back into memory, with one
 * board for each player count from one to four. Uploads and downloads run as coroutines on this
 * object. Each one picks its board key by player count and falls back to the one-player key for
 * any other count. A download sets the shared downloadProgress to Downloading, and the parse step
 * then either replaces the matching cached list and marks it finished, or marks it failed or idle.
 * Callers poll the progress queries and then read the cached list through
 * GetDownloadedHighscoreEntries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ProtectedSaveFiles.Basic;
using ProtectedSaveFiles.SaveVariables;
using UnityEngine;
using UnityEngine.Networking;

public class GlobalHighscoreManager : HighscoreManager
{
    /// <summary>
    /// Set by the first instance to wake. Any later copy destroys its own game object, so the
    /// static reference stays on the first.
    /// </summary>
    public static GlobalHighscoreManager instance;

    public enum DownloadProgress {NotDownloading, Downloading, DownloadFailed, DownloadFinished}
    /// <summary>
    /// One state is shared by all four boards, so it reflects whichever download changed it last,
    /// whatever its player count.
    /// </summary>
    [HideInInspector] public DownloadProgress downloadProgress {get; private set;}

    public string webURL = "https://www.dreamlo.com/lb/";

    /// <summary>
    /// Private codes go into upload URLs and public codes into download URLs, picked by player
    /// count in GetPrivateCode and GetPublicCode.
    /// </summary>
    private const string privateCode_1P = "YOUR_DREAMLO_PRIVATE_CODE_1P";
    private const string privateCode_2P = "YOUR_DREAMLO_PRIVATE_CODE_2P";
    private const string privateCode_3P = "YOUR_DREAMLO_PRIVATE_CODE_3P";
    private const string privateCode_4P = "YOUR_DREAMLO_PRIVATE_CODE_4P";
    private const string publicCode_1P = "YOUR_DREAMLO_PUBLIC_CODE_1P";
    private const string publicCode_2P = "YOUR_DREAMLO_PUBLIC_CODE_2P";
    private const string publicCode_3P = "YOUR_DREAMLO_PUBLIC_CODE_3P";
    private const string publicCode_4P = "YOUR_DREAMLO_PUBLIC_CODE_4P";
    
    /// <summary>
    /// Cached download results, cleared and refilled on each successful parse; a rejected response
    /// leaves the previous contents in place.
    /// </summary>
    private List<HighscoreDataBundle.HighscoreEntryData> downloadedEntries_1P = new List<HighscoreDataBundle.HighscoreEntryData>();
    private List<HighscoreDataBundle.HighscoreEntryData> downloadedEntries_2P = new List<HighscoreDataBundle.HighscoreEntryData>();
    private List<HighscoreDataBundle.HighscoreEntryData> downloadedEntries_3P = new List<HighscoreDataBundle.HighscoreEntryData>();
    private List<HighscoreDataBundle.HighscoreEntryData> downloadedEntries_4P = new List<HighscoreDataBundle.HighscoreEntryData>();

    private void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    protected override void Start() {
        // Overrides the base Start without calling it, so the base class's save-data load does not
        // run from this component.
        downloadProgress = DownloadProgress.NotDownloading;
    }


    public override void RegisterHighscore(HighscoreDataBundle.HighscoreEntryData newEntry, PlayerConfig[] pConfigs) {
        // The board comes from newEntry.amtOfPlayers; pConfigs is not read here.
        StartCoroutine(_UploadNewScore(newEntry.amtOfPlayers, newEntry.displayedNames, newEntry.score, newEntry.monkeySpriteUID, newEntry.hatSpriteUID));
    }

    /// <summary>
    /// Uploads a highscore to the 4-player global leaderboard, bypassing the eligiblity threshold.
    /// </summary>
    public void RegisterHighscoreForLiveBuild(HighscoreDataBundle.HighscoreEntryData newEntry, PlayerConfig[] pConfigs) {
        // Forces the four-player board whatever newEntry.amtOfPlayers holds.
        StartCoroutine(_UploadNewScore(4, newEntry.displayedNames, newEntry.score, newEntry.monkeySpriteUID, newEntry.hatSpriteUID));
    }

    /// <summary>
    /// Used when seeing if an local highscore upload has failed, allowing it to still be able to upload online
    /// </summary>
    public void TryUploadCachedHighscore(HighscoreDataBundle.HighscoreEntryData newEntry) {
        // Same upload as RegisterHighscore, for callers that have only the entry and no player
        // configs.
        StartCoroutine(_UploadNewScore(newEntry.amtOfPlayers, newEntry.displayedNames, newEntry.score, newEntry.monkeySpriteUID, newEntry.hatSpriteUID));
    }

    private IEnumerator _UploadNewScore(int amtOfPlayers, string usernames, int score, int monkeySpriteUID, int hatSpriteUID) {
        Debug.Log("Starting highscore upload...");
        // The URL path is code/add/names/score/monkey/hat/build in that order; only the names pass
        // through EscapeForURL, and the numbers and build version are appended as they are.
        WWW webRequest = new WWW(webURL + GetPrivateCode(amtOfPlayers) + "/add/" + EscapeForURL(usernames) + "/" + score +
                                 "/" + monkeySpriteUID + "/" + hatSpriteUID + "/" + GameManager.instance.buildVersion);
        yield return webRequest;
        if (string.IsNullOrEmpty(webRequest.error)) {
            Debug.Log("Highscore upload successful");
        } else {
            Debug.LogWarning("Error uploading highscore: " + webRequest.error);
        }
    }

    /// <summary>
    /// Normalizes a name list before upload: it splits on commas and ampersands, trims each piece,
    /// rejoins with plain commas, then percent-escapes the result. For example "Ann &amp; Bob, Cy"
    /// becomes "Ann,Bob,Cy" before escaping, which matches the split the parser applies on
    /// download.
    /// </summary>
    private string EscapeForURL(string usernames) {
        string cleanedUsernames = "";
        string[] splitUsernames = usernames.Split(',', '&');
        for (int i = 0; i < splitUsernames.Length; i++) {
            
            cleanedUsernames += splitUsernames[i].Trim();
            if (i < splitUsernames.Length - 1) {
                cleanedUsernames += ",";
            }

        }
        
        return UnityWebRequest.EscapeURL(cleanedUsernames);
    }

    public void DownloadHighscores(int amtOfPlayers) {
        StartCoroutine(_DownloadHighscores(amtOfPlayers));
    }

    private IEnumerator _DownloadHighscores(int amtOfPlayers) {
        Debug.Log("Starting highscores download...");
        
        // Set before the request goes out, so callers checking IsNotAlreadyDownloading can hold
        // off a second start.
        downloadProgress = DownloadProgress.Downloading;
        
        WWW webRequest = new WWW(webURL + GetPublicCode(amtOfPlayers) + "/pipe");
        yield return webRequest;
        if (string.IsNullOrEmpty(webRequest.error)) {
            // A successful request does not finish the download by itself; the parser sets the
            // final state.
            ConvertTextToHighscoreEntries(amtOfPlayers, webRequest.text);
        } else {
            Debug.LogWarning("Error downloading highscores: " + webRequest.error);
            downloadProgress = DownloadProgress.DownloadFailed;
        }
    }

    /// <summary>
    /// An empty response counts as idle rather than failed, and a response without any '|' counts
    /// as failed; in both cases the cached list is left untouched.
    /// </summary>
    private void ConvertTextToHighscoreEntries(int amtOfPlayers, string textStream) {
        bool isEmptyStream = string.IsNullOrEmpty(textStream);
        bool hasCorrectFormat = textStream.Contains('|'); //use this to check the integrity of the downloaded textStream
        if (isEmptyStream || !hasCorrectFormat) {
            Debug.LogWarning("Downloaded leaderboard string was not of the correct format; aborting conversion to HighscoreEntryData");
            Debug.LogWarning("String that was received: [" + textStream + "]");
            downloadProgress = isEmptyStream ? DownloadProgress.NotDownloading : DownloadProgress.DownloadFailed;
        } else {
            
            // Blank lines, such as the one after a trailing newline, are dropped so every row has
            // content.
            string[] lines = textStream.Split('\n', System.StringSplitOptions.RemoveEmptyEntries); //convert to array separated by newline
            
            var highscores = new HighscoreDataBundle.HighscoreEntryData[lines.Length];

            // Cleared only here, after the format check has passed, so a rejected response keeps
            // the last good list.
            GetEntryArray(amtOfPlayers).Clear();
            
            for (int i = 0; i < lines.Length; i++) {
                // Each line needs at least five fields: names, score, monkey UID, hat UID and
                // build version. Any further fields are ignored.
                string[] entryWithPlayerInfo = lines[i].Split('|');
                // Names are unescaped first, then split and trimmed the same way EscapeForURL
                // joined them, giving one array element per player.
                string[] playerNames = UnityWebRequest.UnEscapeURL(entryWithPlayerInfo[0]).Split(',','&');
                var namesAsStringArray = new string[playerNames.Length];
                for (int j = 0; j < playerNames.Length; j++) {
                    namesAsStringArray[j] = playerNames[j].Trim();
                }

                // A failed parse logs a warning and leaves the value at 0; the entry is still
                // added.
                if (!int.TryParse(entryWithPlayerInfo[1], out int score)) {
                    Debug.LogWarning("Could not parse score from string [" + entryWithPlayerInfo[1] + "]");
                }

                if (!int.TryParse(entryWithPlayerInfo[2], out int monkeySpriteUID)) {
                    Debug.LogWarning("Could not parse monkeySpriteUID from string [" + entryWithPlayerInfo[2] + "]");
                }
                
                if (!int.TryParse(entryWithPlayerInfo[3], out int hatSpriteUID)) {
                    Debug.LogWarning("Could not parse hatSpriteUID from string [" + entryWithPlayerInfo[3] + "]");
                }
                
                string RGVersion = entryWithPlayerInfo[4];

                highscores[i] = new HighscoreDataBundle.HighscoreEntryData(RGVersion, namesAsStringArray, score, monkeySpriteUID, hatSpriteUID);
            }

            // Rows keep the order of the response; nothing is sorted here.
            FillEntryArray(amtOfPlayers, highscores);
            
            downloadProgress = DownloadProgress.DownloadFinished;
        }
        
    }
    
    public List<HighscoreDataBundle.HighscoreEntryData> GetDownloadedHighscoreEntries(int amtOfPlayers) {
        return GetEntryArray(amtOfPlayers);
    }

    /// <summary>
    /// Any count outside 1–4 falls back to the one-player code, and GetPublicCode, GetEntryArray
    /// and FillEntryArray use the same fallback, so reads and writes land on the same board.
    /// </summary>
    private string GetPrivateCode(int amtOfPlayers) {
        return amtOfPlayers switch {
            1 => privateCode_1P,
            2 => privateCode_2P,
            3 => privateCode_3P,
            4 => privateCode_4P,
            _ => privateCode_1P
        };
    }

    private string GetPublicCode(int amtOfPlayers) {
        return amtOfPlayers switch {
            1 => publicCode_1P,
            2 => publicCode_2P,
            3 => publicCode_3P,
            4 => publicCode_4P,
            _ => publicCode_1P
        };
    }
    
    /// <summary>
    /// Returns the live cached list, not a copy, so holders of the result see it cleared and
    /// refilled by later downloads.
    /// </summary>
    private List<HighscoreDataBundle.HighscoreEntryData> GetEntryArray(int amtOfPlayers) {
        return amtOfPlayers switch {
            1 => downloadedEntries_1P,
            2 => downloadedEntries_2P,
            3 => downloadedEntries_3P,
            4 => downloadedEntries_4P,
            _ => downloadedEntries_1P
        };
    }

    private void FillEntryArray(int amtOfPlayers, HighscoreDataBundle.HighscoreEntryData[] result) {
        switch (amtOfPlayers) {
            case 1: 
                downloadedEntries_1P.AddRange(result);
                break;
            case 2:
                downloadedEntries_2P.AddRange(result);
                break;
            case 3:
                downloadedEntries_3P.AddRange(result);
                break;
            case 4:
                downloadedEntries_4P.AddRange(result);
                break;
            default:
                downloadedEntries_1P.AddRange(result);
                break;
        }
    }

    public bool IsDownloadInProgress() {
        return downloadProgress == DownloadProgress.Downloading;
    }

    /// <summary>
    /// Exact negation of IsDownloadInProgress; failed, finished and idle states all allow a new
    /// download.
    /// </summary>
    public bool IsNotAlreadyDownloading() {
        return downloadProgress != DownloadProgress.Downloading;
    }

    public bool HasDownloadSucceeded() {
        return downloadProgress == DownloadProgress.DownloadFinished;
    }

}
