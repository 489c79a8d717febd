using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The gameplay prefabs as Unity's prefab files would hold them: made once from the real classes of
/// src/ with StandIn.Prefab, with the fields the code dereferences set and the children it finds.
/// Art is a blank placeholder sprite, only where the code reads one. Animator states that the code
/// waits on carry their events at plain times.
/// </summary>
public static class Prefabs
{
    private static Player player;
    private static Enemy monkey, albinoMonkey, kamikazeMonkey, gorilla, kingGorilla;
    private static Enemy cannoneer, pineappleCannoneer, elitePineappleCannoneer, shaman, elderShaman, shamanRafted, rogue;
    private static BananaBullet banana, shinyBanana, pineappleShot, plumShot, enemyBanana;
    private static PunchingGlove glove;
    private static CurseProjectile dizzyCurse, invincibleCurse;
    private static Berry berry;
    private static Plum plum;
    private static PlumRound plumRound;
    private static PineappleRound pineappleRound;
    private static SurfboardPickup surfboardPickup;
    private static BananaPeel peel;
    private static Pineapple pineapple;
    private static GroundItemSpawn berrySpawn, berryDrop, plumSpawn, plumDrop, pineappleRoundSpawn, pineappleRoundDrop;
    private static GroundItemSpawn pineappleDrop, surfboardDrop, peelShot, pineappleShotSpawn;
    private static ScorePopupSpawner scorePopupSpawner;
    private static RectTransform slotContainer, modPointsItem;
    private static SlotContent slotContent;
    private static PlayerRespawnHandler respawnHandler;
    private static IntermissionReadyHandler readyHandler;

    #region Player

    public static Player Player => Get(ref player, MakePlayer);

    /// <summary>
    /// The player monkey. Its PlayerInput lives on the lobby's player object and reaches it through
    /// the PlayerConfig (Player.InitPlayer), so the prefab holds none.
    /// </summary>
    private static Player MakePlayer()
    {
        GameObject root = StandIn.Prefab("Player");
        Body(root, "monkey");
        SpriteRenderer hat = Sprite("Hat", root);

        // The player takes its pushes as impulses: mass 10 makes the hits the game deals (about
        // 100: a banana, a landing, a tackle's rebound) push it a few units, as they push an enemy;
        // recoilForceMultiplier 10 keeps the recoil at the weapon's launch speed.
        root.AddComponent<Rigidbody2D>().mass = 10f;
        root.AddComponent<CircleCollider2D>().radius = 0.45f;

        Animator animator = root.AddComponent<Animator>();
        animator.AddState("monkey-appear", 0.5f, "monkey-idle", (0.5f, "Anim_OnLand"), (0.5f, "Anim_EmitDustParticles"));
        animator.AddState("monkey-idle", 0f);
        animator.AddState("monkey-screech", 0.3f, "monkey-idle", (0f, "Anim_PlayRandomScreech"));
        animator.AddTrigger("screech", "monkey-screech");
        animator.AddState("monkey-spin", 0.5f, "monkey-idle");
        animator.AddState("monkey-fall", 1.5f, "monkey-gone", (0f, "Anim_OnStartMonkeyFall"), (1.5f, "Anim_DestroyGameObject"));
        animator.AddState("monkey-gone", 0f);

        ParticleSystem dust = Particles("DustParticles", root);
        ParticleSystem warpParticles = Particles("WarpParticles", root);
        ParticleSystem rampageParticles = Particles("RampageParticles", root);
        Animator curseAnimator = CurseAnimator(root);

        GameObject rampage = Build.Object("Rampage", root);
        Animator rampageAnimator = rampage.AddComponent<Animator>();
        rampageAnimator.AddState("rampage-inactive", 0f);
        rampageAnimator.AddState("rampage-glow", 0f);
        rampageAnimator.AddState("rampage-activate", 0f);

        SfxPlayer warpSfx = Build.Sfx("WarpSfx", root);
        ShamanBarrier warpBarrier = Barrier(root, "Anim_EnableWarp");

        // Active, so that Player.Awake finds it (GetComponentInChildren skips inactive objects); it has
        // no sprite until a curse shows one.
        GameObject curseIndicatorObject = Build.Object("CurseIndicator", root);
        CurseIndicator curseIndicator = curseIndicatorObject.AddComponent<CurseIndicator>();
        Build.Set(curseIndicator, "curseSr", curseIndicatorObject.AddComponent<SpriteRenderer>());

        MonkeySfx(root);

        BananaCannon bananaCannon = MakeBananaCannon(root);
        GloveCannon gloveCannon = MakeGloveCannon(root);

        MakeSurfboard(root);
        MakePlayerVersusCanvas(root);
        MakeTutorialCanvas(root);

        TMP_Text nameLabel = Build.Text("NameLabel", root, "");

        Player p = root.AddComponent<Player>();
        p.usernameLabel = nameLabel;
        p.weapon = bananaCannon;
        p.recoilForceMultiplier = 10f;
        p.mouseSensitivity = 1f;
        p.chargeTime = 0.15f;
        p.tackleForceMtp = 1f;
        p.rampageAnimator = rampageAnimator;
        p.rampageParticles = rampageParticles;
        p.coyoteTime = 0.75f;
        p.movSpeed = 5f;
        p.basePointsOnKO = 10;
        Build.Set(p, "nameColourHighlighted", new Color(1f, 0.85f, 0.2f, 1f));
        Build.Set(p, "nameColourDefault", Color.white);
        Build.Set(p, "hatSr", hat);
        Build.Set(p, "warpParticles", warpParticles);
        Build.Set(p, "warpSfxPlayer", warpSfx);
        Build.Set(p, "warpBarrier", warpBarrier);
        Build.Set(p, "bananaCannonRef", bananaCannon);
        Build.Set(p, "gloveCannonRef", gloveCannon);
        Build.Set(p, "facialExpressions", Faces("monkey", Expression.Neutral, Expression.Smiling, Expression.Grinning,
            Expression.Shocked, Expression.WhenKOed, Expression.Screech));
        Build.Set(p, "curseAnimator", curseAnimator);
        Build.Set(p, "impactParticles", new[] { dust });
        return p;
    }

    #endregion

    #region Enemies

    public static Enemy Monkey => Get(ref monkey, () => MakeMonkey("Monkey", 10));
    public static Enemy AlbinoMonkey => Get(ref albinoMonkey, () => MakeMonkey("AlbinoMonkey", 50));
    public static Enemy KamikazeMonkey => Get(ref kamikazeMonkey, MakeKamikazeMonkey);
    public static Enemy Gorilla => Get(ref gorilla, () => MakeGorilla<Gorilla>("Gorilla", 3, 20));
    public static Enemy KingGorilla => Get(ref kingGorilla, MakeKingGorilla);
    public static Enemy Cannoneer => Get(ref cannoneer, () => MakeCannoneer("Cannoneer", Enemy.EnemyType.Cannoneer, 2, 1, PeelShot));
    public static Enemy PineappleCannoneer => Get(ref pineappleCannoneer,
        () => MakeCannoneer("PineappleCannoneer", Enemy.EnemyType.PineappleCannoneer, 3, 1, PineappleShotSpawn));
    public static Enemy ElitePineappleCannoneer => Get(ref elitePineappleCannoneer,
        () => MakeCannoneer("ElitePineappleCannoneer", Enemy.EnemyType.ElitePineappleCannoneer, 4, 3, PineappleShotSpawn));
    public static Enemy Shaman => Get(ref shaman, () => MakeShaman<Shaman>("Shaman", Enemy.EnemyType.Shaman, 2, DizzyCurse));
    public static Enemy ElderShaman => Get(ref elderShaman, MakeElderShaman);
    public static Enemy ShamanRafted => Get(ref shamanRafted, MakeShamanRafted);
    public static Enemy Rogue => Get(ref rogue, MakeRogue);

    /// <summary>
    /// The root every enemy shares: body sprite first (Entity takes the first SpriteRenderer), body,
    /// collider and animator on the root (Entity takes the first Animator), a curse animator, dust
    /// particles and the screech player. The animator starts in the spawn state, which lands the
    /// enemy (Anim_OnLand makes it tangible).
    /// </summary>
    private static GameObject EnemyRoot(string name, float radius, out Animator animator)
    {
        GameObject root = StandIn.Prefab(name);
        Body(root, name);
        // Enemies take their pushes with ForceMode2D.Force on a velocity they overwrite every step;
        // a light body (mass 0.1) lets a running tackle move a monkey about two units and a heavy
        // one about four (off the arena from near its edge), as the tackle thresholds in Player expect.
        root.AddComponent<Rigidbody2D>().mass = 0.1f;
        root.AddComponent<CircleCollider2D>().radius = radius;
        animator = root.AddComponent<Animator>();
        return root;
    }

    private static void MonkeyStates(Animator animator)
    {
        animator.AddState("monkey-spawn", 0.5f, "monkey-idle", (0.5f, "Anim_OnLand"));
        animator.AddState("monkey-idle", 0f);
        animator.AddState("monkey-spin", 0.5f, "monkey-idle");
        animator.AddState("monkey-eat-berry", 1f, "monkey-idle", (1f, "Anim_OnBerryEaten"));
        animator.AddState("monkey-fall", 1f, null, (0f, "Anim_OnStartMonkeyFall"), (1f, "Anim_DestroyGameObject"));
    }

    /// <summary>
    /// Sets the Entity and Enemy fields every enemy prefab needs.
    /// </summary>
    private static void SetEnemy(Enemy e, GameObject root, string name, Enemy.EnemyType type, int spawnCost, int points, float movSpeed)
    {
        e.enemyType = type;
        e.spawnCost = spawnCost;
        e.basePointsOnKO = points;
        e.movSpeed = movSpeed;
        e.coyoteTime = 0.5f;
        Build.Set(e, "facialExpressions", Faces(name, (Expression[])System.Enum.GetValues(typeof(Expression))));
        Build.Set(e, "curseAnimator", CurseAnimator(root));
        Build.Set(e, "impactParticles", new[] { Particles("DustParticles", root) });
        MonkeySfx(root);
    }

    private static Enemy MakeMonkey(string name, int points)
    {
        GameObject root = EnemyRoot(name, 0.4f, out Animator animator);
        MonkeyStates(animator);
        Build.Object<PlayerDetector>("PlayerDetector", root);
        Enemy e = root.AddComponent<Enemy>();
        SetEnemy(e, root, name, Enemy.EnemyType.Monkey, 1, points, 2.5f);
        // The lunge from the detector's 1.5 units reaches the player at about 8 units/s, so the
        // hit (ten times that, twice) pushes the heavy player about two units, as a running tackle
        // pushes a monkey.
        e.tackleForce = 60f;
        return e;
    }

    private static Enemy MakeKamikazeMonkey()
    {
        GameObject root = EnemyRoot("KamikazeMonkey", 0.4f, out Animator animator);
        MonkeyStates(animator);
        Build.Object<PlayerDetector>("PlayerDetector", root);
        SpriteRenderer pineappleHat = Sprite("PineappleHat", root);
        KamikazeMonkey e = root.AddComponent<KamikazeMonkey>();
        SetEnemy(e, root, "KamikazeMonkey", Enemy.EnemyType.Monkey, 1, 15, 3f);
        e.tackleForce = 60f; // as the Monkey's, so its tackle lands and drops the pineapple
        e.pineapplePrefab = Pineapple;
        e.pineappleHat = pineappleHat;
        return e;
    }

    /// <summary>
    /// Gorillas drop in with "monkey-gorilla-appear" (stop following, then land) and jump on the
    /// "gorilla-jump" trigger (take off, stop following, land).
    /// </summary>
    private static T MakeGorilla<T>(string name, int spawnCost, int points) where T : Gorilla
    {
        GameObject root = EnemyRoot(name, 0.7f, out Animator animator);
        animator.AddState("monkey-gorilla-appear", 1f, "monkey-idle", (0.9f, "Anim_StopFollowingPlayer"), (1f, "Anim_OnLand"));
        MonkeyStates(animator);
        foreach (string trigger in new[] { "gorilla-jump", "gorilla-rage-jump", "gorilla-mega-jump" })
        {
            animator.AddState(trigger, 1.2f, "monkey-idle", (0f, "Anim_OnJump"), (1f, "Anim_StopFollowingPlayer"), (1.2f, "Anim_OnLand"));
            animator.AddTrigger(trigger, trigger);
        }
        Build.Object<PlayerDetector>("PlayerDetector", root);
        T g = root.AddComponent<T>();
        SetEnemy(g, root, name, Enemy.EnemyType.Gorilla, spawnCost, points, 1.5f);
        g.weightImpactMtp = 0.5f;
        g.gloveForceMtp = 0.75f;
        g.jumpCooldown = 8f;
        g.canBeCursed = false;
        Build.Set(g, "shatterSfx", Build.Sfx("ShatterSfx", root));
        return g;
    }

    private static Enemy MakeKingGorilla()
    {
        KingGorilla g = MakeGorilla<KingGorilla>("KingGorilla", 10, 50);
        g.weightImpactMtp = 0.3f;
        g.jumpCooldown = 6f;
        g.spawnableFruitPrefabs = new[] { BerryDrop, PineappleDrop, PlumDrop, PineappleRoundDrop };
        g.monkeyPrefab = Monkey;
        g.shamanPrefab = ElderShaman;
        g.spawnedEnemies = new List<Enemy>();
        return g;
    }

    /// <summary>
    /// Ranged enemies: the charge state (played every frame while charging) fires at its end with
    /// Anim_Fire; the crosshair starts hidden. The Rogue has no charge state: its cannon's own
    /// animator reports the full charge.
    /// </summary>
    private static void SetRanged(RangedEnemy r, GameObject root, Animator animator, string chargeState)
    {
        if (chargeState != null)
        {
            r.chargeAnimName = chargeState;
            animator.AddState(chargeState, 1f, "monkey-idle", (1f, "Anim_Fire"));
        }
        Build.Set(r, "crosshairTx", Build.Object("Crosshair", root).transform);
        r.cannonSfxPlayer = Build.Sfx("CannonSfx", root);
    }

    private static Enemy MakeCannoneer(string name, Enemy.EnemyType type, int spawnCost, int bananasPerShot, GroundItemSpawn shot)
    {
        GameObject root = EnemyRoot(name, 0.5f, out Animator animator);
        MonkeyStates(animator);
        Cannoneer c = root.AddComponent<Cannoneer>();
        SetEnemy(c, root, name, type, spawnCost, 10 + 5 * spawnCost, 1.5f);
        SetRanged(c, root, animator, "cannoneer-charge");
        c.doesTackle = false;
        c.groundItemSpawnPrefab = shot;
        c.bananasPerShot = bananasPerShot;
        c.accuracy = 3f;
        c.minimumAccuracyAtForce = 10f;
        Build.Set(c, "shatterSfx", Build.Sfx("ShatterSfx", root));
        return c;
    }

    /// <summary>
    /// Shamans appear in place (Start makes them tangible), show a barrier whose appear animation
    /// re-enables warping, and fire a homing curse.
    /// </summary>
    private static T MakeShaman<T>(string name, Enemy.EnemyType type, int spawnCost, CurseProjectile curse) where T : Shaman
    {
        GameObject root = EnemyRoot(name, 0.45f, out Animator animator);
        MonkeyStates(animator);
        Barrier(root, "Anim_EnableWarp");
        GameObject staff = Build.Object("Staff", root);
        T s = root.AddComponent<T>();
        SetEnemy(s, root, name, type, spawnCost, 15, 1f);
        SetRanged(s, root, animator, "shaman-charge");
        s.doesTackle = false;
        s.staffTx = staff.transform;
        s.curseProjectilePrefab = curse;
        s.magicSfxPlayer = Build.Sfx("MagicSfx", root);
        s.warpSfxPlayer = Build.Sfx("WarpSfx", root);
        s.warpsOnExplosion = true;
        s.canBeCursed = false;
        Build.Set(s, "spawnParticles", Particles("SpawnParticles", root));
        return s;
    }

    private static Enemy MakeElderShaman()
    {
        ElderShaman s = MakeShaman<ElderShaman>("ElderShaman", Enemy.EnemyType.EliteShaman, 4, InvincibleCurse);
        s.basePointsOnKO = 30;
        s.protectOnlyMVE = true;
        s.warpsUnpredictably = true;
        return s;
    }

    /// <summary>
    /// A shaman standing on a raft, with a second raft it warps to (both rafts start as children and
    /// are detached in Start, the second mirrored through the centre).
    /// </summary>
    private static Enemy MakeShamanRafted()
    {
        ShamanRafted s = MakeShaman<ShamanRafted>("ShamanRafted", Enemy.EnemyType.Shaman, 3, DizzyCurse);
        MakeRaft("Raft", s.gameObject);
        Raft second = MakeRaft("SecondRaft", s.gameObject);
        Build.Set(s, "secondRaft", second);
        return s;
    }

    private static Enemy MakeRogue()
    {
        GameObject root = EnemyRoot("Rogue", 0.4f, out Animator animator);
        MonkeyStates(animator);
        GameObject cannon = Build.Object("RogueCannon", root);
        Animator cannonAnimator = cannon.AddComponent<Animator>();
        cannonAnimator.AddState("monkey-rogue-idle", 0f);
        cannonAnimator.AddState("monkey-rogue-charge", 0.75f, "monkey-rogue-idle", (0.75f, "Anim_OnFullyCharged"));
        cannonAnimator.AddState("monkey-rogue-shoot", 0.25f, "monkey-rogue-idle");
        cannon.AddComponent<RogueCannon>();
        Rogue r = root.AddComponent<Rogue>();
        SetEnemy(r, root, "Rogue", Enemy.EnemyType.Rogue, 2, 20, 2f);
        SetRanged(r, root, animator, null);
        r.timeBetweenShots = 3f;
        r.bananaBulletPrefab = EnemyBanana;
        r.canShootBackwards = true;
        r.hasCoyoteTime = true;
        r.reenterCooldown = 2f;
        r.maxKnockbackMtp = 2f;
        r.hatUnlockUID = 46;
        return r;
    }

    #endregion

    #region Weapons and projectiles

    // launchForce is the flight speed and, with the player's recoil multiplier over its mass, the
    // recoil; the hit pushes with launchForce times impactForceMtp.
    public static BananaBullet Banana => Get(ref banana, () => MakeBanana("Banana", 20f, 5f));
    public static BananaBullet ShinyBanana => Get(ref shinyBanana, () => MakeBanana("ShinyBanana", 25f, 8f));
    public static BananaBullet PineappleShot => Get(ref pineappleShot,
        () => MakeBanana("PineappleShot", 15f, 12f, ScoreModLibrary.ModType.Pineapple));
    public static BananaBullet PlumShot => Get(ref plumShot, () => MakeBanana("PlumShot", 18f, 6f));
    /// <summary>The banana the Rogue shoots (pushes a player or a monkey about three units).</summary>
    public static BananaBullet EnemyBanana => Get(ref enemyBanana, () => MakeBanana("EnemyBanana", 15f, 10f));
    public static PunchingGlove Glove => Get(ref glove, MakeGlove);
    public static CurseProjectile DizzyCurse => Get(ref dizzyCurse,
        () => MakeCurseProjectile("DizzyCurse", new Curse { curseType = CurseType.InvertMovement, duration = 3f, curseAnimName = "curse-dizzy" }));
    public static CurseProjectile InvincibleCurse => Get(ref invincibleCurse,
        () => MakeCurseProjectile("InvincibleCurse", new Curse { curseType = CurseType.Invincible, duration = 5f, curseAnimName = "curse-invincible" }));

    /// <summary>
    /// A cannon child of the player: sprite, animator, launch sound and the aim, charge and
    /// knockback indicators (7 knockback sprites, see Player.DetermineKnockbackIndicatorSprite).
    /// </summary>
    private static GameObject WeaponObject(string name, GameObject parent, bool active, out Animator animator)
    {
        GameObject go = Build.Object(name, parent, active);
        go.AddComponent<SpriteRenderer>().sprite = Build.Sprite(name);
        animator = go.AddComponent<Animator>();
        animator.AddState("cannon-idle", 0f);
        animator.AddState("cannon-swap-in", 0.2f, "cannon-idle");
        go.AddComponent<AudioSource>();
        go.AddComponent<SfxPlayer>();
        return go;
    }

    private static void SetWeapon(Weapon w, GameObject go)
    {
        SpriteRenderer chargeIndicator = Sprite("ChargeIndicator", go);
        chargeIndicator.enabled = false;
        SpriteRenderer knockbackIndicator = Sprite("KnockbackIndicator", go);
        knockbackIndicator.enabled = false;
        Build.Set(w, "aimIndicator", Sprite("AimIndicator", go));
        Build.Set(w, "chargeIndicator", chargeIndicator);
        Build.Set(w, "knockbackIndicator", knockbackIndicator);
        Build.Set(w, "chargeSprites", Sprites("charge-", 4));
        Build.Set(w, "knockbackIndicatorSprites", Sprites("knockback-", 7));
    }

    private static BananaCannon MakeBananaCannon(GameObject player)
    {
        GameObject go = WeaponObject("BananaCannon", player, true, out Animator animator);
        animator.AddState("cannon-load-pineapple", 0.3f, "cannon-idle");
        BananaCannon c = go.AddComponent<BananaCannon>();
        SetWeapon(c, go);
        c.tubeShotSfx = Build.Clip("tube-shot");
        c.regularSprite = Build.Sprite("cannon");
        c.pineappleLoadedSprite = Build.Sprite("cannon-pineapple");
        c.plumLoadedSprite = Build.Sprite("cannon-plum");
        c.bananaBulletPrefab = Banana;
        c.shinyBananaBulletPrefab = ShinyBanana;
        c.pineappleBulletPrefab = PineappleShot;
        c.plumBulletPrefab = PlumShot;
        return c;
    }

    /// <summary>
    /// The glove cannon starts inactive (the banana cannon is the weapon at spawn); SwapWeapons
    /// toggles the two.
    /// </summary>
    private static GloveCannon MakeGloveCannon(GameObject player)
    {
        GameObject go = WeaponObject("GloveCannon", player, false, out _);
        GloveCannon c = go.AddComponent<GloveCannon>();
        SetWeapon(c, go);
        c.glovePrefab = Glove;
        c.recoilMtp = 0.5f;
        return c;
    }

    /// <summary>
    /// A projectile: trigger collider, body that keeps its launch velocity.
    /// </summary>
    private static GameObject ProjectileRoot(string name, float radius)
    {
        GameObject root = StandIn.Prefab(name);
        root.AddComponent<Rigidbody2D>();
        CircleCollider2D c2d = root.AddComponent<CircleCollider2D>();
        c2d.radius = radius;
        c2d.isTrigger = true;
        return root;
    }

    private static BananaBullet MakeBanana(string name, float launchForce, float impactForceMtp, params ScoreModLibrary.ModType[] shotMods)
    {
        GameObject root = ProjectileRoot(name, 0.25f);
        BananaBullet b = root.AddComponent<BananaBullet>();
        b.launchForce = launchForce;
        Build.Set(b, "maxTravelDistance", 14f);
        Build.Set(b, "impactForceMtp", impactForceMtp);
        Build.Set(b, "shotMods", shotMods);
        return b;
    }

    private static PunchingGlove MakeGlove()
    {
        GameObject root = ProjectileRoot("Glove", 0.35f);
        Sprite("GloveSprite", root);
        GameObject spring = Build.Object("Spring", root);
        SpriteRenderer splash = Sprite("ImpactSplash", root, false);
        SpriteRenderer extraSplash = Sprite("ExtraImpactSplash", root, false);
        PunchingGlove g = root.AddComponent<PunchingGlove>();
        g.launchForce = 25f;
        Build.Set(g, "maxTravelDistance", 6f);
        Build.Set(g, "impactForceMtp", 4f);
        Build.Set(g, "spring", spring.transform);
        Build.Set(g, "impactSplash", splash);
        Build.Set(g, "extraImpactSplash", extraSplash);
        Build.Set(g, "impactParticles", Particles("ImpactParticles", root));
        Build.Set(g, "counterLabel", Build.Text("CounterLabel", root, ""));
        return g;
    }

    private static CurseProjectile MakeCurseProjectile(string name, Curse curse)
    {
        GameObject root = ProjectileRoot(name, 0.3f);
        CurseProjectile c = root.AddComponent<CurseProjectile>();
        c.curse = curse;
        return c;
    }

    #endregion

    #region Ground items and their spawns

    public static Berry Berry => Get(ref berry, () => MakeGroundItem<Berry>("Berry", 0.3f, 8f));
    public static Plum Plum => Get(ref plum, MakePlum);
    public static PlumRound PlumRound => Get(ref plumRound, () => MakeGroundItem<PlumRound>("PlumRound", 0.35f, 10f));
    public static BananaPeel Peel => Get(ref peel, () => MakeGroundItem<BananaPeel>("BananaPeel", 0.3f, 10f));
    public static Pineapple Pineapple => Get(ref pineapple, () => MakeGroundItem<Pineapple>("Pineapple", 0.35f, 4f));

    public static PineappleRound PineappleRound => Get(ref pineappleRound, () => MakeGroundItem<PineappleRound>("PineappleRound", 0.35f, 10f));
    public static SurfboardPickup SurfboardPickup => Get(ref surfboardPickup, () => MakeGroundItem<SurfboardPickup>("SurfboardPickup", 0.35f, 10f));

    /// <summary>Thrown up from a KO and landing near the mirrored point (ItemSpawnManager).</summary>
    public static GroundItemSpawn BerrySpawn => Get(ref berrySpawn, () => MakeSpawn("BerrySpawn", Berry, false));
    public static GroundItemSpawn PlumSpawn => Get(ref plumSpawn, () => MakeSpawn("PlumSpawn", Plum, false));
    public static GroundItemSpawn PineappleRoundSpawn => Get(ref pineappleRoundSpawn, () => MakeSpawn("PineappleRoundSpawn", PineappleRound, false));
    /// <summary>Dropped from the sky where they are instantiated (power-ups, King Gorilla fruit, surfboards).</summary>
    public static GroundItemSpawn BerryDrop => Get(ref berryDrop, () => MakeSpawn("BerryDrop", Berry, true));
    public static GroundItemSpawn PlumDrop => Get(ref plumDrop, () => MakeSpawn("PlumDrop", PlumRound, true));
    public static GroundItemSpawn PineappleRoundDrop => Get(ref pineappleRoundDrop, () => MakeSpawn("PineappleRoundDrop", PineappleRound, true));
    public static GroundItemSpawn PineappleDrop => Get(ref pineappleDrop, () => MakeSpawn("PineappleDrop", Pineapple, true));
    public static GroundItemSpawn SurfboardDrop => Get(ref surfboardDrop, () => MakeSpawn("SurfboardDrop", SurfboardPickup, true));
    /// <summary>The Cannoneer's shots: a peel or an explosive pineapple thrown at the target.</summary>
    public static GroundItemSpawn PeelShot => Get(ref peelShot, () => MakeSpawn("PeelShot", Peel, false));
    public static GroundItemSpawn PineappleShotSpawn => Get(ref pineappleShotSpawn, () => MakeSpawn("PineappleShotSpawn", Pineapple, false));

    /// <summary>
    /// A ground item: trigger collider, body and an animator. GroundItem sets the "decompose"
    /// trigger on every frame once despawnTime has passed; the stand-in animator re-enters a
    /// trigger's state each time, which would restart the decay forever. So, as the clip lined up
    /// with despawnTime would, the idle state itself carries the decay: scanning stops 1.5 s after
    /// despawnTime and the item is gone 0.5 s later. A Pineapple's fuse is its despawnTime
    /// (OnDecompose explodes it).
    /// </summary>
    private static T MakeGroundItem<T>(string name, float radius, float despawnTime) where T : GroundItem
    {
        GameObject root = ProjectileRoot(name, radius);
        Animator animator = root.AddComponent<Animator>();
        animator.AddState("ground-item-idle", despawnTime + 2f, null,
            (despawnTime + 1.5f, "Anim_DisableScan"), (despawnTime + 2f, "Anim_DestroyGameObject"));
        animator.AddState("ground-item-pickup", 0.3f, null, (0.3f, "Anim_DestroyGameObject"));
        T item = root.AddComponent<T>();
        item.despawnTime = despawnTime;
        return item;
    }

    private static Plum MakePlum()
    {
        Plum p = MakeGroundItem<Plum>("Plum", 0.3f, 8f);
        p.curse = new Curse { curseType = CurseType.InvertMovement, duration = 3f, curseAnimName = "curse-dizzy" };
        return p;
    }

    /// <summary>
    /// A GroundItemSpawn: thrown ones fly up, pick their landing spot at the top
    /// (DetermineRandomLandingPos) and go on to the landing state; dropped ones (skipFlyUpAnim) start
    /// in the landing state where they were put. Landing calls SpawnObject, which makes the item and
    /// destroys the spawn.
    /// </summary>
    private static GroundItemSpawn MakeSpawn(string name, PhysicalObject item, bool drop)
    {
        const string landing = "cannoneer-shot-land";
        GameObject root = StandIn.Prefab(name);
        root.AddComponent<Rigidbody2D>();
        Animator animator = root.AddComponent<Animator>();
        if (!drop)
            animator.AddState("ground-item-fly", 0.8f, landing, (0.4f, "DetermineRandomLandingPos"));
        animator.AddState(landing, 0.4f, null, (0.4f, "SpawnObject"));
        Build.Sfx<VolatileSFXPlayer>("LandingSfx", root);
        GroundItemSpawn spawn = root.AddComponent<GroundItemSpawn>();
        spawn.landingAnimName = landing;
        spawn.objectPrefab = item;
        spawn.skipFlyUpAnim = drop;
        return spawn;
    }

    #endregion

    #region Player parts

    private static void MakeSurfboard(GameObject player)
    {
        GameObject go = Build.Object("Surfboard", player);
        go.AddComponent<SpriteRenderer>().sprite = Build.Sprite("surfboard");
        go.AddComponent<Surfboard>();
    }

    private static void MakePlayerVersusCanvas(GameObject player)
    {
        GameObject go = Build.Object("PlayerVersusCanvas", player);
        PlayerVersusCanvas canvas = go.AddComponent<PlayerVersusCanvas>();
        canvas.livesLabel = Build.Text("Lives", go, "");
        canvas.pineappleIndicator = Build.Object("PineappleIndicator", go, false);
    }

    /// <summary>
    /// The move/aim/shoot prompts above a new player; its animator has the appear and disappear
    /// states PlayerTutorialCanvas plays, which show and hide the prompts (hidden by default).
    /// </summary>
    private static void MakeTutorialCanvas(GameObject player)
    {
        GameObject go = Build.Object("PlayerTutorialCanvas", player);
        GameObject prompts = Build.Object("Prompts", go);
        go.AddComponent<AnimatedVisibility>().target = prompts;
        Animator animator = go.AddComponent<Animator>();
        animator.AddState("tutorial-canvas-hidden", 0f, null, (0f, "Anim_Hide"));
        animator.AddState("tutorial-canvas-appear", 0.5f, "tutorial-canvas-shown", (0f, "Anim_Show"));
        animator.AddState("tutorial-canvas-shown", 0f);
        animator.AddState("tutorial-canvas-disappear", 0.5f, "tutorial-canvas-hidden");
        PlayerTutorialCanvas canvas = go.AddComponent<PlayerTutorialCanvas>();
        canvas.defaultColour = Color.white;
        canvas.completedColour = new Color(0.4f, 1f, 0.4f, 1f);
        canvas.moveInputPrompt = Build.Prompt("Move", prompts);
        canvas.aimInputPrompt = Build.Prompt("Aim", prompts);
        canvas.shootInputPrompt = Build.Prompt("Shoot", prompts);
    }

    #endregion

    #region Interface prefabs

    public static ScorePopupSpawner ScorePopupSpawner => Get(ref scorePopupSpawner, MakeScorePopupSpawner);
    public static SlotContent SlotContent => Get(ref slotContent, MakeSlotContent);
    public static RectTransform SlotContainer => Get(ref slotContainer, () => StandIn.Prefab("SlotContainer").AddComponent<RectTransform>());
    public static PlayerRespawnHandler RespawnHandler => Get(ref respawnHandler, MakeRespawnHandler);
    public static IntermissionReadyHandler ReadyHandler => Get(ref readyHandler, MakeReadyHandler);
    public static RectTransform ModPointsItem => Get(ref modPointsItem, MakeModPointsItem);

    private static ScorePopupSpawner MakeScorePopupSpawner()
    {
        GameObject popup = StandIn.Prefab("ScorePopupCanvas");
        Build.Image("Icon", popup);
        Build.Text("Points", popup, "");
        ScorePopupCanvas popupCanvas = popup.AddComponent<ScorePopupCanvas>();

        ScorePopupSpawner spawner = StandIn.Prefab("ScorePopupSpawner").AddComponent<ScorePopupSpawner>();
        Build.Set(spawner, "popupPrefab", popupCanvas);
        return spawner;
    }

    /// <summary>
    /// A KO-feed or popup row. Its "removeItem" trigger plays the remove state, whose end calls
    /// Anim_Destroy.
    /// </summary>
    private static SlotContent MakeSlotContent()
    {
        GameObject go = StandIn.Prefab("SlotContent");
        go.AddComponent<RectTransform>();
        Animator animator = go.AddComponent<Animator>();
        animator.AddState("slot-appear", 0.25f, "slot-idle");
        animator.AddState("slot-idle", 0f);
        animator.AddState("slot-remove", 0.3f, null, (0.3f, "Anim_Destroy"));
        animator.AddTrigger("removeItem", "slot-remove");
        SlotContent slot = go.AddComponent<SlotContent>();
        slot.playerSpriteIcon = Build.Image("PlayerSprite", go);
        slot.hatSpriteIcon = Build.Image("HatSprite", go);
        slot.pointsLabel = Build.Text("Points", go, "");
        slot.bonusModIcon = Build.Image("BonusModIcon", go);
        slot.descriptionLabel = Build.Text("Description", go, "");
        return slot;
    }

    /// <summary>
    /// A row of the respawn canvas: monkey, hat and the "Respawn: Nx" label (its only text).
    /// </summary>
    private static PlayerRespawnHandler MakeRespawnHandler()
    {
        GameObject go = StandIn.Prefab("PlayerRespawnHandler");
        PlayerRespawnHandler handler = go.AddComponent<PlayerRespawnHandler>();
        handler.playerSpriteIcon = Build.Image("PlayerSprite", go);
        handler.hatSpriteIcon = Build.Image("HatSprite", go);
        Build.Text("RespawnLabel", go, "");
        handler.defaultLabelColour = Color.white;
        handler.warningLabelColour = new Color(1f, 0.3f, 0.3f, 1f);
        return handler;
    }

    /// <summary>
    /// A player's row on the intermission screen: monkey, hat, the Ready and Cancel labels with
    /// their input prompts.
    /// </summary>
    private static IntermissionReadyHandler MakeReadyHandler()
    {
        GameObject go = StandIn.Prefab("IntermissionReadyHandler");
        IntermissionReadyHandler handler = go.AddComponent<IntermissionReadyHandler>();
        handler.playerSprite = Build.Image("PlayerSprite", go);
        handler.hatSprite = Build.Image("HatSprite", go);
        handler.readyLabel = Build.Text("ReadyLabel", go, "Ready");
        handler.cancelLabel = Build.Text("CancelLabel", go, "Quit");
        Build.Prompt("Ready", go);
        Build.Prompt("Cancel", go);
        handler.readyColour = new Color(0.4f, 1f, 0.4f, 1f);
        handler.notReadyColour = Color.white;
        handler.unavailableColour = new Color(0.5f, 0.5f, 0.5f, 1f);
        return handler;
    }

    /// <summary>
    /// A line of the summary's points-per-mod list: the mod's icon and its points.
    /// </summary>
    private static RectTransform MakeModPointsItem()
    {
        GameObject go = StandIn.Prefab("ModPointsItem");
        RectTransform rect = go.AddComponent<RectTransform>();
        Build.Image("Icon", go);
        Build.Text("Points", go, "");
        return rect;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Caches a prefab; makes it again if it was destroyed (StandIn.Reset).
    /// </summary>
    private static T Get<T>(ref T field, System.Func<T> make) where T : Object
    {
        if (field == null)
            field = make();
        return field;
    }

    /// <summary>
    /// The body sprite as the first child (scaled up like the art, which Enemy.Anim_OnBerryEaten
    /// measures against).
    /// </summary>
    private static void Body(GameObject root, string name)
    {
        SpriteRenderer sr = Build.Object<SpriteRenderer>("Body", root);
        sr.sprite = Build.Sprite(name);
        sr.transform.localScale = new Vector3(4f, 4f, 1f);
    }

    private static SpriteRenderer Sprite(string name, GameObject parent, bool active = true)
    {
        SpriteRenderer sr = Build.Object<SpriteRenderer>(name, parent, active);
        sr.sprite = Build.Sprite(name);
        return sr;
    }

    private static ParticleSystem Particles(string name, GameObject parent)
    {
        return Build.Object<ParticleSystem>(name, parent);
    }

    private static Sprite[] Sprites(string prefix, int count)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++)
            sprites[i] = Build.Sprite(prefix + i);
        return sprites;
    }

    /// <summary>
    /// A raft child: a trigger the rider stands on (Raft.IsOccupiedBy measures its radius).
    /// </summary>
    private static Raft MakeRaft(string name, GameObject parent)
    {
        GameObject go = Build.Object(name, parent);
        CircleCollider2D c2d = go.AddComponent<CircleCollider2D>();
        c2d.radius = 1.2f;
        c2d.isTrigger = true;
        return go.AddComponent<Raft>();
    }

    /// <summary>
    /// The screech player: its AudioSource and four screeches (callers pick 0, 1 and 3); the
    /// lobby's player windows have one too.
    /// </summary>
    public static MonkeySfxPlayer MonkeySfx(GameObject parent)
    {
        MonkeySfxPlayer sfx = Build.Sfx<MonkeySfxPlayer>("MonkeySfxPlayer", parent);
        Build.Set(sfx, "screeches", new[] { Build.Clip("screech-0"), Build.Clip("screech-1"), Build.Clip("screech-2"), Build.Clip("screech-3") });
        return sfx;
    }

    private static FacialExpression[] Faces(string name, params Expression[] expressions)
    {
        var faces = new FacialExpression[expressions.Length];
        for (int i = 0; i < expressions.Length; i++)
            faces[i] = new FacialExpression { expression = expressions[i], sprite = Build.Sprite(name + "-" + expressions[i]) };
        return faces;
    }

    /// <summary>
    /// The curse overlay's animator with the states Entity and the curses play.
    /// </summary>
    private static Animator CurseAnimator(GameObject root)
    {
        Animator animator = Build.Object<Animator>("Curse", root);
        animator.AddState("curse-none", 0f);
        animator.AddState("curse-invincible", 0f);
        animator.AddState("curse-invincible-trigger", 0.25f, "curse-invincible");
        animator.AddState("curse-dizzy", 0f);
        return animator;
    }

    /// <summary>
    /// A ShamanBarrier child whose appear state calls Anim_EnableWarp at its end.
    /// </summary>
    private static ShamanBarrier Barrier(GameObject root, string enableEvent)
    {
        GameObject barrier = Build.Object("Barrier", root);
        Animator animator = barrier.AddComponent<Animator>();
        animator.AddState("shaman-barrier-idle", 0f);
        animator.AddState("shaman-barrier-appear", 0.5f, "shaman-barrier-idle", (0.5f, enableEvent));
        animator.AddState("shaman-barrier-disappear", 0.5f);
        return barrier.AddComponent<ShamanBarrier>();
    }

    #endregion
}
