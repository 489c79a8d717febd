/*
 * Gives moving fighters in the arena their knockback from stacked impact vectors, slipping,
 * invincibility from curses, facial expressions and knockout scoring. Each FixedUpdate decays the
 * impact vectors and then calls the subclass's HandleMovement. Update runs a grace timer once the
 * trigger callbacks report the entity has left the arena, and when it expires it credits the last
 * hitter and plays the fall. Entities start intangible in Start and become tangible when the
 * landing animation event calls OnLand, which also knocks back anything under them. Invincibility
 * is cleared through two event listeners registered in Awake and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public abstract class Entity : PhysicalObject
{
    /// <summary>
    /// Filled in Awake; ChangeExpression, the animation events and OnLand use them directly.
    /// </summary>
    protected SpriteRenderer sr;
    protected Animator animator;
    protected Collider2D c2d;

    [Header("Entity | Components")]
    [SerializeField] protected FacialExpression[] facialExpressions;
    [SerializeField] protected Animator curseAnimator;
    [SerializeField] protected ParticleSystem[] impactParticles;
    /// <summary>
    /// Seconds an entity may stay outside the arena before Update treats it as knocked out.
    /// </summary>
    public float coyoteTime;

    [Header("Entity | Base variables")]
    public float movSpeed = 3;
    /// <summary>
    /// Multiplier on every force passed to ApplyForce, so 2 doubles knockback and 0.5 halves it.
    /// </summary>
    public float weightImpactMtp = 1;
    public int basePointsOnKO = 10;
    [HideInInspector] public Vector2 movDir = Vector2.zero;

    protected Vector2 lastMovDir;
    protected Vector2 lookDir;
    protected Curse curse;
    /// <summary>
    /// Captured in Start before MakeIntangible zeroes movSpeed; MakeTangible and the flatten
    /// recovery restore movSpeed from it.
    /// </summary>
    [HideInInspector] public float initMovSpeed;
    protected Vector2 movVector = Vector2.zero;
    protected bool isSlipping = false;
    protected bool isInvincible;
    /// <summary>
    /// Active knockbacks; each is decayed every physics step and dropped once it has ended, and
    /// their sum is the current impact push.
    /// </summary>
    protected readonly List<ImpactVector> impactVectors = new List<ImpactVector>();

    [Header("Entity | Fall variables")]
    public float fallCollisionForce = 100;
    public float fallKnockbackMtp = 1;

    [Header("Entity | Other variables")]
    public bool canBeCursed = true;
    public float gloveForceMtp = 1;
    protected bool enableMovement = true;
    [HideInInspector] public float spawnTime;
    protected bool isOutOfArena;
    protected float timeSinceOutOfArena;
    protected float timeAlive;
    [HideInInspector] public bool canBeTackled = false;
    protected Expression currentExpression;
    /// <summary>
    /// ApplyPointsOnKO increments these on the culprit, not on the victim, to build the multi-KO
    /// and DualShot mods.
    /// </summary>
    protected int killsSinceLastShot;
    protected int bulletKillsSinceLastShot;
    protected int tackleKillsSinceLastShot;
    
    protected abstract void HandleMovement();
    
    /// <summary>
    /// Apply the slip force in the direction the entity is facing
    /// </summary>
    protected abstract void ApplySlipForce();

    #region Monobehavior override methods
    protected override void Awake()
    {
        base.Awake();
        
        sr = GetComponentInChildren<SpriteRenderer>();
        rb = GetComponent<Rigidbody2D>();
        animator = GetComponentInChildren<Animator>();
        c2d = GetComponent<Collider2D>();

        // Remove curses on these events
        EventManager.AddListener(EventType.OnEliteShamanKO, RemoveInvincibility);
        EventManager.AddListener(EventType.OnFourthBeatHit, TryForceRemoveInvincibility);
    }

    protected virtual void Start()
    {
        // initMovSpeed must be read before MakeIntangible sets movSpeed to 0, or the saved speed
        // would be zero.
        initMovSpeed = movSpeed;
        MakeIntangible();
        
        ChangeExpression(Expression.Neutral);
    }

    protected override void Update()
    {
        base.Update();
        if (isOutOfArena)
        {
            // The timer is 0 on the first frame after leaving, which is below deltaTime, so the
            // shocked face is shown once per exit.
            if (timeSinceOutOfArena < Time.deltaTime)
            {
                ChangeExpression(Expression.Shocked);
            }
            
            timeSinceOutOfArena += Time.deltaTime;
            // Example: with coyoteTime 0.5 at 60 fps the KO fires on about the 31st frame outside;
            // re-entering first resets the timer in OnTriggerEnter2D.
            if (timeSinceOutOfArena > coyoteTime)
            {
                // Clearing the flag first keeps the KO from running again on the next frame.
                isOutOfArena = false;
                
                ChangeExpression(Expression.WhenKOed);
                Entity culprit = null;

                // The culprit is the source of the last score mod bundle; with no bundle the KO is
                // credited to no one.
                if (scoreModBundle != null)
                {
                    // Get the culprit (assume the last entity to hit this entity is responsible)
                    culprit = scoreModBundle.source;
                    // If this victim was last hit by an entity (such as a cannon or a player)
                    if (culprit)
                    {
                        // Trigger the "OnMonkeyKOd" callback for the responsible party
                        culprit.OnMonkeyKOd();
                    }
                }

                HandleKnockout(culprit);
            }
        }
    }

    public void OnMonkeyKOd()
    {
        ChangeExpression(Expression.Grinning, 0.75f);
    }

    protected override void OnScoreModBundleCleared()
    {
        base.OnScoreModBundleCleared();
        // The slip counter is cleared together with the bundle so slip counts do not outlive it.
        recentBananaSlipCounter = 0;
    }

    protected virtual void FixedUpdate()
    {
        // Expired vectors are removed before the subclass's HandleMovement runs in the same
        // physics step.
        UpdateImpactVectors();
        
        HandleMovement();
    }
    
    private void HandleArenaBoundsCheck()
    {
        // Sets the out-of-arena flag only once per exit, together with its hover sound.
        if (PlaySessionManager.instance.arena.IsOutOfArena(this) && !isOutOfArena)
        {
            isOutOfArena = true;
            GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.MonkeyCoyoteHover);
        }
    }

    #endregion

    /// <summary>
    /// Combines impact vectors into a single one
    /// </summary>
    protected Vector2 GetCombinedImpactVectors()
    {
        // A plain sum, so two equal and opposite impacts cancel to zero.
        Vector2 combinedVectors = Vector3.zero;

        // Create a copy of the list to avoid collection modification during enumeration
        var impactVectorCopy = new List<ImpactVector>(impactVectors);

        foreach (var impact in impactVectorCopy)
        {
            combinedVectors += impact.impactVector;
        }

        return combinedVectors;
    }

    /// <summary>
    /// Applies the provided force.
    /// </summary>
    /// <param name="force">Force to apply</param>
    /// <param name="friction">The friction applied over time. 1 = no change, 0 = none, </param>
    protected virtual void ApplyForce(Vector2 force, float friction = .93f)
    {
        // Example: a force of (10, 0) on an entity with weightImpactMtp 1.5 is stored as (15, 0)
        // with the given friction.
        impactVectors.Add(new ImpactVector(force * weightImpactMtp, friction));
    }

    public virtual void ApplyHostileForce(PhysicalObject source, Vector2 force, float friction = .87f)
    {
        // An invincible entity reflects the hit back to its source, except when the source is
        // itself an invincible Entity; a source that is not an Entity is always reflected.
        if (isInvincible)
        {
            Entity sourceEntity = source as Entity;
            if (sourceEntity == null || !sourceEntity.isInvincible)
            {
                GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.InvincibleReflect);
                PlayCurseAnimation("curse-invincible-trigger");
                source.OnRebound(this);
                return;
            }
        }
        
        ApplyForce(force, friction);
        // Stored for ImpactPointToEdgeDistance, which measures from this point to the current
        // position.
        lastImpactPos = transform.position;
    }

    public override void OnRebound(Entity reboundingEntity, float forceMtp = 1)
    {
        base.OnRebound(reboundingEntity, forceMtp);
        // Besides the base rebound, the entity gets a push of twice its current velocity.
        ApplyForce(GetVelocity() * 2f, .87f);
    }

    #region Invincibility Methods
    
    public void MakeInvincible()
    {
        isInvincible = true;
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.Sparkle);
        PlayCurseAnimation("curse-invincible-trigger");
        ChangeExpression(Expression.Grinning, 0.75f);
    }

    protected IEnumerator MakeInvincibleForSeconds(float seconds)
    {
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.Sparkle);
        ChangeExpression(Expression.Grinning, 0.75f);
        PlayCurseAnimation("curse-invincible");
        isInvincible = true;
        // After the wait, the curse animation and the flag are reset regardless of what changed
        // invincibility in between.
        yield return new WaitForSeconds(seconds);
        PlayCurseAnimation("curse-none");
        isInvincible = false;
    }

    private IEnumerator Recover()
    {
        yield return new WaitForSeconds(.1f);
        enableMovement = true;
    }
    
    #endregion

    public void SetCanBeTackled()
    {
        canBeTackled = true;
    }

    /// <summary>
    /// Manages the update of impact vectors over time, adding friction over time
    /// </summary>
    protected virtual void UpdateImpactVectors()
    {
        // Make a copy of the list to avoid modifying the collection while enumerating
        var impactVectorCopy = new List<ImpactVector>(impactVectors);

        foreach (var impact in impactVectorCopy)
        {
            impact.ApplyAirFriction();
            if (impact.HasEnded())
            {
                // Removing from the live list is allowed because the loop walks the copy.
                impactVectors.Remove(impact);
            }
        }
    }

    public virtual bool Slip(BananaPeel peel, bool isBrown = false)
    {
        if (isBrown)
        {
            AddModToShot(ScoreModLibrary.ModType.BrownTown);
        }

        // A peel dropped by a Cannoneer adds the Resourceful mod on top of the slip.
        if (peel.source is Cannoneer)
        {
            AddModToShot(ScoreModLibrary.ModType.Resourceful);
        }

        IncreaseBananaSlipCounter(1);
        ApplySlipForce();

        isSlipping = true;
        enableMovement = false;
        // Movement stays off for half a second; EnableMovementAfterDelay then clears isSlipping
        // and the slip counter too.
        StartCoroutine(EnableMovementAfterDelay(.5f));

        if (!isOutOfArena)
        {
            // The spin animation is skipped while out of the arena.
            animator.Play("monkey-spin");
        }

        // This implementation always reports the slip as taken.
        return true;
    }

    private IEnumerator EnableMovementAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        isSlipping = false;
        enableMovement = true;
        recentBananaSlipCounter = 0;
    }

    protected virtual void OnTriggerEnter2D(Collider2D otherC2d)
    {
        // If the player stepped into or is over the arena
        if (otherC2d.gameObject.CompareTag("Arena") || otherC2d.gameObject.GetComponent<Raft>())
        {
            // Touching the Arena tag or any Raft counts as being in the arena and restarts the
            // grace timer from zero.
            isOutOfArena = false;
            timeSinceOutOfArena = 0;

            ChangeExpression(Expression.Neutral);
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D otherC2d)
    {
        // If the player is out of the arena
        if (otherC2d.gameObject.CompareTag("Arena"))
        {
            // Only the Arena tag counts on exit, so leaving a raft does not by itself start the
            // timer.
            isOutOfArena = true;
        }
    }

    protected virtual void HandleKnockout(Entity culprit)
    {
        // Scoring runs before the fall animation starts.
        ApplyPointsOnKO(culprit);

        // Fall!@!@!@!@!@!!!
        ChangeExpression(Expression.WhenKOed);
        animator.Play("monkey-fall");
    }

    /// <summary>
    /// Applies points and mods that are relevant on KO
    /// </summary>
    private void ApplyPointsOnKO(Entity culprit)
    {
        // If no ScoreModBundle exists, create a new one
        if (scoreModBundle == null)
        {
            // A missing bundle is replaced so the checks below can run; with a null culprit
            // nothing further is scored.
            scoreModBundle = new ScoreModBundle();
        }

        scoreModBundle.HasNoMods();

        if (scoreModBundle != null && culprit)
        {
            // Only KOs caused by a tackle or a bullet count toward the culprit's multi-KO streak.
            if (scoreModBundle.HasModOfType(ScoreModLibrary.ModType.Tackle) || scoreModBundle.HasModOfType(ScoreModLibrary.ModType.Bullet))
            {
                culprit.killsSinceLastShot += 1;

                // A bundle holding both mods counts as a bullet kill, because Bullet is checked
                // first.
                if (scoreModBundle.HasModOfType(ScoreModLibrary.ModType.Bullet))
                {
                    culprit.bulletKillsSinceLastShot += 1;
                }
                else if (scoreModBundle.HasModOfType(ScoreModLibrary.ModType.Tackle))
                {
                    culprit.tackleKillsSinceLastShot += 1;
                }
                
                if (culprit.killsSinceLastShot >= 2 && culprit is Player)
                {
                    ScoreMod multiKOMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.MultiKO);

                    // Example: 2 kills give 5 points, 3 give 10 and 4 give 15; from 6 kills on the
                    // feed text stays MASSACRE while the points keep rising by 5.
                    multiKOMod.basePoints = -5 + (culprit.killsSinceLastShot * 5);

                    switch (culprit.killsSinceLastShot)
                    {
                        case 2:
                            multiKOMod.feedText = "Double KO";
                            break;
                        case 3:
                            multiKOMod.feedText = "Triple KO!";
                            break;
                        case 4:
                            multiKOMod.feedText = "QUADRA-KO!";
                            break;
                        case 5:
                            multiKOMod.feedText = "PENTA-KO!!!";
                            break;
                        default:
                            multiKOMod.feedText = "MASSACRE!!!!";
                            break;
                    }

                    AddModToShot(multiKOMod);

                    // DualShot needs at least one bullet kill and at least one tackle kill in the
                    // same streak.
                    if (culprit.bulletKillsSinceLastShot > 0 && culprit.tackleKillsSinceLastShot > 0)
                    {
                        AddModToShot(ScoreModLibrary.ModType.DualShot);
                    }
                }

                // If the surfboard is currently spawned
                if (ItemSpawnManager.instance.isSurfboardSpawned &&
                    !PlaySessionManager.instance.IsVersusMode())
                {
                    // Nonchalance is added only outside versus mode while a surfboard is spawned.
                    AddModToShot(ScoreModLibrary.ModType.Nonchalance);
                }

                Player culpritAsPlayer = culprit as Player;
                if (culpritAsPlayer != null)
                {
                    culpritAsPlayer.RefreshRampageTimer();
                }
            }

            Player player = culprit as Player;
            // Rampage progress counts only KOs whose bundle holds no MultiKO mod at this point.
            if (player != null && !scoreModBundle.HasModOfType(ScoreModLibrary.ModType.MultiKO))
            {
                player.IncreaseRampageCount();
                int rampage = player.GetRampageCount();

                // The charge animation plays from the second counted KO while not rampaging, and
                // the rampage itself starts only at exactly 4.
                if (rampage >= 2 && !player.isRampaging)
                {
                    player.PlayRampageChargeAnim();
                    
                    if (rampage == 4)
                    {
                        player.TriggerRampage();
                    }
                }
            }
        }
    }

    #region Expression methods

    /// <summary>
    /// Changes the Entity's facial expression.
    /// </summary>
    /// <param name="returnDelay">Negative = don't return to neutral, else specify the delay</param>
    public void ChangeExpression(Expression expression, float returnDelay = -1)
    {
        // Debug logging applies to Gorilla only.
        if (this is Gorilla)
        {
            Debug.Log("Changed to expression [" + expression + "]");
        }
        // The first matching entry wins; with no match the method returns and the sprite stays as
        // it was.
        FacialExpression changeTo = facialExpressions.FirstOrDefault(e => e.expression == expression);

        if (changeTo == null)
        {
            return;
        }
        
        currentExpression = changeTo.expression;
        sr.sprite = changeTo.sprite;

        // The default of -1 keeps the expression; any delay of 0 or more schedules a return to
        // Neutral.
        if (returnDelay > -1)
        {
            StartCoroutine(_ChangeExpression(expression, Expression.Neutral, returnDelay));
        }
    }

    private IEnumerator _ChangeExpression(Expression from, Expression to, float delay)
    {
        yield return new WaitForSeconds(delay);

        // If another expression was set during the wait, it is left alone instead of being reset
        // to Neutral.
        if (currentExpression == from)
        {
            ChangeExpression(to);
        }
    }

    #endregion

    #region Animation events

    /// <summary>
    /// Completely disables the Entity's ability to act and respond. 
    /// </summary>
    public void MakeIntangible()
    {
        // Called from Start, so every entity begins with no collision or movement until
        // MakeTangible runs.
        c2d.enabled = false;
        movSpeed = 0;
    }

    public virtual void Anim_OnStartMonkeyFall()
    {
        movSpeed = 0;
        c2d.enabled = false;
    }

    public void Anim_DisableCollider()
    {
        c2d.enabled = false;
    }

    public virtual void MakeTangible()
    {
        // spawnTime is stamped when the entity becomes tangible, not when it is created.
        spawnTime = Time.time;

        c2d.enabled = true;
        movSpeed = initMovSpeed;
        // Tackling is enabled only once the entity is tangible.
        SetCanBeTackled();
    }

    public virtual void Anim_DestroyGameObject()
    {
        Destroy(gameObject);
    }

    #endregion

    public virtual void OnHitByBullet(Bullet bullet)
    {
        
    }
    
    public bool IsSlipping()
    {
        return isSlipping;
    }
    
    public bool IsOutOfArena()
    {
        return isOutOfArena;
    }

    public void ClearImpactVectors()
    {
        // Removes each entry through a copy of the list, leaving the list empty.
        var impactVectorCopy = new List<ImpactVector>(impactVectors);

        foreach (var impact in impactVectorCopy)
        {
            impactVectors.Remove(impact);
        }
    }

    public virtual void ToggleMovementEnabled(bool enable)
    {
        enableMovement = enable;
    }

    protected void PlayCurseAnimation(string animName)
    {
        curseAnimator.Play(animName);
    }

    public virtual void OnCurseApplied(Curse _curse, Entity source)
    {
        if (isInvincible)
        {
            return;
        }
        
        this.curse = _curse;
        // The curse records who applied it.
        curse.source = source;

        // Curse types without a case here are stored with no immediate effect.
        switch (curse.curseType)
        {
            case CurseType.InvertMovement:
                // Light ghost curse
                animator.Play("monkey-spin");
                PlayCurseAnimation(curse.curseAnimName);
                PlaySfx(GlobalSfxPlayer.SFX.Dizzy);
                break;
            case CurseType.Invincible:
                // If the victim is not the player
                if (!(this is Player))
                {
                    // Only non-player victims announce elite-shaman protection.
                    EventManager<Entity>.Invoke(EventType.OnProtectedByEliteShaman, this);
                }
                break;
        }
    }

    #region Enemy Movement Animation Events
    
    public void Anim_OnLand()
    {
        OnLand();
    }

    protected virtual void OnLand()
    {
        MakeTangible();
        
        PlaySfx(GlobalSfxPlayer.SFX.LandInArena);
        
        foreach (ParticleSystem particleSystem in impactParticles)
        {
            particleSystem.Play();
        }
        
        // Perform the overlap and store the results in the array
        Collider2D[] results = new Collider2D[5];
        // The results array holds five colliders, so at most five overlaps are handled.
        int numColliders = c2d.Overlap(new ContactFilter2D(), results);

        // Check if there were any overlapping objects
        if (numColliders > 0)
        {
            PlaySfx(GlobalSfxPlayer.SFX.Bonk);
            // The first overlap also pushes this entity away from it, scaled by fallKnockbackMtp,
            // and is the only one passed to OnLandCollision.
            Entity victim = results[0].GetComponent<Entity>();
            
            if (victim)
            {
                ApplyForce((transform.position - results[0].transform.position).normalized * (fallCollisionForce * fallKnockbackMtp));
                OnLandCollision(victim);
            }

            // Loop through each overlapping collider
            for (int i = 0; i < numColliders; i++)
            {
                victim = results[i].GetComponent<Entity>();

                if (victim)
                {
                    Vector2 diff = victim.transform.position - transform.position;
                    Vector2 dir = diff.normalized;
                    // If enemy is basically on us
                    if (dir == Vector2.zero)
                    {
                        // Entities at exactly the same position get a random push direction
                        // instead of a zero vector.
                        dir = Util.RandomDir();
                    }
                    victim.ApplyHostileForce(this, fallCollisionForce * dir);
                            
                    // If we landed on the player
                    Player player = results[i].GetComponent<Player>();
                    if (player)
                    {
                        // Landing on a player raises an impact event carrying that player's index
                        // and the landing force.
                        EventManager<int, float, bool>.Invoke(EventType.OnImpact, player.GetPlayerConfig().playerIndex, fallCollisionForce, false);
                    }
                }
            }
        }
    }
    
    protected virtual void OnLandCollision(Entity victim)
    {
        
    }
    
    #endregion
    
    public virtual void OnHeavyTackleReceived()
    {
        
    }

    public virtual void EnableWarp()
    {
        
    }

    public virtual void ApplyExplosionForce(Vector3 force)
    {
        if (isInvincible)
        {
            return;
        }
        
        // The entity passes itself as the source, and the check above has already returned when
        // invincible, so the reflection branch of ApplyHostileForce is not reached from here.
        ApplyHostileForce(this, force);
    }

    public bool IsInvincible()
    {
        return isInvincible;
    }

    public void RemoveInvincibility()
    {
        PlayCurseAnimation("curse-none");
        isInvincible = false;
        
        ChangeExpression(Expression.Shocked, .75f);
    }

    private void TryForceRemoveInvincibility()
    {
        // On the fourth beat, invincibility is dropped only when no elite shaman is alive;
        // OnEliteShamanKO removes it unconditionally.
        if (isInvincible && !PlaySessionManager.instance.IsEliteShamanAlive())
        {
            RemoveInvincibility();
        }
    }

    protected virtual void OnDestroy()
    {
        // Mirrors the two AddListener calls in Awake.
        EventManager.RemoveListener(EventType.OnEliteShamanKO, RemoveInvincibility);
        EventManager.RemoveListener(EventType.OnFourthBeatHit, TryForceRemoveInvincibility);
    }

    public float ImpactPointToEdgeDistance()
    {
        // Distance from the position of the last hostile hit to the current position.
        return Vector2.Distance(lastImpactPos, transform.position);
    }

    private Vector2 lastImpactPos;

    [HideInInspector] public int recentBananaSlipCounter;
    
    public void IncreaseBananaSlipCounter(int increment)
    {
        // EnableMovementAfterDelay and OnScoreModBundleCleared both reset this to 0.
        recentBananaSlipCounter += increment;
    }

    public void Flatten()
    {
        animator.Play("monkey-flattened");
        // The collider is disabled here; RestoreAfterFlatten restores only speed and sorting
        // order, after 3 seconds.
        Anim_DisableCollider();
        movSpeed = 0;
        StartCoroutine(RestoreAfterFlatten());
        // A sorting order of -10 draws the flattened entity behind others; the coroutine sets it
        // to 1 afterwards.
        sr.sortingOrder = -10;
        ChangeExpression(Expression.Shocked, 3f);
    }

    private IEnumerator RestoreAfterFlatten()
    {
        yield return new WaitForSeconds(3f);
        movSpeed = initMovSpeed;
        sr.sortingOrder = 1;
    }
}
