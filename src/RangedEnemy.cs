/*
 * Forms the base for enemies that hold a position and shoot on a timer. Update runs a four-state
 * machine. In Normal the enemy waits to land and for timeBetweenShots to pass, then OnChargeStart
 * stops it and shows the crosshair. In Charging it tracks the target each frame until Anim_Fire
 * switches to Recovering and stamps lastShotTime. One second later its speed comes back and Normal
 * resumes. Leaving the Arena trigger freezes the machine.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class RangedEnemy : Enemy
{
    public string chargeAnimName = "chargeShot";
    public float timeBetweenShots = 4f;

    protected State state;

    [Header("RangedEnemy variables")]
    [SerializeField] protected Transform crosshairTx;

    protected float lastShotTime;
    protected Vector3 spawnPos;

    public SfxPlayer cannonSfxPlayer;

    protected bool hasLanded;

    protected override void Start()
    {
        base.Start();

        spawnPos = transform.position;

        // Backdating by half the interval brings the first charge forward; with 4 s it starts 2 s
        // after Start, once landed.
        lastShotTime = Time.time - (timeBetweenShots * 0.5f);

        crosshairTx.gameObject.SetActive(false);
    }
    protected override void Update()
    {
        base.Update();

        // Out of the arena, no state transitions happen.
        if (isOutOfArena)
            return;

        switch (state)
        {
            case State.Normal:
                if (hasLanded && (Time.time - lastShotTime > timeBetweenShots))
                    OnChargeStart();
                break;
            case State.Charging:
                if (target)
                    WhileCharging();
                break;
            case State.Recovering:
                const float recoverTime = 1f;

                if (Time.time - lastShotTime > recoverTime)
                {
                    movSpeed = initMovSpeed;
                    state = State.Normal;
                }
                break;
            case State.KnockedOut:
                break;
        }
    }
    protected virtual void WhileCharging()
    {
        crosshairTx.transform.position = target.transform.position;
        animator.Play(chargeAnimName);
    }
    protected override void OnTriggerExit2D(Collider2D otherC2d)
    {
        if (otherC2d.gameObject.CompareTag("Arena"))
            isOutOfArena = true;
    }
    protected override void MoveTowardsTarget(float fixedDeltaTime)
    {
        Vector3 destination = WalkTargetPos();
        Vector2 curPos = transform.position;
        // Stops once the destination is within one physics step, so the enemy does not overshoot
        // and jitter around it.
        if (Vector2.Distance(curPos, destination) > movSpeed * fixedDeltaTime)
            movDir = (destination - transform.position).normalized;
        else
            movDir = Vector2.zero;
    }
    protected virtual Vector3 WalkTargetPos()
    {
        return spawnPos;
    }
    public virtual void Anim_Fire()
    {
        state = State.Recovering;
        lastShotTime = Time.time;
        crosshairTx.gameObject.SetActive(false);

        if (curse != null)
            PlaySessionManager.instance.RegisterCursedEnemy(this);

    }
    protected virtual void OnChargeStart()
    {
        if (!target)
            return;

        movSpeed = 0;
        state = State.Charging;
        animator.Play(chargeAnimName);
        crosshairTx.gameObject.SetActive(true);
    }
    protected virtual void CancelCharge()
    {
        state = State.Recovering;
        // Scales the time since the last shot by 0.75. At time 10 with the last shot at 6,
        // lastShotTime becomes 7, so Recovering ends at once (3 s > 1 s) and the next charge waits
        // one more second.
        lastShotTime = Time.time - ((Time.time - lastShotTime) * 0.75f);
        crosshairTx.gameObject.SetActive(false);
    }

    public override void Anim_OnStartMonkeyFall()
    {
        base.Anim_OnStartMonkeyFall();
        crosshairTx.gameObject.SetActive(false);
    }
    protected override void HandleKnockout(Entity culprit)
    {
        base.HandleKnockout(culprit);

        // Update never leaves KnockedOut.
        state = State.KnockedOut;
        animator.Play("monkey-fall");
    }
    protected override void OnLand()
    {
        base.OnLand();
        hasLanded = true;
    }
    protected override List<PhysicalObject> FetchExtraCandidates()
    {
        return null;
    }

    protected enum State
    {
        Normal,
        Charging,
        Recovering,
        KnockedOut
    }
}
