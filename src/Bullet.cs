using UnityEngine;

/// <summary>
/// A projectile launched by a weapon or an enemy. It flies straight off at launchForce, hits every
/// entity it passes except its shooter, and ends maxTravelDistance away from where it was launched.
/// </summary>
public class Bullet : PhysicalObject
{
    [Header("Bullet")]
    public float launchForce = 20f;
    [SerializeField] protected float maxTravelDistance = 10f;
    [SerializeField] protected float impactForceMtp = 1f;
    // Mods this projectile carries besides Bullet, e.g. Pineapple on the pineapple shot.
    [SerializeField] private ScoreModLibrary.ModType[] shotMods = new ScoreModLibrary.ModType[0];

    protected Weapon weapon;
    protected Vector2 startPos;
    private Entity shooter;
    private Vector2 direction;

    protected override void Awake()
    {
        base.Awake();
        // Added on instantiation, so the weapon can still change them before launch (CookingHot
        // replaces Pineapple in BananaCannon.Launch).
        AddModToShot(ScoreModLibrary.ModType.Bullet);
        foreach (ScoreModLibrary.ModType type in shotMods)
        {
            AddModToShot(type);
        }
    }

    /// <summary>
    /// Runs on the first frame after OnLaunch, which callers invoke right after Instantiate.
    /// </summary>
    protected virtual void Start()
    {
    }

    protected override void Update()
    {
        base.Update();
        if (Vector2.Distance(transform.position, startPos) > maxTravelDistance)
        {
            OnMaxDistanceReached();
        }
    }

    /// <summary>
    /// Sends the bullet off. The shot's score is credited to the source; the shooter adds its own
    /// mods to the bullet itself (Player.Fire, BananaCannon.Launch).
    /// </summary>
    public void OnLaunch(Entity source, Weapon weapon, Vector2 direction)
    {
        shooter = source;
        this.weapon = weapon;
        this.direction = direction;
        startPos = transform.position;
        scoreModBundle.AccreditToEntity(source);
        rb.linearVelocity = direction * launchForce;
    }

    protected virtual void OnMaxDistanceReached()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// The hit: tells the entity, hands it the shot's mods and pushes it along the flight direction
    /// by launchForce scaled with impactForceMtp. The bullet flies on.
    /// </summary>
    protected virtual void OnContactWithMonkey(Entity entity)
    {
        entity.OnHitByBullet(this);
        TransferBundleTo(entity);
        entity.ApplyHostileForce(this, direction * (launchForce * impactForceMtp));
    }

    public override void OnRebound(Entity reboundingEntity, float forceMtp = 1)
    {
        base.OnRebound(reboundingEntity, forceMtp);
        // Later hits push the way it now flies.
        direction = -direction;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Entity entity = other.GetComponent<Entity>();
        if (!entity || entity == shooter)
        {
            return;
        }

        OnContactWithMonkey(entity);
    }
}
