/*
 * Rolls a chance, picks a weighted random crowd request that suits the given wave, stores it as
 * the current request and shows it on the HUD. EndRequest clears it and hides the HUD, and
 * TryGetCurrentRequest reads it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CrowdRequestHandler : MonoBehaviour
{
    public CrowdRequestHUD crowdRequestHUD;
    private CrowdRequest currentRequest;
    [Range(0f, 1f)]
    public float chanceForAnyRequest;

    public CrowdRequest[] crowdRequests;

    public void TryGenerateCrowdRequest(EnemyWave currentWave)
    {
        // chance check
        if (UnityEngine.Random.Range(0f, 1f) > chanceForAnyRequest)
        {
            // Reached when the float roll, which includes both 0 and 1, exceeds
            // chanceForAnyRequest, so a chance of 1 never returns here.
            return;
        }

        currentRequest = PickRandomCrowdRequest(currentWave);

        crowdRequestHUD.ShowRequest(currentRequest);
    }

    private CrowdRequest PickRandomCrowdRequest(EnemyWave currentWave)
    {
        List<CrowdRequest> validReqs = new();

        // add all general ones, the ones that do not require a specific type of enemy
        validReqs.AddRange(crowdRequests.Where(r => r.requiresOneOfEnemy.Length == 0));

        // add PC ones
        if (currentWave.ContainsEnemyOfType(Enemy.EnemyType.PineappleCannoneer, Enemy.EnemyType.ElitePineappleCannoneer))
        {
            // Only requests listing the base enemy type match here. A request listing both base
            // types is added once per matching branch, so it weighs double when both are present.
            validReqs.AddRange(crowdRequests.Where(r => r.requiresOneOfEnemy.Contains(Enemy.EnemyType.PineappleCannoneer)));
        }

        // add Shaman ones
        if (currentWave.ContainsEnemyOfType(Enemy.EnemyType.Shaman, Enemy.EnemyType.EliteShaman))
        {
            validReqs.AddRange(crowdRequests.Where(r => r.requiresOneOfEnemy.Contains(Enemy.EnemyType.Shaman)));
        }

        int weightSum = validReqs.Sum(request => request.weight);

        int currentWeightSum = 0;
        // Integer Random.Range excludes its top. With weights 5, 3 and 2 the roll is 0..9: 0–4
        // picks the first, 5–7 the second and 8–9 the third.
        int randomNumber = UnityEngine.Random.Range(0, weightSum);
        foreach (CrowdRequest crowdRequest in validReqs)
        {
            currentWeightSum += crowdRequest.weight;
            if (randomNumber < currentWeightSum)
            {
                return crowdRequest;
            }
        }
        return null;
    }

    public void EndRequest(bool hideFast = false)
    {
        currentRequest = null;
        crowdRequestHUD.HideRequest(hideFast);
    }

    public CrowdRequest TryGetCurrentRequest()
    {
        return currentRequest;
    }
}

[Serializable]
public class CrowdRequest
{
    public int weight = 5;
    public ScoreModLibrary.ModType scoreModType;
    public int extraPoints;
    [Range(1f, 2f)]
    public float extraMtp;
    /// <summary>
    /// When this is empty the request suits any wave.
    /// </summary>
    public Enemy.EnemyType[] requiresOneOfEnemy;

}
