/*
 * Drives a ranged enemy that chases its target and fires bananas from a child cannon, using the
 * recoil as movement. OnFullyCharged sets a flag, and the next WhileCharging consumes it by
 * calling LaunchBanana. That call spawns the bullet, pushes the Rogue opposite its aim and marks
 * it as tackling for tackleRecoverTime. Aiming away from the target turns the recoil into a push
 * towards it. Leaving the arena can fire an outward shot whose recoil pushes the Rogue back in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rogue : RangedEnemy
{
    [Header("Rogue variables")]
    public BananaBullet bananaBulletPrefab;
    private RogueCannon cannon;
    private bool chargeComplete;


    public bool canShootBackwards;
    public bool hasCoyoteTime; //when leaving the arena, shoot a banana outwards
    public float reenterCooldown;
    private float lastReenterTime;
    public int hatUnlockUID;

    /// <summary>
    /// Scales banana recoil: 1 for aimed shots, and Util.Remap of the target distance when shooting
    /// backwards.
    /// </summary>
    float knockbackMtp = 1;
    public float maxKnockbackMtp;

    /// <summary>
    /// Lets HandleKnockout run its body only once.
    /// </summary>
    bool isAlreadyKnockedOut;


    protected override void Awake()
    {
        base.Awake();

        cannon = GetComponentInChildren<RogueCannon>();
    }
    protected override void Update()
    {
        base.Update();

        // Grows while outside the arena and is reset in OnTriggerEnter2D once the Rogue is back
        // in.
        if (isOutOfArena)
            timeSinceOutOfArena += Time.deltaTime;
    }

    protected override void MoveTowardsTarget(float fixedDeltaTime)
    {
        if (target)
            movDir = (target.transform.position - transform.position).normalized;
    }

    protected override void OnChargeStart()
    {
        if (!target)
            return;

        // Unlike the base version, this leaves movSpeed alone, so the Rogue keeps chasing while it
        // charges.
        state = State.Charging;
        cannon.PlayAnimation("monkey-rogue-charge");
        crosshairTx.gameObject.SetActive(true);
    }
    protected override void ApplyTackleKnockbackForce()
    {
        ClearImpactVectors();
        // Takes half the reversed velocity, capped at length 15; a velocity of (40, 0) gives (−20,
        // 0), clamped to (−15, 0).
        Vector2 recoilVector = Vector2.ClampMagnitude(-rb.linearVelocity * 0.5f, 15);
        ApplyForce(recoilVector, 0.93f);
    }
    protected override void WhileCharging()
    {
        Transform cannon = this.cannon.transform;
        Vector3 targetPos = target.transform.position;
        crosshairTx.transform.position = targetPos;

        Vector3 vectorToTarget = targetPos - transform.position;


        //aim towards player or away from player
        if (canShootBackwards && ShouldShootBackwards())
        {
            lookDir = (vectorToTarget * -1).normalized;
            knockbackMtp = Util.Remap(vectorToTarget.magnitude, 0, 10, 1, maxKnockbackMtp);
        }
        else
        {
            lookDir = (targetPos - transform.position).normalized;
            knockbackMtp = 1;
        }

        cannon.right = lookDir;

        // Fires on the first charging frame after OnFullyCharged, then clears the flag so one
        // charge gives one shot.
        if (chargeComplete)
        {
            LaunchBanana();
            chargeComplete = false;
        }
    }

    private bool ShouldShootBackwards()
    {
        // Returns true when the Rogue and the target lie on opposite sides of the origin, or when
        // the Rogue is farther from the origin than the target.
        Vector3 presentPos = transform.position;
        Vector3 targetPos = target.transform.position;

        //flip if target and rogue are on opposite sides of arena
        if (Vector2.Dot(presentPos.normalized, targetPos.normalized) < 0)
            return true;

        //flip if target is closer to the center
        if (presentPos.magnitude > targetPos.magnitude)
            return true;

        //flip if rogue is near arena
        if (PlaySessionManager.instance.IsNearEdge(presentPos))
            if (presentPos.magnitude > targetPos.magnitude)
                return true;

        return false;
    }
    private bool IsTargetClear()
    {
        RaycastHit2D[] hits = new RaycastHit2D[5];
        Physics2D.LinecastNonAlloc(transform.position, target.transform.position, hits);

        foreach (RaycastHit2D hit in hits)
        {
            if (hit.collider)
            {
                Entity hitEntity = hit.collider.GetComponent<Entity>();
                if (hitEntity && hitEntity != this && hitEntity != target)
                    return false;
            }
        }

        return true;

    }

    public override void OnCurseApplied(Curse _curse, Entity source)
    {
        base.OnCurseApplied(_curse, source);
    }
    private void LaunchBanana()
    {
        BananaBullet banana = Instantiate(bananaBulletPrefab, transform.position, Quaternion.identity);
        banana.OnLaunch(this, null, lookDir.normalized);

        // Recoil points opposite the unit lookDir with size knockbackMtp × launchForce × 0.125;
        // for example, a launchForce of 40 and a multiplier of 1 give 5.
        ApplyForce(lookDir * (knockbackMtp * (banana.launchForce * -0.125f)), 0.87f);

        cannon.PlayAnimation("monkey-rogue-shoot");
        cannonSfxPlayer.Play();

        state = State.Recovering;
        lastShotTime = Time.time;
        crosshairTx.gameObject.SetActive(false);

        // isTackling stays true for tackleRecoverTime after each shot.
        isTackling = true;
        StartCoroutine(_RestoreTackle());
    }

    IEnumerator _RestoreTackle()
    {
        yield return new WaitForSeconds(tackleRecoverTime);

        isTackling = false;
    }

    protected override void OnTriggerExit2D(Collider2D otherC2d)
    {
        base.OnTriggerExit2D(otherC2d);

        if (isOutOfArena && hasCoyoteTime && Time.time - lastReenterTime > reenterCooldown)
        {
            // Aims straight away from the origin, so the recoil pushes the Rogue back towards the
            // center; reenterCooldown limits how often this fires.
            lookDir = transform.position.normalized;
            LaunchBanana();

            lastReenterTime = Time.time;
        }
    }
    protected override void OnTriggerEnter2D(Collider2D otherC2d)
    {
        base.OnTriggerEnter2D(otherC2d);

        if (!isOutOfArena)
            timeSinceOutOfArena = 0;
    }
    public void OnFullyCharged()
    {
        chargeComplete = true;
    }
    protected override void HandleKnockout(Entity culprit)
    {
        if (isAlreadyKnockedOut)
            return;

        isAlreadyKnockedOut = true;

        base.HandleKnockout(culprit);

        // The hat unlock requires the culprit to be a Player who is still alive.
        if (culprit is Player player)
        {
            if (player.IsAlive())
                PlaySessionManager.instance.UnlockHat(player, hatUnlockUID);
        }
    }
    protected override List<PhysicalObject> FetchExtraCandidates()
    {
        return null;
    }
}
