/*
 * Runs one play session of the arena game, in Coop or Versus mode, as a singleton that the rest of
 * the scene reaches through instance. Awake finds the sibling managers and canvases, and Start
 * spawns one player per config and sizes the arena by player count. Later, callbacks for KOs,
 * berries, the final wave, retries and quitting send control to the canvases, score managers and
 * spawners. At game end, Coop results are written into the saved profiles and hats are unlocked.
 * The shared players, enemies and cursed-enemy lists also back the random-position helpers, the
 * achievement checks and the enemy queries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ProtectedSaveFiles.Basic;
using static ProtectedSaveFiles.PlayerProfileDataBundle;
using UnityEngine;

public class PlaySessionManager : MonoBehaviour
{
    #region Variables -- References

    /// <summary>
    /// Set by the first instance to wake. Any later copy destroys its own GameObject in Awake.
    /// </summary>
    public static PlaySessionManager instance;

    private GameManager gm;
    /// <summary>
    /// Found in children during Awake. TryGetCoopScoreManager and TryGetVersusScoreManager cast it
    /// to the mode-specific subtype.
    /// </summary>
    [HideInInspector] public ScoreManager scoreManager;
    [HideInInspector] public ItemSpawnManager itemSpawnManager;
    [HideInInspector] public EnemySpawner enemySpawner;
    [HideInInspector] public AchievementProgressManager achievementProgressManager;
    private PauseScreen pauseScreen;
    
    [Header("Prefabs")]
    [SerializeField] private Player playerPrefab;
    /// <summary>
    /// Indexed by player number when players spawn, so it needs at least as many entries as there
    /// are player configs.
    /// </summary>
    [SerializeField] private Transform[] playerSpawnPoints;
    public GroundItemSpawn surfboardSpawnPrefab;
    
    [Header("References")]
    public CustomCursor customCursor;
    [HideInInspector] public SummaryCanvas summaryCanvas;
    private RespawnCanvas respawnCanvas;

    #endregion

    #region Variables -- Statuses

    [Header("Variables")]
    public GameMode gameMode;
    public RandomTipGenerator randomTipGen;
    public PostGameHighscoreCanvas postGameHighscoreCanvas;
    private VictoryCanvas victoryCanvas;

    [HideInInspector] public bool areCheatsEnabled;
    public bool isGamePaused;
    private SpeedrunCounter speedrunCounter;
    /// <summary>
    /// Makes the Coop part of OnGameEnd run once per run. OnRetry clears it.
    /// </summary>
    private bool hasGameEnded;
    [HideInInspector] public int totalEnemiesToSpawn;
    
    public Arena arena { get; private set; }
    
    #endregion

    #region Unity Methods

    /// <summary>
    /// Only the first instance keeps running. It registers itself with the GameManager, caches its
    /// child managers and looks up the scene canvases. Passing true to FindObjectOfType also finds
    /// inactive objects, so hidden canvases can still be located.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            
            gm = FindObjectOfType<GameManager>();
            gm.psManager = this;
            
            scoreManager = GetComponentInChildren<ScoreManager>();
            enemySpawner = GetComponentInChildren<EnemySpawner>();
            itemSpawnManager = GetComponentInChildren<ItemSpawnManager>();
            achievementProgressManager = GetComponentInChildren<AchievementProgressManager>();

            summaryCanvas = FindObjectOfType<SummaryCanvas>(true);
            victoryCanvas = FindObjectOfType<VictoryCanvas>(true);
            respawnCanvas = FindObjectOfType<RespawnCanvas>(true);
            pauseScreen = FindObjectOfType<PauseScreen>(true);

            arena = FindObjectOfType<Arena>();
            speedrunCounter = FindObjectOfType<SpeedrunCounter>();
            
            // Removed again in OnDestroy, so a destroyed manager leaves no dangling berry
            // callback.
            EventManager.AddListener(EventType.OnBerryCollected, CheckRevive);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        StartCoroutine(InstantiatePlayers());
    }
    
    #endregion

    #region Initialisation

    /// <summary>
    /// A coroutine so that Versus mode can wait 1.5 seconds after placing the starting surfboard
    /// before scoring starts. Only then are the players spawned.
    /// </summary>
    private IEnumerator InstantiatePlayers()
    {
        PlayerConfig[] playerConfigs = PlayerConfigManager.instance.GetPlayerConfigs().ToArray();

        if (GameManager.instance.gameMode == GameMode.Versus) // Add a surfboard to start the arena with
        {
            Instantiate(surfboardSpawnPrefab, Vector2.zero, Quaternion.identity);

            yield return new WaitForSeconds(1.5f);
            
            TryGetVersusScoreManager().OnVersusGameStart();
        }

        
        // Player i spawns at spawn point i and is added to players. The mode-specific setup below
        // reads that list, so it must come after this loop.
        for (int i = 0; i < playerConfigs.Length; i++)
        {
            Player player = Instantiate(playerPrefab, playerSpawnPoints[i].position, Quaternion.identity);
            player.InitPlayer(playerConfigs[i]);
            
            players.Add(player);
        }

        scoreManager.RegisterPlayers(playerConfigs);

        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            victoryCanvas.Hide();
            victoryCanvas.intermissionReadyCanvas.RegisterPlayers();
        }
        else if (GameManager.instance.gameMode == GameMode.Coop)
        {
            enemySpawner.Init();
            summaryCanvas.Hide();
            summaryCanvas.intermissionReadyCanvas.RegisterPlayers();
            randomTipGen.DetermineWhichTipsToShow();
            postGameHighscoreCanvas.LoadHighscores();
            // GetConfigsFromPlayers builds its result from players, so this call depends on the
            // loop above having filled the list.
            LocalHighscoreManager.instance.CacheHighscoreEligibilityThreshold(GetConfigsFromPlayers());
            
            achievementProgressManager.RegisterPlayers();
        }

        // Set the arena size based on the number of players
        if (players.Count == 1)
        {
            // The size grows by 0.15 per extra player, so three players give 1.3. Any other player
            // count leaves the arena size unchanged.
            arena.SetArenaSize(1f);
        }
        else if (players.Count == 2)
        {
            arena.SetArenaSize(1.15f);
        }
        else if (players.Count == 3)
        {
            arena.SetArenaSize(1.3f);
        }
        else if (players.Count == 4)
        {
            arena.SetArenaSize(1.45f);
        }

    }

    #endregion

    #region Callbacks

    /// <summary>
    /// The game ends only when every player is down and the final wave is not finished. A missing
    /// spawner counts as not finished. Otherwise, in Coop, the fallen player is queued on the
    /// respawn canvas. In Versus, nothing more happens here.
    /// </summary>
    public void OnPlayerKOed(Player player)
    {
        // A shot worth more than 50 points is recorded before the KO is handled further, so the
        // points still count even though the player went down.
        if (player.pointsSinceLastShot > 50)
        {
            TryRegisterRecordShotPoints(player);
        }

        // Players with the undead cheat come back on their own after a delay, and their KO never
        // ends the game.
        if (player.IsUndeadCheatEnabled())
        {
            StartCoroutine(_RespawnPlayerAfterDelay(player));
            return;
        }
        
        if (AreAllPlayersKOd() && (enemySpawner == null || !enemySpawner.IsFinalWaveFinished()))
        {
            OnGameEnd();
        }
        else
        {
            if (GameManager.instance.gameMode == GameMode.Coop)
            {
                int timeToAddIncreaseStepForEachSubsequentPlayerKOPreviously = 5; // bigger numbers -> more time per respawn

                // The respawn time grows by 5 for each player already down. For example, when
                // GetFallenPlayerCount returns 2, the time is 5 + 5 × 1 = 10.
                int amountOfTimeToAdd = 5 + (timeToAddIncreaseStepForEachSubsequentPlayerKOPreviously * (GetFallenPlayerCount() - 1));
                respawnCanvas.RegisterPlayer(player, amountOfTimeToAdd);
            }
        }
    }

    private int GetFallenPlayerCount()
    {
        return players.Count(p => !p.IsAlive());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so this delay stops while the game is paused.
    /// </summary>
    private IEnumerator _RespawnPlayerAfterDelay(Player player)
    {
        yield return new WaitForSeconds(1.55f);
        player.Respawn();
    }

    /// <summary>
    /// OnGameOver is raised on every call. The Coop result handling below is guarded by
    /// hasGameEnded, so profile stats and hats are written once per run.
    /// </summary>
    public void OnGameEnd()
    {
        EventManager.Invoke(EventType.OnGameOver);

        if (GameManager.instance.gameMode == GameMode.Coop && !hasGameEnded)
        {
            hasGameEnded = true;

            // The time string is filled only when the speedrun timer setting is 1. Reading it also
            // stops the counter, otherwise the summary gets an empty string.
            string timeString = PlayerPrefs.GetInt("enableSpeedrunTimer", 0) == 1 ? speedrunCounter.GetTimeAsStringAndStopCounting() : "";
            
            enemySpawner.crowdRequestHandler.EndRequest(true);
            summaryCanvas.ShowSummary(GetConfigsFromPlayers(), timeString);

            int wave = enemySpawner.GetWaveNumber();

            // Each profile is looked up again among the registered save profiles by profileName,
            // so the changes land in SaveController.Data and not only on the session's config.
            var allProfiles = players.Select(p => p.GetPlayerConfig().GetProfile()).ToList();
            foreach (Player player in players)
            {
                PlayerProfile currentProfile = player.GetPlayerConfig().GetProfile();
                string profileName = currentProfile.profileName;

                if (wave > currentProfile.GetHighestWaveReached())
                {
                    SaveController.Data.playerProfileData.registeredProfiles.FirstOrDefault(p => p.profileName == profileName).SetHighestWaveReached(wave);
                }

                SaveController.Data.playerProfileData.registeredProfiles.FirstOrDefault(p => p.profileName == profileName).lastUsedMonkeySpriteUID = player.GetPlayerConfig().monkeySpriteUID;
                SaveController.Data.playerProfileData.registeredProfiles.FirstOrDefault(p => p.profileName == profileName).lastUsedHatSpriteUID = player.GetPlayerConfig().hatSpriteUID;
                // The score tracker is picked by the config's playerIndex, which assumes the Coop
                // score manager holds one tracker for each index.
                SaveController.Data.playerProfileData.registeredProfiles.FirstOrDefault(p => p.profileName == profileName).AddToTotalPointsEarned(TryGetCoopScoreManager().playerScoreTrackers[player.GetPlayerConfig().playerIndex].score);
                if (!(GameManager.instance.IsDemoBuild()) && enemySpawner.IsFinalWaveFinished())
                {
                    UnlockHat(player, 20);
                }
                
                // Handle special rank achievements
                summaryCanvas.performanceIndicator.DetermineRating(false, false);
                // Ranks add up: S++ unlocks hats 29, 30 and 31, S+ unlocks 29 and 30, and S
                // unlocks only 29.
                switch (summaryCanvas.performanceIndicator.GetRatingString())
                {
                    case "S++":
                        UnlockHat(player, 31);
                        UnlockHat(player, 30);
                        UnlockHat(player, 29);
                        break;
                    case "S+":
                        UnlockHat(player, 30);
                        UnlockHat(player, 29);
                        break;
                    case "S":
                        UnlockHat(player, 29);
                        break;
                }

                // Uses the team's total score, not this player's tracker score.
                TryUnlockGlobalHighscoreHat(player, CoopScoreManager.instance.GetTotalScore());
                    
                if (player.pointsSinceLastShot > 50)
                {
                    TryRegisterRecordShotPoints(player);
                }
            }
            
            // Save stats
            SaveController.Save();
        }

    }
    
    /// <summary>
    /// Works only for profiles whose fastest full run is under 3600 seconds. It compares the better
    /// of the final score and the locally stored highscore against the downloaded board.
    /// </summary>
    private void TryUnlockGlobalHighscoreHat(Player player, int finalScore)
    {
        bool hasPlayerBrokenFastest = (player.GetPlayerConfig().GetProfile().GetFastestFullRunCompletion() < 3600d);

        if (!hasPlayerBrokenFastest)
        {
           return;
        }
        
        int highestScoreOfPlayer = Mathf.Max(finalScore, LocalHighscoreManager.instance.GetHighscoreOfPlayer(player.GetPlayerConfig().GetProfile()));
        // If nothing has been downloaded, the method returns before changing any hat.
        var highscoreEntries = GlobalHighscoreManager.instance.GetDownloadedHighscoreEntries(1);

        if (highscoreEntries.Count == 0)
        {
            return;
        }
        
        // Matching is by exact score, so at most one of hats 41 to 43 stays unlocked and the
        // others are relocked. A player below the top three loses all three. Places two and three
        // are read only when the board holds them.
        if (highestScoreOfPlayer == highscoreEntries[0].score)
        {
            UnlockHat(player, 41);
            RelockHat(player, 42);
            RelockHat(player, 43);
        }
        else if (highscoreEntries.Count > 1 && highestScoreOfPlayer == highscoreEntries[1].score)
        {
            RelockHat(player, 41);
            UnlockHat(player, 42);
            RelockHat(player, 43);
        }
        else if (highscoreEntries.Count > 2 && highestScoreOfPlayer == highscoreEntries[2].score)
        {
            RelockHat(player, 41);
            RelockHat(player, 42);
            UnlockHat(player, 43);
        }
        else
        {
            RelockHat(player, 41);
            RelockHat(player, 42);
            RelockHat(player, 43);
        }

        // Hat 44 follows a score at or above the tenth entry and is relocked once the player falls
        // below it. With fewer than ten entries any score places in the top ten.
        if (highscoreEntries.Count < 10 || highestScoreOfPlayer >= highscoreEntries[9].score)
        {
            // With fewer than ten entries this logs the score of the last entry on the board,
            // which is not the tenth place.
            Debug.Log("Last score: " + highscoreEntries.Last().score.ToString());
            UnlockHat(player, 44);
        }
        else
        {
            RelockHat(player, 44);
        }
    }

    public void OnVersusGameEnd(PlayerConfig winner)
    {
        victoryCanvas.AssignToAndShow(winner);
    }
    #endregion

    #region Revival Callback

    /// <summary>
    /// Berry pickups feed the respawn canvas only while at least one player is still alive.
    /// </summary>
    private void CheckRevive()
    {
        if (!AreAllPlayersKOd())
        {
            respawnCanvas.OnBerryCollected();
        }
    }

    #endregion

    #region Info Requests

    /// <summary>
    /// Returns true for an empty players list, since All is vacuously true.
    /// </summary>
    public bool AreAllPlayersKOd()
    {
        return players.All(p => !p.IsAlive());
    }
    
    #endregion

    #region Reset

    /// <summary>
    /// Reloads the save data from storage first, then clears the field. Versus takes a shorter
    /// path. Coop removes every non-player physical object, enemy, peel, popup and raft, respawns
    /// all players and resets score and spawner when enemies are enabled.
    /// </summary>
    public void OnRetry()
    {
        hasGameEnded = false;
        
        SaveController.Load();
        
        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            OnRetry_Versus();
            return;
        }
        
        summaryCanvas.Hide();
        speedrunCounter.RestartTimer();
        
        respawnCanvas.RemoveAndDestroyAllHandlers();
        
        itemSpawnManager.ResetBerryCounters();
        
        randomTipGen.DetermineWhichTipsToShow();
        randomTipGen.ShowNewTip(players.Count);

        foreach (PhysicalObject physObj in FindObjectsOfType<PhysicalObject>())
        {
            // Players are kept and respawned further down rather than destroyed, so the players
            // list stays valid.
            if (physObj is not Player)
            {
                Destroy(physObj.gameObject);
            }
        }
        
        if (FindObjectOfType<SettingsManager>().areEnemiesEnabled)
        {
            scoreManager.ResetScore();
            FindObjectOfType<EnemySpawner>().ResetSpawner();
        }
        
        foreach (Enemy enemy in FindObjectsOfType<Enemy>())
        {
            Destroy(enemy.gameObject);
        }

        foreach (BananaPeel bp in FindObjectsOfType<BananaPeel>())
        {
            Destroy(bp.gameObject);
        }
        
        foreach (ScorePopupSpawner popup in FindObjectsOfType<ScorePopupSpawner>())
        {
            Destroy(popup.gameObject);
        }

        foreach (SlotContent content in FindObjectsOfType<SlotContent>())
        {
            content.PlayRemoveAnimation();
        }

        foreach (Raft raft in FindObjectsOfType<Raft>())
        {
            Destroy(raft.gameObject);
        }

        foreach (Player player in players)
        {
            player.Respawn();
            // Progress on hat 39 is cleared for each player on retry.
            ClearAchievementProgress(player, 39);
        }

        if (FindObjectOfType<SettingsManager>().areEnemiesEnabled)
        {
            scoreManager.ResetScore();
            FindObjectOfType<EnemySpawner>().ResetSpawner();
        }
        
        // Test builds get four pineapple drops, placed 2.5 units from the centre along each axis.
        if (GameManager.instance.buildType == BuildType.Test)
        {
            itemSpawnManager.SpawnPineappleDrop(-2.5f, 0f);
            itemSpawnManager.SpawnPineappleDrop(0f, 2.5f);
            itemSpawnManager.SpawnPineappleDrop(2.5f, 0f);
            itemSpawnManager.SpawnPineappleDrop(0f, -2.5f);
        }
    }

    /// <summary>
    /// Clears only the Versus leftovers and respawns the players, then starts a new Versus game
    /// before resetting the score.
    /// </summary>
    private void OnRetry_Versus()
    {
        victoryCanvas.Hide();
        itemSpawnManager.ResetBerryCounters();
        
        foreach (PhysicalObject physObj in FindObjectsOfType<PhysicalObject>())
        {
            if (physObj is not Player)
            {
                Destroy(physObj.gameObject);
            }
        }

        foreach (BananaPeel bp in FindObjectsOfType<BananaPeel>())
        {
            Destroy(bp.gameObject);
        }
        
        foreach (ScorePopupSpawner popup in FindObjectsOfType<ScorePopupSpawner>())
        {
            Destroy(popup.gameObject);
        }

        foreach (Player player in players)
        {
            player.Respawn();
        }
        
        TryGetVersusScoreManager().StartNewVersusGame();
        scoreManager.ResetScore();
    }
    #endregion

    #region Math

    /// <summary>
    /// Each axis gets its own random length up to the arena size. Because sin² + cos² = 1, the
    /// point still lies within arenaSize of the origin.
    /// </summary>
    public Vector2 GetRandomPointInArena()
    {
        float ang = Random.Range(0f, 2f * Mathf.PI);
        float x = Mathf.Sin(ang) * Random.Range(0f, arena.GetArenaSize());
        float y = Mathf.Cos(ang) * Random.Range(0f, arena.GetArenaSize());
        return new Vector2(x, y);
    }

    /// <summary>
    /// Returns a point between 0.25 × radius and radius away from targetPos that also lies inside
    /// the arena. A target already outside the arena falls back to a random arena point.
    /// </summary>
    public Vector2 GetRandomPointAroundPos(Vector2 targetPos, float radius)
    {
        // This is to prevent the extreme edge-case of an enemy having been somehow spawned outside the arena
        // and then continuously picking random points outside of it to spawn at that are within the radius
        if (Vector2.Distance(targetPos, Vector2.zero) > arena.GetArenaSize())
        {
            return GetRandomPointInArena();
        }
        
        float ang = Random.Range(0f, 2f * Mathf.PI);
        float x = Mathf.Sin(ang) * Random.Range(radius * 0.25f, radius);
        float y = Mathf.Cos(ang) * Random.Range(radius * 0.25f, radius);
        Vector2 calcVec = new Vector2(targetPos.x + x, targetPos.y + y);

        // Keep trying to get an arena spawnable position
        if (Vector2.Distance(calcVec, Vector2.zero) > arena.GetArenaSize())
        {
            // Rolls again by calling itself until a candidate lands inside the arena.
            calcVec = GetRandomPointAroundPos(targetPos, radius);
        }
        
        return calcVec;
    }

    /// <summary>
    /// The point lies exactly radius away from centre, in a random direction.
    /// </summary>
    public Vector2 GetRandomPointInRing(Vector2 centre, float radius)
    {
        float ang = Random.Range(0f, 2f * Mathf.PI);
        float x = Mathf.Sin(ang) * radius;
        float y = Mathf.Cos(ang) * radius;
        return new Vector2(centre.x + x, centre.y + y);
    }

    /// <summary>
    /// Centres the ring on a random player's position. If every player is down, it uses the arena
    /// origin instead.
    /// </summary>
    public Vector3 GetRandomPointInRingAroundRandomPlayer(float radius)
    {
        Vector2 centrePos = players[Random.Range(0, players.Count)].transform.position;

        if (AreAllPlayersKOd())
        {
            centrePos = Vector2.zero;
        }

        return GetRandomPointInRing(centrePos, radius);
    }

    #endregion

    #region Misc

    private void OnDestroy()
    {
        EventManager.RemoveListener(EventType.OnBerryCollected, CheckRevive);
    }
    
    /// <summary>
    /// Returns configs in the same order as players.
    /// </summary>
    public PlayerConfig[] GetConfigsFromPlayers()
    {
        List<PlayerConfig> configList = new List<PlayerConfig>();

        foreach (Player player in players)
        {
            configList.Add(player.GetPlayerConfig());
        }

        return configList.ToArray();
    }

    public bool IsVersusMode()
    {
        return gameMode == GameMode.Versus;
    }

    /// <summary>
    /// A direct cast, so it throws InvalidCastException if scoreManager is not a CoopScoreManager.
    /// </summary>
    public CoopScoreManager TryGetCoopScoreManager()
    {
        return (CoopScoreManager)scoreManager;
    }
    
    public VersusScoreManager TryGetVersusScoreManager()
    {
        return (VersusScoreManager)scoreManager;
    }

    public EnemySpawner GetEnemySpawner()
    {
        return enemySpawner;
    }

    /// <summary>
    /// Runs each player's round-won routine and switches them to menu input before OnGameEnd. By
    /// then the final wave is finished, so the hat-20 branch in OnGameEnd can apply.
    /// </summary>
    public void OnFinalWaveCompleted()
    {
        foreach (Player player in players)
        {
            StartCoroutine(player.OnVersusRoundWon());
            player.SwitchToMenuInput();
        }
        OnGameEnd();
    }

    public void ReviveAllPlayers()
    {
        respawnCanvas.ReviveAllPlayers();
    }

    public void OnCheatEnabled()
    {
        areCheatsEnabled = true;
    }

    public bool AreCheatsEnabled()
    {
        return areCheatsEnabled;
    }

    /// <summary>
    /// Setting Time.timeScale to 0 also stops scaled-time coroutines such as the respawn and curse
    /// timers until play resumes.
    /// </summary>
    public void ToggleGamePaused()
    {
        isGamePaused = !isGamePaused;
        Time.timeScale = isGamePaused ? 0 : 1;
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick);

        GameManager.instance.musicPlayer.TogglePause(isGamePaused);
        pauseScreen.ToggleShow(isGamePaused);
    }

    public void OnGameQuit()
    {
        // Resets the time scale first, because quitting from the pause screen would otherwise
        // carry a timeScale of 0 into the menu scene.
        Time.timeScale = 1f;
        MySceneManager.instance.LoadScene("MenuScene");
    }

    /// <summary>
    /// While the custom cursor shows, the system cursor is hidden and confined to the window.
    /// Hiding the custom cursor frees it again.
    /// </summary>
    public void ToggleCustomCursor(bool showCustomCursor)
    {
        customCursor.ToggleShow(showCustomCursor);
        Cursor.visible = !showCustomCursor;
        Cursor.lockState = showCustomCursor ? CursorLockMode.Confined : CursorLockMode.None;
    }

    /// <summary>
    /// The custom cursor is shown only if the caller asks for it and at least one player uses the
    /// mouse.
    /// </summary>
    public void ToggleCustomCursorOnPause(bool showCustomCursor)
    {
        ToggleCustomCursor(showCustomCursor && players.Any(p => p.isUsingMouse));
    }
    
    public CustomCursor GetCustomCursor()
    {
        return customCursor;
    }
    #endregion

    #region Achievements

    /// <summary>
    /// This and the three wrappers below do nothing in Versus, so hats and achievement progress
    /// change only in Coop.
    /// </summary>
    public void ProgressAchievement(Player player, int hatUID, int progressPoints = 1)
    {
        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            return;
        }

        achievementProgressManager.ProgressAchievement(player.GetPlayerConfig(), hatUID, progressPoints);
    }

    public void UnlockHat(Player player, int hatUID)
    {
        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            return;
        }

        achievementProgressManager.CompleteAchievement(player.GetPlayerConfig(), hatUID);
    }

    private void RelockHat(Player player, int hatUID)
    {
        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            return;
        }

        achievementProgressManager.RelockHat(player.GetPlayerConfig(), hatUID);
    }

    public void ClearAchievementProgress(Player player, int hatUID)
    {
        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            return;
        }

        achievementProgressManager.ClearAchievementProgress(player.GetPlayerConfig(), hatUID);
    }

    /// <summary>
    /// Finds the saved profile whose profileName matches the config's profile. Changes made to the
    /// result are therefore written into the save data.
    /// </summary>
    public PlayerProfile GetRegisteredProfileFromConfig(PlayerConfig playerConfig)
    {
        return SaveController.Data.playerProfileData.registeredProfiles.FirstOrDefault(p => p.profileName == playerConfig.GetProfile().profileName);
    }

    /// <summary>
    /// Raises the stored best single-KO score when beaten and saves at once. The popup appears only
    /// for records above 30. Hat 36 unlocks at 100 points or more, whether or not this is a record.
    /// </summary>
    public void TryRegisterRecordKOPoints(Player player, int points)
    {
        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            return;
        }
        
        PlayerProfile profile = GetRegisteredProfileFromConfig(player.GetPlayerConfig());
        int previousRecordHolder = profile.playerStats.arcade_highestScorePopupValue;
        
        if (points > previousRecordHolder)
        {
            profile.playerStats.arcade_highestScorePopupValue = points;
            SaveController.Save();

            if (points > 30) // Minimise spam in case a noob somehow manages a couple of slightly higher scores in early waves
            {
                EventManager<PlayerConfig, string>.Invoke(EventType.OnCreateNewPBPopup, player.GetPlayerConfig(), "New Record! Most points for one KO: <color=#FFFFFF>" + points.ToString());
            }
        }

        if (points >= 100)
        {
            UnlockHat(player, 36);
        }
    }

    /// <summary>
    /// Works like TryRegisterRecordKOPoints, but for points since the last shot. The popup needs
    /// more than 50 points. Hat 17 unlocks at 100 and hat 50 at 500, so a 500-point shot unlocks
    /// both.
    /// </summary>
    public void TryRegisterRecordShotPoints(Player player)
    {
        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            return;
        }
        
        PlayerProfile profile = GetRegisteredProfileFromConfig(player.GetPlayerConfig());
        int previousRecordHolder = profile.playerStats.arcade_mostPointsEarnedWithOneShot;
        
        if (player.pointsSinceLastShot > previousRecordHolder)
        {
            profile.playerStats.arcade_mostPointsEarnedWithOneShot = player.pointsSinceLastShot;
            SaveController.Save();

            if (player.pointsSinceLastShot > 50)
            {
                EventManager<PlayerConfig, string>.Invoke(EventType.OnCreateNewPBPopup, player.GetPlayerConfig(), "New Record! Most points with one shot: <color=#FFFFFF>" + player.pointsSinceLastShot.ToString());
            }
        }
        
        if (player.pointsSinceLastShot >= 100)
        {
            UnlockHat(player, 17);
        }

        if (player.pointsSinceLastShot >= 500)
        {
            UnlockHat(player, 50);
        }
    }
    #endregion
    #region Leaderboards

    /// <summary>
    /// Single-player only. With more than one player, it returns without recording anything.
    /// </summary>
    public void RegisterDemoCompletionTime()
    {
        if (players.Count > 1)
        {
            return;
        }
        
        foreach (Player player in players)
        {
            PlayerProfile profile = GetRegisteredProfileFromConfig(player.GetPlayerConfig());
            double runTimeInSeconds = speedrunCounter.GetTimeInSeconds();
            double previousRecordHolder = profile.playerStats.arcade_fastestDemoCompletionInSeconds;
            // A faster demo run also stores its score as the demo score, but only when it is
            // higher than the old one.
            if (runTimeInSeconds < previousRecordHolder)
            {
                profile.playerStats.arcade_highestDemoScore = Mathf.Max(profile.playerStats.arcade_highestDemoScore, CoopScoreManager.instance.GetTotalScore());
                profile.playerStats.arcade_fastestDemoCompletionInSeconds = runTimeInSeconds;
                SaveController.Save();

                // The popup appears only for demo runs under 120 seconds. Slower records are still
                // saved.
                if (runTimeInSeconds < 120f)
                {
                    EventManager<PlayerConfig, string>.Invoke(EventType.OnCreateNewPBPopup, player.GetPlayerConfig(), "New Record! Fastest demo completion: <color=#FFFFFF>" + Util.ConvertSecondsToDurationString(runTimeInSeconds));
                }
            }
        }
    }

    /// <summary>
    /// A score of 1000 or more unlocks hats 34 and 24. A score from 850 to 999 unlocks 25 and 24,
    /// and one from 700 to 849 unlocks only 24.
    /// </summary>
    public void RegisterDemoScore()
    {
        if (players.Count > 1)
        {
            return;
        }
        
        foreach (Player player in players)
        {
            PlayerProfile profile = GetRegisteredProfileFromConfig(player.GetPlayerConfig());
            int runScore = CoopScoreManager.instance.GetTotalScore();
            int previousRecordHolder = profile.playerStats.arcade_highestDemoScore;
            if (runScore > previousRecordHolder)
            {
                profile.playerStats.arcade_highestDemoScore = runScore;
                SaveController.Save();

                // Records of at least 600 get a popup. Lower records are saved silently.
                if (runScore >= 600)
                {
                    EventManager<PlayerConfig, string>.Invoke(EventType.OnCreateNewPBPopup, player.GetPlayerConfig(), "New Record! Highest demo score: <color=#FFFFFF>" + runScore.ToString());
                }
            }

            if (runScore >= 1000)
            {
                UnlockHat(player, 34);
            }
            else if (runScore >= 850)
            {
                UnlockHat(player, 25);
            }
            
            if (runScore >= 700)
            {
                UnlockHat(player, 24);
            }
        }
    }

    /// <summary>
    /// Single-player only. Every new fastest full completion is saved and announced, with no
    /// minimum time.
    /// </summary>
    public void RegisterFullCompletionTime()
    {
        if (players.Count > 1)
        {
            return;
        }
        
        foreach (Player player in players)
        {
            PlayerProfile profile = GetRegisteredProfileFromConfig(player.GetPlayerConfig());
            double runTimeInSeconds = speedrunCounter.GetTimeInSeconds();
            double previousRecordHolder = profile.playerStats.arcade_fastestCompletionInSeconds;
            if (runTimeInSeconds < previousRecordHolder)
            {
                profile.playerStats.arcade_fastestCompletionInSeconds = runTimeInSeconds;
                SaveController.Save();
                
                EventManager<PlayerConfig, string>.Invoke(EventType.OnCreateNewPBPopup, player.GetPlayerConfig(), "New Record! Fastest full completion: <color=#FFFFFF>" + Util.ConvertSecondsToDurationString(runTimeInSeconds));
            }
        }
    }
    #endregion

    /// <summary>
    /// When no berry has despawned, hat 8 unlocks, and hat 52 also unlocks if the player has not
    /// moved this round. Hat 51 needs only that the player has not moved.
    /// </summary>
    public void TryUnlockWave6Hats()
    {
        foreach (Player player in players)
        {
            if (ItemSpawnManager.instance.GetTotalBerriesDespawned() == 0)
            {
                UnlockHat(player, 8);
                if (!player.hasMovedThisRound)
                {
                    UnlockHat(player, 52);
                }
            }
            if (!player.hasMovedThisRound)
            {
                UnlockHat(player, 51);
            }
        }
    }

    public void TryUnlockWave11Hats()
    {
        foreach (Player player in players)
        {
            if (!player.hasMovedThisRound)
            {
                UnlockHat(player, 53);
            }
        }
    }
    
    /// <summary>
    /// Treats any position beyond half of arenaSize from the origin as near the edge, which is 3
    /// units with the default of 6. It reads arenaSize, not arena.GetArenaSize().
    /// </summary>
    public bool IsNearEdge(Vector3 pos)
    {
        return pos.magnitude > arenaSize * 0.5f;
    }
    
    #region Variables -- Statuses

    /// <summary>
    /// Filled in InstantiatePlayers and never cleared on retry. Players are respawned in place
    /// instead.
    /// </summary>
    [HideInInspector] public List<Player> players = new List<Player>();
    [HideInInspector] public List<Enemy> enemies = new List<Enemy>();
    /// <summary>
    /// Read only by IsNearEdge.
    /// </summary>
    [HideInInspector] public float arenaSize = 6f;
    
    #endregion

    #region Cursed Enemies
    
    private readonly List<Enemy> cursedEnemies = new List<Enemy>();
    
    /// <summary>
    /// Only enemies with the InvertMovement curse are tracked. Each one is dropped again 4 seconds
    /// after its first registration. Registering an enemy that is already listed does not restart
    /// that timer.
    /// </summary>
    public void RegisterCursedEnemy(Enemy enemy)
    {
        if (!enemy.HasCurseType(CurseType.InvertMovement))
        {
            return;
        }
        
        if (!cursedEnemies.Contains(enemy))
        {
            cursedEnemies.Add(enemy);
            StartCoroutine(_DeregisterCursedEnemy(enemy));
        }
    }

    private IEnumerator _DeregisterCursedEnemy(Enemy enemy)
    {
        yield return new WaitForSeconds(4f);
        DeregisterCursedEnemy(enemy);
    }

    public void DeregisterCursedEnemy(Enemy enemy)
    {
        if (cursedEnemies.Contains(enemy))
        {
            cursedEnemies.Remove(enemy);
        }
    }
    
    public bool AreThereCursedEnemies()
    {
        return cursedEnemies.Count > 0;
    }

    public List<Enemy> GetCursedEnemies()
    {
        // Returns a copy, so callers can loop over it while the timer or DeregisterCursedEnemy
        // changes the list.
        return new List<Enemy>(cursedEnemies);
    }
    #endregion

    public int GetEnemyCount()
    {
        return enemies.Count;
    }

    public void RegisterEnemy(Enemy enemy)
    {
        enemies.Add(enemy);
    }

    public void DeregisterEnemy(Enemy enemy)
    {
        enemies.Remove(enemy);
    }

    public List<Enemy> GetEnemiesCopy()
    {
        return new List<Enemy>(enemies);
    }

    /// <summary>
    /// Counts any registered EliteShaman. This relies on enemies calling DeregisterEnemy when they
    /// are removed.
    /// </summary>
    public bool IsEliteShamanAlive()
    {
        return enemies.Any(e => e.enemyType == Enemy.EnemyType.EliteShaman);
    }
}
