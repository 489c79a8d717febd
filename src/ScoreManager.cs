/*
 * Provides the shared scoring logic for game modes as a singleton that turns a knocked-out
 * entity's score mods into a final bundle and credits points to per-player trackers.
 * CashInPointsFromKO sets up the base mod and adds spawn-kill, one-shot, crowd-request and other
 * mods. For player culprits it also triggers achievement progress and hat unlocks, and subclasses
 * then read the finished bundle to award points. RegisterPlayers must run before scoring, since
 * IncreaseScore, highlighting and resetting all index the tracker array. A spawn-kill chain
 * carries over between KOs in two fields and is reset on game over.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ScoreManager : MonoBehaviour
{
    public PlayerScoreTracker[] playerScoreTrackers { get; protected set; }

    public static ScoreManager instance;

    protected PlaySessionManager psManager;

    public ScorePopupSpawner popupSpawnerPrefab;
    
    /// <summary>
    /// Whether the previous KO was a player spawn kill; any other KO breaks the chain.
    /// </summary>
    private bool wasLastEnemySpawnKilled;
    private float spawnKillMultiplier = 1.25f;

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Runs only for the first instance, so duplicates never add the game-over listener.
            OnNewInstance();
        }
        else
            Destroy(gameObject);
    }

    protected virtual void OnNewInstance()
    {
        psManager = GetComponentInParent<PlaySessionManager>();

        EventManager.AddListener(EventType.OnGameOver, ResetSpawnKillVariables);
    }

    void ResetSpawnKillVariables()
    {
        wasLastEnemySpawnKilled = false;
        spawnKillMultiplier = 1.25f;
    }

    public abstract void IncreaseScoreLabel(int points);

    public virtual void CashInPointsFromKO(Entity entity, Entity culprit)
    {
        // Without its own bundle the entity gets a fresh one here that only this method sees.
        ScoreModBundle bundle = entity.scoreModBundle ?? new();

        bool hasAHitMod = bundle.HasModOfType(ScoreModLibrary.ModType.Bullet);
        bool hasTackleMod = bundle.HasModOfType(ScoreModLibrary.ModType.Tackle);

        // A KO with both a bullet and a tackle keeps only the bullet; hasTackleMod keeps its
        // earlier value for the checks further down.
        if (hasAHitMod && hasTackleMod)
        {
            bundle.RemoveMod(ScoreModLibrary.ModType.Tackle);
        }
        else if(!bundle.HasBaseMod())
        {
            // A KO with no base mod is scored as an accident.
            bundle.AddScoreMod(ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.Accident));
            if (entity is Enemy enemy && enemy.WasTacklingPlayer())
                bundle.AddScoreMod(ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.Baited));
        }

        ScoreMod baseMod = bundle.GetBaseMod();
        
        if(baseMod != null)
            baseMod.basePoints = entity.basePointsOnKO;

        bool hasRegisteredSpawnKill = false;
        
        if (culprit is Player player)
        {
            // check if the spawn kill modifier is applicable
            if (Time.time - entity.spawnTime < 0.75f * (0.1f * entity.basePointsOnKO))
            {
                // Chained spawn kills step the multiplier through 1.25, 1.375 and 1.5, then hold
                // it at 1.5; a spawn kill after any other KO starts again at 1.25.
                if (wasLastEnemySpawnKilled) // is part of a chain?
                {
                    if (spawnKillMultiplier < 1.5f)
                        spawnKillMultiplier += 0.125f;
                }
                else
                    spawnKillMultiplier = 1.25f; // reset multi

                ScoreMod spawnKill = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.SpawnKill);
                spawnKill.multiplier = spawnKillMultiplier;
                bundle.AddScoreMod(spawnKill);

                hasRegisteredSpawnKill = true; // only named for future chain
            }
            else if(entity.scoreModBundle != null && !entity.hadBundleCleared)
            {
                // The one-shot mod needs a bundle the entity already carried and that was not
                // cleared.
                bundle.AddScoreMod(ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.OneShot));
            }

            // check achievements
            if (bundle.HasModOfType(ScoreModLibrary.ModType.Quickscope))
            {
                // A player KO with the mod calls ProgressAchievement and one without it calls
                // ClearAchievementProgress; the same pattern follows for the next achievement.
                PlaySessionManager.instance.ProgressAchievement(player,28, 1);
            }
            else
            {
                PlaySessionManager.instance.ClearAchievementProgress(player, 28);
            }

            if (bundle.HasModOfType(ScoreModLibrary.ModType.Rampage))
            {
                PlaySessionManager.instance.ProgressAchievement(player,57, 1);
            }
            else
            {
                PlaySessionManager.instance.ClearAchievementProgress(player, 57);
            }

            if(bundle.HasModOfType(ScoreModLibrary.ModType.GorillaSmash))
            {
                // The gorilla smash mod is always worth 10 base points, whatever the entity.
                bundle.GetModOfType(ScoreModLibrary.ModType.GorillaSmash).basePoints = 10;
                
                // unlock hat
                if(bundle.HasModOfType(ScoreModLibrary.ModType.Tackle) || bundle.HasModOfType(ScoreModLibrary.ModType.Bullet))
                    PlaySessionManager.instance.UnlockHat(player, 15);
            }

            if (bundle.HasModOfType(ScoreModLibrary.ModType.Cursed) && entity is Shaman)
            {
                PlaySessionManager.instance.UnlockHat(player, 39);
            }
            
            if (bundle.HasModOfType(ScoreModLibrary.ModType.AroundTheWorld))
            {
                PlaySessionManager.instance.UnlockHat(player, 56);
            }
            
            // Uses the tackle flag read at the start, a weight multiplier below 1 and an impact
            // distance of at least the arena size.
            if (hasTackleMod && entity.weightImpactMtp < 1 && entity.ImpactPointToEdgeDistance() >= PlaySessionManager.instance.arenaSize)
            {
                ScoreMod movingMountains = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.MovingMountains);
                bundle.AddScoreMod(movingMountains);
            }

            CrowdRequestHandler crHandler = PlaySessionManager.instance.enemySpawner.crowdRequestHandler;
            CrowdRequest req = crHandler.TryGetCurrentRequest();
            // A current crowd request is met when the bundle has its mod type; the reward mod
            // carries the request's points and multiplier, and the request is ended.
            if (req != null && bundle.HasModOfType(req.scoreModType))
            {
                ScoreMod reqMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.CrowdRequest);
                reqMod.basePoints = req.extraPoints;
                reqMod.multiplier = req.extraMtp;
                bundle.AddScoreMod(reqMod);
                crHandler.EndRequest(false);
            }
            
        }

        // Non-player culprits leave this false, so they also break a spawn-kill chain.
        wasLastEnemySpawnKilled = hasRegisteredSpawnKill;
    }

    protected virtual void OnDestroy()
    {
        EventManager.RemoveListener(EventType.OnGameOver, ResetSpawnKillVariables);
    }

    public virtual void RegisterPlayers(PlayerConfig[] playerConfigs)
    {
        // One tracker per config; IncreaseScore indexes it by playerIndex, which must lie within
        // this length.
        playerScoreTrackers = new PlayerScoreTracker[playerConfigs.Length];
        for (int i = 0; i < playerConfigs.Length; i++)
        {
            playerScoreTrackers[i] = new PlayerScoreTracker();
        }
    }

    public virtual void IncreaseScore(PlayerConfig pConfig, int pointValue, ScoreMod mod, bool updateScoreLabel = false)
    {
        // Points stop counting once all players are KO'd.
        if (PlaySessionManager.instance.AreAllPlayersKOd())
            return;

        if(pConfig != null)
            playerScoreTrackers[pConfig.playerIndex].RegisterPoints(pointValue, mod);
        
        // A null config still updates the label, so unattributed points show on screen without
        // reaching any tracker.
        if(updateScoreLabel)
            IncreaseScoreLabel(pointValue);
    }

    protected virtual void CheckPlayerHighlights()
    {
        // With fewer than two players no highlighting is done.
        if (playerScoreTrackers.Length < 2)
            return;

        int highestScore = 0;
        int iOfLeadingPlayer = -1;
        for (int i = 0; i < playerScoreTrackers.Length; i++)
        {
            PlayerScoreTracker tracker = playerScoreTrackers[i];
            if (tracker.score > highestScore)
            {
                highestScore = tracker.score;
                iOfLeadingPlayer = i;
            }
        }
        
        // If no one scores above zero the index stays -1 and every name is unhighlighted; ties
        // leave the earlier player highlighted.
        for (int i = 0; i < playerScoreTrackers.Length; i++)
        {
            PlaySessionManager.instance.players[i].HighlightName(i == iOfLeadingPlayer);
        }
    }

    public virtual void ResetScore()
    {
        foreach(PlayerScoreTracker t in playerScoreTrackers)
            t.Reset();

        for (int i = 0; i < playerScoreTrackers.Length; i++)
        {
            PlaySessionManager.instance.players[i].HighlightName(false);
        }
    }

    public Dictionary<ScoreModData, int> GetAllModMapPoints()
    {
        Dictionary<ScoreModData, int> bigDic = new Dictionary<ScoreModData, int>();
        foreach (PlayerScoreTracker tracker in playerScoreTrackers)
        {
            // Sums each mod's points across all players into a new dictionary without changing the
            // trackers.
            Dictionary<ScoreModData, int> dic = tracker.pointsPerModMap;
            foreach (KeyValuePair<ScoreModData, int> kvp in dic)
            {
                if (bigDic.ContainsKey(kvp.Key))
                {
                    bigDic[kvp.Key] += kvp.Value;
                }
                else
                {
                    bigDic.Add(kvp.Key, kvp.Value);
                }
            }
        }

        return bigDic;
    }
}

public class PlayerScoreTracker
{
    public readonly Dictionary<ScoreModData, int> pointsPerModMap = new();

    public int score;

    public int koCount;

    /// <summary>
    /// Highest points from a single KO; Reset leaves it untouched.
    /// </summary>
    private int totalPointsOnCoolestKO;

    public void Reset()
    {
        score = 0;
        koCount = 0;
        pointsPerModMap.Clear();
    }

    public void RegisterPoints(int points, ScoreMod mod = null)
    {
        score += points;

        // Points without a mod count toward the score but not toward the per-mod map.
        if (mod != null)
        {
            if (pointsPerModMap.ContainsKey(mod.data))
            {
                pointsPerModMap[mod.data] += points;
            }
            else
                pointsPerModMap.Add(mod.data, points);
        }
    }

    public void TryRegisterCoolestKO(int pointsFromKO)
    {
        if (pointsFromKO > totalPointsOnCoolestKO)
            totalPointsOnCoolestKO = pointsFromKO;
    }
}
