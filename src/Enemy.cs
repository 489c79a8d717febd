/*
 * Drives an enemy monkey. On every fourth beat it picks the nearest target and checks whether it
 * has left the arena. On each fixed step it steers toward that target and measures its own
 * velocity from how far it moved. Targets are living players, edible items and other cursed
 * enemies, and it falls back to the nearest other enemy when there are none; an InvertMovement
 * curse makes it pick only other enemies. A tackle is a chain of coroutines that turns off
 * steering, pulls back briefly and then launches. Contacts pass force, slip counters and score
 * bundles to whatever they hit. Knockout runs once and hands out score mods, points and berries,
 * and notifies the spawner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class Enemy : Entity
{
    [Header("Enemy | Base variables")]
    public EnemyType enemyType;
    public bool awardPointsOnKO = true;
    /// <summary>
    /// Kept for the whole tackle plus 0.75 s after recovery, so WasTacklingPlayer can still name
    /// the victim just after the impact.
    /// </summary>
    private PhysicalObject tackleTarget;
    private ScoreCounter scoreCounter;
    protected bool isTackling = false;
    protected MonkeySfxPlayer sfxPlayer;
    /// <summary>
    /// Seeded in Start and updated each fixed step; kineticVelocity is the change in position over
    /// that step, so it includes moves caused by impacts and not only by steering.
    /// </summary>
    private Vector3 previousPosition;
    private Vector3 kineticVelocity;
    private EnemySpawner enemySpawner;
    
    [Header("Enemy | Tackle variables")] 
    public bool doesTackle = true;
    public float tackleForce = 10f;
    public float tackleFriction = 0.93f;
    /// <summary>
    /// Seconds between Tackle being called and the launch, with steering off the whole time.
    /// </summary>
    public float tackleChargeTime = 0.25f;
    public float tackleRecoverTime = 0.5f;
    
    [Header("Enemy | Other variables")]
    [HideInInspector] public PhysicalObject target;
    public int spawnCost = 1;

    protected Edible currentlyEatingEdible = null;
    /// <summary>
    /// Set by the first HandleKnockout and by Anim_DestroyGameObject; it blocks a second knockout
    /// and any later out-of-arena check.
    /// </summary>
    private bool isKnockedOut = false;
    public bool halveCurseDuration = false;

    [Header("Enemy | Test variables")] 
    public bool isPacifist;
    protected Raft raft;

    /// <summary>
    /// Read from the session on each access, so it always reflects the current player list.
    /// </summary>
    protected List<Player> players => PlaySessionManager.instance.players;

    protected override void Awake()
    {
        base.Awake();
        scoreCounter = FindObjectOfType<ScoreCounter>();
        sfxPlayer = GetComponentInChildren<MonkeySfxPlayer>();
        enemySpawner = FindObjectOfType<EnemySpawner>();
        raft = GetComponentInChildren<Raft>();
        // Both handlers run on every fourth beat. OnDestroy removes them, so the event never calls
        // a destroyed enemy.
        EventManager.AddListener(EventType.OnFourthBeatHit, DetermineNewTarget);
        EventManager.AddListener(EventType.OnFourthBeatHit, CheckIfOutOfArena);
    }

    protected override void Start()
    {
        base.Start();
        // Without this seed, the first FixedUpdate would divide the whole distance from the origin
        // by one step and report a huge velocity.
        previousPosition = transform.position;
        PlaySessionManager.instance.RegisterEnemy(this);
        // Registration comes first, so listeners of OnEnemySpawned already find this enemy in the
        // session's list.
        EventManager<Enemy>.Invoke(EventType.OnEnemySpawned, this);
    }

    public override void MakeTangible()
    {
        base.MakeTangible();
        // Becoming tangible again picks a fresh target at once, without waiting for the next
        // fourth beat.
        DetermineNewTarget();
    }

    protected void DetermineNewTarget()
    {
        if (isPacifist)
        {
            return;
        }
        // While cursed this way, the monkey turns on its own side and chases only other enemies.
        if (curse != null && curse.curseType == CurseType.InvertMovement)
        {
            target = FindNewNPCTarget();
            return;
        }
        target = FindNewTarget();
    }

    protected virtual PhysicalObject FindNewTarget()
    {
        List<PhysicalObject> candidates = new List<PhysicalObject>();
        candidates.AddRange(players.Where(p => p.IsAlive()).ToList());

        var extraCandidates = FetchExtraCandidates();
        if (extraCandidates != null)
        {
            candidates.AddRange(extraCandidates);
        }
        // Other cursed enemies become fair game, excluding this one so it never chases itself.
        if (PlaySessionManager.instance.AreThereCursedEnemies())
        {
            candidates.AddRange(PlaySessionManager.instance.GetCursedEnemies().Where(e => e != this));
        }
        
        // Nearest by 2D distance; on a tie the earlier candidate wins, so players beat edibles at
        // equal range. Example: distances 4, 2, 2 select the second candidate.
        if (candidates.Count > 0)
        {
            PhysicalObject finalSelection = candidates[0];
            float shortestDistance = Vector2.Distance(transform.position, finalSelection.transform.position);
            if (candidates.Count > 1)
            {
                for (int i = 1; i < candidates.Count; i++)
                {
                    float distance = Vector2.Distance(transform.position, candidates[i].transform.position);
                    if (distance < shortestDistance)
                    {
                        finalSelection = candidates[i];
                        shortestDistance = distance;
                    }
                }
            }

            // When the nearest berry already has an eater, the monkey shows a frustrated face for
            // 0.75 s and goes after the eater instead.
            if (finalSelection is Berry berry && berry.IsBeingEaten())
            {
                ChangeExpression(Expression.Frustrated, 0.75f);
                return berry.GetEatingMonkey();
            }
            return finalSelection;
        }
        // If there are no valid targets, find another monkey!
        return FindNewNPCTarget();
    }

    protected virtual List<PhysicalObject> FetchExtraCandidates()
    {
        // Only edibles in the arena that still report IsEdible are candidates. Overrides may
        // return null, which FindNewTarget handles.
        return new List<PhysicalObject>(PlaySessionManager.instance.itemSpawnManager.GetEdiblesInArena().Where(b => b.IsEdible()));
    }

    private Entity FindNewNPCTarget()
    {
        List<Enemy> enemies = PlaySessionManager.instance.GetEnemiesCopy();
        if (enemies.Count == 0)
        {
            return null;
        }
        // Starts from the first enemy other than this one; when this is the only registered enemy,
        // the result is null.
        Enemy target = enemies.FirstOrDefault(e => e != this);
        if (target != null)
        {
            float shortestDistance = Vector2.Distance(transform.position, target.transform.position);
            // The scan from index 1 runs only with three or more enemies; with two, the first
            // enemy other than this one is returned.
            if (enemies.Count > 2)
            {
                for (int i = 1; i < enemies.Count; i++)
                {
                    if (enemies[i] == this)
                    {
                        continue;
                    }
                    float distance = Vector2.Distance(transform.position, enemies[i].transform.position);
                    if (distance < shortestDistance)
                    {
                        target = enemies[i];
                        shortestDistance = distance;
                    }
                }
            }
            return target;
        }
        return null;
    }

    protected override void FixedUpdate()
    {
        MoveTowardsTarget(Time.fixedDeltaTime);
        // Example: moving 0.1 units in a 0.02 s step gives a speed of 5 units/s. This runs before
        // base.FixedUpdate, so the base logic sees the new value.
        kineticVelocity = (transform.position - previousPosition) / Time.fixedDeltaTime;
        previousPosition = transform.position;
        
        base.FixedUpdate();
    }

    protected virtual void MoveTowardsTarget(float fixedDeltaTime)
    {
        if (target)
        {
            // The direction is normalised, so speed comes only from movSpeed; with no target, the
            // previous direction stays.
            movDir = (target.transform.position - transform.position).normalized;
        }
    }

    protected override void HandleMovement()
    {
        if (enableMovement)
        {
            movVector = movSpeed * movDir;
        }
        else
        {
            movVector = Vector2.zero;
        }
        // Velocity is set outright each step, so knockback reaches the body only through the
        // combined impact vectors, which are added as a force afterwards.
        rb.linearVelocity = movVector;
        rb.AddForce(GetCombinedImpactVectors(), ForceMode2D.Force);
    }

    protected override void ApplySlipForce()
    {
        // Force is 10 × (5 × unit direction + velocity). Example: a velocity of (2,0) gives
        // (70,0); zero velocity gives no force.
        ApplyForce((20f * .5f) * (kineticVelocity.normalized * 5f + kineticVelocity));
    }

    protected override void HandleKnockout(Entity culprit)
    {
        // Several sources can report a knockout, such as hits, the arena check and destruction;
        // only the first one counts.
        if (isKnockedOut)
        {
            return;
        }
        isKnockedOut = true;
        base.HandleKnockout(culprit);

        var players = PlaySessionManager.instance.players;
        if (players.Count > 1)
        {
            var modStickingTogether = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.StickingTogether);
            // One point for each living player besides one. Example: 3 players with 2 alive give 1
            // point. The mod is added only when this is above zero.
            modStickingTogether.basePoints = players.Count(p => p.IsAlive()) - 1;
            if (modStickingTogether.basePoints > 0)
            {
                AddModToShot(modStickingTogether);
            }
        }

        if (culprit is Player player)
        {
            // A knockout carrying a Pineapple mod advances the player's achievement progress, and
            // any other player knockout resets it, so the progress counts an unbroken run.
            if (scoreModBundle.HasModOfType(ScoreModLibrary.ModType.Pineapple))
            {
                PlaySessionManager.instance.ProgressAchievement(player, 47);
                PlaySessionManager.instance.ProgressAchievement(player, 54);
            }
            else
            {
                PlaySessionManager.instance.ClearAchievementProgress(player, 47);
                PlaySessionManager.instance.ClearAchievementProgress(player, 54);
            }

            // A rhythm score of exactly 4 at the moment of knockout unlocks a hat for the culprit.
            if (gm.musicPlayer.GetRhythmScore() == 4)
            {
                PlaySessionManager.instance.UnlockHat(player, 16);
            }
            
            if (isSlipping)
            {
                ScoreMod modSlippery = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.Slippery);
                // Points equal the recent slip count, capped at 5. Example: 7 slips give 5.
                modSlippery.basePoints = Math.Min(recentBananaSlipCounter, 5);
                if (!scoreModBundle.HasModOfType(ScoreModLibrary.ModType.SuperTackle))
                {
                    // The special text shows only without a SuperTackle mod and above 40 units/s.
                    if (GetVelocity().magnitude > 40f)
                    {
                        modSlippery.feedText = "WHEEEE!";
                    }
                }
                AddModToShot(modSlippery);
            }
        }
        
        if (awardPointsOnKO)
        {
            // Points and the co-op KO are skipped when awardPointsOnKO is off; the effects below
            // run either way.
            PlaySessionManager.instance.scoreManager.CashInPointsFromKO(this, culprit);
            PlaySessionManager.instance.TryGetCoopScoreManager().RegisterKO(culprit);
        }
        
        if (enemyType == EnemyType.EliteShaman)
        {
            Debug.Log("Whoopsie");
        }

        sfxPlayer.PlayRandomScreech();
        EventManager<Enemy>.Invoke(EventType.OnMonkeyKOd, this);
        ItemSpawnManager.instance.SpawnBerries(this, spawnCost);
        enemySpawner.OnEnemyKOed(this);
        // The raft is despawned only if this enemy has one.
        if (raft)
        {
            raft.Despawn();
        }
    }


    public override Vector3 GetVelocity()
    {
        return kineticVelocity;
    }

    public override bool Slip(BananaPeel peel, bool isBrown = false)
    {
        return base.Slip(peel, isBrown);
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        Entity entity = other.collider.GetComponent<Entity>();
        if (entity)
        {
            // Resting against an enemy that has no bundle passes on this one's slip counter and
            // score bundle, so a score chain spreads through a cluster.
            if (entity is Enemy enemy && !enemy.HasBundle())
            {
                TryCopyPeelSlipCounterTo(entity);
                TransferBundleTo(entity);
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (!canBeTackled)
        {
            return;
        }
        Entity entity = other.collider.GetComponent<Entity>();
        if (entity)
        {
            // Every contact pushes the other entity with 10 × this enemy's measured velocity.
            entity.ApplyHostileForce(this, kineticVelocity * 10f);
            OnTackleHit(entity);
        }
    }

    private void OnTackleHit(Entity entity)
    {
        // During a tackle the hit pushes again, knocks this enemy back and runs the subclass hook.
        // isTackling is then cleared, so one tackle resolves only once.
        if (isTackling)
        {
            entity.ApplyHostileForce(this, kineticVelocity * 10f);
            ApplyTackleKnockbackForce();
            OnTackleForceApplied(entity);
            entity.ChangeExpression(Expression.Shocked, 0.5f);
            isTackling = false;
        }

        if (entity is Player player)
        {
            EventManager<int, float, bool>.Invoke(EventType.OnImpact, player.GetPlayerConfig().playerIndex, kineticVelocity.magnitude, true);
        }
            
        TryCopyPeelSlipCounterTo(entity);
        TransferBundleTo(entity);
        // Being hit while eating calls ResumeCountdown on the edible being eaten.
        if (currentlyEatingEdible)
        {
            currentlyEatingEdible.ResumeCountdown();
        }
    }

    private void TryCopyPeelSlipCounterTo(Entity entity)
    {
        // Only a positive count is copied, so an enemy with no recent slips never wipes another's
        // count.
        if (recentBananaSlipCounter > 0)
        {
            entity.recentBananaSlipCounter = recentBananaSlipCounter;
        }
    }

    protected virtual void OnTackleForceApplied(Entity entity)
    {
    }

    protected virtual void ApplyTackleKnockbackForce()
    {
        // Knocks this enemy back against its current body velocity, 15 times over.
        ApplyForce(rb.linearVelocity * -15f);
    }


    public void Tackle(Entity _target)
    {
        // Movement stops now. After tackleChargeTime the launch runs only if the target still
        // exists; otherwise steering comes back.
        StartCoroutine(DoTackle(_target));
    }

    IEnumerator DoTackle(Entity _target)
    {
        enableMovement = false;
        yield return new WaitForSeconds(tackleChargeTime);

        if (_target)
        {
            StartCoroutine(PerformTackle(_target));
        }
        else
        {
            enableMovement = true;
        }
    }

    protected IEnumerator PerformTackle(PhysicalObject _target)
    {
        tackleTarget = _target;
        Vector2 dir = (_target.transform.position - transform.position).normalized;
        enableMovement = false;
        // Wind-up: a short pull backward at 20% of tackleForce. Example: a force of 10 gives a
        // backward push of 2.
        ApplyForce(-dir * (tackleForce * 0.2f), tackleFriction);
        // The launch happens only if the measured speed is below initMovSpeed, so a monkey that is
        // already flying does not tackle.
        if (kineticVelocity.magnitude < initMovSpeed)
        {
            isTackling = true;
            if (curse != null && curse.curseType == CurseType.InvertMovement)
            {
                // A cursed tackler earns a MakingFriends mod credited to whoever applied the
                // curse, and registers as cursed, which makes it a target for others.
                var allyMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.MakingFriends);
                AddModToShot(allyMod);
                scoreModBundle.AccreditToEntity(curse.source);
                PlaySessionManager.instance.RegisterCursedEnemy(this);
            }
            ApplyForce(dir * tackleForce, tackleFriction);
        }
        // Steering returns after tackleRecoverTime, but the target is kept 0.75 s longer for
        // WasTacklingPlayer.
        yield return new WaitForSeconds(tackleRecoverTime);
        isTackling = false;
        enableMovement = true;
        yield return new WaitForSeconds(0.75f);
        tackleTarget = null;
    }

    protected override void OnLand()
    {
        base.OnLand();
        if (raft)
        {
            // The raft is unparented and keeps its world position, so it stays behind where the
            // enemy landed.
            raft.transform.SetParent(null, true);
        }
    }

    protected override void OnLandCollision(Entity victim)
    {
        base.OnLandCollision(victim);
        // A landing collision freezes the enemy until RecoverFromLandCollision restores full speed
        // after tackleRecoverTime.
        movSpeed = 0f;
        StartCoroutine(RecoverFromLandCollision());
    }

    IEnumerator RecoverFromLandCollision()
    {
        yield return new WaitForSeconds(tackleRecoverTime);
        isTackling = false;
        movSpeed = initMovSpeed;
    }

    public override void OnHitByBullet(Bullet bullet)
    {
        base.OnHitByBullet(bullet);
        sfxPlayer.PlayRandomScreech();
        if (currentlyEatingEdible)
        {
            currentlyEatingEdible.ResumeCountdown();
        }
    }

    IEnumerator RecoverAfterDelay()
    {
        yield return new WaitForSeconds(0.75f);
        movSpeed = initMovSpeed;
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The enemy is removed from both the enemy list and the cursed list, since a tackle or
        // gorilla crash may have added it to the second.
        PlaySessionManager.instance.DeregisterEnemy(this);
        PlaySessionManager.instance.DeregisterCursedEnemy(this);
        EventManager.RemoveListener(EventType.OnFourthBeatHit, DetermineNewTarget);
        EventManager.RemoveListener(EventType.OnFourthBeatHit, CheckIfOutOfArena);
    }

    protected virtual void CheckIfOutOfArena()
    {
        if (isKnockedOut)
        {
            return;
        }
        // Out means farther from the world origin than 110% of arenaSize and not riding its own
        // raft. Example: arenaSize 10 triggers beyond 11. The knockout goes to the bundle's
        // source, if there is one.
        if (transform.position.magnitude > PlaySessionManager.instance.arenaSize * 1.1f && !IsOnRaft())
        {
            Entity source = null;
            if (scoreModBundle != null)
            {
                source = scoreModBundle.source;
                if (source)
                {
                    source.OnMonkeyKOd();
                }
            }
            HandleKnockout(source);
            Debug.LogError("Knocked out forcibly: " + enemyType);
        }
    }

    public virtual bool IsOnRaft()
    {
        return raft && raft.IsOccupiedBy(this);
    }

    public override void OnCurseApplied(Curse _curse, Entity source)
    {
        // A second curse lifts the existing one instead of stacking or refreshing it.
        if (curse != null)
        {
            LiftCurse();
            return;
        }

        base.OnCurseApplied(_curse, source);
        DetermineNewTarget();
        StartCoroutine(_LiftCurse());
    }

    IEnumerator _LiftCurse()
    {
        // Waits for the curse's full duration, or half of it when halveCurseDuration is set, then
        // lifts it.
        yield return new WaitForSeconds(halveCurseDuration ? curse.duration * 0.5f : curse.duration);
        LiftCurse();
    }

    void LiftCurse()
    {
        curse = null;
        DetermineNewTarget();
        PlayCurseAnimation("curse-none");
    }

    public void StartEating(Edible berry)
    {
        // Eating stops movement and makes the enemy tackleable; Anim_OnBerryEaten restores its
        // speed.
        movSpeed = 0f;
        SetCanBeTackled();
        currentlyEatingEdible = berry;
        berry.RegisterEatingMonkey(this);
        animator.Play("monkey-eat-berry");
    }

    public override void Anim_DestroyGameObject()
    {
        // Marked as knocked out so that the arena check and knockout handling cannot fire while
        // the object is being destroyed.
        isKnockedOut = true;
        base.Anim_DestroyGameObject();
    }

    public void Anim_OnBerryEaten()
    {
        // The berry counts as eaten only if it is still within 0.2 × the sprite's x scale.
        // Example: a scale of 5 allows 1 unit.
        if (currentlyEatingEdible != null && Vector2.Distance(currentlyEatingEdible.transform.position, transform.position) < sr.transform.localScale.x * .2f)
        {
            currentlyEatingEdible.OnEaten(this);
        }
        movSpeed = initMovSpeed;
        DetermineNewTarget();
    }

    public Sprite GetEnemySprite()
    {
        return sr.sprite;
    }

    public bool HasCurseType(CurseType curseType)
    {
        return curse != null && curse.curseType == curseType;
    }

    public virtual bool CanTackle()
    {
        // Requires a target and full speed, so a monkey that is eating or recovering from a
        // landing collision cannot tackle.
        return doesTackle && target && movSpeed >= initMovSpeed;
    }

    public bool WasTacklingPlayer()
    {
        return tackleTarget && tackleTarget is Player;
    }

    public enum EnemyType
    {
        Monkey,
        Gorilla,
        Cannoneer,
        Shaman,
        PineappleCannoneer,
        ElitePineappleCannoneer,
        Rogue,
        EliteShaman
    }
}
