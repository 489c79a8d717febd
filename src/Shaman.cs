/*
 * Drives a ranged enemy that stays put, fires curse projectiles and teleports away from danger.
 * While canWarp is true, FixedUpdate scans nearby colliders. Warp then moves the Shaman, clears
 * banana peels at the destination, cancels any charge and detaches the barrier, which reappears
 * after warpInterval. canWarp stays false until EnableWarp, which ShamanBarrier forwards from its
 * animation. Leaving the arena, and explosions when warpsOnExplosion is set, also lead to a warp
 * in place of the base handling.
 */
using System.Collections;
using UnityEngine;

public class Shaman : RangedEnemy
{
    [Header("Shaman components")]
    [SerializeField] private ParticleSystem spawnParticles;
    private ShamanBarrier barrier;

    [Header("Shaman variables")]
    public Transform staffTx;
    public CurseProjectile curseProjectilePrefab;
    private CurseProjectile curseInstance;
    public SfxPlayer magicSfxPlayer;
    public SfxPlayer warpSfxPlayer;
    private bool staffAimsAtPlayer;
    public bool warpsOnExplosion;
    public bool warpsUnpredictably;
    /// <summary>
    /// One radius serves the hazard scan, the banana clear-out at the destination and the entity
    /// check at the landing spot.
    /// </summary>
    public float hazardDetectionRadius = 1f;
    public float hazardVelocityThreshold = 1f;
    public float warpInterval = 2;
    public string barrierAppearAnimName = "shaman-barrier-appear";
    /// <summary>
    /// Set when the delayed reappearance starts and cleared in EnableWarp.
    /// </summary>
    protected bool isReappearAnimPlaying;



    /// <summary>
    /// Gates warping; Warp clears it and EnableWarp sets it.
    /// </summary>
    bool canWarp = true;




    protected override void Awake()
    {
        base.Awake();
        barrier = GetComponentInChildren<ShamanBarrier>();
    }
    protected override void Start()
    {
        base.Start();

        spawnPos = transform.position;

        spawnParticles.Play();
        animator.Play("monkey-idle");
        barrier.PlayReappearAnimation(barrierAppearAnimName);
        staffTx.right = Vector2.up;
        MakeTangible();
        SetCanBeTackled();

        // Counts as landed from the start, so the shot timer runs without waiting for a landing.
        hasLanded = true;
    }
    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (canWarp)
            ScanForHazards();

    }
    private void ScanForHazards()
    {
        Collider2D[] hits = new Collider2D[10];
        // The buffer holds ten colliders, so any hits past that are not seen.
        int hitsCount = Physics2D.OverlapCircleNonAlloc(transform.position, hazardDetectionRadius, hits);


        // The loop stops as soon as a warp has cleared canWarp.
        for (int i = 0; i < hitsCount && canWarp; i++)
        {
            if (hits[i])
            {
                PhysicalObject detectedObject = hits[i].gameObject.GetComponent<PhysicalObject>();
                if (detectedObject && detectedObject != this)
                {
                    if ((detectedObject is BananaPeel || detectedObject is CurseProjectile) == false) //ignore your own hazards
                    {
                        // A non-Player object counts only when it moves faster than
                        // hazardVelocityThreshold; a Player counts at any speed.
                        if (detectedObject.GetVelocity().magnitude > hazardVelocityThreshold || detectedObject is Player) //pick up any enemy on the ground, or if player is near
                        {
                            Warp();
                        }
                    }
                }
            }
        }
    }
    protected virtual void Warp()
    {
        // Warp does nothing while the Shaman is slipping, knocked out or out of arena. canWarp
        // then stays true, so the scan tries again on the next step.
        if (isSlipping || state == State.KnockedOut || isOutOfArena)
            return;

        Vector2 warpDestination = DetermineWarpDestination();
        // Rejects destinations of magnitude 100 or more, such as the (999, 999) that
        // DetermineRandomWarpDestination returns when it gives up.
        if (warpDestination.magnitude >= 100f) //failsafe
            return;

        DestroyNearbyBananas(warpDestination);
        ClearImpactVectors();
        // Cancelling adjusts the shot timer and hides the crosshair.
        CancelCharge();

        animator.Play("monkey-idle");

        spawnParticles.Play();
        warpSfxPlayer.Play();
        // The barrier detaches before the move, so its disappear animation plays where the Shaman
        // was.
        barrier.PlayDisappearAnimation();
        transform.position = warpDestination;
        spawnPos = transform.position;
        canWarp = false;

        staffTx.right = Vector2.up;
        staffAimsAtPlayer = false;

        CheckIfOutOfArena();

        //play barrier movement
        StartCoroutine(PlayBarrierReappearAnimationAfterDelay());
    }
    private void DestroyNearbyBananas(Vector2 aroundPos)
    {
        Collider2D[] hits = new Collider2D[10];
        int hitsCount = Physics2D.OverlapCircleNonAlloc(aroundPos, hazardDetectionRadius, hits);


        for (int i = 0; i < hitsCount; i++)
        {
            BananaPeel b = hits[i].GetComponent<BananaPeel>();
            if (b)
            {
                Destroy(b.gameObject);
            }
        }
    }
    protected override void OnChargeStart()
    {
        base.OnChargeStart();

        staffAimsAtPlayer = true;

    }
    protected override void WhileCharging()
    {
        base.WhileCharging();

        if (!target)
            return;

        // Rotates the staff so its right axis points from the staff to the target.
        if (staffAimsAtPlayer)
            staffTx.right = target.transform.position - staffTx.position;
    }
    void ToggleVisibility(bool doShow)
    {
        state = doShow ? State.Normal : State.Recovering;
        sr.enabled = doShow;
        spawnParticles.Play();

        sfxPlayer.PlayScreech(0);
    }
    public override void OnHitByBullet(Bullet bullet)
    {
        // Replaces the base hit handling; a bullet only resumes the countdown of whatever edible
        // is being eaten.
        if (currentlyEatingEdible)
            currentlyEatingEdible.ResumeCountdown();
    }
    IEnumerator PlayBarrierReappearAnimationAfterDelay()
    {
        yield return new WaitForSeconds(warpInterval);
        // A knockout during the wait skips the reappearance.
        if (state != State.KnockedOut)
        {
            ChangeExpression(Expression.Shocked, -1f);
            barrier.PlayReappearAnimation(barrierAppearAnimName);
            isReappearAnimPlaying = true;
        }
    }
    public override void ApplyExplosionForce(Vector3 force)
    {
        // With warpsOnExplosion set, the explosion force is discarded and a warp is tried instead;
        // if Warp refuses, nothing pushes the Shaman.
        if (warpsOnExplosion)
        {
            ClearImpactVectors();
            Warp();
        }
        else
        {
            base.ApplyExplosionForce(force);
        }
    }
    public override void EnableWarp()
    {
        base.EnableWarp();
        canWarp = true;
        isReappearAnimPlaying = false;
    }
    protected override void OnTriggerExit2D(Collider2D otherC2d)
    {
        if (canWarp)
            Warp();
        else
            base.OnTriggerExit2D(otherC2d);
    }
    protected virtual Vector2 DetermineWarpDestination()
    {
        float arenaSize = PlaySessionManager.instance.arenaSize;

        if (!warpsUnpredictably)
        {
            //destination is the opposite side of arena the shaman is intersecting
            Vector2 oppositeSide = transform.position.normalized * -1f * (arenaSize * 0.7f);

            //if shaman is close to the center, teleport it to a random point in arena
            float distToCenter = transform.position.magnitude;
            // Example with arenaSize 10 and the Shaman at (3, 4): the opposite point is (−4.2,
            // −5.6). If an entity is there, that point is rotated by a random whole angle from −45
            // to 44 degrees. Within 1 unit of the origin, a random ring point is used instead.
            if (distToCenter > 1f)
            {
                //teleport to opposite side, but find another random location if you're about to teleport onto an entity
                if (IsEntityAtPos(oppositeSide))
                    return Quaternion.AngleAxis(Random.Range(-45, 45), Vector3.forward) * oppositeSide;
                else
                    return oppositeSide;
            }
            else
            {
                return PlaySessionManager.instance.GetRandomPointInRing(Vector2.zero, arenaSize * 0.7f);
            }
        }
        else
        {
            //away from the middle, head to a random spot on the far side
            if (transform.position.magnitude > 1f)
            {
                // Rotates the position by a whole angle from 135 to 224 degrees and places it at
                // 0.7 of arenaSize, so the destination lies on the far side.
                Vector2 rotatedPos = Quaternion.AngleAxis(Random.Range(135, 225), Vector3.forward) * transform.position;
                return rotatedPos.normalized * (0.7f * arenaSize);

            }

            return PlaySessionManager.instance.GetRandomPointInRing(Vector2.zero, arenaSize * 0.7f);
        }

    }
    private bool IsEntityAtPos(Vector2 pos)
    {
        Collider2D[] hits = new Collider2D[10];
        int hitsCount = Physics2D.OverlapCircleNonAlloc(pos, hazardDetectionRadius, hits);

        for (int i = 0; i < hitsCount; i++)
        {
            Entity entity = hits[i].GetComponent<Entity>();
            if (entity)
                return true;
        }

        return false;
    }
    private Vector2 DetermineRandomWarpDestination(int iterationCount = 0)
    {
        Vector2 pos = PlaySessionManager.instance.GetRandomPointInArena();
        //make sure there isn't a hazard already
        Collider2D[] hits = new Collider2D[10];
        int hitsCount = Physics2D.OverlapCircleNonAlloc(pos, hazardDetectionRadius, hits);

        for (int i = 0; i < hitsCount; i++)
        {
            if (hits[i])
            {
                PhysicalObject detectedObject = hits[i].gameObject.GetComponent<PhysicalObject>();
                if (detectedObject && detectedObject != this)
                {
                    // Gives up after six occupied samples (iterations 0 to 5) and returns (999,
                    // 999), which the magnitude check in Warp rejects.
                    if (iterationCount >= 5) //failsafe
                        return new Vector2(999, 999);
                    else
                        return DetermineRandomWarpDestination(iterationCount + 1);
                }
            }
        }
        return pos;
    }


    protected override Vector3 WalkTargetPos()
    {
        // The base walking logic therefore moves a Shaman towards the origin rather than towards
        // spawnPos.
        return Vector3.zero;
    }
    public override void Anim_Fire()
    {
        base.Anim_Fire();

        staffTx.right = Vector2.up;
        staffAimsAtPlayer = false;

        // The curse projectile spawns only when the target is an Entity.
        if (target is not Entity targetEntity)
            return;

        curseInstance = Instantiate(curseProjectilePrefab, transform.position, Quaternion.identity);
        curseInstance.Init(this, targetEntity);

        magicSfxPlayer.Play();
    }

    protected override void HandleKnockout(Entity culprit)
    {
        base.HandleKnockout(culprit);

        ItemSpawnManager.instance.SpawnPlum(this);
    }

    public void OverrideWarpOnExplosion(Entity source)
    {
        // For 0.1 s after a non-Player source, warpsOnExplosion is false, so ApplyExplosionForce
        // applies the base push; afterwards it returns to true.
        if (source is Player == false && warpsOnExplosion)
            StartCoroutine(_OverrideWarpOnExplosion());
    }
    IEnumerator _OverrideWarpOnExplosion()
    {
        warpsOnExplosion = false;
        yield return new WaitForSeconds(0.1f);
        warpsOnExplosion = true;
    }
    public bool IsBarrierReappearAnimPlaying()
    {
        return isReappearAnimPlaying;
    }
}
