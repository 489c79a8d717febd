/*
 * Keeps co-op team totals on top of the shared per-player scoring, so every KO and every point
 * awarded also feeds a single team count. When a KO is cashed in, the base class first settles the
 * entity's score mods. This class then orders them, awards each mod's points in turn to the
 * culprit player, announces the KO to the feed and spawns score popups. The team score, KO count
 * and derived average are read back through getters, and ResetScore clears both the team totals
 * and the HUD.
 */
using UnityEngine;

public class CoopScoreManager : ScoreManager
{
    /// <summary>
    /// Hides the base singleton field; for the first instance Awake sets both, so
    /// ScoreManager.instance and this one point at the same object.
    /// </summary>
    public static new CoopScoreManager instance;

    [HideInInspector]
    public CoopScoreHUD scoreHUD;
    
    private SummaryCanvas summaryCanvas;
    
    private int totalKOCount;
    private int totalScore;
    
    protected override void Awake()
    {
        base.Awake();

        if (instance == null)
        {
            instance = this;
            scoreHUD = FindObjectOfType<CoopScoreHUD>();
            summaryCanvas = FindObjectOfType<SummaryCanvas>();
        }
        else
            Destroy(gameObject);
    }

    public override void IncreaseScoreLabel(int points)
    {
        scoreHUD.IncreaseScoreLabel(points);
        
        // Runs after each label update so the leader highlight follows the new scores.
        CheckPlayerHighlights();
    }

    public override void ResetScore()
    {
        base.ResetScore();
        
        totalScore = 0;
        totalKOCount = 0;
        scoreHUD.ResetHUD();
    }

    /// <summary>
    /// Every KO counts toward the team total, whoever caused it; only a player culprit also raises
    /// that player's own count.
    /// </summary>
    public void RegisterKO(Entity culprit)
    {
        totalKOCount++;
        
        if (culprit is Player player)
        {
            IncreaseTrackedKOCount(player.GetPlayerConfig());
        }
    }
    
    private void IncreaseTrackedKOCount(PlayerConfig pConfig)
    {
        if (PlaySessionManager.instance.AreAllPlayersKOd())
            return;
        
           playerScoreTrackers[pConfig.playerIndex].koCount++;
    }

    public int GetTotalScore()
    {
        return totalScore;
    }

    public override void IncreaseScore(PlayerConfig pConfig, int pointValue, ScoreMod mod, bool updateScoreLabel = false)
    {
        base.IncreaseScore(pConfig, pointValue, mod, updateScoreLabel);
        
        // Added even when the config is null, so team points include KOs no player is credited
        // with.
        totalScore += pointValue;
    }
    
    public int GetTotalKOCount()
    {
        return totalKOCount;
    }

    public float GetAveragePointsPerKO()
    {
        return GetTotalScore() * (1f / GetTotalKOCount());
    }

    public override void CashInPointsFromKO(Entity entity, Entity culprit)
    {
        base.CashInPointsFromKO(entity, culprit);
        
        if(!PlaySessionManager.instance.AreAllPlayersKOd())
        {
            int prevPoints = 0;
            ScoreModBundle bundle = new ScoreModBundle();
            bundle.AccreditToEntity(entity.scoreModBundle.source);
            foreach (ScoreMod mod in entity.scoreModBundle.mods)
            {
                bundle.AddScoreMod(mod);
            }

            bundle.mods.Sort(ScoreModLibrary.instance.SortByListIndex);

            // Mods are valued in sorted order, each given the points awarded so far; after the
            // loop prevPoints holds the KO's full total.
            foreach(ScoreMod mod in bundle.mods)
            {
                int points = mod.DetermineTotalPointValue(prevPoints);

                if (culprit is Player player)
                {
                    IncreaseScore(player.GetPlayerConfig(), points, mod);
                }
                else
                {
                    IncreaseScore(null, points, mod);
                }
                prevPoints += points;
            }

            SendKOFeedEvent(bundle, prevPoints);

            // The KO's points count toward the player's one-shot and single-KO records.
            if (culprit is Player recordHolder)
            {
                recordHolder.HandleRecordShotPoints(prevPoints);
                PlaySessionManager.instance.TryRegisterRecordKOPoints(recordHolder, prevPoints);
            }

            // The thresholds add up: a 50-point KO reaches all three unlocks, and a 36-point one
            // reaches the first two.
            if (GetTotalKOCount() == 0 && culprit is Player p)
            {
                if (prevPoints >= 20)
                    PlaySessionManager.instance.UnlockHat(p, 4);
                if (prevPoints >= 35)
                    PlaySessionManager.instance.UnlockHat(p, 48);
                if (prevPoints >= 50)
                    PlaySessionManager.instance.UnlockHat(p, 49);
            }

            Instantiate(popupSpawnerPrefab, transform.position, Quaternion.identity).SpawnPopups(entity);
        }
    }

    private void SendKOFeedEvent(ScoreModBundle bundle, int totalPoints)
    {
        EventManager<ScoreModBundle, Entity, int>.Invoke(EventType.OnCreateNewKOFeedItem, bundle, bundle.source, totalPoints);
    }
    
    public int GetMVPIndex()
    {
        // Only a strictly higher score takes the lead, so ties keep the earlier player and
        // all-zero scores return 0.
        int highestScore = 0;
        int index = 0;
        for(int i = 0; i < playerScoreTrackers.Length; i++)
        {
            if (playerScoreTrackers[i].score > highestScore)
            {
                highestScore = playerScoreTrackers[i].score;
                index = i;
            }
        }
        return index;
    }
}
