/*
 * Creates the menu scene's objects in code. Create builds the cross-scene managers only when no
 * live GameManager exists, marking each root DontDestroyOnLoad, and always rebuilds the per-scene
 * menu. BuildMenu makes one MenuOverlay per PanelNames entry through Panel and gives the array to
 * MainUIController. Each panel helper wires its buttons to the controller's forward and back calls
 * using the shared index constants, so a panel's back target, the buttons that open it and its
 * slot in the array all use the same numbering. Settings rows read PlayerPrefs and push values
 * into GlobalSettingsManager when clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtectedSaveFiles;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Builds "MenuScene" as the scene file would: on the first build the objects that live across
/// scenes (GameManager and its children, GlobalHighscoreManager, PlayerConfigManager with the
/// PlayerInputManager, MySceneManager, ScoreModLibrary), then the menu: EventSystem, clouds,
/// ProfileManager and the canvas with MainUIController and its panels.
/// </summary>
public static class MenuScene
{
    /// <summary>
    /// MainUIController.panels by index (7 and 9 are fixed by MainUIController's update check).
    /// </summary>
    public static readonly string[] PanelNames =
    {
        "main", "play", "lobby", "empty", "highscores", "settings", "how to play", "update check", "save data", "update notice"
    };

    /// <summary>
    /// These are indices into PanelNames and MainUIController.panels, so they must follow
    /// PanelNames' order. BuildMenu sizes the panel array from PanelNames.Length and stores each
    /// built panel at these positions.
    /// </summary>
    public const int Main = 0, Play = 1, Lobby = 2, Empty = 3, Highscores = 4, Settings = 5, HowToPlay = 6,
        UpdateCheck = 7, SaveData = 8, UpdateNotice = 9;

    /// <summary>
    /// GameManager.buildVersion (VERSION.SUB_VERSION.DATE.BUILDNO).
    /// </summary>
    public static string BuildVersion = "1.0.0.0";

    /// <summary>
    /// UIDs run from 0 to count minus one. The PlayerConfigManager arrays hold one entry per UID in
    /// that order, so an array index equals its UID.
    /// </summary>
    public const int MonkeyCount = 8;
    /// <summary>
    /// Must stay above every UID in AchievementHats and ProgressHats, whose highest is 57. A higher
    /// listed UID would never get a HatSprite.
    /// </summary>
    public const int HatCount = 58;

    /// <summary>
    /// Hat UIDs the code unlocks or progresses (achievements); every other hat is unlocked by default.
    /// </summary>
    private static readonly int[] AchievementHats =
    {
        4, 8, 14, 15, 16, 17, 20, 24, 25, 27, 28, 29, 30, 31, 34, 36, 39, 40, 41, 42, 43, 44, 45, 47, 48, 49,
        50, 51, 52, 53, 54, 55, 56, 57
    };

    /// <summary>
    /// Every UID here is also in AchievementHats, so these hats start locked and also need 10
    /// progress points (see HatSprite).
    /// </summary>
    private static readonly int[] ProgressHats = { 27, 28, 47, 54, 57 };

    /// <summary>
    /// Given unchanged to ProfileManager.cheatCodes in BuildMenu.
    /// </summary>
    private static readonly string[] CheatCodes =
    {
        "ANANAS", "PINA", "PINYA", "ANANA", "UNDEAD", "ZOMBIE", "GHOST", "LICH", "LEAD", "IRON", "STEEL", "METAL",
        "GOOFY", "HYUCK", "GORSH", "GEEF"
    };

    /// <summary>
    /// CSV text for ProfileManager.censorListCSV: each word is in double quotes, and entries are
    /// separated by a comma and a newline.
    /// </summary>
    private const string CensorListCSV = "\"DAMN\",\n\"CRAP\",\n\"POOP\",\n\"BUTT\"";

    public static void Create()
    {
        // Unity's bool conversion treats a null or destroyed GameManager.instance as false. The
        // persistent objects are therefore built only when no live GameManager exists; on later
        // loads the DontDestroyOnLoad copies from the first build are reused, and building them
        // again would duplicate them.
        if (!GameManager.instance)
            BuildPersistent();

        // None of the menu objects are kept across loads, so they are built on every call.
        BuildMenu();
    }

    // ---------------------------------------------------------------------------------------------
    // Objects kept across scenes

    private static void BuildPersistent()
    {
        // Root for music, settings, SFX and local highscores. They survive scene loads because the
        // single DontDestroyOnLoad call below is made on this root.
        var gmObject = Build.Object("GameManager");
        var gm = gmObject.AddComponent<GameManager>();
        gm.buildVersion = BuildVersion;
        gm.buildType = BuildType.Full;
        gm.permittedVersusGamesInDemo = 3;
        // With no Game.Server, buildVersionURL is left unset. The same check guards the global
        // highscore URL below.
        if (Game.Server != null)
            gm.buildVersionURL = Game.Server + "/build-no.txt";

        var musicObject = Build.Object("MusicPlayer", gmObject);
        // The intro plays first; MusicPlayer loops its loopable (custom.ogg if found) once it ends.
        var musicSource = musicObject.AddComponent<AudioSource>();
        musicSource.clip = Build.Clip("music-intro");
        // Gives the intro a 2 s length, which sets when the loop described above begins.
        musicSource.clip.length = 2f;
        musicSource.playOnAwake = true;
        var musicPlayer = musicObject.AddComponent<MusicPlayer>();
        musicPlayer.loopable = Build.Clip("music-loop");
        musicPlayer.rhythmSfxPlayer = Build.Sfx("RhythmSfx", musicObject);
        // Range(1, 4) yields 1 to 4, so the clips are coin-1 to coin-4.
        musicPlayer.coinSounds = Enumerable.Range(1, 4).Select(i => Build.Clip("coin-" + i)).ToArray();
        musicPlayer.timingReactionWindowRatio = 0.15f;
        // At 182 bpm one beat lasts 60 / 182 ≈ 0.33 s.
        musicPlayer.bpm = 182;

        Build.Object<GlobalSettingsManager>("GlobalSettingsManager", gmObject);

        var sfxPlayer = Build.Sfx<GlobalSfxPlayer>("GlobalSfxPlayer", gmObject);
        sfxPlayer.mixer = new AudioMixer();
        // Makes one SoundEffect per GlobalSfxPlayer.SFX value, each with a single clip named after
        // its enum member, so a new member automatically gets an entry.
        sfxPlayer.sounds = Enum.GetValues(typeof(GlobalSfxPlayer.SFX)).Cast<GlobalSfxPlayer.SFX>()
            .Select(sfx => new SoundEffect { sfxEnum = sfx, clips = new[] { Build.Clip(sfx.ToString()) } }).ToArray();

        Build.Object<LocalHighscoreManager>("LocalHighscoreManager", gmObject).maxEntriesPerBoard = 10;
        // Called after every child has been added; DontDestroyOnLoad on the root carries the whole
        // hierarchy with it.
        UnityEngine.Object.DontDestroyOnLoad(gmObject);

        // This is a root object separate from GameManager, so it needs its own DontDestroyOnLoad
        // call.
        var ghm = Build.Object("GlobalHighscoreManager").AddComponent<GlobalHighscoreManager>();
        ghm.maxEntriesPerBoard = 10;
        if (Game.Server != null)
            ghm.webURL = Game.Server + "/";
        UnityEngine.Object.DontDestroyOnLoad(ghm.gameObject);

        var pcmObject = Build.Object("PlayerConfigManager");
        BuildPlayerInputManager(pcmObject);
        var pcm = pcmObject.AddComponent<PlayerConfigManager>();
        // Select passes each index 0 to 7 as the UID, so sprites[i].UID is i.
        pcm.sprites = Enumerable.Range(0, MonkeyCount).Select(MonkeySprite).ToArray();
        // Builds 58 entries with UID equal to index; HatSprite decides from the two UID lists
        // whether each hat is locked.
        pcm.hatSprites = Enumerable.Range(0, HatCount).Select(HatSprite).ToArray();
        pcm.unknownHatSprite = Build.Sprite("hat-unknown");
        UnityEngine.Object.DontDestroyOnLoad(pcmObject);

        var msm = Build.Object("MySceneManager").AddComponent<MySceneManager>();
        UnityEngine.Object.DontDestroyOnLoad(msm.gameObject);

        var library = Build.Object("ScoreModLibrary").AddComponent<ScoreModLibrary>();
        // Every ModType value gets an icon sprite named after the enum member.
        foreach (ScoreModLibrary.ModType type in Enum.GetValues<ScoreModLibrary.ModType>())
            library.FetchModData(type).icon = Build.Sprite(type.ToString());
        UnityEngine.Object.DontDestroyOnLoad(library.gameObject);
    }

    /// <summary>
    /// The PlayerInputManager beside PlayerConfigManager (which gets OnPlayerJoined/OnPlayerLeft as
    /// messages); its player prefab is a bare PlayerInput with the game's input actions.
    /// </summary>
    private static void BuildPlayerInputManager(GameObject pcmObject)
    {
        var playerPrefab = StandIn.Prefab("PlayerInput");
        // Each new InputActions parses its own asset, so the prefab's PlayerInput gets an action
        // asset of its own.
        playerPrefab.AddComponent<PlayerInput>().actions = new InputActions().asset;
        pcmObject.AddComponent<PlayerInputManager>().playerPrefab = playerPrefab;
    }

    private static PlayerSprite MonkeySprite(int uid)
    {
        // Each of the seven sprites loads "monkey-<uid>-<mood>"; for example, UID 3's neutral face
        // is "monkey-3-neutral".
        string name = "monkey-" + uid;
        return new PlayerSprite
        {
            UID = uid,
            spriteNeutral = Build.Sprite(name + "-neutral"),
            spriteSmiling = Build.Sprite(name + "-smiling"),
            spriteGrinning = Build.Sprite(name + "-grinning"),
            spriteShocked = Build.Sprite(name + "-shocked"),
            spriteWhenKOd = Build.Sprite(name + "-kod"),
            spriteScreech = Build.Sprite(name + "-screech"),
            spriteSurprised = Build.Sprite(name + "-surprised"),
        };
    }

    private static HatSprite HatSprite(int uid)
    {
        // Examples: UID 27 is in both lists, so it is locked with text "Achievement 27" and needs
        // 10 points. UID 4 is in AchievementHats only, so it is locked and needs 0 points. UID 5
        // is in neither list, so it is unlocked with empty text and 0 points.
        bool isAchievement = AchievementHats.Contains(uid);
        return new HatSprite
        {
            UID = uid,
            sprite = Build.Sprite("hat-" + uid),
            unlockedByDefault = !isAchievement,
            unlockText = isAchievement ? "Achievement " + uid : "",
            progressPointsRequired = ProgressHats.Contains(uid) ? 10 : 0,
        };
    }

    // ---------------------------------------------------------------------------------------------
    // The menu

    private static void BuildMenu()
    {
        // Built before the panels because BuildMainPanel sets
        // ui.eventSystem.firstSelectedGameObject, and ui.eventSystem is assigned from this object.
        var eventSystem = Build.Object("EventSystem").AddComponent<EventSystem>();

        BuildClouds();

        var profileManager = Build.Object("ProfileManager").AddComponent<ProfileManager>();
        // An empty array, so no profiles are built in.
        profileManager.defaultProfiles = new PlayerProfileDataBundle.PlayerProfile[0];
        profileManager.censorListCSV = CensorListCSV;
        profileManager.cheatCodes = CheatCodes;

        var canvas = Build.Object("Canvas");
        Build.Text("BuildID", canvas, "").gameObject.AddComponent<BuildIDLabel>();

        var ui = canvas.AddComponent<MainUIController>();
        ui.eventSystem = eventSystem;
        ui.emptyOverlayIndex = Empty;
        ui.pauseGameWhenOpened = false;

        // Sized from PanelNames so every index constant has a slot. Any slot no helper fills stays
        // null.
        var panels = new MenuOverlay[PanelNames.Length];
        panels[Main] = BuildMainPanel(canvas, ui);
        panels[Play] = BuildPlayPanel(canvas, ui);
        panels[Lobby] = BuildLobbyPanel(canvas, ui);
        // The Empty panel is a bare MenuOverlay with no content and a back index of -1.
        panels[Empty] = Panel<MenuOverlay>(canvas, Empty, -1);
        panels[Highscores] = BuildHighscorePanel(canvas, ui);
        panels[Settings] = BuildSettingsPanel(canvas, ui);
        panels[HowToPlay] = BuildHowToPlayPanel(canvas, ui);
        panels[UpdateCheck] = BuildUpdateCheckPanel(canvas, ui);
        panels[SaveData] = BuildSaveDataPanel(canvas, ui);
        panels[UpdateNotice] = BuildUpdateNoticePanel(canvas, ui);
        // Assigned only after every panel has been built.
        ui.panels = panels;
    }

    private static void BuildClouds()
    {
        // The prefab carries a SpriteRenderer beside the Cloud, and the generator gets the Cloud
        // component as its prefab reference.
        var cloudPrefab = StandIn.Prefab("Cloud");
        cloudPrefab.AddComponent<SpriteRenderer>();
        var cloud = cloudPrefab.AddComponent<Cloud>();

        var generator = Build.Object("Clouds").AddComponent<CloudGenerator>();
        generator.cloudPrefab = cloud;
        generator.sprites = Enumerable.Range(1, 3).Select(i => Build.Sprite("cloud-" + i)).ToArray();
        // New clouds spawn after a delay between 1 s and 3 s.
        generator.minSpawnDelay = 1f;
        generator.maxSpawnDelay = 3f;
    }

    /// <summary>
    /// An inactive panel: Animator whose disappear states end in Anim_SetInactive, then the
    /// MenuOverlay (or subclass). The slides last longer than the game's 0.25 s EventSystem
    /// refresh, which may run on the panel that slides out.
    /// </summary>
    private static T Panel<T>(GameObject canvas, int index, int indexOnBack) where T : MenuOverlay
    {
        // Names the object after its index and PanelNames entry; index 4 gives "Panel 4
        // (highscores)". The false argument creates it inactive.
        var go = Build.Object("Panel " + index + " (" + PanelNames[index] + ")", canvas, false);
        var animator = go.AddComponent<Animator>();
        animator.AddState("overlay-appear", 0.3f);
        animator.AddState("overlay-appear-backwards", 0.3f);
        // The event at 0.3 s, the end of the 0.3 s state, calls Anim_SetInactive, so the panel is
        // deactivated only after it has finished sliding out.
        animator.AddState("overlay-disappear", 0.3f, null, (0.3f, "Anim_SetInactive"));
        animator.AddState("overlay-disappear-backwards", 0.3f, null, (0.3f, "Anim_SetInactive"));
        var overlay = go.AddComponent<T>();
        overlay.animator = animator;
        // Back target index. The main, empty and update-check panels pass -1; the others pass the
        // panel they return to (Lobby passes Play).
        overlay.overlayIndexOnBack = indexOnBack;
        overlay.delayBetweenButtonDrops = 0.01f;
        return overlay;
    }

    private static MenuOverlay BuildMainPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<MenuOverlay>(canvas, Main, -1);
        var go = panel.gameObject;
        // PLAY becomes the EventSystem's first selected object, so keyboard and gamepad navigation
        // starts on it.
        ui.eventSystem.firstSelectedGameObject = Build.MenuButton("PLAY", go, () => ui.GoForwardToPanel(Play)).gameObject;
        Build.MenuButton("HIGHSCORES", go, () => ui.GoForwardToPanel(Highscores));
        Build.MenuButton("SETTINGS", go, () => ui.GoForwardToPanel(Settings));
        Build.MenuButton("HOW TO PLAY", go, () => ui.GoForwardToPanel(HowToPlay));
        Build.MenuButton("QUIT", go, ui.QuitGame);
        // The label is built hidden (last argument false).
        ui.updateAvailableLabel = Build.Text("UpdateAvailable", go, "Update available!", false);
        return panel;
    }

    private static MenuOverlay BuildPlayPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<PlayMenuOverlay>(canvas, Play, Main);
        var go = panel.gameObject;
        Build.MenuButton("HOW TO PLAY", go, () => ui.GoForwardToPanel(HowToPlay));
        // NORMAL and VERSUS are GameModeButtons so they can swap the info texts below. Each sets
        // the game mode before moving forward, so the mode is in place when the lobby opens.
        var normal = Build.MenuButton<GameModeButton>("NORMAL", go, () =>
        {
            ui.SetGameModeToArcade();
            ui.GoForwardToPanel(Lobby);
        });
        var versus = Build.MenuButton<GameModeButton>("VERSUS", go, () =>
        {
            ui.SetGameModeToVersus();
            ui.GoForwardToPanel(Lobby);
        });
        Build.MenuButton("BACK", go, () => ui.GoBackToPanel(Main));

        // Both info texts start hidden. Below, each button is given its own text to show and the
        // other's to hide, so only one is visible at a time.
        var normalInfo = Build.Text("NormalInfo", go, "Team up with up to 4 players against waves of enemies.", false).gameObject.AddComponent<RectTransform>();
        var versusInfo = Build.Text("VersusInfo", go, "2 to 4 players knock each other out of the arena.", false).gameObject.AddComponent<RectTransform>();
        normal.txToShow = normalInfo;
        normal.txToHide = new[] { versusInfo };
        versus.txToShow = versusInfo;
        versus.txToHide = new[] { normalInfo };
        return panel;
    }

    // ---------------------------------------------------------------------------------------------
    // Lobby

    private static MenuOverlay BuildLobbyPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<LobbyOverlay>(canvas, Lobby, Play);
        var go = panel.gameObject;
        // Starts as "NORMAL", matching the default text of the first mode button.
        ui.gameModeLabel = Build.Text("GameMode", go, "NORMAL");

        var assigner = Build.Object<PlayerConfigWindowAssigner>("PlayerConfigWindows", go);
        // Builds four config windows, one per player slot, with configIndex 0 to 3.
        for (int i = 0; i < 4; i++)
            BuildConfigWindow(assigner.gameObject, i);

        var countdownObject = Build.Object("LobbyCountdown", go);
        var countdownLabel = Build.Text("Count", countdownObject, "3", false);
        var visibility = countdownObject.AddComponent<AnimatedVisibility>();
        visibility.target = countdownLabel.gameObject;
        var animator = countdownObject.AddComponent<Animator>();
        // countdown-hidden calls Anim_Hide at 0 s. countdown-running calls Anim_Show at 0 s and
        // Anim_OnSecondPassed at 1, 2 and 3 s over 3.5 s, while the label starts at "3".
        animator.AddState("countdown-hidden", 0.1f, null, (0f, "Anim_Hide"));
        animator.AddState("countdown-running", 3.5f, null,
            (0f, "Anim_Show"), (1f, "Anim_OnSecondPassed"), (2f, "Anim_OnSecondPassed"), (3f, "Anim_OnSecondPassed"));
        countdownObject.AddComponent<LobbyCountdown>().countdownLabel = countdownLabel;

        var howToPlay = Build.Object<HowToPlayAutoScroller>("HowToPlay", go);
        // Pages are named Page 1 to Page 4, and only the first (i == 0) starts active.
        howToPlay.pages = HowToPlayPages.Select((text, i) => Build.Text("Page " + (i + 1), howToPlay.gameObject, text, i == 0).gameObject).ToArray();
        return panel;
    }

    /// <summary>
    /// Pairs of a PlayerConfigWindow member name and its prompt text, read two at a time by
    /// BuildConfigWindow, so the array length must stay even.
    /// </summary>
    private static readonly string[] PromptLabels =
    {
        "promptCustomize", "CUSTOMIZE",
        "promptChangeName", "CHANGE NAME",
        "promptJoin", "PRESS A BUTTON TO JOIN",
        "promptReady", "READY",
        "promptConfirm", "CONFIRM",
        "promptLeave", "LEAVE",
        "promptCancel", "CANCEL",
        "promptToMainMenu", "BACK TO MENU",
        "promptNewProfile", "NEW PROFILE",
        "promptPreviousProfile", "PREVIOUS PROFILE",
        "promptNextProfile", "NEXT PROFILE",
        "promptDeleteProfile", "DELETE PROFILE",
        "promptConfirmDeleteText", "DELETE THIS PROFILE?",
        "promptConfirmDelete", "DELETE",
    };

    private static void BuildConfigWindow(GameObject parent, int index)
    {
        // Index 0 gives "Player 1" with header "P1".
        var go = Build.Object("Player " + (index + 1), parent);
        var window = go.AddComponent<PlayerConfigWindow>();
        window.configIndex = index;
        Build.Text("Header", go, "P" + (index + 1));

        var preview = Build.Object("Appearance", go);
        var previewAnimator = preview.AddComponent<Animator>();
        previewAnimator.AddState("idle", 0f);
        // jiggle lasts 0.3 s and then returns to idle; the "jiggle" trigger starts it.
        previewAnimator.AddState("jiggle", 0.3f, "idle");
        previewAnimator.AddTrigger("jiggle", "jiggle");
        window.playerAppearanceBackground = Build.Image("Background", preview, false);
        window.playerIcon = Build.Image("Monkey", preview, false);
        window.hatIcon = Build.Image("Hat", preview, false);
        window.drumAudioSource = Build.Sfx("Drum", go);
        window.monkeySfxPlayer = Prefabs.MonkeySfx(go);

        var bannerObject = Build.Object("ProfileBanner", go);
        var banner = bannerObject.AddComponent<PlayerProfileSelectionBanner>();
        banner.lbImage = Build.Image("LB", bannerObject);
        banner.leftArrowButton = Build.Button("<", bannerObject, window.ToPreviousProfile);
        banner.profileNameLabel = Build.Text("ProfileName", bannerObject, "...");
        banner.nameEditor = BuildNameEditor(bannerObject);
        banner.rightArrowButton = Build.Button(">", bannerObject, window.ToNextProfile);
        banner.rbImage = Build.Image("RB", bannerObject);
        // Both arrows start non-interactable.
        banner.leftArrowButton.interactable = false;
        banner.rightArrowButton.interactable = false;
        banner.enabledColour = Color.white;
        banner.disabledColour = Color.clear;
        banner.defaultNameColour = Color.white;
        banner.cheatNameColour = Color.white;
        banner.newProfileColour = Color.white;

        var prompts = Build.Object("Prompts", go);
        // Steps by two: entry i is the window member name and entry i + 1 the prompt text.
        // Build.Set receives the prompt built under Prompts; for example, "promptJoin" gets "PRESS
        // A BUTTON TO JOIN".
        for (int i = 0; i < PromptLabels.Length; i += 2)
            Build.Set(window, PromptLabels[i], Build.Prompt(PromptLabels[i + 1], prompts));
    }

    /// <summary>
    /// Gives six letter slots: Range(1, NameLength) makes Letter 1 to Letter 6, each starting as
    /// "_".
    /// </summary>
    public const int NameLength = 6;

    /// <summary>
    /// The new-profile name editor: one letter label per slot.
    /// </summary>
    private static ProfileNameEditor BuildNameEditor(GameObject banner)
    {
        var go = Build.Object("NameEditor", banner);
        var editor = go.AddComponent<ProfileNameEditor>();
        editor.letterLabels = Enumerable.Range(1, NameLength).Select(i => Build.Text("Letter " + i, go, "_")).ToArray();
        editor.selectedLetterColour = Color.white;
        editor.defaultLetterColour = Color.white;
        return editor;
    }

    /// <summary>
    /// Shared by the lobby auto-scroller and the How To Play panel, so both show the same four
    /// pages.
    /// </summary>
    private static readonly string[] HowToPlayPages =
    {
        "Knock enemies out of the arena to score points.",
        "Shoot bananas or punching gloves, and swap between them at any time.",
        "Tackle by running into enemies at speed.",
        "Knocked out? Your teammates collect berries to bring you back.",
    };

    // ---------------------------------------------------------------------------------------------
    // Highscores

    private static readonly string[] BoardNames =
    {
        "LOCAL 1P", "LOCAL 2P", "LOCAL 3P", "LOCAL 4P", "GLOBAL 1P", "GLOBAL 2P", "GLOBAL 3P", "GLOBAL 4P"
    };

    private static MenuOverlay BuildHighscorePanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<HighscoreOverlay>(canvas, Highscores, Main);
        var go = panel.gameObject;

        var tabber = Build.Object<WindowTabber>("Tabs", go);
        // Each tab is a button, and its first TMP_Text child (inactive ones included) becomes the
        // tab label. The lambda captures Select's index, so tab i selects board i.
        tabber.tabLabels = BoardNames.Select((name, i) =>
            Build.Button(name, tabber.gameObject, () => tabber.SelectTab(i)).GetComponentsInChildren<TMP_Text>(true)[0]).ToArray();
        tabber.selectedTabColour = Color.white;
        tabber.defaultTabColour = Color.clear;

        // The window is what gets selected, so moves reach the controller (tabs, back button) and
        // cancel reaches MenuBackHandler.
        var windowObject = Build.Object("Window", go);
        panel.firstSelectedItem = windowObject.AddComponent<Selectable>();
        var controller = windowObject.AddComponent<HighscoreOverlayController>();
        controller.windowTabber = tabber;
        windowObject.AddComponent<MenuBackHandler>();
        var scrollRect = windowObject.AddComponent<ScrollRect>();
        var content = Build.Rect("Content", windowObject);
        scrollRect.content = content;
        controller.scrollRect = scrollRect;
        controller.contentPanel = content;

        // Board index maps to board % 4 + 1 players, with boards 4 and up global. Board 5, for
        // example, is "GLOBAL 2P": 2 players, global. Each board gets 10 entries, matching
        // maxEntriesPerBoard.
        for (int board = 0; board < BoardNames.Length; board++)
        {
            var view = Build.Object<LeaderboardView>(BoardNames[board], content.gameObject);
            view.amtOfPlayers = board % 4 + 1;
            view.isGlobal = board >= 4;
            Build.Text("Title", view.gameObject, BoardNames[board]);
            for (int rank = 1; rank <= 10; rank++)
                BuildEntryItem(view.gameObject, rank);
        }

        // BACK is given to the controller both as a button and as an input prompt.
        controller.backButton = Build.MenuButton("BACK", go, () => ui.GoBackToPanel(Main)).GetComponent<Button>();
        controller.promptInput_Back = Build.Prompt("BACK", go);
        return panel;
    }

    private static void BuildEntryItem(GameObject view, int rank)
    {
        var go = Build.Object("Entry " + rank, view);
        var item = go.AddComponent<HighscoreEntryItem>();
        item.placeholderSprite = Build.Sprite("placeholder");
        // Ranks read "#1" to "#10". Names start as "---" and scores as empty text.
        item.rankLabel = Build.Text("Rank", go, "#" + rank);
        item.monkeySpriteImage = Build.Image("Monkey", go);
        item.hatSpriteImage = Build.Image("Hat", go);
        item.nameLabel = Build.Text("Names", go, "---");
        item.scoreLabel = Build.Text("Score", go, "");
    }

    // ---------------------------------------------------------------------------------------------
    // Settings and save data

    private static MenuOverlay BuildSettingsPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<MenuOverlay>(canvas, Settings, Main);
        var go = panel.gameObject;
        // One list shared by every row on this panel, so a click on any row re-applies all stored
        // settings, including rows added after it.
        var stored = new List<Action<GlobalSettingsManager>>();
        // The int before the lambda is the PlayerPrefs default: screenshake defaults to on, and
        // intensity to level 1 of 3 (0 to 2).
        Toggle(go, stored, "SCREENSHAKE", "enableScreenshake", 1, (g, on) => g.SetEnableScreenshake(on));
        Choice(go, stored, "SCREENSHAKE INTENSITY", "screenshakeIntensity", 1, 3, (g, level) => g.SetScreenshakeIntensity(level));
        Toggle(go, stored, "PLAYER NAMES", "showPlayerNames", 1, (g, on) => g.SetShowPlayerNames(on));
        Toggle(go, stored, "AIM INDICATORS", "showAimIndicators", 1, (g, on) => g.SetShowAimIndicators(on));
        Toggle(go, stored, "INVERSE AIM", "inverseAimDir", 0, (g, on) => g.SetInverseAimDir(on));
        Toggle(go, stored, "CAMERA FOLLOWS P1", "cameraFollowsP1", 0, (g, on) => g.SetCameraFollowsP1(on));
        Toggle(go, stored, "SPEEDRUN TIMER", "enableSpeedrunTimer", 0, (g, on) => g.SetEnableSpeedrunTimer(on));
        Volume(go, stored, "MUSIC VOLUME", "musicVolume", (g, v) => g.SetMusicVolume(v));
        Volume(go, stored, "SFX VOLUME", "sfxVolume", (g, v) => g.SetSfxVolume(v));
        Volume(go, stored, "SCREECH VOLUME", "screechVolume", (g, v) => g.SetScreechVolume(v));
        Toggle(go, stored, "MUTE", "isEverythingMuted", 0, (g, on) => g.SetMuteEverything(on));
        // SAVE DATA opens panel 8, whose back index is Settings, so backing out returns here.
        Build.MenuButton("SAVE DATA", go, () => ui.GoForwardToPanel(SaveData));
        Build.MenuButton("BACK", go, () => ui.GoBackToPanel(Main));
        return panel;
    }

    /// <summary>
    /// A settings row: the button, then the value text. A click first hands every stored setting to
    /// GlobalSettingsManager (as the settings UI does when it loads; each row adds its own to stored),
    /// then the changed one, then saves.
    /// </summary>
    private static void Row(GameObject panel, List<Action<GlobalSettingsManager>> stored, string label, Func<string> display,
        Action<GlobalSettingsManager> applyStored, Action<GlobalSettingsManager> change)
    {
        // The applier is added before the button exists. The click lambda reads the shared list
        // when it runs, so it sees every row.
        stored.Add(applyStored);
        var row = Build.Object(label, panel);
        // Declared before the button so the click lambda can capture it. It is assigned just
        // after, before any click can happen.
        TMP_Text value = null;
        Build.MenuButton(label, row, () =>
        {
            var g = GlobalSettingsManager.instance;
            // Every stored value is pushed first, then only this row's change, then the settings
            // are saved.
            foreach (var apply in stored)
                apply(g);
            change(g);
            g.SaveSettings();
            // display() reads PlayerPrefs again, so the label shows what is stored after
            // SaveSettings.
            value.text = display();
        });
        value = Build.Text("Value", row, display());
    }

    private static void Toggle(GameObject panel, List<Action<GlobalSettingsManager>> stored, string label, string key, int defaultValue,
        Action<GlobalSettingsManager, bool> set)
    {
        // A missing key reads as defaultValue, and any non-zero value counts as on.
        Func<bool> on = () => PlayerPrefs.GetInt(key, defaultValue) != 0;
        // applyStored passes the current value and change passes its negation, so each click flips
        // the stored value.
        Row(panel, stored, label, () => on() ? "ON" : "OFF", g => set(g, on()), g => set(g, !on()));
    }

    private static void Choice(GameObject panel, List<Action<GlobalSettingsManager>> stored, string label, string key, int defaultValue,
        int count, Action<GlobalSettingsManager, int> set)
    {
        Func<int> level = () => PlayerPrefs.GetInt(key, defaultValue);
        // Each click steps to the next level and wraps; with count 3, level 2 becomes (2 + 1) % 3
        // = 0.
        Row(panel, stored, label, () => level().ToString(), g => set(g, level()), g => set(g, (level() + 1) % count));
    }

    /// <summary>
    /// Volume steps 100, 75, 50, 25, 0 %, then back to 100 %.
    /// </summary>
    private static void Volume(GameObject panel, List<Action<GlobalSettingsManager>> stored, string label, string key,
        Action<GlobalSettingsManager, float> set)
    {
        // A missing key reads as 1, shown as "100%".
        Func<float> volume = () => PlayerPrefs.GetFloat(key, 1f);
        Row(panel, stored, label, () => (int)Math.Round(volume() * 100) + "%", g => set(g, volume()), g =>
        {
            // Examples: 1 becomes 0.75; 0.25 becomes 0, with Max clamping a tiny negative rounding
            // result to 0; 0 gives -0.25, below -0.01, so it wraps to 1.
            float lower = volume() - 0.25f;
            set(g, lower < -0.01f ? 1f : Math.Max(lower, 0f));
        });
    }

    private static MenuOverlay BuildSaveDataPanel(GameObject canvas, MainUIController ui)
    {
        // Back goes to Settings, the only panel that opens this one.
        var panel = Panel<MenuOverlay>(canvas, SaveData, Settings);
        var go = panel.gameObject;
        Build.MenuButton("DELETE ALL PROFILES", go, ui.DeleteAllProfiles);
        Build.MenuButton("RESET SAVE DATA", go, ui.ResetSaveData);
        Build.MenuButton("BACK", go, () => ui.GoBackToPanel(Settings));
        return panel;
    }

    // ---------------------------------------------------------------------------------------------
    // How to play, update check and notice

    private static MenuOverlay BuildHowToPlayPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<MenuOverlay>(canvas, HowToPlay, Main);
        var go = panel.gameObject;
        for (int i = 0; i < HowToPlayPages.Length; i++)
            Build.Text("Page " + (i + 1), go, HowToPlayPages[i]);
        // Uses ReturnToPreviousPanel rather than a fixed index because both the main and play
        // panels open this panel.
        Build.MenuButton("BACK", go, ui.ReturnToPreviousPanel);
        return panel;
    }

    private static MenuOverlay BuildUpdateCheckPanel(GameObject canvas, MainUIController ui)
    {
        // Back index -1, and its only content is the status label given to the controller.
        var panel = Panel<MenuOverlay>(canvas, UpdateCheck, -1);
        ui.fetchingBuildVersionLabel = Build.Text("Status", panel.gameObject, "Checking for updates");
        return panel;
    }

    private static MenuOverlay BuildUpdateNoticePanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<MenuOverlay>(canvas, UpdateNotice, Main);
        var go = panel.gameObject;
        // The description starts empty.
        ui.updateDescriptionLabel = Build.Text("Description", go, "");
        Build.MenuButton("OK", go, () => ui.GoBackToPanel(Main));
        return panel;
    }
}

/// <summary>
/// Stands for the animation curves that show and hide a child (the countdown number): the
/// animator's events call Anim_Show / Anim_Hide.
/// </summary>
public class AnimatedVisibility : MonoBehaviour
{
    /// <summary>
    /// Animation events call methods on components of the Animator's own GameObject, so this must
    /// sit beside the countdown Animator; it switches target, a child, rather than itself.
    /// </summary>
    public GameObject target;

    private void Anim_Show()
    {
        target.SetActive(true);
    }

    private void Anim_Hide()
    {
        target.SetActive(false);
    }
}
