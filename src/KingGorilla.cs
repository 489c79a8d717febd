/*
 * Drives a boss gorilla with three lives that spends each life jumping around the arena. Jump
 * picks a jump kind, and after 0.25 s a coroutine sets the isDroppingFruit and isReturningToCenter
 * flags and fires the animation trigger. OnLand then reads those flags to scatter fruit, shorten
 * the cooldown, tackle, chain more jumps or rest. HandleKnockout spends a life instead of leaving
 * the arena, sends the boss back to the center and lengthens the jump chain, so later lives jump
 * more often in a row. Only the last knockout reaches the base knockout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KingGorilla : Gorilla
{
    [Header("King Gorilla | Prefabs")]
    public GroundItemSpawn[] spawnableFruitPrefabs;
    public Enemy monkeyPrefab;
    public Enemy shamanPrefab;

    /// <summary>
    /// Monkeys spawned by TrySpawnMonkey; its count caps them at two, and TryDeregisterMonkey
    /// removes entries.
    /// </summary>
    public List<Enemy> spawnedEnemies;

    private bool isDroppingFruit;
    private bool isReturningToCenter;
    /// <summary>
    /// Counts down from 3 in HandleKnockout; the value selects jump kinds, animations, cooldowns
    /// and whether hitting bullets are destroyed.
    /// </summary>
    private int remainingLives = 3;
    /// <summary>
    /// Chain length before a rest: 1 at three lives, 3 at two lives and 5 at one life, as set in
    /// HandleKnockout.
    /// </summary>
    private int maxConsecutiveJumps = 1;
    /// <summary>
    /// Jumps left in the current chain; OnLand decrements it and _RecoverFromJumps refills it to
    /// maxConsecutiveJumps.
    /// </summary>
    private int remainingJumps = 1;


    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
        DetermineNewTarget();
        // Starts at the arena origin, which MoveTowardsTarget also uses as the return point.
        transform.position = Vector2.zero;
        animator.Play("monkey-gorilla-appear");
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.KingGorillaSpawn);
        jumpCooldownTimer = jumpCooldown;
    }
    protected override bool Jump()
    {
        if (!CanJump())
            return false;

        isJumping = true;

        sfxPlayer.PlayScreech(3);
        // While all three lives remain, a jump drops fruit, or returns to the center when the boss
        // is near the edge (at least 0.7 of arenaSize from the origin). After a knockout the first
        // jump of a chain is always a normal one, and OnLand picks the kinds that follow.
        if (remainingLives == 3)
        {
            if (!IsNearEdge())
                JumpAndDropFruit();
            else
                JumpReturn();
        }
        else
        {
            JumpNormal();
        }

        return true;
    }
    private void JumpNormal()
    {
        StartCoroutine(_JumpNormal());
    }
    private IEnumerator _JumpNormal()
    {
        // The flags and the animation trigger change only 0.25 s after Jump; clearing both flags
        // makes OnLand skip the fruit scatter and the cooldown changes.
        yield return new WaitForSeconds(0.25f);

        isDroppingFruit = false;
        isReturningToCenter = false;

        // The rage variant plays once any life has been lost.
        animator.SetTrigger(remainingLives == 3 ? "gorilla-jump" : "gorilla-rage-jump");
    }
    private void JumpAndDropFruit()
    {
        StartCoroutine(_JumpAndDropFruit());
    }
    private IEnumerator _JumpAndDropFruit()
    {
        yield return new WaitForSeconds(0.25f);

        isDroppingFruit = true;
        isReturningToCenter = false;
        animator.SetTrigger(remainingLives == 3 ? "gorilla-jump" : "gorilla-rage-jump");
    }
    private void JumpReturn()
    {
        StartCoroutine(_JumpReturn());
    }
    private IEnumerator _JumpReturn()
    {
        yield return new WaitForSeconds(0.25f);

        // A return jump also drops fruit, so its landing scatters fruit and then, because
        // isReturningToCenter is checked later in OnLand, ends with half the cooldown.
        isDroppingFruit = true;
        isReturningToCenter = true;

        animator.SetTrigger("gorilla-mega-jump");
    }
    private void TrySpawnMonkey()
    {
        // Spawns only while two lives remain and fewer than two monkeys are tracked, at a point in
        // a ring passed half of arenaSize.
        if (remainingLives == 2 && spawnedEnemies.Count < 2)
        {
            Enemy monkey = Instantiate(monkeyPrefab, PlaySessionManager.instance.GetRandomPointInRing(Vector2.zero, PlaySessionManager.instance.arenaSize * 0.5f), Quaternion.identity);
            spawnedEnemies.Add(monkey);
        }
    }
    private void TryDeregisterMonkey(Enemy enemy)
    {
        if (spawnedEnemies.Contains(enemy))
            spawnedEnemies.Remove(enemy);
    }
    private void SpawnEliteShaman()
    {
        Instantiate(shamanPrefab, Vector2.zero, Quaternion.identity);
    }
    public override void OnHitByBullet(Bullet bullet)
    {
        base.OnHitByBullet(bullet);

        // After the first knockout, and once hasRecoveredFromJump is set, the bullet's GameObject
        // is destroyed after the base hit handling, with a smile and an eating sound.
        if (remainingLives < 3 && hasRecoveredFromJump)
        {
            GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.EatApple);
            ChangeExpression(Expression.Smiling, 0.25f);
            Destroy(bullet.gameObject);
        }
    }

    protected override void MoveTowardsTarget(float fixedDeltaTime)
    {
        // Heads for the target unless it is returning or has no target; then it heads for the
        // origin, and at the origin itself the normalized zero vector stays zero.
        if (target && !isReturningToCenter)
            movDir = (target.transform.position - transform.position).normalized;
        else
            movDir = (-transform.position).normalized;
    }
    protected override List<PhysicalObject> FetchExtraCandidates()
    {
        return null;
    }
    protected override void CheckIfOutOfArena()
    {
        // With lives left the base out-of-arena check is skipped entirely.
        if (remainingLives > 0)
            return;

        base.CheckIfOutOfArena();
    }
    protected override void OnLand()
    {
        base.OnLand();

        // Captured because isDroppingFruit is cleared below while the tackle check still needs its
        // old value.
        bool wasDroppingFruit = isDroppingFruit;
        if (isDroppingFruit)
        {
            // Every Pineapple in the scene explodes before six new fruits spawn.
            Pineapple[] pineapples = FindObjectsOfType<Pineapple>();
            foreach (Pineapple pineapple in pineapples)
                pineapple.Explode(false);

            for (int i = 0; i < 6; i++)
                SpawnRandomFruit();

            isDroppingFruit = false;
            jumpCooldownTimer = jumpCooldown;
        }

        // Runs after the reset above, so a return landing ends with half the cooldown; for example
        // 4 s becomes 2 s.
        if (isReturningToCenter)
            jumpCooldownTimer = jumpCooldown * 0.5f;


        // On the last life, a landing that did not drop fruit is followed by a tackle at the
        // target.
        if (remainingLives == 1 && !wasDroppingFruit)
            StartCoroutine(PerformTackle(target));

        //decrement the jump count by 1.
        //if we can jump again, continue. if not, leave this function and allow the player to JUMP
        remainingJumps -= 1;
        // Example at two lives (max 3): the first landing leaves 2 and takes the normal branch.
        // The second leaves 1 and drops fruit unless the boss is near the edge, otherwise it
        // returns. The third leaves 0 and starts the rest. At three lives the max is 1, so every
        // landing rests. If Jump refuses, control falls through to the next test and ends in a
        // return jump.
        if (maxConsecutiveJumps > 1 && remainingJumps > 0)
        {
            if (remainingJumps > 1 && Jump())
                JumpNormal();
            else if (!IsNearEdge() && Jump())
                JumpAndDropFruit();
            else
                JumpReturn();
        }
        else
        {
            StartCoroutine(_RecoverFromJumps());
        }
    }
    private IEnumerator _RecoverFromJumps()
    {
        // The crash face lasts 1 s, and the chain refills after 1.5 s.
        ChangeExpression(Expression.GorillaCrash, 1f);
        yield return new WaitForSeconds(1.5f);

        remainingJumps = maxConsecutiveJumps;
    }
    private void SpawnRandomFruit()
    {
        // Integer Random.Range excludes its upper bound, so every prefab index can be picked; the
        // spawn ring is passed 0.7 of arenaSize.
        GroundItemSpawn randomFruit = spawnableFruitPrefabs[Random.Range(0, spawnableFruitPrefabs.Length)];
        float arenaSize = PlaySessionManager.instance.arenaSize;
        Instantiate(randomFruit, PlaySessionManager.instance.GetRandomPointInRing(Vector2.zero, arenaSize * 0.7f), Quaternion.identity);
    }
    private bool ShouldMegaJump()
    {
        bool playerIsFarAway = target.transform.position.magnitude >= PlaySessionManager.instance.arenaSize * 0.7f;

        if (remainingLives == 3) //first attempt at jumping; jump as much as you want when far away, but stop when close to the player
            return playerIsFarAway;

        return remainingJumps == 1; //if already KO'd, jump as many times as remaining lives when far away, but always end with a mega jump
    }
    private bool IsNearEdge()
    {
        return transform.position.magnitude >= PlaySessionManager.instance.arenaSize * 0.7f;
    }

    protected override void HandleKnockout(Entity culprit)
    {
        // Points and five berries are granted on every knockout, including those that only cost a
        // life.
        PlaySessionManager.instance.scoreManager.CashInPointsFromKO(this, culprit);
        ItemSpawnManager.instance.SpawnBerries(this, 5);

        remainingLives--;
        if (remainingLives > 0)
        {
            // The boss stays in play: it jumps back to the center, and isOutOfArena is reset so
            // the exit is not treated as a loss.
            JumpReturn();

            //this KO doesn't count
            isOutOfArena = false;

            // Two lives left gives 3-jump chains and one life gives 5, both with a 4 s cooldown.
            switch (remainingLives)
            {
                case 1:
                    maxConsecutiveJumps = 5;
                    jumpCooldown = 4f;
                    break;
                case 2:
                    maxConsecutiveJumps = 3;
                    jumpCooldown = 4f;
                    break;
            }
        }
        else
            base.HandleKnockout(culprit);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
