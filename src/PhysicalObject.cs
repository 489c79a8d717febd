using UnityEngine;

/// <summary>
/// Base for everything that can be pushed and scored: owns the Rigidbody2D and the ScoreModBundle of
/// the shot currently affecting it, which it adds to, passes on and drops once the shot is over.
/// </summary>
public class PhysicalObject : MonoBehaviour
{
    protected Rigidbody2D rb;
    protected GameManager gm;

    [HideInInspector] public ScoreModBundle scoreModBundle;
    // Set once a bundle has been dropped; a later KO then no longer counts as a one-shot.
    [HideInInspector] public bool hadBundleCleared;

    // Seconds a bundle is kept after it last changed; by then the shot that made it is over.
    private const float BundleLifetime = 3f;
    private float lastBundleChangeTime;

    protected virtual void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        gm = GameManager.instance;
    }

    protected virtual void Update()
    {
        // An entity hovering off the edge keeps its bundle, so the coming KO is still credited.
        if (this is Entity entity && entity.IsOutOfArena())
        {
            lastBundleChangeTime = Time.time;
        }

        if (scoreModBundle != null && Time.time - lastBundleChangeTime > BundleLifetime)
        {
            scoreModBundle = null;
            hadBundleCleared = true;
            OnScoreModBundleCleared();
        }
    }

    protected virtual void OnScoreModBundleCleared()
    {
    }

    public void AddModToShot(ScoreMod mod)
    {
        // A new bundle is credited to this object when it is an entity (a tackle, a slip); bullets
        // are credited to their shooter in Bullet.OnLaunch.
        if (scoreModBundle == null)
        {
            scoreModBundle = new ScoreModBundle();
            scoreModBundle.AccreditToEntity(this as Entity);
        }

        scoreModBundle.AddScoreMod(mod);
        lastBundleChangeTime = Time.time;
    }

    public void AddModToShot(ScoreModLibrary.ModType type)
    {
        AddModToShot(ScoreModLibrary.instance.FetchMod(type));
    }

    public bool HasBundle()
    {
        return scoreModBundle != null;
    }

    /// <summary>
    /// Gives the entity this bundle's mods and credit, keeping mods it already has of other kinds.
    /// Does nothing without a bundle, since enemies pass theirs on with every tackle.
    /// </summary>
    protected void TransferBundleTo(Entity entity)
    {
        if (scoreModBundle == null)
        {
            return;
        }

        if (entity.scoreModBundle == null)
        {
            entity.scoreModBundle = new ScoreModBundle();
        }

        entity.scoreModBundle.AccreditToEntity(scoreModBundle.source);
        foreach (ScoreMod mod in scoreModBundle.mods)
        {
            entity.scoreModBundle.AddScoreMod(mod);
        }

        entity.lastBundleChangeTime = Time.time;
    }

    public virtual Vector3 GetVelocity()
    {
        return rb.linearVelocity;
    }

    /// <summary>
    /// Called on the attacker when the hit entity reflects it: it bounces back the way it came.
    /// </summary>
    public virtual void OnRebound(Entity reboundingEntity, float forceMtp = 1)
    {
        rb.linearVelocity = -rb.linearVelocity * forceMtp;
    }

    protected void PlaySfx(GlobalSfxPlayer.SFX sfx)
    {
        GlobalSfxPlayer.instance.Play(sfx);
    }
}
