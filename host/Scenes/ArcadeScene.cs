using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds "ArcadeScene" (coop waves) as the scene file would: the PlaySessionManager with its
/// children (CoopScoreManager, EnemySpawner with its waves and CrowdRequestHandler,
/// ItemSpawnManager, AchievementProgressManager), the arena and its bounds triggers, the camera rig
/// with the ImpactSimulator, and the canvases the code finds by type. The persistent objects
/// (GameManager, PlayerConfigManager, ...) come from the first MenuScene build.
/// </summary>
public static class ArcadeScene
{
    public static void Create()
    {
        CameraRig();
        Arena();
        BoundsTriggers();
        Build.Object<SettingsManager>("SettingsManager").areEnemiesEnabled = true;

        GameObject hud = Build.Object("HUD");
        CoopScoreHUD scoreHUD = Build.Object<CoopScoreHUD>("CoopScoreHUD", hud);
        ScoreCounter scoreCounter = Build.Object<ScoreCounter>("ScoreCounter", scoreHUD.gameObject);
        Build.Text("TotalScore", scoreCounter.gameObject, "0");
        TMP_Text waveLabel = Build.Text("WaveLabel", hud, "");
        TMP_Text wavePopupLabel = Build.Text("WavePopup", hud, "");
        Animator wavePopupAnimator = PopupAnimator(wavePopupLabel.gameObject);
        CrowdRequestHUD crowdRequestHUD = CrowdRequestHUD(hud);
        SpeedrunCounter speedrunCounter = Build.Object<SpeedrunCounter>("SpeedrunCounter", hud);
        speedrunCounter.timeLabel = Build.Text("Time", speedrunCounter.gameObject, "");
        Feedback(hud);
        CustomCursor cursor = Cursor();

        RespawnCanvas();
        OutOfBoundsCanvas();
        PauseScreen();
        SummaryCanvas summary = SummaryCanvas(out RandomTipGenerator tips);
        // Found by type (inactive ones too) but unused in coop; it shares the summary's intermission
        // rows, the one IntermissionReadyCanvas a Player finds.
        VictoryCanvas(summary.intermissionReadyCanvas).gameObject.SetActive(false);
        // Not under the summary: the session hides the summary before it starts the leaderboard
        // download coroutine on this canvas.
        PostGameHighscoreCanvas highscores = PostGameHighscoreCanvas();

        GameObject psmObject = Build.Object("PlaySessionManager");
        PlaySessionManager psm = psmObject.AddComponent<PlaySessionManager>();
        psm.gameMode = GameMode.Coop;
        SetSession(psm, cursor);
        psm.randomTipGen = tips;
        psm.postGameHighscoreCanvas = highscores;

        Build.Object<CoopScoreManager>("CoopScoreManager", psmObject).popupSpawnerPrefab = Prefabs.ScorePopupSpawner;
        EnemySpawner spawner = EnemySpawner(psmObject, crowdRequestHUD);
        spawner.waveLabel = waveLabel;
        spawner.wavePopupLabel = wavePopupLabel;
        spawner.wavePopupLabelAnimator = wavePopupAnimator;
        spawner.waves = Waves();
        ItemSpawnManager(psmObject);
        Build.Object<AchievementProgressManager>("AchievementProgressManager", psmObject);
    }

    #region Parts both game scenes share

    /// <summary>
    /// The camera rig at z -10 with the camera and the ImpactSimulator (which shakes its parent).
    /// </summary>
    internal static void CameraRig()
    {
        GameObject rig = Build.Object("CameraRig");
        rig.transform.position = new Vector3(0f, 0f, -10f);
        GameObject camera = Build.Object("Main Camera", rig);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Build.Object<ImpactSimulator>("ImpactSimulator", rig).maxShakeStrength = 4f;
    }

    /// <summary>
    /// The arena: tagged "Arena", a circle trigger of radius 6 at the origin.
    /// </summary>
    internal static void Arena()
    {
        GameObject arena = Build.Object("Arena");
        arena.tag = "Arena";
        CircleCollider2D c2d = arena.AddComponent<CircleCollider2D>();
        c2d.isTrigger = true;
        c2d.radius = 6f;
        arena.AddComponent<Arena>();
    }

    /// <summary>
    /// The screen box (leaving it lets a fast player warp) and the four strips beyond its edges
    /// (entering one shows the player's out-of-bounds marker on that border).
    /// </summary>
    internal static void BoundsTriggers()
    {
        GameObject bounds = Build.Object("Bounds");
        BoxCollider2D inside = Build.Object<InsideBoundsTrigger>("InsideBounds", bounds).gameObject.AddComponent<BoxCollider2D>();
        inside.isTrigger = true;
        inside.size = new Vector2(25f, 14.5f);
        OutOfBoundTrigger(bounds, Border.North, new Vector2(0f, 12.25f), new Vector2(60f, 10f));
        OutOfBoundTrigger(bounds, Border.South, new Vector2(0f, -12.25f), new Vector2(60f, 10f));
        OutOfBoundTrigger(bounds, Border.East, new Vector2(17.5f, 0f), new Vector2(10f, 40f));
        OutOfBoundTrigger(bounds, Border.West, new Vector2(-17.5f, 0f), new Vector2(10f, 40f));
    }

    private static void OutOfBoundTrigger(GameObject parent, Border border, Vector2 position, Vector2 size)
    {
        OutOfBoundTrigger trigger = Build.Object<OutOfBoundTrigger>("OutOfBounds" + border, parent);
        trigger.border = border;
        trigger.transform.position = position;
        BoxCollider2D c2d = trigger.gameObject.AddComponent<BoxCollider2D>();
        c2d.isTrigger = true;
        c2d.size = size;
    }

    /// <summary>
    /// The PlaySessionManager fields both modes set: the player prefab, four spawn points, the
    /// surfboard spawn and the custom cursor.
    /// </summary>
    internal static void SetSession(PlaySessionManager psm, CustomCursor cursor)
    {
        GameObject points = Build.Object("PlayerSpawnPoints");
        var spawnPoints = new List<Transform>();
        foreach (Vector2 position in new[] { new Vector2(-2f, 0f), new Vector2(2f, 0f), new Vector2(0f, 2f), new Vector2(0f, -2f) })
        {
            GameObject point = Build.Object("SpawnPoint" + (spawnPoints.Count + 1), points);
            point.transform.position = position;
            spawnPoints.Add(point.transform);
        }

        Build.Set(psm, "playerPrefab", Prefabs.Player);
        Build.Set(psm, "playerSpawnPoints", spawnPoints.ToArray());
        psm.surfboardSpawnPrefab = Prefabs.SurfboardDrop;
        psm.customCursor = cursor;
    }

    internal static CustomCursor Cursor()
    {
        return Build.Object<CustomCursor>("CustomCursor");
    }

    /// <summary>
    /// The spawner (with the surfboard, albino and kamikaze prefabs) and its CrowdRequestHandler
    /// child with the requests the crowd can make.
    /// </summary>
    internal static EnemySpawner EnemySpawner(GameObject psmObject, CrowdRequestHUD crowdRequestHUD)
    {
        GameObject spawnerObject = Build.Object("EnemySpawner", psmObject);
        EnemySpawner spawner = spawnerObject.AddComponent<EnemySpawner>();
        spawner.surfboardSpawnPrefab = Prefabs.SurfboardDrop;
        spawner.albinoMonkeyPrefab = Prefabs.AlbinoMonkey;
        spawner.kamikazeMonkeyPrefab = Prefabs.KamikazeMonkey;
        spawner.waves = new EnemyWave[0];

        CrowdRequestHandler handler = Build.Object<CrowdRequestHandler>("CrowdRequestHandler", spawnerObject);
        handler.crowdRequestHUD = crowdRequestHUD;
        handler.chanceForAnyRequest = 0.5f;
        handler.crowdRequests = new[]
        {
            Request(ScoreModLibrary.ModType.Quickscope, 10, 1f),
            Request(ScoreModLibrary.ModType.SnipeShot, 0, 1.5f),
            Request(ScoreModLibrary.ModType.MultiKO, 0, 2f),
            Request(ScoreModLibrary.ModType.Slippery, 15, 1f),
            Request(ScoreModLibrary.ModType.Pineapple, 0, 1.5f, Enemy.EnemyType.PineappleCannoneer, Enemy.EnemyType.ElitePineappleCannoneer),
            Request(ScoreModLibrary.ModType.ShamanTackle, 20, 1f, Enemy.EnemyType.Shaman, Enemy.EnemyType.EliteShaman),
        };
        return spawner;
    }

    private static CrowdRequest Request(ScoreModLibrary.ModType type, int extraPoints, float extraMtp, params Enemy.EnemyType[] requires)
    {
        return new CrowdRequest { weight = 5, scoreModType = type, extraPoints = extraPoints, extraMtp = extraMtp, requiresOneOfEnemy = requires };
    }

    internal static void ItemSpawnManager(GameObject psmObject)
    {
        ItemSpawnManager items = Build.Object<ItemSpawnManager>("ItemSpawnManager", psmObject);
        Build.Set(items, "berryPrefab", Prefabs.BerrySpawn);
        Build.Set(items, "pineappleRoundPrefab", Prefabs.PineappleRoundSpawn);
        Build.Set(items, "plumPrefab", Prefabs.PlumSpawn);
        Build.Set(items, "berryDropPrefab", Prefabs.BerryDrop);
        Build.Set(items, "pineappleRoundDropPrefab", Prefabs.PineappleRoundDrop);
        Build.Set(items, "plumDropPrefab", Prefabs.PlumDrop);
        Build.Set(items, "pineappleDropPrefab", Prefabs.PineappleDrop);
        Build.Set(items, "surfboardDropPrefab", Prefabs.SurfboardDrop);
    }

    /// <summary>
    /// The crowd-request banner: its animator takes the show/hide/hideFast triggers; the mod icon and
    /// the bonus label (its only text).
    /// </summary>
    internal static CrowdRequestHUD CrowdRequestHUD(GameObject parent)
    {
        GameObject go = Build.Object("CrowdRequestHUD", parent);
        Animator animator = go.AddComponent<Animator>();
        animator.AddState("crowdRequest-hidden", 0f);
        animator.AddState("crowdRequest-show", 0.5f, "crowdRequest-shown");
        animator.AddState("crowdRequest-shown", 0f);
        animator.AddState("crowdRequest-hide", 0.5f, "crowdRequest-hidden");
        animator.AddState("crowdRequest-hideFast", 0.1f, "crowdRequest-hidden");
        animator.AddTrigger("show", "crowdRequest-show");
        animator.AddTrigger("hide", "crowdRequest-hide");
        animator.AddTrigger("hideFast", "crowdRequest-hideFast");
        CrowdRequestHUD crowd = go.AddComponent<CrowdRequestHUD>();
        Build.Set(crowd, "modIcon", Build.Image("ModIcon", go));
        Build.Text("Bonus", go, "");
        return crowd;
    }

    /// <summary>
    /// The "Wave N" / "Round N" popup: the show state plays once and returns to hidden, so it can be
    /// played again.
    /// </summary>
    internal static Animator PopupAnimator(GameObject label)
    {
        Animator animator = label.AddComponent<Animator>();
        animator.AddState("wavePopup-hidden", 0f);
        animator.AddState("wavePopup-show", 1.5f, "wavePopup-hidden");
        return animator;
    }

    /// <summary>
    /// The KO feed and achievement/record popups, with their slot and container prefabs.
    /// </summary>
    internal static void Feedback(GameObject parent)
    {
        FeedbackScript feedback = Build.Object<FeedbackScript>("FeedbackScript", parent);
        feedback.slotContentPrefab = Prefabs.SlotContent;
        feedback.slotContainerPrefab = Prefabs.SlotContainer;
        feedback.koFeedContainerParent = Build.Rect("KOFeed", feedback.gameObject);
        feedback.popupContainerParent = Build.Rect("Popups", feedback.gameObject);
    }

    /// <summary>
    /// The rows of fallen coop players waiting for berries. Versus has one too: every collected berry
    /// reaches it (PlaySessionManager.CheckRevive), with no rows there.
    /// </summary>
    internal static void RespawnCanvas()
    {
        RespawnCanvas respawnCanvas = Build.Object<RespawnCanvas>("RespawnCanvas");
        respawnCanvas.respawnHandlerPrefab = Prefabs.RespawnHandler;
        respawnCanvas.handlerContainer = Build.Object("Handlers", respawnCanvas.gameObject).transform;
    }

    /// <summary>
    /// The off-screen markers: per border a holder with four markers (one per player), hidden
    /// until a player crosses that border.
    /// </summary>
    internal static void OutOfBoundsCanvas()
    {
        OutOfBoundsCanvas canvas = Build.Object<OutOfBoundsCanvas>("OutOfBoundsCanvas");
        canvas.displayNorthHolder = DisplayHolder(canvas.gameObject, Border.North);
        canvas.displayEastHolder = DisplayHolder(canvas.gameObject, Border.East);
        canvas.displaySouthHolder = DisplayHolder(canvas.gameObject, Border.South);
        canvas.displayWestHolder = DisplayHolder(canvas.gameObject, Border.West);
    }

    private static Transform DisplayHolder(GameObject canvas, Border border)
    {
        GameObject holder = Build.Object(border + "Displays", canvas);
        for (int i = 1; i <= 4; i++)
        {
            OutOfBoundsDisplay display = Build.Object<OutOfBoundsDisplay>(border + "Display" + i, holder, false);
            display.border = border;
            display.playerSpriteIcon = Build.Image("PlayerSprite", display.gameObject);
            display.hatSpriteIcon = Build.Image("HatSprite", display.gameObject);
        }
        return holder.transform;
    }

    /// <summary>
    /// The pause screen: active in the scene so that its Awake hides it. Its Resume button unpauses;
    /// its Quit button is the one caller of PlaySessionManager.OnGameQuit.
    /// </summary>
    internal static void PauseScreen()
    {
        PauseScreen pause = Build.Object<PauseScreen>("PauseScreen");
        Build.Text("Title", pause.gameObject, "Paused");
        Build.Button("Resume", pause.gameObject, () => PlaySessionManager.instance.ToggleGamePaused());
        Build.Button("Quit", pause.gameObject, () => PlaySessionManager.instance.OnGameQuit());
    }

    /// <summary>
    /// The versus end screen; without intermissionReadyCanvas it gets the intermission rows as its
    /// child. Active in the scene: Player finds the (active) IntermissionReadyCanvas when it wakes,
    /// before the session hides this.
    /// </summary>
    internal static VictoryCanvas VictoryCanvas(IntermissionReadyCanvas intermissionReadyCanvas = null)
    {
        VictoryCanvas victory = Build.Object<VictoryCanvas>("VictoryCanvas");
        victory.winnerSpriteIcon = Build.Image("WinnerSprite", victory.gameObject);
        victory.winnerHatSpriteIcon = Build.Image("WinnerHat", victory.gameObject);
        victory.winnerNameLabel = Build.Text("WinnerName", victory.gameObject, "");
        victory.intermissionReadyCanvas = intermissionReadyCanvas ?? IntermissionReadyCanvas(victory.gameObject);
        return victory;
    }

    internal static IntermissionReadyCanvas IntermissionReadyCanvas(GameObject parent)
    {
        IntermissionReadyCanvas canvas = Build.Object<IntermissionReadyCanvas>("IntermissionReadyCanvas", parent);
        canvas.readyHandlerPrefab = Prefabs.ReadyHandler;
        return canvas;
    }

    #endregion

    #region Arcade canvases

    /// <summary>
    /// The coop end screen (active, the session hides it at start): score, wave and time labels, the
    /// points per mod, the rating (PerformanceIndicator), the intermission rows and a random tip.
    /// </summary>
    private static SummaryCanvas SummaryCanvas(out RandomTipGenerator tips)
    {
        SummaryCanvas summary = Build.Object<SummaryCanvas>("SummaryCanvas");
        GameObject go = summary.gameObject;
        summary.totalScoreLabel = Build.Text("TotalScore", go, "0");
        summary.waveLabel = Build.Text("Wave", go, "");
        summary.timeLabel = Build.Text("Time", go, "");
        summary.modPointsContainer = Build.Rect("ModPoints", go);
        summary.modPointsItemPrefab = Prefabs.ModPointsItem;
        summary.performanceIndicator = PerformanceIndicator(go);
        summary.intermissionReadyCanvas = IntermissionReadyCanvas(go);

        tips = Build.Object<RandomTipGenerator>("RandomTipGenerator", go);
        tips.tipLabel = Build.Text("Tip", tips.gameObject, "");
        tips.tips = new[]
        {
            "Tip: Knock monkeys off the edge of the arena to score.",
            "Tip: Swap to the glove cannon for long punches.",
            "Tip: Collect berries to bring fallen friends back.",
        };
        tips.beginnerTips = new[] { "Tip: Hold fire, aim, then release to shoot." };
        tips.multiplayerTips = new[] { "Tip: Tackling a teammate's victim earns Teamwork." };

        return summary;
    }

    private static PerformanceIndicator PerformanceIndicator(GameObject parent)
    {
        GameObject go = Build.Object("PerformanceIndicator", parent);
        Animator animator = go.AddComponent<Animator>();
        animator.AddState("ratingIndicator-hidden", 0f);
        animator.AddState("ratingIndicator-popup", 0.5f, "ratingIndicator-stay");
        animator.AddState("ratingIndicator-stay", 0f);
        PerformanceIndicator indicator = go.AddComponent<PerformanceIndicator>();
        indicator.ratingLabel = Build.Text("Rating", go, "");
        indicator.koCountLabel = Build.Text("KOCount", go, "");
        indicator.avgPtsLabel = Build.Text("AveragePoints", go, "");
        indicator.berryLabel = Build.Text("Berries", go, "");
        indicator.cheatCodeObject = Build.Rect("CheatCode", go, false);
        indicator.cheatCodeLabel = Build.Text("CheatCodeLabel", indicator.cheatCodeObject.gameObject, "");
        indicator.gColor = new Color(1f, 0.4f, 1f, 1f);
        indicator.sColor = new Color(1f, 0.85f, 0.2f, 1f);
        indicator.aColor = new Color(0.4f, 1f, 0.4f, 1f);
        indicator.bColor = new Color(0.4f, 0.7f, 1f, 1f);
        indicator.cColor = Color.white;
        indicator.dColor = new Color(0.7f, 0.7f, 0.7f, 1f);
        indicator.fColor = new Color(1f, 0.3f, 0.3f, 1f);
        return indicator;
    }

    /// <summary>
    /// The leaderboard shown after a run: an active local and global DynamicLeaderboardView per
    /// player count (8, all active so the canvas and each view find their children when they wake;
    /// the canvas then shows one).
    /// </summary>
    private static PostGameHighscoreCanvas PostGameHighscoreCanvas()
    {
        GameObject go = Build.Object("PostGameHighscoreCanvas");
        PostGameHighscoreCanvas canvas = go.AddComponent<PostGameHighscoreCanvas>();
        canvas.canvasTitleLabel = Build.Text("Title", go, "");
        canvas.spinningWheelThingy = Build.Image("SpinningWheel", go);
        canvas.globalColour = new Color(1f, 0.85f, 0.2f, 1f);
        canvas.localColour = Color.white;
        canvas.scrollRect = Build.Object<ScrollRect>("ScrollView", go);
        canvas.contentPanel = Build.Rect("Content", canvas.scrollRect.gameObject);
        foreach (bool isGlobal in new[] { false, true })
        {
            for (int players = 1; players <= 4; players++)
                LeaderboardView(canvas.contentPanel.gameObject, isGlobal, players);
        }
        return canvas;
    }

    /// <summary>
    /// A view: ten entry rows and the climbing row, all active so the view counts the climbing row
    /// among its items, each with its layout container tagged "HighscoreEntryContainer" (the
    /// climbing row's container starts inactive, until a run's score earns a place).
    /// </summary>
    private static void LeaderboardView(GameObject parent, bool isGlobal, int players)
    {
        GameObject go = Build.Object((isGlobal ? "Global" : "Local") + players + "P", parent);
        DynamicLeaderboardView view = go.AddComponent<DynamicLeaderboardView>();
        view.isGlobal = isGlobal;
        view.amtOfPlayers = players;
        RectTransform containers = Build.Rect("Containers", go);
        view.entryItemParent = Build.Rect("Items", go);
        for (int i = 1; i <= 10; i++)
            EntryItem(view.entryItemParent.gameObject, containers.gameObject, "Entry" + i, true);
        view.climbingItem = EntryItem(view.entryItemParent.gameObject, containers.gameObject, "ClimbingEntry", false);
    }

    private static DynamicHighscoreEntryItem EntryItem(GameObject parent, GameObject containers, string name, bool active)
    {
        RectTransform container = Build.Rect(name + "Container", containers, active);
        container.gameObject.tag = "HighscoreEntryContainer";

        GameObject go = Build.Object(name, parent);
        Animator animator = go.AddComponent<Animator>();
        animator.AddState("entryItem-idle", 0f);
        animator.AddState("entryItem-remove", 0.5f, null, (0.5f, "Anim_Destroy"));
        DynamicHighscoreEntryItem item = go.AddComponent<DynamicHighscoreEntryItem>();
        item.linkedContainer = container;
        item.placeholderSprite = Build.Sprite("placeholder");
        item.rankLabel = Build.Text("Rank", go, "");
        item.monkeySpriteImage = Build.Image("Monkey", go);
        item.hatSpriteImage = Build.Image("Hat", go);
        item.nameLabel = Build.Text("Name", go, "");
        item.scoreLabel = Build.Text("Score", go, "");
        item.highlightEntryNameColour = new Color(1f, 0.85f, 0.2f, 1f);
        item.cheatEntryNameColour = new Color(1f, 0.3f, 0.3f, 1f);
        // A serialized field of a [Serializable] class is never null in Unity: an empty entry.
        item.entry = new ProtectedSaveFiles.SaveVariables.HighscoreDataBundle.HighscoreEntryData { displayedNames = "" };
        return item;
    }

    #endregion

    #region Waves

    /// <summary>
    /// Sixteen waves. Init starts the first (wave "0", a warm-up with no label); each later one is
    /// "Wave 1" to "Wave 15", and wave 15, the King Gorilla's, is the final wave (the run's full
    /// completion). The first is marked startHere. Each wave's spawn budget holds its dearest
    /// delay-spawned enemy. The GorillaGunner is left out (and has no prefab): the stand-in Animator has a single layer,
    /// so the gunner's cannon states (played from Update, also in mid-jump) replace its jump state
    /// and it never lands.
    /// </summary>
    private static EnemyWave[] Waves()
    {
        Enemy m = Prefabs.Monkey;
        return new[]
        {
            Wave(3, true, S(m, SpawnBehaviour.AfterHalfDelay, SpawnPos.Centre), S(m), S(m)),
            Wave(4, false, S(m), S(m), S(m), S(m, SpawnBehaviour.TogetherWithLast, SpawnPos.OppositeFromLast), S(m)),
            Wave(4, false, S(m, SpawnBehaviour.AfterHalfDelay, SpawnPos.Ring), S(m, SpawnBehaviour.TogetherWithLast, SpawnPos.OppositeFromLast),
                S(Prefabs.Cannoneer, SpawnBehaviour.AfterFullDelay, SpawnPos.Edge), S(m), S(m), S(m)),
            Wave(5, false, S(Prefabs.Cannoneer, SpawnBehaviour.AfterHalfDelay, SpawnPos.Edge),
                S(Prefabs.Cannoneer, SpawnBehaviour.TogetherWithLast, SpawnPos.OppositeFromLast), S(m), S(m), S(m), S(m, SpawnBehaviour.AfterHalfDelay, SpawnPos.NearPlayer)),
            Wave(5, false, S(m), S(m), S(Prefabs.Gorilla, SpawnBehaviour.WhenOneEnemyLeft, SpawnPos.Centre), S(m), S(m)),
            Wave(6, false, S(Prefabs.Shaman, SpawnBehaviour.AfterHalfDelay, SpawnPos.Ring), S(m), S(m),
                S(Prefabs.Cannoneer, SpawnBehaviour.AfterFullDelay, SpawnPos.Edge), S(m), S(m, SpawnBehaviour.TogetherWithLast, SpawnPos.Perpendicular)),
            Wave(6, false, S(Prefabs.Rogue, SpawnBehaviour.AfterHalfDelay, SpawnPos.Edge), S(m), S(m), S(m), S(Prefabs.Rogue), S(m)),
            Wave(6, false, S(Prefabs.PineappleCannoneer, SpawnBehaviour.AfterHalfDelay, SpawnPos.Edge), S(m), S(m), S(m),
                S(m, SpawnBehaviour.AfterHalfDelay, SpawnPos.PileInCentre), S(m, SpawnBehaviour.Simultaneous, SpawnPos.PileInCentre)),
            Wave(7, false, S(Prefabs.Gorilla, SpawnBehaviour.AfterHalfDelay, SpawnPos.Centre), S(m), S(m), S(m), S(Prefabs.Cannoneer), S(m)),
            Wave(7, false, S(Prefabs.ShamanRafted, SpawnBehaviour.AfterHalfDelay, SpawnPos.OutsideOfArena), S(m), S(m), S(Prefabs.Shaman), S(m), S(m)),
            Wave(8, false, S(Prefabs.ElderShaman, SpawnBehaviour.WhenNoEnemiesLeft, SpawnPos.Centre), S(m), S(Prefabs.Gorilla), S(m), S(Prefabs.Rogue), S(m)),
            Wave(8, false, S(Prefabs.ElitePineappleCannoneer, SpawnBehaviour.AfterHalfDelay, SpawnPos.Edge), S(m), S(m), S(Prefabs.Cannoneer), S(m), S(m), S(m)),
            Wave(9, false, S(Prefabs.Gorilla, SpawnBehaviour.AfterHalfDelay, SpawnPos.Ring), S(Prefabs.Gorilla, SpawnBehaviour.TogetherWithLast, SpawnPos.OppositeFromLast),
                S(Prefabs.Rogue), S(m), S(m), S(m), S(m)),
            Wave(10, false, S(Prefabs.Shaman, SpawnBehaviour.AfterHalfDelay, SpawnPos.Ring), S(Prefabs.PineappleCannoneer), S(Prefabs.Gorilla),
                S(m), S(m), S(Prefabs.Rogue), S(m), S(m)),
            Wave(12, false, S(Prefabs.ElderShaman, SpawnBehaviour.AfterHalfDelay, SpawnPos.Centre), S(Prefabs.ElitePineappleCannoneer), S(Prefabs.Gorilla),
                S(m), S(m), S(Prefabs.Rogue), S(m), S(m), S(m)),
            Wave(12, false, S(Prefabs.KingGorilla, SpawnBehaviour.WhenNoEnemiesLeft, SpawnPos.Centre), S(m), S(m), S(m)),
        };
    }

    private static EnemyWave Wave(int maxTotalSpawnValue, bool startHere, params EnemySpawn[] spawns)
    {
        return new EnemyWave { maxTotalSpawnValue = maxTotalSpawnValue, startHere = startHere, enemySpawns = spawns };
    }

    private static EnemySpawn S(Enemy prefab, SpawnBehaviour behaviour = SpawnBehaviour.AfterFullDelay, SpawnPos pos = SpawnPos.Random)
    {
        return new EnemySpawn { enemyPrefab = prefab, spawnBehaviour = behaviour, spawnPos = pos };
    }

    #endregion
}
