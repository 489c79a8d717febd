/*
 * Drives a heavy enemy that leaps at its target on a cooldown. The cooldown counts down every
 * fixed step; it drops faster while touching a player and by one second for each hostile hit. At
 * 0.5 s left the gorilla shows a charge face, and at zero it triggers the jump animation.
 * Animation events then make it intangible and airborne and later stop its following. OnLand
 * restores it, shakes the screen, resets the cooldown and checks the landing spot. While airborne
 * it ignores knockouts inside the arena and out-of-arena checks; it never slips, and large forces
 * are split.
 */
using System.Collections;
using UnityEngine;

public class Gorilla : Enemy
{
    [Header("Gorilla components")] 
    [SerializeField] private SfxPlayer shatterSfx;
    [Header("Gorilla variables")]
    [Range(2f, 16f)]
    public float jumpCooldown = 16f;

    /// <summary>
    /// An edible target closer than this does not set off a jump.
    /// </summary>
    public float jumpDistanceThreshold = 2f;
    public float followSpeedWhileFalling = 2f;
    public float followSpeedWhileJumping = 5f;
    
    protected float jumpCooldownTimer;
    protected bool isJumping;
    private bool isAirborne;
    protected bool hasRecoveredFromJump;
    protected bool preparingToJump;

    /// <summary>
    /// While true, FixedUpdate sets movSpeed from the jumping or falling follow speed instead of
    /// the normal speed.
    /// </summary>
    private bool isFollowingTarget = true;

    protected override void Start()
    {
        base.Start();
        DetermineNewTarget();
        animator.Play("monkey-gorilla-appear");
        ChangeExpression(Expression.GorillaAirborne, -1f);
        jumpCooldownTimer = jumpCooldown;
    }

    /// <summary>
    /// Replaces the base bullet handling entirely: there is no screech and no base effect, only a
    /// resume of any pending edible countdown.
    /// </summary>
    public override void OnHitByBullet(Bullet bullet)
    {
        if (currentlyEatingEdible)
        {
            currentlyEatingEdible.ResumeCountdown();
        }
    }

    public override void ApplyHostileForce(PhysicalObject source, Vector2 force, float friction = 0.87f)
    {
        // Each hostile force cuts one second from the cooldown. Example: 16 becomes 15.
        jumpCooldownTimer--;
        
        if (source is BananaBullet)
        {
            // Banana bullets push at half strength and rebound off the gorilla.
            force *= 0.5f;
            source.OnRebound(this, 0.5f);
        }
        base.ApplyHostileForce(source, force, friction);
    }

    public override void ApplyExplosionForce(Vector3 force)
    {
        force *= 1.5f;
        base.ApplyExplosionForce(force);
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        if (other.collider.GetComponent<Player>())
        {
            // Touching a player subtracts an extra fixed step each physics step, so the cooldown
            // runs at double speed.
            jumpCooldownTimer -= Time.fixedDeltaTime;
        }
    }

    public override void OnHeavyTackleReceived()
    {
        base.OnHeavyTackleReceived();
        sfxPlayer.PlayScreech(1);
    }

    public override bool Slip(BananaPeel peel, bool isBrown = false)
    {
        return false;
    }

    public override bool CanTackle()
    {
        return base.CanTackle() && hasRecoveredFromJump;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        
        if (isFollowingTarget)
        {
            movSpeed = isJumping ? followSpeedWhileJumping : followSpeedWhileFalling;
        }
        
        jumpCooldownTimer -= Time.fixedDeltaTime;
            
        // Not jumping, not eating and within 0.5 s of zero: the charge face and screech play once,
        // then Jump is tried on every step until CanJump allows it.
        if (!isJumping && !currentlyEatingEdible && jumpCooldownTimer <= 0.5f)
        {
            if (!preparingToJump)
            {
                preparingToJump = true;
                ChangeExpression(Expression.GorillaCharge, -1f);
                sfxPlayer.PlayScreech(3);
            }
            if (jumpCooldownTimer <= 0f)
            {
                Jump();
            }
        }
    }

    protected override void ApplyForce(Vector2 force, float friction = 0.93F)
    {
        // A force of 5 or less is stored unchanged. Above that, a part capped at 5 is stored plus
        // the remainder scaled by weightImpactMtp. Example: 8 splits into 5 and 3 ×
        // weightImpactMtp.
        impactVectors.Add(new ImpactVector(Vector2.ClampMagnitude(force, 5f), friction));
        if (force.magnitude > 5f)
        {
            Vector2 carry = Vector2.ClampMagnitude(force, force.magnitude - 5f);
            impactVectors.Add(new ImpactVector(carry * weightImpactMtp, friction));
        }
    }

    protected virtual bool Jump()
    {
        if (CanJump())
        {
            preparingToJump = false;
            isJumping = true;
            hasRecoveredFromJump = false;
            animator.SetTrigger("gorilla-jump");
            return true;
        }
        return false;
    }

    protected override void OnTriggerExit2D(Collider2D otherC2d)
    {
        // While jumping, leaving a trigger is ignored.
        if (!isJumping)
        {
            base.OnTriggerExit2D(otherC2d);
        }
    }

    protected override void OnTriggerEnter2D(Collider2D otherC2d)
    {
        // While the crash face shows, entering a trigger is ignored.
        if (currentExpression != Expression.GorillaCrash)
        {
            base.OnTriggerEnter2D(otherC2d);
        }
    }

    protected virtual bool CanJump()
    {
        // No jump while out of the arena, without a target, or mid-jump; an edible target must
        // also be farther than jumpDistanceThreshold.
        return !isOutOfArena && target && !isJumping && target && (target is not Edible || 
                                                                   Vector2.Distance(transform.position, target.transform.position) > jumpDistanceThreshold);
    }

    public void Anim_OnJump()
    {
        MakeIntangible();
        // Airborne, the gorilla has no collider and cannot be tackled until OnLand calls
        // MakeTangible.
        canBeTackled = false;
        isFollowingTarget = true;
        isAirborne = true;
        ChangeExpression(Expression.GorillaAirborne, -1f);
    }

    protected override void HandleKnockout(Entity culprit)
    {
        // An airborne gorilla inside the arena cannot be knocked out.
        if (isAirborne && !isOutOfArena)
        {
            return;
        }
        base.HandleKnockout(culprit);
    }

    public override void MakeTangible()
    {
        // Only re-enables the collider and skips the base call, so landing does not retarget.
        c2d.enabled = true;
    }

    public void Anim_StopFollowingPlayer()
    {
        // Freezes the gorilla for 1 s, after which it returns at its normal speed.
        isFollowingTarget = false;
        movSpeed = 0f;
        StartCoroutine(RestoreMovSpeedAfterDelay());
    }

    protected override void OnLand()
    {
        base.OnLand();
        // Screen shake scaled by the player count, with 0.5 as the second argument.
        EventManager<int, float>.Invoke(EventType.OnGlobalScreenshake, players.Count, 0.5f);
        shatterSfx.Play();
        // The cooldown starts over from landing, and tackling is allowed again 1 s later.
        jumpCooldownTimer = jumpCooldown;
        StartCoroutine(_RecoverFromJump());
        MakeTangible();
        ChangeExpression(Expression.GorillaCrash, 0.5f);
        // Cleared before CheckIfOutOfArena, whose override returns early while airborne, so the
        // landing spot is checked here.
        isAirborne = false;
        CheckIfOutOfArena();
        isJumping = false;
    }

    protected override void CheckIfOutOfArena()
    {
        if (isAirborne)
        {
            return;
        }
        base.CheckIfOutOfArena();
    }

    IEnumerator _RecoverFromJump()
    {
        yield return new WaitForSeconds(1f);
        hasRecoveredFromJump = true;
        movSpeed = initMovSpeed;
    }

    protected override void OnLandCollision(Entity victim)
    {
        // Each entity landed on gets a GorillaSmash mod; while cursed, it also gets a
        // MakingFriends mod credited to the curse's source.
        victim.AddModToShot(ScoreModLibrary.ModType.GorillaSmash);
        
        if (curse != null)
        {
            var allyMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.MakingFriends);
            victim.AddModToShot(allyMod);
            victim.scoreModBundle.AccreditToEntity(curse.source);
            PlaySessionManager.instance.RegisterCursedEnemy(this);
        }
        base.OnLandCollision(victim);

        if (victim is Player player)
        {
            // A crushed player then runs its own check for surviving the crash.
            StartCoroutine(player.CheckIfGorillaCrashSurvived());
        }
    }

    IEnumerator RestoreMovSpeedAfterDelay()
    {
        yield return new WaitForSeconds(1f);
        movSpeed = initMovSpeed;
    }
}
