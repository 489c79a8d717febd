/*
 * Runs versus matches on top of ScoreManager. It tracks round wins per player config, ends a round
 * once all but one player are benched, and ends the match when a player reaches
 * requiredWinsForVictory. BenchPlayer starts HandleEndOfRound, which awards the survivor a win and
 * then either ends the game or calls StartNewRound to respawn benched players and give a surfboard
 * to the player ranked last. Rankings come from GetSortedPlayerVersusCanvases and drive HUD
 * position labels, name highlighting and the surfboard.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ProtectedSaveFiles.Basic;
using TMPro;
using UnityEngine;

public class VersusScoreManager : ScoreManager
{
    private List<Player> benchedPlayers = new List<Player>();
    public TMP_Text roundPopupLabel;
    public Animator roundPopupAnimator;
    public VersusScoreHUD[] scoreHUDs;
    public int requiredWinsForVictory = 3;
    Dictionary<PlayerConfig, int> roundsWon;
    bool haveKOsBeenMade = false;
    int currentRoundNumber;
    /// <summary>
    /// Counts down by frame time; it is reset to 2 s only after a powerup spawn.
    /// </summary>
    float powerupSpawnAttemptCooldown;

    protected override void OnNewInstance()
    {
        base.OnNewInstance();
        // This listener is removed again in OnDestroy so no handler outlives the instance.
        EventManager<Player, int>.AddListener(EventType.OnGainHealth, RestorePlayerHealth);
    }

    void Start()
    {
        if (GameManager.instance.IsDemoBuild())
        {
            SaveController.Data.demoVersusGamesPlayed++;
            // In a demo build each versus game is counted, and versus is set to re-enable 18 hours
            // from now.
            SaveController.Data.enableVersusAtDateTime = System.DateTime.Now.AddHours(18f);
            SaveController.Save();
        }
    }

    void RestorePlayerHealth(Player player, int points)
    {
        player.RestoreHealth(points);
    }

    VersusScoreHUD GetHUDFromPlayer(PlayerConfig pConfig)
    {
        return scoreHUDs.FirstOrDefault(h => h.IsAssignedToPlayer(pConfig));
    }

    public override void RegisterPlayers(PlayerConfig[] playerConfigs)
    {
        playerScoreTrackers = new PlayerScoreTracker[playerConfigs.Length];
        roundsWon = new Dictionary<PlayerConfig, int>();
        for (int i = 0; i < playerConfigs.Length; i++)
        {
            playerScoreTrackers[i] = new PlayerScoreTracker();
            // HUD slots are assigned by index, so scoreHUDs needs at least as many entries as
            // there are player configs.
            scoreHUDs[i].AssignToPlayer(playerConfigs[i]);
            roundsWon.Add(playerConfigs[i], 0);
        }
    }

    void Update()
    {
        powerupSpawnAttemptCooldown -= Time.deltaTime;
        if (powerupSpawnAttemptCooldown <= 0)
        {
            // Spawns powerups every 2 s once every living player has at least 2 round wins. All
            // returns true on an empty set, so this also passes when no player is alive. Until
            // then the check runs every frame.
            if (PlaySessionManager.instance.players.Where(p => p.IsAlive()).All(p => roundsWon[p.GetPlayerConfig()] >= 2))
            {
                ItemSpawnManager.instance.SpawnRandomPowerup();
                powerupSpawnAttemptCooldown = 2f;
            }
        }
    }

    public override void IncreaseScoreLabel(int points)
    {
        Debug.Log("VersusScoreManager.IncreaseScoreLabel() called");
    }

    public override void CashInPointsFromKO(Entity entity, Entity culprit)
    {
        base.CashInPointsFromKO(entity, culprit);

        // The base class has already handled the KO; popups and per-mod points apply only when the
        // entity carries a bundle and a culprit exists.
        if (entity.scoreModBundle == null) return;
        if (!culprit) return;

        ScorePopupSpawner popupSpawner = Instantiate(popupSpawnerPrefab, transform.position, Quaternion.identity);
        popupSpawner.SetPopupTargetTx(culprit.transform);
        popupSpawner.SpawnPopupsAtEdge(entity);

        int prevPoints = 0;

        ScoreModBundle consolidatedBundle = new ScoreModBundle();
        consolidatedBundle.AccreditToEntity(entity.scoreModBundle.source);
        foreach (ScoreMod scoreMod in entity.scoreModBundle.mods)
        {
            consolidatedBundle.AddScoreMod(scoreMod);
        }
        // Mods are ordered by their library index before scoring, because each mod's value may
        // depend on the points already awarded.
        consolidatedBundle.mods.Sort(ScoreModLibrary.instance.SortByListIndex);

        foreach (ScoreMod mod in consolidatedBundle.mods)
        {
            // prevPoints is the running total of earlier mods in this KO, and at the end it holds
            // the KO's full point value, which is sent with the feed event.
            int pointValue = mod.DetermineTotalPointValue(prevPoints);
            // The culprit is cast to Player, so only players can be credited here.
            IncreaseScore(((Player)culprit).GetPlayerConfig(), pointValue, mod, false);
            prevPoints += pointValue;
        }

        EventManager<ScoreModBundle, Entity, int>.Invoke(EventType.OnCreateNewKOFeedItem, consolidatedBundle, consolidatedBundle.source, prevPoints); // tell kofeed to display bundle
    }

    public int CashInBonusPointsFromRoundWin(Player winner)
    {
        ScoreModBundle bundle = new ScoreModBundle();
        bundle.AccreditToEntity(winner);

        ScorePopupSpawner popupSpawner = Instantiate(popupSpawnerPrefab, transform.position, Quaternion.identity);
        popupSpawner.SpawnPopups(winner.transform.position + Vector3.right, bundle);

        // The bonus equals the number of opponents; with 4 players the winner gets 3.
        return PlaySessionManager.instance.players.Count - 1;
    }

    int GetPlayerRank(PlayerScoreTracker tracker)
    {
        List<PlayerScoreTracker> sortedTrackers = new List<PlayerScoreTracker>(playerScoreTrackers);
        // Sorted by score in descending order, so index 0 is the leader.
        sortedTrackers.Sort((PlayerScoreTracker a, PlayerScoreTracker b) => b.score.CompareTo(a.score));
        return sortedTrackers.IndexOf(tracker);
    }

    Vector3 DeterminePopupSpawnPos(Entity entity)
    {
        // Projects the entity's direction from the origin out to the arena radius; an entity at
        // the origin gives the origin.
        return entity.transform.position.normalized * PlaySessionManager.instance.arenaSize;
    }

    public void SortPlayerScoreHUDs()
    {
        List<PlayerVersusCanvas> originalPVCs = PlaySessionManager.instance.players.Select(p => p.GetVersusCanvas()).ToList();
        List<PlayerVersusCanvas> sortedPVCs = GetSortedPlayerVersusCanvases(originalPVCs);
        for (int i = 0; i < playerScoreTrackers.Length; i++)
        {
            // Each HUD shows its player's rank in sorted order, so players and scoreHUDs must
            // share the same order.
            scoreHUDs[i].UpdatePositionLabel(sortedPVCs.IndexOf(originalPVCs[i]));
        }
        CheckPlayerHighlights();
    }

    List<PlayerVersusCanvas> GetSortedPlayerVersusCanvases(List<PlayerVersusCanvas> pvcs)
    {
        // Ranks by wins, then remaining lives, then hitpoints, all descending. OrderBy is stable,
        // so full ties keep the players' list order.
        return pvcs.OrderByDescending(pvc => pvc.GetWins())
        .ThenByDescending(pvc => pvc.GetRemainingLives())
        .ThenByDescending(pvc => pvc.GetHitpoints())
        .ToList();
    }

    public void BenchPlayer(Player player)
    {
        benchedPlayers.Add(player);
        // The round ends when all but one player are benched; with 4 players the third benching
        // starts HandleEndOfRound.
        if (benchedPlayers.Count == PlaySessionManager.instance.players.Count - 1)
        {
            StartCoroutine(HandleEndOfRound());
        }
    }

    public void StartNewVersusGame()
    {
        // OnVersusGameStart below raises this to 1 and shows "FIGHT!", so the first StartNewRound
        // shows "Round 2".
        currentRoundNumber = 0;

        if(GameManager.instance.IsDemoBuild())
        {
            SaveController.Data.demoVersusGamesPlayed++;
            SaveController.Data.enableVersusAtDateTime = System.DateTime.Now.AddHours(18f);
            SaveController.Save();
        }

        // Activate surfboard
        Instantiate(PlaySessionManager.instance.surfboardSpawnPrefab, Vector3.zero, Quaternion.identity);
        OnVersusGameStart();
        PlayerConfig[] pConfigs = PlaySessionManager.instance.players.Select(p => p.GetPlayerConfig()).ToArray<PlayerConfig>();

        foreach (Player player in PlaySessionManager.instance.players)
        {
            playerScoreTrackers = new PlayerScoreTracker[pConfigs.Length];
            roundsWon = new Dictionary<PlayerConfig, int>();
            for (int i = 0; i < pConfigs.Length; i++)
            {
                playerScoreTrackers[i] = new PlayerScoreTracker();
                scoreHUDs[i].ResetRoundWins();
                roundsWon.Add(pConfigs[i], 0);
            }
            // Each player loses carried shots, surfboard and warp, and gets a fresh versus canvas.
            player.UnloadPineappleShot();
            player.DeactivateSurfboard();
            player.DisableWarp();
            player.ResetVersusCanvas(true);
        }
        benchedPlayers.Clear();
    }

    IEnumerator HandleEndOfRound()
    {
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.RoundEnd);
        yield return new WaitForSeconds(.5f);

        // The survivor is the first player not benched; if everyone is benched the round ends
        // without a winner and a new round starts.
        Player survivor = PlaySessionManager.instance.players.FirstOrDefault(p => !benchedPlayers.Contains(p));
        if (!survivor)
        {
            StartNewRound();
            yield break;
        }

        // Waits until the survivor is back in the arena before awarding the win, or until it is
        // benched, as it then stays out of the arena.
        while (survivor.IsOutOfArena() && !benchedPlayers.Contains(survivor))
        {
            yield return new WaitForSeconds(.5f);
        }

        // The survivor may have been benched during the waits above, in which case no win is
        // awarded and a new round starts.
        if (!benchedPlayers.Contains(survivor))
        {
            StartCoroutine(survivor.OnVersusRoundWon());
            PlayerConfig pConfig = survivor.GetPlayerConfig();
            // Wins are keyed by player config, and the HUD found for that config shows the new
            // win.
            roundsWon[pConfig] += 1;
            VersusScoreHUD hud = GetHUDFromPlayer(pConfig);
            hud.RegisterRoundWin();
            // The match ends when a player reaches exactly requiredWinsForVictory; with the
            // default of 3, the third round win ends it.
            if (roundsWon[pConfig] == requiredWinsForVictory)
            {
                // End versus game
                foreach(Player player in PlaySessionManager.instance.players)
                {
                    player.SwitchToMenuInput();
                }

                PlaySessionManager.instance.OnVersusGameEnd(pConfig);
            }
            else /*(Start new round)*/
            {
                StartNewRound();
                // The survivor of the previous round gets a plum at the start of the next round.
                ItemSpawnManager.instance.SpawnPlum(survivor);
            }
        }
        else
        {
            StartNewRound();
        }

    }

    public bool IsPlayerBenched(Player player)
    {
        return benchedPlayers.Contains(player);
    }

    void StartNewRound()
    {
        currentRoundNumber += 1;
        roundPopupLabel.text = "Round " + currentRoundNumber;
        roundPopupAnimator.Play("wavePopup-show");
        // The KO flag starts each round false and is set again by OnPlayerKO.
        haveKOsBeenMade = false;
        // Only benched players are respawned; the survivor keeps its current state.
        foreach (Player player in benchedPlayers)
        {
            player.ResetVersusCanvas(false);
            player.Respawn();
        }
        benchedPlayers.Clear();
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.RoundStart);
        GiveSurfboardToPlayerInLast();
    }

    void GiveSurfboardToPlayerInLast()
    {
        List<PlayerVersusCanvas> pvcs = PlaySessionManager.instance.players.Select(p => p.GetVersusCanvas()).ToList();
        List<PlayerVersusCanvas> sortedPVCs = GetSortedPlayerVersusCanvases(pvcs);
        // Last in the ranking means fewest wins, then fewest lives, then fewest hitpoints.
        sortedPVCs.Last().GetPlayer().ActivateSurfboard();
    }

    public PlayerScoreTracker GetPlayerScoreTracker(PlayerConfig pConfig)
    {
        // Indexes by playerIndex, so trackers must have been created in the order of player
        // indices.
        return playerScoreTrackers[pConfig.playerIndex];
    }

    protected override void CheckPlayerHighlights()
    {
        List<PlayerVersusCanvas> pvcs = PlaySessionManager.instance.players.Select(p => p.GetVersusCanvas()).ToList();
        List<PlayerVersusCanvas> sortedPVCs = GetSortedPlayerVersusCanvases(pvcs);
        for (int i = 0; i < PlaySessionManager.instance.players.Count; i++)
        {
            Player player = PlaySessionManager.instance.players[i];
            // Only the top-ranked player is highlighted; on a full tie that is the one earliest in
            // the players list.
            player.HighlightName(player == sortedPVCs[0].GetPlayer());
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager<Player, int>.RemoveListener(EventType.OnGainHealth, RestorePlayerHealth);
    }

    public void SetPlayerLives(PlayerConfig pConfig, int remainingLives)
    {
        GetHUDFromPlayer(pConfig).SetPlayerLives(remainingLives);
        // Lives are part of the ranking, so the HUD positions and highlight are refreshed after
        // every change.
        SortPlayerScoreHUDs();
    }

    public bool HaveKOsBeenMade()
    {
        return haveKOsBeenMade;
    }

    public void OnPlayerKO()
    {
        haveKOsBeenMade = true;
    }

    public void OnVersusGameStart()
    {
        currentRoundNumber += 1;
        roundPopupLabel.text = "FIGHT!";
        roundPopupAnimator.Play("wavePopup-show");
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.RoundStart);
    }

}
