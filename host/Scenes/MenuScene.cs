using System;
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

    public const int Main = 0, Play = 1, Lobby = 2, Empty = 3, Highscores = 4, Settings = 5, HowToPlay = 6,
        UpdateCheck = 7, SaveData = 8, UpdateNotice = 9;

    /// <summary>
    /// GameManager.buildVersion (VERSION.SUB_VERSION.DATE.BUILDNO).
    /// </summary>
    public static string BuildVersion = "1.0.0.0";

    public const int MonkeyCount = 8;
    public const int HatCount = 58;

    /// <summary>
    /// Hat UIDs the code unlocks or progresses (achievements); every other hat is unlocked by default.
    /// </summary>
    private static readonly int[] AchievementHats =
    {
        4, 8, 14, 15, 16, 17, 20, 24, 25, 27, 28, 29, 30, 31, 34, 36, 39, 40, 41, 42, 43, 44, 45, 47, 48, 49,
        50, 51, 52, 53, 54, 55, 56, 57
    };

    private static readonly int[] ProgressHats = { 27, 28, 47, 54, 57 };

    private static readonly string[] CheatCodes =
    {
        "ANANAS", "PINA", "PINYA", "ANANA", "UNDEAD", "ZOMBIE", "GHOST", "LICH", "LEAD", "IRON", "STEEL", "METAL",
        "GOOFY", "HYUCK", "GORSH", "GEEF"
    };

    private const string CensorListCSV = "\"DAMN\",\n\"CRAP\",\n\"POOP\",\n\"BUTT\"";

    public static void Build()
    {
        if (!GameManager.instance)
            BuildPersistent();

        BuildMenu();
    }

    // ---------------------------------------------------------------------------------------------
    // Objects kept across scenes

    private static void BuildPersistent()
    {
        var gmObject = global::Build.Object("GameManager");
        var gm = gmObject.AddComponent<GameManager>();
        gm.buildVersion = BuildVersion;
        gm.buildType = BuildType.Full;
        gm.permittedVersusGamesInDemo = 3;
        if (Game.Server != null)
            gm.buildVersionURL = Game.Server + "/build-no.txt";

        var musicObject = global::Build.Object("MusicPlayer", gmObject);
        // The intro plays first; MusicPlayer loops its loopable (custom.ogg if found) once it ends.
        var musicSource = musicObject.AddComponent<AudioSource>();
        musicSource.clip = global::Build.Clip("music-intro");
        musicSource.clip.length = 2f;
        musicSource.playOnAwake = true;
        var musicPlayer = musicObject.AddComponent<MusicPlayer>();
        musicPlayer.loopable = global::Build.Clip("music-loop");
        musicPlayer.rhythmSfxPlayer = global::Build.Sfx("RhythmSfx", musicObject);
        musicPlayer.coinSounds = Enumerable.Range(1, 4).Select(i => global::Build.Clip("coin-" + i)).ToArray();
        musicPlayer.timingReactionWindowRatio = 0.15f;
        musicPlayer.bpm = 182;

        global::Build.Object<GlobalSettingsManager>("GlobalSettingsManager", gmObject);

        var sfxObject = global::Build.Object("GlobalSfxPlayer", gmObject);
        sfxObject.AddComponent<AudioSource>();
        var sfxPlayer = sfxObject.AddComponent<GlobalSfxPlayer>();
        sfxPlayer.mixer = new AudioMixer();
        sfxPlayer.sounds = Enum.GetValues(typeof(GlobalSfxPlayer.SFX)).Cast<GlobalSfxPlayer.SFX>()
            .Select(sfx => new SoundEffect { sfxEnum = sfx, clips = new[] { global::Build.Clip(sfx.ToString()) } }).ToArray();

        global::Build.Object<LocalHighscoreManager>("LocalHighscoreManager", gmObject).maxEntriesPerBoard = 10;
        UnityEngine.Object.DontDestroyOnLoad(gmObject);

        var ghm = global::Build.Object("GlobalHighscoreManager").AddComponent<GlobalHighscoreManager>();
        ghm.maxEntriesPerBoard = 10;
        if (Game.Server != null)
            ghm.webURL = Game.Server + "/";
        UnityEngine.Object.DontDestroyOnLoad(ghm.gameObject);

        var pcmObject = global::Build.Object("PlayerConfigManager");
        BuildPlayerInputManager(pcmObject);
        var pcm = pcmObject.AddComponent<PlayerConfigManager>();
        pcm.sprites = Enumerable.Range(0, MonkeyCount).Select(MonkeySprite).ToArray();
        pcm.hatSprites = Enumerable.Range(0, HatCount).Select(HatSprite).ToArray();
        pcm.unknownHatSprite = global::Build.Sprite("hat-unknown");
        UnityEngine.Object.DontDestroyOnLoad(pcmObject);

        var msm = global::Build.Object("MySceneManager").AddComponent<MySceneManager>();
        UnityEngine.Object.DontDestroyOnLoad(msm.gameObject);

        var library = global::Build.Object("ScoreModLibrary").AddComponent<ScoreModLibrary>();
        UnityEngine.Object.DontDestroyOnLoad(library.gameObject);
    }

    /// <summary>
    /// The PlayerInputManager beside PlayerConfigManager (which gets OnPlayerJoined/OnPlayerLeft as
    /// messages); its player prefab is a bare PlayerInput with the game's input actions.
    /// </summary>
    private static void BuildPlayerInputManager(GameObject pcmObject)
    {
        var playerPrefab = StandIn.Prefab("PlayerInput");
        playerPrefab.AddComponent<PlayerInput>().actions = new InputActions().asset;
        pcmObject.AddComponent<PlayerInputManager>().playerPrefab = playerPrefab;
    }

    private static PlayerSprite MonkeySprite(int uid)
    {
        string name = "monkey-" + uid;
        return new PlayerSprite
        {
            UID = uid,
            spriteNeutral = global::Build.Sprite(name + "-neutral"),
            spriteSmiling = global::Build.Sprite(name + "-smiling"),
            spriteGrinning = global::Build.Sprite(name + "-grinning"),
            spriteShocked = global::Build.Sprite(name + "-shocked"),
            spriteWhenKOd = global::Build.Sprite(name + "-kod"),
            spriteScreech = global::Build.Sprite(name + "-screech"),
            spriteSurprised = global::Build.Sprite(name + "-surprised"),
        };
    }

    private static HatSprite HatSprite(int uid)
    {
        bool isAchievement = AchievementHats.Contains(uid);
        return new HatSprite
        {
            UID = uid,
            sprite = global::Build.Sprite("hat-" + uid),
            unlockedByDefault = !isAchievement,
            unlockText = isAchievement ? "Achievement " + uid : "",
            progressPointsRequired = ProgressHats.Contains(uid) ? 10 : 0,
        };
    }

    // ---------------------------------------------------------------------------------------------
    // The menu

    private static void BuildMenu()
    {
        var eventSystem = global::Build.Object("EventSystem").AddComponent<EventSystem>();

        BuildClouds();

        var profileManager = global::Build.Object("ProfileManager").AddComponent<ProfileManager>();
        profileManager.defaultProfiles = new PlayerProfileDataBundle.PlayerProfile[0];
        profileManager.censorListCSV = CensorListCSV;
        profileManager.cheatCodes = CheatCodes;

        var canvas = global::Build.Object("Canvas");
        global::Build.Text("BuildID", canvas, "").gameObject.AddComponent<BuildIDLabel>();

        var ui = canvas.AddComponent<MainUIController>();
        ui.eventSystem = eventSystem;
        ui.emptyOverlayIndex = Empty;
        ui.pauseGameWhenOpened = false;

        var panels = new MenuOverlay[PanelNames.Length];
        panels[Main] = BuildMainPanel(canvas, ui);
        panels[Play] = BuildPlayPanel(canvas, ui);
        panels[Lobby] = BuildLobbyPanel(canvas, ui);
        panels[Empty] = Panel<MenuOverlay>(canvas, Empty, -1);
        panels[Highscores] = BuildHighscorePanel(canvas, ui);
        panels[Settings] = BuildSettingsPanel(canvas, ui);
        panels[HowToPlay] = BuildHowToPlayPanel(canvas, ui);
        panels[UpdateCheck] = BuildUpdateCheckPanel(canvas, ui);
        panels[SaveData] = BuildSaveDataPanel(canvas, ui);
        panels[UpdateNotice] = BuildUpdateNoticePanel(canvas, ui);
        ui.panels = panels;
    }

    private static void BuildClouds()
    {
        var cloudPrefab = StandIn.Prefab("Cloud");
        cloudPrefab.AddComponent<SpriteRenderer>();
        var cloud = cloudPrefab.AddComponent<Cloud>();

        var generator = global::Build.Object("Clouds").AddComponent<CloudGenerator>();
        generator.cloudPrefab = cloud;
        generator.sprites = Enumerable.Range(1, 3).Select(i => global::Build.Sprite("cloud-" + i)).ToArray();
        generator.minSpawnDelay = 1f;
        generator.maxSpawnDelay = 3f;
    }

    /// <summary>
    /// An inactive panel: Animator whose disappear states end in Anim_SetInactive, then the
    /// MenuOverlay (or subclass).
    /// </summary>
    private static T Panel<T>(GameObject canvas, int index, int indexOnBack) where T : MenuOverlay
    {
        var go = global::Build.Object("Panel " + index + " (" + PanelNames[index] + ")", canvas, false);
        var animator = go.AddComponent<Animator>();
        animator.AddState("overlay-appear", 0.1f);
        animator.AddState("overlay-appear-backwards", 0.1f);
        animator.AddState("overlay-disappear", 0.1f, null, (0.1f, "Anim_SetInactive"));
        animator.AddState("overlay-disappear-backwards", 0.1f, null, (0.1f, "Anim_SetInactive"));
        var overlay = go.AddComponent<T>();
        overlay.animator = animator;
        overlay.overlayIndexOnBack = indexOnBack;
        overlay.delayBetweenButtonDrops = 0.01f;
        return overlay;
    }

    private static MenuOverlay BuildMainPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<MenuOverlay>(canvas, Main, -1);
        var go = panel.gameObject;
        global::Build.MenuButton("PLAY", go, () => ui.GoForwardToPanel(Play));
        global::Build.MenuButton("HIGHSCORES", go, () => ui.GoForwardToPanel(Highscores));
        global::Build.MenuButton("SETTINGS", go, () => ui.GoForwardToPanel(Settings));
        global::Build.MenuButton("HOW TO PLAY", go, () => ui.GoForwardToPanel(HowToPlay));
        global::Build.MenuButton("QUIT", go, ui.QuitGame);
        ui.updateAvailableLabel = global::Build.Text("UpdateAvailable", go, "Update available!", false);
        return panel;
    }

    private static MenuOverlay BuildPlayPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<PlayMenuOverlay>(canvas, Play, Main);
        var go = panel.gameObject;
        global::Build.MenuButton("HOW TO PLAY", go, () => ui.GoForwardToPanel(HowToPlay));
        var normal = global::Build.MenuButton<GameModeButton>("NORMAL", go, () =>
        {
            ui.SetGameModeToArcade();
            ui.GoForwardToPanel(Lobby);
        });
        var versus = global::Build.MenuButton<GameModeButton>("VERSUS", go, () =>
        {
            ui.SetGameModeToVersus();
            ui.GoForwardToPanel(Lobby);
        });
        global::Build.MenuButton("BACK", go, () => ui.GoBackToPanel(Main));

        var normalInfo = Rect(global::Build.Text("NormalInfo", go, "Team up with up to 4 players against waves of enemies.", false).gameObject);
        var versusInfo = Rect(global::Build.Text("VersusInfo", go, "2 to 4 players knock each other out of the arena.", false).gameObject);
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
        ui.gameModeLabel = global::Build.Text("GameMode", go, "NORMAL");

        var assigner = global::Build.Object<PlayerConfigWindowAssigner>("PlayerConfigWindows", go);
        for (int i = 0; i < 4; i++)
            BuildConfigWindow(assigner.gameObject, i);

        var countdownObject = global::Build.Object("LobbyCountdown", go);
        var countdownLabel = global::Build.Text("Count", countdownObject, "3", false);
        var visibility = countdownObject.AddComponent<AnimatedVisibility>();
        visibility.target = countdownLabel.gameObject;
        var animator = countdownObject.AddComponent<Animator>();
        animator.AddState("countdown-hidden", 0.1f, null, (0f, "Anim_Hide"));
        animator.AddState("countdown-running", 3.5f, null,
            (0f, "Anim_Show"), (1f, "Anim_OnSecondPassed"), (2f, "Anim_OnSecondPassed"), (3f, "Anim_OnSecondPassed"));
        countdownObject.AddComponent<LobbyCountdown>().countdownLabel = countdownLabel;

        var howToPlay = global::Build.Object<HowToPlayAutoScroller>("HowToPlay", go);
        howToPlay.pages = HowToPlayPages.Select((text, i) => global::Build.Text("Page " + (i + 1), howToPlay.gameObject, text, i == 0).gameObject).ToArray();
        return panel;
    }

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
        var go = global::Build.Object("Player " + (index + 1), parent);
        var window = go.AddComponent<PlayerConfigWindow>();
        window.configIndex = index;
        global::Build.Text("Header", go, "P" + (index + 1));

        var preview = global::Build.Object("Appearance", go);
        var previewAnimator = preview.AddComponent<Animator>();
        previewAnimator.AddState("idle", 0f);
        previewAnimator.AddState("jiggle", 0.3f, "idle");
        previewAnimator.AddTrigger("jiggle", "jiggle");
        window.playerAppearanceBackground = global::Build.Image("Background", preview, false);
        window.playerIcon = global::Build.Image("Monkey", preview, false);
        window.hatIcon = global::Build.Image("Hat", preview, false);
        window.drumAudioSource = global::Build.Sfx("Drum", go);
        var monkeySfx = global::Build.Object("MonkeySfx", go);
        monkeySfx.AddComponent<AudioSource>();
        window.monkeySfxPlayer = monkeySfx.AddComponent<MonkeySfxPlayer>();
        global::Build.Set(window.monkeySfxPlayer, "screeches", Enumerable.Range(1, 4).Select(i => global::Build.Clip("screech-" + i)).ToArray());

        var bannerObject = global::Build.Object("ProfileBanner", go);
        var banner = bannerObject.AddComponent<PlayerProfileSelectionBanner>();
        banner.lbImage = global::Build.Image("LB", bannerObject);
        banner.leftArrowButton = global::Build.Button("<", bannerObject, window.ToPreviousProfile);
        banner.profileNameLabel = global::Build.Text("ProfileName", bannerObject, "...");
        banner.nameEditor = BuildNameEditor(bannerObject);
        banner.rightArrowButton = global::Build.Button(">", bannerObject, window.ToNextProfile);
        banner.rbImage = global::Build.Image("RB", bannerObject);
        banner.leftArrowButton.interactable = false;
        banner.rightArrowButton.interactable = false;
        banner.enabledColour = Color.white;
        banner.disabledColour = Color.clear;
        banner.defaultNameColour = Color.white;
        banner.cheatNameColour = Color.white;
        banner.newProfileColour = Color.white;

        var prompts = global::Build.Object("Prompts", go);
        for (int i = 0; i < PromptLabels.Length; i += 2)
            global::Build.Set(window, PromptLabels[i], Prompt(PromptLabels[i + 1], prompts));
    }

    public const int NameLength = 6;

    /// <summary>
    /// The new-profile name editor: one letter label per slot.
    /// </summary>
    private static ProfileNameEditor BuildNameEditor(GameObject banner)
    {
        var go = global::Build.Object("NameEditor", banner);
        var editor = go.AddComponent<ProfileNameEditor>();
        editor.letterLabels = Enumerable.Range(1, NameLength).Select(i => global::Build.Text("Letter " + i, go, "_")).ToArray();
        editor.selectedLetterColour = Color.white;
        editor.defaultLetterColour = Color.white;
        return editor;
    }

    /// <summary>
    /// An input prompt: icon image and label text as children (InputPrompt finds both in Awake).
    /// </summary>
    public static InputPrompt Prompt(string label, GameObject parent)
    {
        var go = global::Build.Object(label, parent);
        var prompt = go.AddComponent<InputPrompt>();
        prompt.pcIcon = global::Build.Sprite("icon-pc");
        prompt.xbIcon = global::Build.Sprite("icon-xbox");
        prompt.psIcon = global::Build.Sprite("icon-ps");
        global::Build.Image("Icon", go);
        global::Build.Text("Label", go, label);
        return prompt;
    }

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

        var tabber = global::Build.Object<WindowTabber>("Tabs", go);
        tabber.tabLabels = BoardNames.Select((name, i) =>
            global::Build.Button(name, tabber.gameObject, () => tabber.SelectTab(i)).GetComponentsInChildren<TMP_Text>(true)[0]).ToArray();
        tabber.selectedTabColour = Color.white;
        tabber.defaultTabColour = Color.clear;

        // The window is what gets selected, so moves reach the controller (tabs, back button) and
        // cancel reaches MenuBackHandler.
        var windowObject = global::Build.Object("Window", go);
        panel.firstSelectedItem = windowObject.AddComponent<Selectable>();
        var controller = windowObject.AddComponent<HighscoreOverlayController>();
        controller.windowTabber = tabber;
        windowObject.AddComponent<MenuBackHandler>();
        var scrollRect = windowObject.AddComponent<ScrollRect>();
        var content = global::Build.Object("Content", windowObject);
        var contentRect = Rect(content);
        scrollRect.content = contentRect;
        controller.scrollRect = scrollRect;
        controller.contentPanel = contentRect;

        for (int board = 0; board < 8; board++)
        {
            var view = global::Build.Object<LeaderboardView>(BoardNames[board], content);
            view.amtOfPlayers = board % 4 + 1;
            view.isGlobal = board >= 4;
            global::Build.Text("Title", view.gameObject, BoardNames[board]);
            for (int rank = 1; rank <= 10; rank++)
                BuildEntryItem(view.gameObject, rank);
        }

        controller.backButton = global::Build.MenuButton("BACK", go, () => ui.GoBackToPanel(Main)).GetComponent<Button>();
        controller.promptInput_Back = Prompt("BACK", go);
        return panel;
    }

    private static void BuildEntryItem(GameObject view, int rank)
    {
        var go = global::Build.Object("Entry " + rank, view);
        var item = go.AddComponent<HighscoreEntryItem>();
        item.placeholderSprite = global::Build.Sprite("placeholder");
        item.rankLabel = global::Build.Text("Rank", go, "#" + rank);
        item.monkeySpriteImage = global::Build.Image("Monkey", go);
        item.hatSpriteImage = global::Build.Image("Hat", go);
        item.nameLabel = global::Build.Text("Names", go, "---");
        item.scoreLabel = global::Build.Text("Score", go, "");
    }

    // ---------------------------------------------------------------------------------------------
    // Settings and save data

    private static MenuOverlay BuildSettingsPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<MenuOverlay>(canvas, Settings, Main);
        var go = panel.gameObject;
        Toggle(go, "SCREENSHAKE", "enableScreenshake", 1, (g, on) => g.SetEnableScreenshake(on));
        Choice(go, "SCREENSHAKE INTENSITY", "screenshakeIntensity", 1, 3, (g, level) => g.SetScreenshakeIntensity(level));
        Toggle(go, "PLAYER NAMES", "showPlayerNames", 1, (g, on) => g.SetShowPlayerNames(on));
        Toggle(go, "AIM INDICATORS", "showAimIndicators", 1, (g, on) => g.SetShowAimIndicators(on));
        Toggle(go, "INVERSE AIM", "inverseAimDir", 0, (g, on) => g.SetInverseAimDir(on));
        Toggle(go, "CAMERA FOLLOWS P1", "cameraFollowsP1", 0, (g, on) => g.SetCameraFollowsP1(on));
        Toggle(go, "SPEEDRUN TIMER", "enableSpeedrunTimer", 0, (g, on) => g.SetEnableSpeedrunTimer(on));
        Volume(go, "MUSIC VOLUME", "musicVolume", (g, v) => g.SetMusicVolume(v));
        Volume(go, "SFX VOLUME", "sfxVolume", (g, v) => g.SetSfxVolume(v));
        Volume(go, "SCREECH VOLUME", "screechVolume", (g, v) => g.SetScreechVolume(v));
        Toggle(go, "MUTE", "isEverythingMuted", 0, (g, on) => g.SetMuteEverything(on));
        global::Build.MenuButton("SAVE DATA", go, () => ui.GoForwardToPanel(SaveData));
        global::Build.MenuButton("BACK", go, () => ui.GoBackToPanel(Main));
        return panel;
    }

    /// <summary>
    /// A settings row: the button, then the value text. A click first hands every stored setting to
    /// GlobalSettingsManager (as the settings UI does when it loads), then the changed one, then saves.
    /// </summary>
    private static void Row(GameObject panel, string label, Func<string> display, Action<GlobalSettingsManager> change)
    {
        var row = global::Build.Object(label, panel);
        TMP_Text value = null;
        global::Build.MenuButton(label, row, () =>
        {
            var g = GlobalSettingsManager.instance;
            ApplyStoredSettings(g);
            change(g);
            g.SaveSettings();
            value.text = display();
        });
        value = global::Build.Text("Value", row, display());
    }

    private static void Toggle(GameObject panel, string label, string key, int defaultValue, Action<GlobalSettingsManager, bool> set)
    {
        Row(panel, label, () => PlayerPrefs.GetInt(key, defaultValue) != 0 ? "ON" : "OFF",
            g => set(g, PlayerPrefs.GetInt(key, defaultValue) == 0));
    }

    private static void Choice(GameObject panel, string label, string key, int defaultValue, int count, Action<GlobalSettingsManager, int> set)
    {
        Row(panel, label, () => PlayerPrefs.GetInt(key, defaultValue).ToString(),
            g => set(g, (PlayerPrefs.GetInt(key, defaultValue) + 1) % count));
    }

    /// <summary>
    /// Volume steps 100, 75, 50, 25, 0 %, then back to 100 %.
    /// </summary>
    private static void Volume(GameObject panel, string label, string key, Action<GlobalSettingsManager, float> set)
    {
        Row(panel, label, () => (int)Math.Round(PlayerPrefs.GetFloat(key, 1f) * 100) + "%", g =>
        {
            float volume = PlayerPrefs.GetFloat(key, 1f) - 0.25f;
            set(g, volume < -0.01f ? 1f : Math.Max(volume, 0f));
        });
    }

    private static void ApplyStoredSettings(GlobalSettingsManager g)
    {
        g.SetEnableScreenshake(PlayerPrefs.GetInt("enableScreenshake", 1) != 0);
        g.SetScreenshakeIntensity(PlayerPrefs.GetInt("screenshakeIntensity", 1));
        g.SetShowPlayerNames(PlayerPrefs.GetInt("showPlayerNames", 1) != 0);
        g.SetShowAimIndicators(PlayerPrefs.GetInt("showAimIndicators", 1) != 0);
        g.SetInverseAimDir(PlayerPrefs.GetInt("inverseAimDir", 0) != 0);
        g.SetCameraFollowsP1(PlayerPrefs.GetInt("cameraFollowsP1", 0) != 0);
        g.SetEnableSpeedrunTimer(PlayerPrefs.GetInt("enableSpeedrunTimer", 0) != 0);
        g.SetMusicVolume(PlayerPrefs.GetFloat("musicVolume", 1f));
        g.SetSfxVolume(PlayerPrefs.GetFloat("sfxVolume", 1f));
        g.SetScreechVolume(PlayerPrefs.GetFloat("screechVolume", 1f));
        g.SetMuteEverything(PlayerPrefs.GetInt("isEverythingMuted", 0) != 0);
    }

    private static MenuOverlay BuildSaveDataPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<MenuOverlay>(canvas, SaveData, Settings);
        var go = panel.gameObject;
        global::Build.MenuButton("DELETE ALL PROFILES", go, ui.DeleteAllProfiles);
        global::Build.MenuButton("RESET SAVE DATA", go, ui.ResetSaveData);
        global::Build.MenuButton("BACK", go, () => ui.GoBackToPanel(Settings));
        return panel;
    }

    // ---------------------------------------------------------------------------------------------
    // How to play, update check and notice

    private static MenuOverlay BuildHowToPlayPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<MenuOverlay>(canvas, HowToPlay, Main);
        var go = panel.gameObject;
        for (int i = 0; i < HowToPlayPages.Length; i++)
            global::Build.Text("Page " + (i + 1), go, HowToPlayPages[i]);
        global::Build.MenuButton("BACK", go, ui.ReturnToPreviousPanel);
        return panel;
    }

    private static MenuOverlay BuildUpdateCheckPanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<MenuOverlay>(canvas, UpdateCheck, -1);
        ui.fetchingBuildVersionLabel = global::Build.Text("Status", panel.gameObject, "Checking for updates");
        return panel;
    }

    private static MenuOverlay BuildUpdateNoticePanel(GameObject canvas, MainUIController ui)
    {
        var panel = Panel<MenuOverlay>(canvas, UpdateNotice, Main);
        var go = panel.gameObject;
        ui.updateDescriptionLabel = global::Build.Text("Description", go, "");
        global::Build.MenuButton("OK", go, () => ui.GoBackToPanel(Main));
        return panel;
    }

    private static RectTransform Rect(GameObject go)
    {
        return go.GetComponent<RectTransform>() ?? go.AddComponent<RectTransform>();
    }
}

/// <summary>
/// Stands for the animation curves that show and hide a child (the countdown number): the
/// animator's events call Anim_Show / Anim_Hide.
/// </summary>
public class AnimatedVisibility : MonoBehaviour
{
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
