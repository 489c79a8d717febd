/*
 * Drives one player character on top of Entity. InitPlayer ties the character to a PlayerConfig:
 * it loads the profile's sprites, subscribes handlers to that config's input actions, and reads
 * the aim and camera preferences. It must run before Update and OnDestroy, because both
 * dereference the config. Each frame, Update adds to fire charge, aims at the mouse, counts down
 * tackle cooldowns, samples speed and tracks the rampage and shot-point windows. Fire and
 * OnCollisionEnter2D add score mods to the player and pass them to bullets or tackled entities.
 * Arena triggers drive coyote time, warping and out-of-bounds display. HandleKnockout moves input
 * to the Menu map and Respawn moves it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Player : Entity
{
    /// <summary>
    /// Assigned only in InitPlayer; every input subscription, sprite lookup and action-map switch
    /// goes through it.
    /// </summary>
    private PlayerConfig playerConfig;
    /// <summary>
    /// A separate InputActions instance whose Player and Menu maps are switched together with the
    /// config's action map. Its action names are also what Input_OnActionTriggered compares against
    /// to route callbacks.
    /// </summary>
    private InputActions inputSystemControls;

    [Header("Player components")] public TMP_Text usernameLabel;

    [HideInInspector] public Camera mainCamera;
    [SerializeField] public Weapon weapon;
    private CurseIndicator curseIndicator;
    public float recoilForceMultiplier;
    public float mouseSensitivity;
    private Vector2 targetLookDir;
    [HideInInspector] public PlayerVersusCanvas playerVersusCanvas;
    [SerializeField] private Color nameColourHighlighted;
    [SerializeField] private Color nameColourDefault;


    private enum InputState
    {
        Disabled,
        Enabled
    }

    private bool isFireHeld;
    /// <summary>
    /// Seconds the fire button has been held. Update adds to it while isFireHeld is set, Fire
    /// compares it against 0.5 for the quickscope mod, and it is reset to zero on every release.
    /// </summary>
    private float charge;
    public float chargeTime = 1f;
    private Vector3 spawnPos;
    /// <summary>
    /// Starts as Disabled because that is the enum's first value, so input is ignored until
    /// EnableInput runs. IsAlive also reads it.
    /// </summary>
    private InputState inputState;
    /// <summary>
    /// Rolling window of speed samples taken every 0.2 s. After each dequeue it holds at most 10
    /// entries, so it covers about the last two seconds.
    /// </summary>
    private readonly Queue<float> velocityChecks = new(10);
    public float tackleForceMtp = 1f;

    /// <summary>
    /// Remaining tackle cooldown in seconds for each entity. Update lowers every value, so entries
    /// can go negative. Entries are only removed on Respawn.
    /// </summary>
    private readonly Dictionary<Entity, float> recentlyCollidedWith = new();

    [SerializeField] private SpriteRenderer hatSr;

    // Animation variables
    private bool isAlive;

    // Score modification params
    private float lastMoveInputTime;
    private float lastShotFiredTime;
    private int consecutiveShotsWithoutMoving;
    /// <summary>
    /// Points credited from the KOs of the current shot. It is zeroed by Fire and by Update once
    /// the shot is older than 0.75 s and its record check has run.
    /// </summary>
    public int pointsSinceLastShot;
    private Vector2 lastShotOriginPos;
    private float lastKOFromShotTime;
    private bool hasLastKOFromShotLanded;

    // Rampage-related variables
    private float rampageTimer;
    /// <summary>
    /// Count of rampage increments. HandleRampageTimer sets it back to zero when rampageTimer runs
    /// out.
    /// </summary>
    private int rampageCount;

    // Live-speed analysis
    private float lastVelocityCheckTime;
    /// <summary>
    /// Mean of the last ten speed samples. It stays at zero until the queue first goes over ten
    /// entries.
    /// </summary>
    private float avgVelocity;

    // Directed knockback-related
    private Transform knockbackIndicator;

    // Power-up effect variables
    private bool isControlsInverted;
    private bool isAutoFiring;
    private int beatsSinceCurseStart;
    private MonkeySfxPlayer screechSfxPlayer;

    // Cheats
    [Header("Cheats")] public bool enableScoreCheat;
    private IntermissionReadyCanvas intermissionReadyCanvas;
    private OutOfBoundsCanvas outOfBoundsCanvas;
    [HideInInspector] public bool isPineappleCheatEnabled;
    [HideInInspector] public bool isPlumCheatEnabled;
    private bool isUndeadCheatEnabled;
    private bool isInvincibleCheatEnabled;
    private bool isSurfingCheatEnabled;
    private Surfboard surfboard;
    private PlayerTutorialCanvas playerTutorialCanvas;
    private bool isFollowingTutorial;

    // Warp-related variables
    [Header("Warp-related variables")]
    [SerializeField] private ParticleSystem warpParticles;
    [SerializeField] private SfxPlayer warpSfxPlayer;
    [SerializeField] private ShamanBarrier warpBarrier;
    private float lastWarpTime;
    /// <summary>
    /// Distance from the origin along X at which TryWarp fires. EnableWarp recomputes it from the
    /// arena size multiplier.
    /// </summary>
    [HideInInspector] public float warpThresholdX = 12.5f;
    [HideInInspector] public float warpThresholdY = 7.25f;
    public bool isWarpEnabled { get; private set; }
    private float canWarp;

    // Custom cursor-related variables
    private CustomCursor customCursor;
    public bool isUsingMouse { get; private set; }

    // Rampage-related variables
    [Header("Rampage variables")]
    public Animator rampageAnimator;
    public ParticleSystem rampageParticles;
    /// <summary>
    /// Set by TriggerRampage and cleared by ConsumeRampage. While it is true, each shot carries the
    /// Rampage mod.
    /// </summary>
    public bool isRampaging { get; private set; }

    // Miscellaneous variables
    private bool inverseAimDir;
    /// <summary>
    /// The enemy currently in contact, set by OnCollisionStay2D. Any collision exit clears it, and
    /// ApplyRecoilForce uses it to scale recoil.
    /// </summary>
    private Enemy pushingEnemy;
    private bool isOutOfBounds;
    /// <summary>
    /// Set by any move input and cleared on Respawn.
    /// </summary>
    [HideInInspector] public bool hasMovedThisRound;
    
    // Ammo-related references
    [SerializeField] private BananaCannon bananaCannonRef;
    [SerializeField] private GloveCannon gloveCannonRef;

    #region Component References

    /// <summary>
    /// Caches child components and scene-wide canvases before any InitPlayer call can use them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        inputSystemControls = new InputActions();
        mainCamera = Camera.main;
        weapon = GetComponentInChildren<Weapon>();
        curseIndicator = GetComponentInChildren<CurseIndicator>();
        screechSfxPlayer = GetComponentInChildren<MonkeySfxPlayer>();
        playerVersusCanvas = GetComponentInChildren<PlayerVersusCanvas>();
        intermissionReadyCanvas = FindAnyObjectByType<IntermissionReadyCanvas>();
        outOfBoundsCanvas = FindAnyObjectByType<OutOfBoundsCanvas>();
        surfboard = GetComponentInChildren<Surfboard>();
        playerTutorialCanvas = GetComponentInChildren<PlayerTutorialCanvas>();
    }

    protected override void Start()
    {
        base.Start();
        // Both cannons are bound to this player here, whichever of them is currently active.
        bananaCannonRef.AssignTo(this);
        gloveCannonRef.AssignTo(this);
    }

    /// <summary>
    /// Must run once after Awake. The order of the facialExpressions indices matches the Expression
    /// values assigned to them. Every handler added to playerConfig.input here is removed in
    /// OnDestroy, so the two lists must stay in step.
    /// </summary>
    public void InitPlayer(PlayerConfig config)
    {
        playerConfig = config;

        // Init components
        usernameLabel.text = playerConfig.GetProfile().profileName;

        sr.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(playerConfig).spriteNeutral;

        facialExpressions[0].sprite = PlayerConfigManager.instance.GetExpressionSprite(
            playerConfig, Expression.Neutral);
        facialExpressions[1].sprite = PlayerConfigManager.instance.GetExpressionSprite(
            playerConfig, Expression.Smiling);
        facialExpressions[2].sprite = PlayerConfigManager.instance.GetExpressionSprite(
            playerConfig, Expression.Grinning);
        facialExpressions[3].sprite = PlayerConfigManager.instance.GetExpressionSprite(
            playerConfig, Expression.Shocked);
        facialExpressions[4].sprite = PlayerConfigManager.instance.GetExpressionSprite(
            playerConfig, Expression.WhenKOed);
        facialExpressions[5].sprite = PlayerConfigManager.instance.GetExpressionSprite(
            playerConfig, Expression.Screech);

        hatSr.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(playerConfig);
        
        playerVersusCanvas.InitCanvas(GameManager.instance.gameMode == GameMode.Versus);
        playerTutorialCanvas.AssignTo(this);
        // The tutorial is only followed for profiles whose highest wave reached is zero.
        isFollowingTutorial = config.GetProfile().GetHighestWaveReached() == 0;
        spawnPos = transform.position;

        // The config's map is switched to Player and the local Menu/Player maps are toggled to
        // match. HandleKnockout, Respawn and SwitchToMenuInput keep the same pairing.
        playerConfig.input.SwitchCurrentActionMap("Player");
        playerConfig.input.onActionTriggered += Input_OnActionTriggered;
        playerConfig.input.actions.FindAction("FireUp", false).performed += OnFireUp;
        playerConfig.input.actions.FindAction("FireDown", false).performed += OnFireDown;
        playerConfig.input.actions.FindAction("Screech", false).performed += OnScreech;
        playerConfig.input.actions.FindAction("Pause", false).performed += OnPause;
        playerConfig.input.actions.FindAction("Quit", false).performed += OnQuit;
        playerConfig.input.actions.FindAction("SwapWeapons", false).performed += OnSwapWeapons;
        playerConfig.input.actions.FindAction("ReadyUp", false).performed += OnReadyUp;
        playerConfig.input.actions.FindAction("Leave", false).performed += OnLeave;

        inputSystemControls.Menu.Disable();
        inputSystemControls.Player.Enable();

        // Mouse aiming is chosen when the current mouse is one of this player's paired devices.
        // The custom cursor is only fetched in that case.
        isUsingMouse = config.input.devices.Contains(Mouse.current);
        PlaySessionManager.instance.ToggleCustomCursor(isUsingMouse);
        if (isUsingMouse)
        {
            customCursor = PlaySessionManager.instance.GetCustomCursor();
        }

        if (PlayerPrefs.GetInt("cameraFollowsP1", 0) == 1)
        {
            // Parents the main camera to this player's transform, so the view moves with it.
            mainCamera.transform.SetParent(transform);
        }

        if (PlayerPrefs.GetInt("inverseAimDir", 0) == 1)
        {
            inverseAimDir = true;
        }

        // Runs last because LoadPineappleShot needs the cannon reference bound in Start and the
        // profile set above.
        CheckForCheats();
    }

    # endregion

    private void OnQuit(InputAction.CallbackContext obj)
    {
        // Quit is only honoured while the game is paused.
        if (PlaySessionManager.instance.isGamePaused)
            PlaySessionManager.instance.OnGameQuit();
    }

    private void OnPause(InputAction.CallbackContext obj)
    {
        PlaySessionManager.instance.ToggleGamePaused();
    }

    /// <summary>
    /// Matches the profile name exactly and case-sensitively against fixed lists. P1 to P4 only
    /// report a cheat to the session and set no flag. Names that match nothing leave every flag
    /// false.
    /// </summary>
    private void CheckForCheats()
    {
        var profileName = playerConfig.GetProfile().profileName;
        switch (profileName)
        {
            case "ANANAS":
            case "PINA":
            case "PINYA":
            case "ANANA":
                isPineappleCheatEnabled = true;
                PlaySessionManager.instance.OnCheatEnabled();
                LoadPineappleShot();
                break;
            case "UNDEAD":
            case "ZOMBIE":
            case "GHOST":
            case "LICH":
                isUndeadCheatEnabled = true;
                PlaySessionManager.instance.OnCheatEnabled();
                break;
            case "LEAD":
            case "IRON":
            case "STEEL":
            case "METAL":
                isInvincibleCheatEnabled = true;
                PlaySessionManager.instance.OnCheatEnabled();
                break;
            case "P1":
            case "P2":
            case "P3":
            case "P4":
                PlaySessionManager.instance.OnCheatEnabled();
                break;
        }
    }

    private void OnReadyUp(InputAction.CallbackContext obj)
    {
        intermissionReadyCanvas.TogglePlayerReady(true, this);
    }

    private void OnLeave(InputAction.CallbackContext obj)
    {
        intermissionReadyCanvas.TogglePlayerReady(false, this);
    }

    #region BoundsEventHandlers

    protected override void OnTriggerExit2D(Collider2D otherC2d)
    {
        // Only leaving the Arena trigger matters. An active surfboard takes over the exit, and
        // otherwise the coyote window starts.
        if (!otherC2d.gameObject.CompareTag("Arena")) return;
        
        if (surfboard.IsActivated())
        {
            surfboard.OnArenaExit();
        }
        else
        {
            StartCoyoteTime();
        }
    }

    private void Warp()
    {
        // Mirrors the position through the origin, so (13, -2, 0) becomes (-13, 2, -0). A player
        // leaving one edge appears at the opposite edge.
        transform.position *= -1;

        lastWarpTime = Time.time;
        // Warp stays off until OnTriggerEnter2D sees the Arena again, and lastWarpTime makes
        // HasRecentlyWarped true for one second.
        DisableWarp();
        StartCoroutine(TryUnlockPilotHat());
    }
    
    private IEnumerator TryUnlockPilotHat()
    {
        // The hat is only granted if the player is back inside the arena one second after warping.
        yield return new WaitForSeconds(1f);

        if (!isOutOfArena)
        {
            PlaySessionManager.instance.UnlockHat(this, 55);
        }
    }

    public void StartCoyoteTime()
    {
        // IsAlive stays true while timeSinceOutOfArena is below coyoteTime, even once this flag is
        // set.
        isOutOfArena = true;
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.MonkeyCoyoteHover);
    }

    protected override void OnTriggerEnter2D(Collider2D otherC2d)
    {
        if (otherC2d.gameObject.CompareTag("Arena"))
        {
            if (surfboard.IsSurfing())
            {
                surfboard.OnArenaEnter();
            }

            // Returning resets the coyote window, so a later exit starts again from zero.
            isOutOfArena = false;
            timeSinceOutOfArena = 0f;
            // Reset expression after coming back from Coyote time
            ChangeExpression(Expression.Neutral);

            // Periodically re-enabling warp allows player to move near Arena Bounds without triggering a warp
            if (!isWarpEnabled)
            {
                // Warp is re-armed on each re-entry after a warp or a respawn has turned it off.
                EnableWarp();
            }

            OnInsideBoundsTrigger();
        }
    }

    #endregion

    #region Input Methods

    /// <summary>
    /// Only the continuous Move, Aim and MouseAim actions are routed here, by comparing action
    /// names. Button actions are subscribed one by one in InitPlayer.
    /// </summary>
    private void Input_OnActionTriggered(InputAction.CallbackContext obj)
    {
        if (obj.action.name == inputSystemControls.Player.Move.name)
        {
            OnMove(obj);
        }
        else if (obj.action.name == inputSystemControls.Player.Aim.name)
        {
            OnAim(obj);
        }
        else if (obj.action.name == inputSystemControls.Player.MouseAim.name)
        {
            OnMouseAim(obj);
        }
    }

    #endregion

    protected override void HandleMovement()
    {
        // Velocity is overwritten every call, so movement never builds up. Impact vectors arrive
        // on top as an impulse.
        movVector = movSpeed * movDir;

        if (!enableMovement)
        {
            // With movement disabled the player's own input contributes nothing, but impact
            // impulses are still applied below.
            movVector = Vector2.zero;
        }
        else if (isControlsInverted)
        {
            movVector *= -1f;
        }

        rb.linearVelocity = movVector;
        rb.AddForce(GetCombinedImpactVectors(), ForceMode2D.Impulse);
    }

    protected override void Update()
    {
        base.Update();

        // Handling charging indicators
        if (isFireHeld)
        {
            charge += Time.deltaTime;
            weapon.SetKnockbackIndicatorSprite(DetermineKnockbackIndicatorSprite());
        }

        var currentControlScheme = playerConfig.input.currentControlScheme;
        // The mouse position is polled every frame under the PC scheme, because no callback
        // delivers it.
        if (currentControlScheme == "PC")
        {
            UpdateMouseAim();
        }

        // Loops over a copy so that values in the original dictionary can be written inside the
        // loop.
        foreach (var collision in new Dictionary<Entity, float>(recentlyCollidedWith))
        {
            recentlyCollidedWith[collision.Key] -= Time.deltaTime;
        }

        DetermineAverageVelocity();
        HandleRampageTimer();

        if (isOutOfBounds)
        {
            outOfBoundsCanvas.UpdateDisplay(this);
        }

        // If lost of KOs since last shot, reset after 0.75s
        if (Time.time - lastShotFiredTime > 0.75f)
        {
            killsSinceLastShot = 0;
            bulletKillsSinceLastShot = 0;
            tackleKillsSinceLastShot = 0;
            // A shot's points stay until the record check below has run for its last KO.
            if (!hasLastKOFromShotLanded)
            {
                pointsSinceLastShot = 0;
            }
        }

        // Handle plop-sound effect that plays after last KO On-Land
        if (hasLastKOFromShotLanded && Time.time - lastKOFromShotTime > 0.75f)
        {
            if (pointsSinceLastShot > 50)
            {
                PlaySessionManager.instance.TryRegisterRecordShotPoints(this);
            }

            hasLastKOFromShotLanded = false;
        }
    }

    // We give player 1s to get back inside the arena before registering a KO.
    // We use this method to cheese past that KO determination.
    private bool HasRecentlyWarped()
    {
        return Time.time - lastWarpTime < 1f;
    }

    private void HandleRampageTimer()
    {
        // The timer is frozen between waves. When it reaches zero, both the count and any active
        // rampage end together.
        if (rampageTimer > 0f && !PlaySessionManager.instance.enemySpawner.IsInbetweenWaves())
        {
            rampageTimer -= Time.deltaTime;

            if (rampageTimer <= 0f)
            {
                rampageCount = 0;
                if (isRampaging)
                {
                    ConsumeRampage();
                }
            }
        }
    }

    private int DetermineKnockbackIndicatorSprite()
    {
        // The dot product of movement and aim runs from 1 (moving the way you aim) to -1 (moving
        // against it). It is remapped onto 0–6 and truncated to a sprite index.
        return (int)Util.Remap(Vector2.Dot(movDir, lookDir), 1f, -1f, 0f, 6f);
    }

    private void DetermineAverageVelocity()
    {
        // Samples speed at most every 0.2 s. Once an eleventh sample arrives the oldest is dropped
        // and the mean of ten is taken. Example: samples that sum to 80 give avgVelocity 8.
        if (Time.time - lastVelocityCheckTime > 0.2f)
        {
            velocityChecks.Enqueue(rb.linearVelocity.magnitude);
            lastVelocityCheckTime = Time.time;

            if (velocityChecks.Count > 10)
            {
                velocityChecks.Dequeue();
                avgVelocity = velocityChecks.Sum(vc => vc) * 0.1f;
            }
        }
    }

    public void HighlightName(bool highlight)
    {
        // The name colour is left unchanged when the showPlayerNames preference is 0. The default
        // is 1.
        if (PlayerPrefs.GetInt("showPlayerNames", 1) == 0)
        {
            return;
        }

        if (highlight)
        {
            usernameLabel.color = nameColourHighlighted;
        }
        else
        {
            usernameLabel.color = nameColourDefault;
        }
    }

    #region MovementMethods

    // This method is intended to reduce the ability for players to
    // "sneak" off the map by adding many trailing impact vectors quickly.
    // Originally was historically used for Painting
    private void ClearTrailingImpactVectors()
    {
        // Iterates a copy because entries are removed inside the loop. Example: with movVector
        // length 10, impacts shorter than 5 are dropped.
        foreach (var iv in new List<ImpactVector>(impactVectors))
        {
            Debug.Log(iv.impactVector.magnitude + " versus " + movVector.magnitude);
            if (iv.impactVector.magnitude < (movVector.magnitude * 0.5f))
            {
                impactVectors.Remove(iv);
            }
        }
    }

    private void OnMove(InputAction.CallbackContext context)
    {
        // Ignored while input is disabled. A zero stick reading normalizes to zero and stops
        // movement.
        if (inputState == InputState.Disabled) return;
        lastMovDir = movDir;
        movDir = context.ReadValue<Vector2>().normalized;
        
        lastMoveInputTime = Time.time;
        hasMovedThisRound = true;

        // The surfboard only turns to face the new direction while the player counts as alive and
        // is surfing.
        if (IsAlive() && surfboard.IsSurfing())
        {
            surfboard.UpdateRotation(movDir);
        }
        
        if (isFollowingTutorial)
        {
            playerTutorialCanvas.OnMoveInputDetected();
        }
    }

    /*
     * Used for calculation of Risky Shots
     */
    private bool HasntMovedSinceLastShot()
    {
        // True when the last move input came before the last shot. Example: moved at t = 3 s, shot
        // at t = 5 s, now t = 6 s gives 3 > 1, so true.
        return Time.time - lastMoveInputTime > (Time.time - lastShotFiredTime);
    }

    private void OnAim(InputAction.CallbackContext context)
    {
        if (inputState == InputState.Disabled) return;
        
        var inputLookDir = context.ReadValue<Vector2>().normalized;
        // After normalization the magnitude is either 1 or 0, so this only rejects a released
        // stick and keeps the previous aim.
        if (inputLookDir.magnitude > 0.1f)
        {
            lookDir = inputLookDir;

            if (inverseAimDir)
            {
                lookDir *= -1f;
            }

            weapon.UpdateLookDir(lookDir);
        }

        if (isFollowingTutorial)
        {
            playerTutorialCanvas.OnAimInputDetected();
        }
    }

    private void UpdateMouseAim()
    {
        // The && binds first. Mouse aim is used inside the arena when not surfing, or at any time
        // when the camera follows the player.
        if (!isOutOfArena && !surfboard.IsSurfing() || PlayerPrefs.GetInt("cameraFollowsP1") == 1)
        {
            Vector3 mousePos = Mouse.current.position.ReadValue();
            // The direction goes from the player's screen position to the mouse, so it stays
            // correct wherever the camera is.
            lookDir = (mousePos - mainCamera.WorldToScreenPoint(rb.position)).normalized;

            if (inverseAimDir)
            {
                lookDir *= -1f;
            }

            customCursor.UpdatePosition(mainCamera.ScreenToWorldPoint(mousePos));
        }
        else
        {
            // Camera can't follow player OOB, so have their mouse look back to origin (Temporary until I have something better)
            lookDir = (rb.position - Vector2.zero).normalized;
            // Aim points from the arena origin out through the player. Because recoil pushes
            // against lookDir, a shot from here pushes the player back toward the origin.
            customCursor.UpdatePosition(transform.position + (Vector3)lookDir * 3f);
        }

        weapon.UpdateLookDir(lookDir);

        if (isFollowingTutorial)
        {
            playerTutorialCanvas.OnAimInputDetected();
        }
    }

    private void OnMouseAim(InputAction.CallbackContext context)
    {
    }

    private void OnFireDown(InputAction.CallbackContext context)
    {
        if (inputState == InputState.Disabled) return;
        // Manual fire is locked out while the auto-fire curse drives the weapon.
        if (isAutoFiring) return;

        isFireHeld = true;
        weapon.OnFireDown();
    }

    private void OnFireUp(InputAction.CallbackContext context)
    {
        if (inputState == InputState.Disabled) return;
        if (!isFireHeld) return;
        if (isAutoFiring) return;

        // Releasing before chargeTime is reached fires nothing, but the charge and the weapon
        // state are still reset below.
        if (charge >= chargeTime)
        {
            Fire();
        }

        isFireHeld = false;
        charge = 0f;
        weapon.OnFireUp();

        if (isFollowingTutorial)
        {
            playerTutorialCanvas.OnShootInputDetected();
        }
    }

    /// <summary>
    /// Called from OnFireUp or OnAutoFireUp before charge is reset, so charge still holds the hold
    /// time. The score tallies and the bundle are cleared first, and the base Tackle mod is added
    /// and credited before the launch. The conditional mods after that go on both the player and
    /// the bullet.
    /// </summary>
    private void Fire()
    {
        // Score-Modifier Related
        killsSinceLastShot = 0;
        bulletKillsSinceLastShot = 0;
        tackleKillsSinceLastShot = 0;
        lastShotOriginPos = transform.position;
        pointsSinceLastShot = 0;

        // Clear current bundle
        scoreModBundle?.ClearMods();
        AddModToShot(ScoreModLibrary.ModType.Tackle);

        scoreModBundle?.AccreditToEntity(this);
        var bulletFired = weapon.Launch();

        if (surfboard.IsSurfing() && surfboard.IsConsumed() && scoreModBundle != null)
        {
            var surfshotMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.SurfShot);
            AddModToShot(surfshotMod);
            bulletFired.AddModToShot(surfshotMod);
        }

        // During a rampage, all shots make bananas fly in all directions!
        if (isRampaging)
        {
            var rampageShotMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.Rampage);
            AddModToShot(rampageShotMod);
            bulletFired.AddModToShot(rampageShotMod);
        }

        // Launches along the current aim. Mods added after this point are still attached to the
        // bullet object.
        bulletFired.OnLaunch(this, weapon, lookDir.normalized);

        // Quickscope check
        if (charge < 0.5f)
        {
            // Quick scope shot
            var quickscopeMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.Quickscope);
            AddModToShot(quickscopeMod);
            bulletFired.AddModToShot(quickscopeMod);
        }

        // Musical Shot check
        if (gm.musicPlayer.DetermineIfRhythmShot() && gm.musicPlayer.GetRhythmScore() > 1)
        {
            var musicalShotMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.MusicalShot);
            // Clamped to 1–1.5. A rhythm score of 2 gives 1.1, 3 gives 1.3 and 4 gives 1.5. Scores
            // of 1 or less are rejected by the condition above.
            musicalShotMod.multiplier = Mathf.Clamp(0.7f + gm.musicPlayer.GetRhythmScore() * 0.2f, 1f, 1.5f);
            AddModToShot(musicalShotMod);
            bulletFired.AddModToShot(musicalShotMod);

            // Progress achievement
            PlaySessionManager.instance.ProgressAchievement(this, 27);

            // Unlock hat for maestro performance
            if (gm.musicPlayer.GetRhythmScore() == 4)
            {
                PlaySessionManager.instance.UnlockHat(this, 16);
            }
        }

        // Going Fast check
        if (avgVelocity > 7.5f)
        {
            // Example: avgVelocity 10 gives 1.1 + 2.5 × 0.08 = 1.3. The 1.5 cap is reached at
            // 12.5.
            float modMultiplier = 1.1f + (avgVelocity - 7.5f) * 0.08f;
            
            var goingFastMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.GoingFast);
            goingFastMod.multiplier = Mathf.Clamp(modMultiplier, 1f, 1.5f);
            AddModToShot(goingFastMod);
            bulletFired.AddModToShot(goingFastMod);
        }

        // Snorkel Hat check
        if (isOutOfArena)
        {
            // Rewards a shot fired from outside the arena only if the player is back inside and
            // alive half a second later.
            StartCoroutine(TryAwardSnorkelHat());
        }

        // Cursed check
        if (isControlsInverted)
        {
            var cursedMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.Cursed);
            AddModToShot(cursedMod);
            bulletFired.AddModToShot(cursedMod);
        }

        // Recoil scales with the bullet's launch force. lastShotFiredTime is stamped last, and the
        // tackle window and shot-point reset are timed from it.
        ApplyRecoilForce(bulletFired.launchForce * weapon.recoilMtp);
        lastShotFiredTime = Time.time;
    }

    public bool IsAmmoLoaded(BananaCannon.Ammo ammoType)
    {
        if (weapon is not BananaCannon) return false;
        return ((BananaCannon)weapon).currentAmmo == ammoType;
    }

    private IEnumerator TryAwardSnorkelHat()
    {
        yield return new WaitForSeconds(0.5f);

        if (!isOutOfArena && IsAlive())
        {
            PlaySessionManager.instance.UnlockHat(this, 45);
        }
    }

    private void OnRetry(InputAction.CallbackContext context)
    {
        if (PlaySessionManager.instance.AreAllPlayersKOd())
        {
            PlaySessionManager.instance.OnRetry();
        }
    }

    /// <summary>
    /// Pushes the player opposite to lookDir. When aiming along a pushed enemy's movement (dot
    /// above 0), the multiplier is remapped from dot 0.25–1 onto 1 to the enemy's weightImpactMtp.
    /// </summary>
    public void ApplyRecoilForce(float force, float friction = 0.87f)
    {
        var effectiveForceMtp = recoilForceMultiplier;

        // If is Shaman Cart
        if (pushingEnemy)
        {
            var mtpRatio = (Vector2.Dot(lookDir, pushingEnemy.movDir));
            if (mtpRatio > 0f)
            {
                var weightRatio = Util.Remap(mtpRatio, 0.25f, 1f, 1f, pushingEnemy.weightImpactMtp);
                effectiveForceMtp *= weightRatio;
            }
        }

        ApplyForce(lookDir * (-1f * force * effectiveForceMtp), friction);
    }

    #endregion

    public override void ApplyHostileForce(PhysicalObject source, Vector2 force, float friction = 0.93f)
    {
        // While either kind of invincibility is active, hostile forces are dropped entirely rather
        // than reduced.
        if (isInvincible || isInvincibleCheatEnabled)
        {
            return;
        }

        base.ApplyHostileForce(source, force, friction);
    }

    // Called by Activation Cinematic Clip instead of the base Entity Script to ensure collider stays disabled
    public override void Anim_OnStartMonkeyFall()
    {
        base.Anim_OnStartMonkeyFall();
        Anim_DisableCollider();
        // Input stays off until MakeTangible turns it back on.
        DisableInput();
    }

    public override void MakeTangible()
    {
        base.MakeTangible();
        EnableInput();

        // The one-second spawn invincibility only applies once any KO has been made in the current
        // mode, so the very first spawn is unprotected.
        var shouldActivateDamageCooldown = ((GameManager.instance.gameMode == GameMode.Versus
                                             && PlaySessionManager.instance.TryGetVersusScoreManager()
                                                 .HaveKOsBeenMade()) ||
                                            (GameManager.instance.gameMode == GameMode.Coop &&
                                             PlaySessionManager.instance.TryGetCoopScoreManager().GetTotalKOCount() >
                                             0));

        if (shouldActivateDamageCooldown)
        {
            StartCoroutine(MakeInvincibleForSeconds(1f));
        }

        var monkeyName = playerConfig.GetProfile().profileName;
        // These profile names turn on the surfboard each time the player becomes tangible.
        if (monkeyName == "GOOFY" || monkeyName == "HYUCK" || monkeyName == "GORSH" || monkeyName == "GEEF")
        {
            ActivateSurfboard();
            isSurfingCheatEnabled = true;
            PlaySessionManager.instance.OnCheatEnabled();
        }
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        var enemyRef = other.gameObject.GetComponent<Enemy>();
        if (enemyRef)
        {
            pushingEnemy = enemyRef;
            var ratio = Vector2.Dot(movDir, enemyRef.movDir);

            // Only movement against the enemy's direction slows or boosts the player. Example: a
            // head-on push with dot -1 multiplies base speed by the enemy's weightImpactMtp.
            if (ratio < 0f)
            {
                var weightRatio = Util.Remap(Mathf.Abs(ratio), 0.25f, 1f, 1f, enemyRef.weightImpactMtp);
                movSpeed = initMovSpeed * weightRatio;
            }
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        // Any collision exit, enemy or not, clears the contact and restores base speed.
        pushingEnemy = null;
        movSpeed = initMovSpeed;
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        var colliderEntity = other.collider.GetComponent<Entity>();
        Debug.Log(rb.linearVelocity.magnitude);
        // A tackle needs an entity that is not on its 0.2 s cooldown and can be tackled.
        if (colliderEntity && !HasRecentlyCollidedWith(colliderEntity) && colliderEntity.canBeTackled)
        {
            // The player must be faster than half base speed, or have fired within 0.4 s so that a
            // recoil dash still counts.
            if (rb.linearVelocity.magnitude > initMovSpeed * 0.5f ||
                Time.time - lastShotFiredTime < 0.4f)
            {
                // The player must be moving faster than two thirds of the target's speed.
                if (rb.linearVelocity.magnitude * 1.5f > colliderEntity.GetVelocity().magnitude)
                {
                    AddModToShot(ScoreModLibrary.ModType.Tackle);
                    RegisterCollision(colliderEntity);

                    // Heavy Tackle-specific effects
                    if (GetVelocity().magnitude > 15f)
                    {
                        // Impact effects
                        var superTackleMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.SuperTackle);
                        if (GetVelocity().magnitude > 30f)
                        {
                            superTackleMod.basePoints = 5;
                        }
                        else
                        {
                            superTackleMod.basePoints = 3;
                        }

                        AddModToShot(superTackleMod);

                        // Snipe shot
                        var snipeShotDistance =
                            Vector2.Distance(transform.position, lastShotOriginPos);
                        var arenaSize = PlaySessionManager.instance.arenaSize;
                        // Distance is measured from where the last shot was fired. Example with
                        // arenaSize 20: 13 gives 2 points, 16 gives 3, 25 gives 5 and over 30
                        // gives 10 plus the hat. At 12 or less there is no snipe mod.
                        if (snipeShotDistance > PlaySessionManager.instance.arenaSize * 0.6f)
                        {
                            var snipeShotMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.SnipeShot);
                            snipeShotMod.feedText = "Snipe Shot";

                            if (snipeShotDistance > arenaSize * 1.5f)
                            {
                                snipeShotMod.basePoints = 10;
                                snipeShotMod.feedText = "SUPER SNIPE SHOT!";

                                PlaySessionManager.instance.UnlockHat(this, 40);
                            }
                            else if (snipeShotDistance > arenaSize)
                            {
                                snipeShotMod.basePoints = 5;
                            }
                            else if (snipeShotDistance > arenaSize * 0.75f)
                            {
                                snipeShotMod.basePoints = 3;
                            }
                            else
                            {
                                snipeShotMod.basePoints = 2;
                            }

                            AddModToShot(snipeShotMod);
                        }

                        // If tackling a Shaman
                        if (colliderEntity is Shaman shamanRef)
                        {
                            var isElderShaman = shamanRef is ElderShaman;
                            var shamanTackleMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.ShamanTackle);

                            shamanTackleMod.multiplier =
                                shamanRef.IsBarrierReappearAnimPlaying() || isElderShaman ? 1.5f : 1.25f;
                            AddModToShot(shamanTackleMod);
                        }

                        if (!colliderEntity.IsInvincible())
                        {
                            colliderEntity.ChangeExpression(Expression.Shocked, 0.5f);
                        }
                        else
                        {
                            colliderEntity.ChangeExpression(Expression.Grinning, 0.5f);
                            ChangeExpression(Expression.Shocked, 0.5f);
                        }

                        colliderEntity.OnHeavyTackleReceived();

                        // Progress tutorial if necessary
                        if (PlayerPrefs.GetInt("playerKnowsHowToPlay") == 0)
                        {
                            PlayerPrefs.SetInt("playerKnowsHowToPlay", 1);
                            PlayerPrefs.Save();
                        }
                    }

                    // Apply tackle force
                    colliderEntity.ApplyHostileForce(this, rb.linearVelocity * (10f * tackleForceMtp), 0.9f);

                    ClearImpactVectors();
                    var reflectedForce =
                        Vector2.ClampMagnitude(-rb.linearVelocity * 5f, 150f);
                    ApplyForce(reflectedForce);

                    // add force if on shikigami/cab
                    if (colliderEntity is Enemy { } theEnemyRef && theEnemyRef.IsOnRaft())
                    {
                        // Adds a scaled second bounce. At distance 7.5 from the origin the factor
                        // is 1.2, at 5.5 it is 1, and closer in it is below 1.
                        ApplyForce(reflectedForce *
                                   (1f + (transform.position.magnitude - 5.5f) * 0.1f));
                    }

                    EventManager<int, float, bool>.Invoke(EventType.OnImpact, playerConfig.playerIndex,
                        rb.linearVelocity.magnitude, true);

                    // Friendly-fire mod
                    if (colliderEntity is Player && GameManager.instance.gameMode == GameMode.Coop)
                    {
                        AddModToShot(ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.FriendlyFire));
                        colliderEntity.AddModToShot(ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.FriendlyFire));
                    }

                    // Co-op Teamwork Mod
                    if (GameManager.instance.gameMode ==
                        GameMode.Coop && colliderEntity.scoreModBundle != null &&
                        colliderEntity.scoreModBundle.mods.Count > 0 &&
                        colliderEntity.scoreModBundle.source is Player coopPlayerRef &&
                        coopPlayerRef != this)
                    {
                        AddModToShot(ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.Teamwork));
                    }

                    // Transfer mods
                    TransferBundleTo(colliderEntity);
                }
            }
        }
    }

    private Vector3 DetermineDirectedKnockbackDir()
    {
        // e.g. player is above, and looking-up |-> project down
        var entityToPlayerVector = EntityToPlayerVector(this);
        var lookDirRef = GetLookDir();

        // Picks the knockback direction by comparing this dot product against 0.25.
        var dot = Vector2.Dot(entityToPlayerVector, lookDirRef);
        Vector2 kbDir;
        if (dot > 0.25f)
        {
            kbDir = GetLookDir();
        }
        else if (dot < 0.25f)
        {
            // Projected this way looks broken, but I'll leave it as is for now given Directed-knockback is niche and for EasyKnockback the effect is the same anyway
            kbDir = GetLookDir() * -1f;
        }
        else
        {
            kbDir = entityToPlayerVector;
        }

        return kbDir;
    }

    private Vector3 EntityToPlayerVector(Entity entity)
    {
        // Normalized direction from this player toward the given entity.
        return (entity.transform.position - transform.position).normalized;
    }

    #region Recently Collided With

    private void RegisterCollision(Entity entity)
    {
        // Starts or refreshes a 0.2 s cooldown. Update counts it down.
        recentlyCollidedWith[entity] = 0.2f;
    }

    private bool HasRecentlyCollidedWith(Entity entity)
    {
        return recentlyCollidedWith.ContainsKey(entity) && recentlyCollidedWith[entity] > 0f;
    }

    #endregion

    protected override void ApplySlipForce()
    {
        var vel = rb.linearVelocity;
        // Adds 5 units along the current direction, then scales by 10. Speed 3 gives a force of 80
        // along the motion.
        var slipForce = vel.normalized * 5f + vel;
        ApplyForce(10f * slipForce);
    }

    /// <summary>
    /// After the base knockout, input is disabled and the session, score and canvas are notified.
    /// In Versus, points are only cashed in when someone else caused the KO. Controls then fall
    /// back to the Menu map.
    /// </summary>
    protected override void HandleKnockout(Entity culprit)
    {
        base.HandleKnockout(culprit);
        DisableInput();
        PlaySessionManager.instance.OnPlayerKOed(this);

        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            var vScoreManager = PlaySessionManager.instance.TryGetVersusScoreManager();

            vScoreManager.OnPlayerKO();
            if (culprit != this)
            {
                vScoreManager.CashInPointsFromKO(this, culprit);
            }

            playerVersusCanvas.SubtractLife();
        }

        EventManager<Player>.Invoke(EventType.OnPlayerKOd, this);

        // Berry-spawn
        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            ItemSpawnManager.instance.SpawnBerries(this, 1);

            // Pineapple-spawn fav-conditions
            if (playerVersusCanvas.GetRemainingLives() == 0)
            {
                ItemSpawnManager.instance.SpawnPineappleRound(this);
            }
        }

        // Switch back to menu controls
        playerConfig.input.SwitchCurrentActionMap("Menu");
        inputSystemControls.Menu.Enable();
        inputSystemControls.Player.Disable();
        outOfBoundsCanvas.TryHideDisplay(this);

        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.Fall);
    }

    public bool IsAlive()
    {
        // True while input is enabled, or while still inside the coyote window.
        return inputState == InputState.Enabled || timeSinceOutOfArena < coyoteTime;
    }

    /// <summary>
    /// Outside Versus, or for a benched player, nothing happens and the player stays out.
    /// </summary>
    public override void Anim_DestroyGameObject()
    {
        // Respawn player if in Versus
        if (GameManager.instance.gameMode == GameMode.Versus &&
            !PlaySessionManager.instance.TryGetVersusScoreManager().IsPlayerBenched(this))
            Respawn();
    }

    /// <summary>
    /// Places the player at a random point within half the arena size of the origin. Per-life state
    /// such as movement, collisions, ammo, surfboard and rampage is reset, and control returns to
    /// the Player map.
    /// </summary>
    public void Respawn()
    {
        animator.Play("monkey-appear");
        recentlyCollidedWith.Clear();
        hasMovedThisRound = false;
        transform.position = PlaySessionManager.instance.GetRandomPointAroundPos(Vector2.zero,
            PlaySessionManager.instance.arenaSize * 0.5f);
        isOutOfBounds = false;
        movDir = Vector2.zero;
        movVector = Vector2.zero;

        weapon.OnRespawn();
        weapon.EnableAimIndicators(PlayerPrefs.GetInt("showAimIndicators", 1) == 1);

        // Switch back to play controls
        playerConfig.input.SwitchCurrentActionMap("Player");
        inputSystemControls.Menu.Disable();
        inputSystemControls.Player.Enable();

        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            playerVersusCanvas.ResetHitpoints();
        }

        // Reset ammo of banana cannon, if needed
        if (weapon is BananaCannon bcRef)
        {
            bcRef.ResetAmmo();
        }

        if (surfboard.IsActivated())
        {
            DeactivateSurfboard();
        }

        // Disable Warp on spawn, else monkey can immediately flank-spawn back onto the map
        if (isWarpEnabled)
        {
            isWarpEnabled = false;
        }

        // Consume rampage-charge
        if (isRampaging)
        {
            // A rampage does not carry over into a new life.
            ConsumeRampage();
        }
    }

    public PlayerConfig GetPlayerConfig()
    {
        return playerConfig;
    }

    public void ToggleInvertedControls(bool enable)
    {
        isControlsInverted = enable;
    }

    // GORILLA CHANGE: CURSE EFFECT
    public void EnableAutoFire()
    {
        // Subscribes to the beat event. Each beat starts one AutoFire coroutine until that
        // coroutine removes the listener.
        isAutoFiring = true;

        beatsSinceCurseStart = 0;
        EventManager.AddListener(EventType.OnBeatHit, StartAutoFireCoroutine);
    }

    private void StartAutoFireCoroutine()
    {
        StartCoroutine(AutoFire());
    }

    /// <summary>
    /// Odd beats press, hold for 0.65 s and release. Even beats do nothing until beat 8. That gives
    /// press cycles on beats 1, 3, 5 and 7, and the curse ends on beat 8.
    /// </summary>
    private IEnumerator AutoFire()
    {
        beatsSinceCurseStart++;

        // First part simulates mouse-down
        // Second part simulates mouse-up
        if (beatsSinceCurseStart % 2 == 1)
        {
            OnAutoFireDown();
            yield return new WaitForSeconds(0.65f);
            // Goes through the same charge check as a manual release.
            OnAutoFireUp();
        }
        else
        {
            // Only trigger 4 times
            if (beatsSinceCurseStart >= 8) // 4 beat
            {
                isAutoFiring = false;
                curseIndicator.ToggleShow(false);
                EventManager.RemoveListener(EventType.OnBeatHit, StartAutoFireCoroutine);
            }
        }
    }

    private void OnAutoFireDown()
    {
        if (inputState == InputState.Disabled) return;

        isFireHeld = true;
        weapon.OnFireDown();
    }

    private void OnAutoFireUp()
    {
        if (inputState == InputState.Disabled) return;
        if (!isFireHeld) return;

        if (charge >= chargeTime)
        {
            Fire();
        }

        isFireHeld = false;
        charge = 0f;
        weapon.OnFireUp();
    }

    /// <summary>
    /// Every curse is lifted after one second. Invincible also starts a 3 s invincibility that
    /// outlasts the lift. Any other curse type throws.
    /// </summary>
    public override void OnCurseApplied(Curse _curse, Entity source)
    {
        base.OnCurseApplied(_curse, source);

        switch (_curse.curseType)
        {
            case CurseType.InvertMovement:
                ToggleInvertedControls(true);
                StartCoroutine(LiftCurse(1.0f));
                break;
            case CurseType.Invincible:
                StartCoroutine(MakeInvincibleForSeconds(3.0f));
                StartCoroutine(LiftCurse(1.0f));
                break;
            case CurseType.DisableMovement:
            case CurseType.AutoFire:
                StartCoroutine(LiftCurse(1.0f));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Lifting always un-inverts the controls, whichever curse was active.
    /// </summary>
    private IEnumerator LiftCurse(float curseDuration)
    {
        yield return new WaitForSeconds(curseDuration);

        curse = null;
        PlayCurseAnimation("curse-none");
        ToggleInvertedControls(false);
    }

    protected override void OnLand()
    {
        base.OnLand();
        EventManager<int, float>.Invoke(EventType.OnVibrateController, playerConfig.playerIndex, 0.25f);
    }

    /// <summary>
    /// Flips the active state of both cannons, so exactly one stays active if exactly one was
    /// active before. The active one becomes the weapon and is turned to the current aim.
    /// </summary>
    private void OnSwapWeapons(InputAction.CallbackContext callbackContext)
    {
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.Powerup);

        bananaCannonRef.gameObject.SetActive(!bananaCannonRef.gameObject.activeSelf);
        gloveCannonRef.gameObject.SetActive(!gloveCannonRef.gameObject.activeSelf);
        gloveCannonRef.OnSwappedAway();

        weapon = bananaCannonRef.gameObject.activeSelf ? bananaCannonRef : gloveCannonRef;
        weapon.PlaySwapInAnim();
        weapon.UpdateLookDir(lookDir);
    }

    private void OnScreech(InputAction.CallbackContext callbackContext)
    {
        // Screeching is blocked outside the arena.
        if (isOutOfArena) return;

        animator.SetTrigger("screech");
        ChangeExpression(Expression.Screech, 0.15f);
    }

    public void Anim_PlayRandomScreech()
    {
        screechSfxPlayer.PlayRandomScreech();
    }

    public void Anim_EmitDustParticles()
    {
        foreach (var particle in impactParticles)
        {
            particle.Play();
        }
    }


    /// <summary>
    /// Mirrors the subscriptions made in InitPlayer.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        playerConfig.input.onActionTriggered -= Input_OnActionTriggered;
        playerConfig.input.actions.FindAction("FireUp", false).performed -= OnFireUp;
        playerConfig.input.actions.FindAction("FireDown", false).performed -= OnFireDown;
        playerConfig.input.actions.FindAction("Screech", false).performed -= OnScreech;
        playerConfig.input.actions.FindAction("Pause", false).performed -= OnPause;
        playerConfig.input.actions.FindAction("Quit", false).performed -= OnQuit;
        playerConfig.input.actions.FindAction("SwapWeapons", false).performed -= OnSwapWeapons;
        playerConfig.input.actions.FindAction("ReadyUp", false).performed -= OnReadyUp;
        playerConfig.input.actions.FindAction("Leave", false).performed -= OnLeave;
    }

    /// <summary>
    /// Input is off for 0.25 + 3 × 0.25 + 0.5 = 1.5 s while the three victory screeches play.
    /// </summary>
    public IEnumerator OnVersusRoundWon()
    {
        playerVersusCanvas.OnRoundWon();

        // Temporarily disable infinite bananas
        InterruptInput();

        const int screechCount = 3;
        const float screechCycleTimer = 0.25f;
        const float screechTimer = 0.15f;

        yield return new WaitForSeconds(screechCycleTimer);

        // Victory animation
        for (int i = 0; i < screechCount; i++)
        {
            animator.SetTrigger("screech");
            ChangeExpression(Expression.Screech, screechTimer);

            yield return new WaitForSeconds(screechCycleTimer);
        }

        yield return new WaitForSeconds(0.5f);

        EnableInput();
    }

    /// <summary>
    /// Also clears the movement direction and cancels any shot in progress, so nothing carries into
    /// the celebration.
    /// </summary>
    private void InterruptInput()
    {
        DisableInput();
        movDir = Vector2.zero;
        weapon.CancelShot();
    }

    /// <summary>
    /// After resetting the canvas, its life count is pushed to the Versus score manager so that
    /// both agree.
    /// </summary>
    public void ResetVersusCanvas(bool resetWins)
    {
        playerVersusCanvas.ResetLives();
        playerVersusCanvas.OnPineappleShotFired();
        if (resetWins)
        {
            playerVersusCanvas.ResetWins();
        }

        PlaySessionManager.instance.TryGetVersusScoreManager()
            .SetPlayerLives(GetPlayerConfig(), playerVersusCanvas.GetRemainingLives());
    }

    public int GetRemainingLivesInVersus()
    {
        return playerVersusCanvas.GetRemainingLives();
    }

    public void RestoreHealth(int points)
    {
        playerVersusCanvas.RestoreHealth(points);
    }

    public PlayerVersusCanvas GetVersusCanvas()
    {
        return playerVersusCanvas;
    }

    public void SwitchToMenuInput()
    {
        playerConfig.input.SwitchCurrentActionMap("Menu");
        inputSystemControls.Menu.Enable();
        inputSystemControls.Player.Disable();
    }

    #region Weapon Special Methods

    public bool IsPineappleLoaded()
    {
        if (weapon is not BananaCannon bc)
        {
            return false;
        }

        return bc.currentAmmo == BananaCannon.Ammo.Pineapple;
    }

    /// <summary>
    /// Unloads a plum first so only one special shot is loaded at a time. The unload is skipped
    /// when the plum cheat is on.
    /// </summary>
    public void LoadPineappleShot()
    {
        if (bananaCannonRef.currentAmmo == BananaCannon.Ammo.Plum)
        {
            UnloadPlumShot();
        }

        bananaCannonRef.LoadPineappleShot();
    }

    public void UnloadPineappleShot()
    {
        // With the pineapple cheat the pineapple shot is never unloaded.
        if (isPineappleCheatEnabled) return;

        bananaCannonRef.UnloadSpecialShot();
    }

    public void LoadPlumShot()
    {
        if (bananaCannonRef.currentAmmo == BananaCannon.Ammo.Pineapple)
        {
            UnloadPineappleShot();
        }

        bananaCannonRef.LoadPlumShot();
    }

    private void UnloadPlumShot()
    {
        if (isPlumCheatEnabled) return;

        bananaCannonRef.UnloadSpecialShot();
    }

    public bool IsUndeadCheatEnabled()
    {
        return isUndeadCheatEnabled;
    }

    public void ActivateSurfboard()
    {
        surfboard.Activate();
    }

    public bool IsSurfingCheatEnabled()
    {
        return isSurfingCheatEnabled;
    }

    public void OnTutorialFinished()
    {
        isFollowingTutorial = false;
    }

    public void DeactivateSurfboard()
    {
        surfboard.Deactivate();
    }

    #endregion

    #region Warp-related

    public override void EnableWarp()
    {
        isWarpEnabled = true;
        // Example: an arena size multiplier of 1.2 gives thresholds of 15 and 8.7.
        warpThresholdX = 12.5f * PlaySessionManager.instance.arena.GetArenaSizeMtp();
        warpThresholdY = 7.25f * PlaySessionManager.instance.arena.GetArenaSizeMtp();
    }

    public void OnOutOfBoundTrigger(Border border)
    {
        isOutOfBounds = true;
        outOfBoundsCanvas.AssignDisplayToPlayer(this, border);
    }

    /// <summary>
    /// Requires warp to be armed, no warp in the last second, and speed above four times base
    /// speed. It then warps once either axis reaches its threshold, after adding the Around The
    /// World mod.
    /// </summary>
    public void TryWarp()
    {
        // Prevent teleportation unless player is running fast
        if (!isWarpEnabled || HasRecentlyWarped() || GetVelocity().magnitude <= initMovSpeed * 4f)
        {
            return;
        }
        
        if (Mathf.Abs(transform.position.x) >= Mathf.Abs(warpThresholdX) ||
            Mathf.Abs(transform.position.y) >= Mathf.Abs(warpThresholdY))
        {
            var atwMod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.AroundTheWorld);
            // The multiplier runs from 1.25 to 1.5, depending on the angle between the position
            // and the aim.
            atwMod.multiplier = 1.25f + 0.25f * DetermineCardinalAlignmentRatio(Vector2.Angle(transform.position, lookDir));
            atwMod.feedText = "Around The World";

            AddModToShot(atwMod);
            Warp();
        }
    }

    /// <summary>
    /// Uses the angle modulo 45. Angles at multiples of 45° give 0, and offsets between 11.25° and
    /// 33.75° are clamped to 1. The result peaks midway between multiples of 45°.
    /// </summary>
    private float DetermineCardinalAlignmentRatio(float angleInDegrees)
    {
        var divMod = angleInDegrees % 45f;
        var result = divMod < 22.5f ? Util.Remap(divMod, 0f, 11.25f, 0f, 1f) : Util.Remap(divMod, 33.75f, 45f, 1f, 0f);
        return Mathf.Clamp(result, 0f, 1f);
    }

    public void OnInsideBoundsTrigger()
    {
        isOutOfBounds = false;
        outOfBoundsCanvas.TryHideDisplay(this);
    }

    public void OnPlumPickedUp()
    {
        LoadPlumShot();
    }

    public void DisableWarp()
    {
        warpSfxPlayer.Play();
        isWarpEnabled = false;
    }

    #endregion

    #region Rampage-related

    public void IncreaseRampageCount()
    {
        // Each increment adds time to the rampage timer as well.
        rampageCount++;

        RefreshRampageTimer();
    }

    public void RefreshRampageTimer()
    {
        // Adds 1.5 s, capped at 2.5 s. From zero it goes to 1.5, and the next call gives 2.5.
        rampageTimer += 1.5f;

        if (rampageTimer > 2.5f)
        {
            rampageTimer = 2.5f;
        }
    }

    public int GetRampageCount() => rampageCount;
    
    public IEnumerator CheckIfGorillaCrashSurvived()
    {
        // The hat is only granted if the player still counts as alive two seconds later.
        yield return new WaitForSeconds(2f);
        if (IsAlive())
        {
            PlaySessionManager.instance.UnlockHat(this, 14);
        }
    }

    public void TriggerRampage()
    {
        isRampaging = true;

        rampageAnimator.Play("rampage-activate");
        rampageParticles.Play();
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.RampageActivated);
    }

    public void PlayRampageChargeAnim()
    {
        rampageAnimator.Play("rampage-glow");
    }

    private void ConsumeRampage()
    {
        // Ending a rampage stops its particles and plays the consumed sound.
        isRampaging = false;
        rampageAnimator.Play("rampage-inactive");
        rampageParticles.Stop();
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.RampageConsumed);
    }

    /// <summary>
    /// Adds the points of one KO from the current shot and starts the 0.75 s wait before Update
    /// runs the record check.
    /// </summary>
    public void HandleRecordShotPoints(int totalPoints)
    {
        pointsSinceLastShot += totalPoints;
        hasLastKOFromShotLanded = true;
        lastKOFromShotTime = Time.time;
    }

    public Vector2 GetLookDir() => lookDir;

    public bool HasActiveSurfboard() => surfboard.IsActivated();

    #endregion

    #region Input methods

    public void DisableInput()
    {
        // Blocks move, aim and fire input. It also makes IsAlive depend only on the coyote window.
        inputState = InputState.Disabled;
    }

    public void EnableInput()
    {
        inputState = InputState.Enabled;
    }

    #endregion
}
