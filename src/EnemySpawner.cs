/*
 * Runs arcade waves: Init queues the configured waves from the first one flagged startHere.
 * Update, throttled to 0.1-second ticks, releases the current wave's spawns one at a time as each
 * entry's spawn behaviour, the wave's spawn-cost budget and a KO-scaled interval allow. When a
 * wave is fully spawned and cleared, a two-second break leads to the next wave and its score, hat
 * and crowd-request hooks. If all players are KO'd instead, later waves' spawns are appended to
 * the current one. OnEnemyKOed feeds the alive count and spent budget that gate all of this.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

public class EnemySpawner : MonoBehaviour
{
    [Header("References")]
    public GroundItemSpawn surfboardSpawnPrefab;
    public Enemy albinoMonkeyPrefab;
    public Enemy kamikazeMonkeyPrefab;
    /// <summary>
    /// Filled in Awake by GetComponentInChildren, so a CrowdRequestHandler must sit on this object
    /// or a child.
    /// </summary>
    [HideInInspector] public CrowdRequestHandler crowdRequestHandler;

    [Header("Components")]
    public TMP_Text waveLabel;
    public TMP_Text wavePopupLabel;
    public Animator wavePopupLabelAnimator;

    [Header("Variables")]

    public float baseSpawnInterval = 3.5f;           // Normal interval between spawns
    public float baseIntervalAt100 = 1.5f;           // Minimum interval if 100 KOs have been reached
    public float maxPerformanceIntervalMtp = 0.33f;  // Interval will be multiplied by this value at most (based on player performance)

    /// <summary>
    /// Used as a modulus in TrySpawnSurfboard, so it must not be zero.
    /// </summary>
    public int spawnSurfboardEvery = 5;    // Spawn a surfboard every X waves (for now)

    public EnemyWave[] waves;

    private Queue<EnemyWave> waveQueue;
    private float timeSinceLastSpawn;
    private EnemyWave currentWave;
    private int currentWaveNumber;
    /// <summary>
    /// Becomes null after each spawn and stays null once the wave's queue is drained. Update reads
    /// null with no enemies alive as the end of the wave.
    /// </summary>
    private EnemySpawn nextSpawn;
    private Enemy lastSpawnedEnemy;
    private float arenaSize;
    private int enemiesAlive;
    private int currentTotalSpawnValue;
    private bool isInbetweenWaves;
    private float timeSinceLastUpdate;
    private Vector2 previousSpawnPos = Vector2.zero;
    private bool isFinalWaveFinished;

    private void Awake()
    {
        crowdRequestHandler = GetComponentInChildren<CrowdRequestHandler>();
    }

    void Start()
    {
        // Grab important components
        arenaSize = PlaySessionManager.instance.arenaSize;
        // Counts spawns in every wave, including those before the startHere wave that Init skips.
        PlaySessionManager.instance.totalEnemiesToSpawn = waves.Sum(w => w.enemySpawns.Length);
    }


    public void Init()
    {
        waveQueue = new Queue<EnemyWave>();
        // Latches at the first wave with startHere, so that wave and all later ones are queued in
        // order. If no wave has it set, the queue stays empty and the Dequeue below throws.
        bool hasStarted = false;

        foreach (var wave in waves)
        {
            if (wave.startHere)
                hasStarted = true;

            if (hasStarted)
                waveQueue.Enqueue(wave);
        }
        // currentWaveNumber is not raised here, so after ResetSpawner this first wave runs as wave
        // 0 with a blank label, and the next one shows as Wave 1.
        currentWave = waveQueue.Dequeue();
        currentWave.OnWaveStart();
        nextSpawn = currentWave.GetNextEnemySpawn();

        waveLabel.text = "";
    }


    // Update is called once per frame
    void Update()
    {
        timeSinceLastSpawn += Time.deltaTime;
        timeSinceLastUpdate += Time.deltaTime;

        // Spawn logic runs at most every 0.1 seconds, while timeSinceLastSpawn keeps growing every
        // frame so interval checks see the full elapsed time.
        if (isInbetweenWaves || !(timeSinceLastUpdate >= 0.1f)) return;

        timeSinceLastUpdate = 0f;

        if (nextSpawn == null && enemiesAlive == 0)
        {
            StartNextWave();
            return;
        }

        if (nextSpawn != null && NextEnemyCanSpawn())
        {
            SpawnNextEnemy();

            // SpawnNextEnemy clears nextSpawn, so it is refilled only while spawns remain.
            // Otherwise it stays null to mark the wave as fully spawned.
            if (!currentWave.IsSpawnQueueEmpty())
            {
                nextSpawn = currentWave.GetNextEnemySpawn();
            }
        }
    }

    #region Wave Handling

    private void TrySpawnSurfboard()
    {
        // Called before _StartNextWave raises the counter, so with a value of 5 a surfboard
        // follows the waves counted 0, 5, 10 and 15. A value of 0 throws DivideByZeroException.
        if (currentWaveNumber % spawnSurfboardEvery == 0)
        {
            Instantiate(surfboardSpawnPrefab, Vector2.zero, Quaternion.identity);
        }
    }

    private void StartNextWave()
    {
        // enemiesAlive is already 0 here, since Update only calls this when no enemies remain.
        currentTotalSpawnValue = 0;

        #region demo hotfix
        // demo hotfix: if all players are KO'd, pile the remaining waves' spawns into the current wave
        if (PlaySessionManager.instance.AreAllPlayersKOd())
        {
            currentWave.maxTotalSpawnValue = Mathf.Max(currentWave.maxTotalSpawnValue, 12); // bypass spawn limit

            // Copies the spawns still waiting in the current wave first, so the appended waves
            // follow them.
            Queue<EnemySpawn> newQueue = new(currentWave.GetSpawnQueue());
            // waveNo is the number each queued wave would get, and SkipLast(1) leaves out the
            // final queued wave. Example: at wave 3, waves 4 and 5 are always appended, while wave
            // 6 onward is appended only when every player's profile has reached it.
            int waveNo = currentWaveNumber + 1;
            foreach (EnemyWave nextWave in waveQueue.SkipLast(1))
            {
                // ensure previous waves are spawned up to wave 5...
                if (waveNo <= 5 || HaveAllPlayersReachedWave(waveNo))
                {
                    foreach (EnemySpawn spawn in nextWave.enemySpawns)
                    {
                        newQueue.Enqueue(spawn);
                    }
                }

                waveNo++;
            }

            // Nothing is dequeued from waveQueue, so the appended waves stay queued as well.
            currentWave.SetSpawnQueue(newQueue);

            // GetNextEnemySpawn dequeues, and Queue.Dequeue throws on an empty queue.
            // isInbetweenWaves is not set on this path, so Update keeps running the merged wave.
            if(currentWave.GetSpawnQueueLength() > 0)
                nextSpawn = currentWave.GetNextEnemySpawn();
        }
        #endregion

        else
        {
            StartCoroutine(_StartNextWave());
        }
    }

    /// <summary>
    /// Returns true for an empty player list, and false as soon as one profile's highest reached
    /// arcade wave is below waveNumber.
    /// </summary>
    private bool HaveAllPlayersReachedWave(int waveNumber)
    {
        foreach (Player player in PlaySessionManager.instance.players)
        {
            if (player.GetPlayerConfig().GetProfile().playerStats.arcade_highestWaveReached < waveNumber)
            {
                return false;
            }
        }
        return true;
    }

    private IEnumerator _StartNextWave()
    {
        if (crowdRequestHandler.TryGetCurrentRequest() != null)
        {
            crowdRequestHandler.EndRequest();
        }

        isInbetweenWaves = true;

        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.RoundEnd);

        TrySpawnSurfboard();

        yield return new WaitForSeconds(2f);

        // -------------------------------
        // wave by wave score registration

        if (currentWaveNumber == 5)
        {
            // Runs before the remaining-waves check, so the end of the wave counted 5 registers
            // demo results either way. If all players become KO'd during the wait while waves
            // remain, neither branch below runs and isInbetweenWaves stays true, leaving Update
            // idle.
            PlaySessionManager.instance.RegisterDemoScore();
            PlaySessionManager.instance.RegisterDemoCompletionTime();
            PlaySessionManager.instance.TryUnlockWave6Hats();
        }

        // we get to the next wave *if* there are still waves
        if (waveQueue.Count > 0 && !PlaySessionManager.instance.AreAllPlayersKOd())
        {
            // wave-by-wave score registration
            if (currentWaveNumber == 10)
            {
                PlaySessionManager.instance.TryUnlockWave11Hats();
            }

            // In a demo build the run ends after wave 5 even with waves left. isInbetweenWaves
            // stays set, so spawning stops.
            if (GameManager.instance.IsDemoBuild() && currentWaveNumber == 5)
            {
                isFinalWaveFinished = true;
                PlaySessionManager.instance.OnFinalWaveCompleted();
            }
            else
            {
                currentWave = waveQueue.Dequeue();
                currentWave.OnWaveStart();
                nextSpawn = currentWave.GetNextEnemySpawn();

                GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.RoundStart);

                isInbetweenWaves = false;
                // Wave numbers count waves played since Init, not positions in the waves array, so
                // every wave-number check shifts when startHere skips waves.
                currentWaveNumber++;

                wavePopupLabel.text = "Wave " + currentWaveNumber.ToString();
                wavePopupLabelAnimator.Play("wavePopup-show");

                waveLabel.text = "Wave " + currentWaveNumber.ToString();

                // crowd requests
                // ! started at wave 11
                if (currentWaveNumber >= 11)
                    crowdRequestHandler.TryGenerateCrowdRequest(currentWave);
            }
        }
        else if (waveQueue.Count == 0)
        {
            // all waves have been completed

            isFinalWaveFinished = true;

            // wave-by-wave score registration
            if (currentWaveNumber == 15)
            {
                // Reached only when no waves remain, and it needs the last wave to have been
                // counted 15.
                PlaySessionManager.instance.RegisterFullCompletionTime();
            }

            PlaySessionManager.instance.OnFinalWaveCompleted();
        }
    }
    #endregion

    #region Spawning 

    private bool NextEnemyCanSpawn()
    {
        float spawnInterval;
        // Example: 8 spent plus a cost of 3 against a max of 10 gives 11, so the spawn waits until
        // a KO frees budget. A max of 0 blocks every positive-cost delay-based spawn.
        var doesSpawnFit = currentTotalSpawnValue + nextSpawn.enemyPrefab.spawnCost <= currentWave.maxTotalSpawnValue;
        var areAllPlayersKOd = PlaySessionManager.instance.AreAllPlayersKOd();

        switch (nextSpawn.spawnBehaviour)
        {
            case SpawnBehaviour.AfterFullDelay:
                spawnInterval = DetermineSpawnInterval();
                return doesSpawnFit && timeSinceLastSpawn >= spawnInterval;
            case SpawnBehaviour.AfterHalfDelay:
                spawnInterval = DetermineSpawnInterval() * 0.5f;
                return doesSpawnFit && timeSinceLastSpawn >= spawnInterval;
            // The two grouping behaviours ignore budget and interval and only wait a short fixed
            // delay. With 0.1-second ticks, Simultaneous fires on the next tick.
            case SpawnBehaviour.TogetherWithLast:
                return timeSinceLastSpawn >= 0.250f;
            // The clearing behaviours also ignore the budget. When all players are KO'd they fall
            // back to a full interval, so spawning continues without kills.
            case SpawnBehaviour.WhenOneEnemyLeft:
                return enemiesAlive <= 1 || (areAllPlayersKOd && timeSinceLastSpawn >= DetermineSpawnInterval());
            case SpawnBehaviour.WhenNoEnemiesLeft:
                return enemiesAlive == 0 || (areAllPlayersKOd && timeSinceLastSpawn >= DetermineSpawnInterval());
            case SpawnBehaviour.AfterDoubleDelay:
                spawnInterval = DetermineSpawnInterval() * 2;
                return doesSpawnFit && timeSinceLastSpawn >= spawnInterval;
            case SpawnBehaviour.Simultaneous:
                return timeSinceLastSpawn >= 0.1f;
        }

        return false;
    }

    private float DetermineSpawnInterval()
    {
        int totalKOs = CoopScoreManager.instance.GetTotalKOCount();

        // The base interval comes from Util.Remap of the KO count over 0..100 onto
        // baseSpawnInterval..baseIntervalAt100.
        float mod = Util.Remap(totalKOs, 0f, 100, baseSpawnInterval, baseIntervalAt100);

        // if players perform well: shorten the interval
        if (totalKOs > 0)
        {
            var avgPoints = CoopScoreManager.instance.GetAveragePointsPerKO();
            // An average of 40 acts as 25, and 12 or exactly 15 leaves the interval unchanged.
            // Above 15 the factor comes from Util.Remap of the 10..25 range onto
            // 1..maxPerformanceIntervalMtp.
            avgPoints = Mathf.Clamp(avgPoints, 10f, 25f);
            if (avgPoints > 15f)
            {
                // shorten if anything above 15 avg
                mod *= Util.Remap(avgPoints, 10f, 25f, 1f, maxPerformanceIntervalMtp);
            }
        }

        if(mod < 0.2f)
        {
            Debug.LogWarning("Spawn interval: " + mod.ToString());
        }

        return mod;
    }

    private void SpawnNextEnemy()
    {
        // Relative rules read previousSpawnPos before it is overwritten on the next line.
        var spawnPos = DetermineSpawnPos(nextSpawn.spawnPos);

        previousSpawnPos = spawnPos;

        var prefab = nextSpawn.enemyPrefab;

        // try to spawn kamikaze monkey if spawning a regular monkey
        if (nextSpawn.enemyPrefab.enemyType == Enemy.EnemyType.Monkey)
        {
            // Value 1 out of 0..31 gives a 1-in-32 chance of the kamikaze variant, applied only
            // once more than five waves have been counted.
            var r = UnityEngine.Random.Range(0, 32);
            if (currentWaveNumber > 5 && r == 1)
            {
                prefab = kamikazeMonkeyPrefab;
            }

            // A separate 1-in-8192 roll in any wave picks the albino variant and overrides a
            // kamikaze pick.
            r = UnityEngine.Random.Range(0, 8192);
            if (r == 1)
            {
                prefab = albinoMonkeyPrefab;
            }
        }

        Enemy newEnemy = Instantiate(prefab, spawnPos, Quaternion.identity);

        timeSinceLastSpawn = 0;
        lastSpawnedEnemy = newEnemy;
        enemiesAlive += 1;
        // Adds the cost of the prefab actually spawned, which may be a swapped variant, matching
        // what OnEnemyKOed later subtracts for that enemy.
        currentTotalSpawnValue += newEnemy.spawnCost;

        nextSpawn = null;
    }

    private Vector3 DetermineSpawnPos(SpawnPos spawnPos)
    {
        switch (spawnPos)
        {
            case SpawnPos.Random:
                return PlaySessionManager.instance.GetRandomPointInArena();
            case SpawnPos.Centre:
                return Vector3.zero;
            case SpawnPos.Ring:
                return PlaySessionManager.instance.GetRandomPointInRing(Vector2.zero, arenaSize * 0.5f);
            case SpawnPos.Edge:
                return PlaySessionManager.instance.GetRandomPointInRing(Vector2.zero, arenaSize * 0.75f);
            case SpawnPos.NearPlayer:
                return PlaySessionManager.instance.GetRandomPointInRingAroundRandomPlayer(1.5f);
            case SpawnPos.OppositeFromLast:
                // Mirrors through the centre, so a last spawn at (3, 1) gives (-3, -1).
                return previousSpawnPos * -1;
            case SpawnPos.PileInCentre:
                return PlaySessionManager.instance.GetRandomPointAroundPos(Vector2.zero, 0.5f);
            case SpawnPos.OutsideOfArena:
                // Integer Random.Range excludes its top, so y is one of -3..2 while x is 9.5 on a
                // random side.
                return new Vector3(DetermineRandomArenaSide(9.5f), UnityEngine.Random.Range(-3, 3));

            case SpawnPos.Perpendicular:
                // Turns the last position a quarter turn counter-clockwise, so (3, 1) gives (-1,
                // 3). Repeated use keeps turning, since each spawn updates previousSpawnPos.
                return new Vector3(-previousSpawnPos.y, previousSpawnPos.x);

            case SpawnPos.OutsideOfArenaFar:
                return new Vector3(DetermineRandomArenaSide(11f), UnityEngine.Random.Range(-3, 3));
        }
        return Vector2.zero;
    }

    private float DetermineRandomArenaSide(float absValue)
    {
        if (UnityEngine.Random.Range(0f, 1f) >= 0.5f)
            return absValue;
        return -absValue;
    }

    #endregion
    /// <summary>
    /// Besides ResetSpawner, this is the only place enemiesAlive and the spent budget drop. It must
    /// run exactly once per spawned enemy, or the wave-end check and the budget drift.
    /// </summary>
    public void OnEnemyKOed(Enemy enemy)
    {
        enemiesAlive -= 1;
        currentTotalSpawnValue -= enemy.spawnCost;
    }

    public void ResetSpawner()
    {
        enemiesAlive = 0;
        currentTotalSpawnValue = 0;
        timeSinceLastSpawn = 0f;
        currentWaveNumber = 0;
        isInbetweenWaves = false;
        isFinalWaveFinished = false;
        Init();
    }

    public int GetWaveNumber()
    {
        return currentWaveNumber;
    }
    public bool IsFinalWaveFinished()
    {
        return isFinalWaveFinished;
    }
    public int GetEnemiesAlive()
    {
        return enemiesAlive;
    }
    public int GetCurrentSpawnValue()
    {
        return currentTotalSpawnValue;
    }
    /// <summary>
    /// Counts spawns still queued, not the one already held in nextSpawn.
    /// </summary>
    public int GetSpawnQueueSize()
    {
        return currentWave.GetSpawnQueueLength();
    }
    public bool IsInbetweenWaves()
    {
        return isInbetweenWaves;
    }
}

[Serializable]
public class EnemyWave
{
    /// <summary>
    /// Caps the summed spawnCost of alive enemies, and only delay-based spawn behaviours check it.
    /// </summary>
    public int maxTotalSpawnValue = 0;
    [FormerlySerializedAs("test_skipToHere")]
    public bool startHere = false;
    public EnemySpawn[] enemySpawns;

    /// <summary>
    /// Built by OnWaveStart, which must run before GetNextEnemySpawn or ContainsEnemyOfType.
    /// </summary>
    private Queue<EnemySpawn> spawnQueue;

    public void OnWaveStart()
    {
        spawnQueue = new();
        foreach (EnemySpawn enemySpawn in enemySpawns)
        {
            spawnQueue.Enqueue(enemySpawn);
        }
    }

    public EnemySpawn GetNextEnemySpawn()
    {
        return spawnQueue.Dequeue();
    }
    public bool IsSpawnQueueEmpty()
    {
        return spawnQueue.Count == 0;
    }
    public int GetSpawnQueueLength()
    {
        return spawnQueue.Count;
    }

    public Queue<EnemySpawn> GetSpawnQueue() => spawnQueue;
    public void SetSpawnQueue(Queue<EnemySpawn> newQueue)
    {
        spawnQueue = newQueue;
    }

    /// <summary>
    /// Looks only at spawns still queued, so entries already taken out do not count.
    /// </summary>
    public bool ContainsEnemyOfType(params Enemy.EnemyType[] types)
    {
        foreach (Enemy.EnemyType type in types)
        {
            if (spawnQueue.Any(e => e.enemyPrefab.enemyType == type))
                return true;
        }

        return false;
    }
}

[Serializable]
public class EnemySpawn
{
    public Enemy enemyPrefab;
    public SpawnBehaviour spawnBehaviour;
    public SpawnPos spawnPos;
}
