/*
 * A homing projectile that chases one target and hands a curse to whatever entity it touches
 * first, other than its shooter. It moves fast at first, slows to its cruising speed, and dies
 * when its lifetime ends or its target is gone. An Invincible curse projectile is also removed
 * when an elite shaman is knocked out.
 */
using UnityEngine;

public class CurseProjectile : PhysicalObject
{
    public float initProjectileSpeed = 3.5f;
    public float projectileLifetime = 4f;
    public Curse curse;
    public Entity source { get; private set; }
    private Entity intendedTarget;
    private Entity cursedEntity;
    private Player cursedPlayer;
    private float startTime;
    private float projectileSpeed;

    protected override void Awake()
    {
        base.Awake();
        EventManager.AddListener(EventType.OnEliteShamanKO, OnEliteShamanKO);
    }

    public void Init(Entity _source, Entity target)
    {
        source = _source;
        intendedTarget = target;
        startTime = Time.time;
        // Starts at double speed and loses 7 per second; with the default 3.5 it falls from 7 to
        // about 3.5 in 0.5 s.
        projectileSpeed = initProjectileSpeed * 2;
    }

    protected override void Update()
    {
        base.Update();
        if (projectileSpeed > initProjectileSpeed)
        {
            projectileSpeed -= Time.deltaTime * 7;
        }
        if (Time.time - startTime >= projectileLifetime || !intendedTarget)
        {
            Destroy(gameObject);
        }
    }

    private void FixedUpdate()
    {
        if (intendedTarget)
        {            
            // Velocity is re-aimed at the target every physics step, so the projectile homes.
            rb.linearVelocity =  (intendedTarget.transform.position - transform.position).normalized * projectileSpeed;
            return;

        }
        Destroy(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Entity entity = other.GetComponent<Entity>();
        // Any entity other than the shooter is struck, not only the intended target.
        if (!entity || entity == source) return;
        
        entity.ApplyHostileForce(this, rb.linearVelocity * 20f, 0.93f);

        // A struck enemy receives the intended target as the curse's second argument; any other
        // entity receives the shooter.
        entity.OnCurseApplied(curse, entity is Enemy ? intendedTarget : source);

        Destroy(gameObject);
    }

    public Entity GetIntendedTarget()
    {
        return intendedTarget;
    }

    private void OnEliteShamanKO()
    {
        if (curse.curseType == CurseType.Invincible)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing here keeps the event from calling back into a destroyed projectile.
        EventManager.RemoveListener(EventType.OnEliteShamanKO, OnEliteShamanKO);
    }
}
