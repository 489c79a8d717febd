using System.Collections;
using System.Linq;
using System.Reflection;
using ProtectedSaveFiles.Basic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ModType = ScoreModLibrary.ModType;

/// <summary>
/// The coop run, played through typed input. Tests place
/// players and enemies through the game's objects; every action goes through the input driver.
/// </summary>
public class CoopTests : GameTest
{
    private static PlaySessionManager Session => PlaySessionManager.instance;

    private static CoopScoreManager Score => CoopScoreManager.instance;

    private static Player P(int i) => Session.players[i];

    private static string[] Lines => Screen.Split('\n').Select(l => l.Trim()).ToArray();

    /// <summary>
    /// Saves the profiles (unless saved before), joins one gamepad per profile (gamepad1, gamepad2, ...), readies all and
    /// waits for the players to land in ArcadeScene.
    /// </summary>
    private void StartRun(params string[] names)
    {
        StartRunOn(null, names);
    }

    private void StartRunOn(string server, params string[] names)
    {
        foreach (string name in names.Where(n => SaveController.Data.playerProfileData.registeredProfiles.All(p => p.profileName != n)))
            SaveProfile(name);
        StartAtMenu(server);
        Run("click play", "wait 1", "click normal", "wait 1");
        for (int i = 1; i <= names.Length; i++)
            Join("gamepad" + i, "buttonSouth");
        for (int i = 1; i <= names.Length; i++)
            Run("tap gamepad" + i + " buttonSouth");
        Run("wait 4");
    }

    /// <summary>
    /// Waits until an enemy has landed (is tackleable) and a little more, past the spawn-kill window.
    /// </summary>
    private static Enemy WaitForEnemy()
    {
        for (int i = 0; i < 100; i++)
        {
            Enemy enemy = Session.enemies.FirstOrDefault(e => e.canBeTackled && e.transform.position.magnitude < Session.arenaSize);
            if (enemy)
            {
                Run("wait 0.5");
                return enemy;
            }
            Run("wait 0.2");
        }
        Assert.Fail("no enemy landed");
        return null;
    }

    /// <summary>
    /// Player pad-1 aims right and charges; at the release it stands 2.6 units left of the enemy,
    /// which is just inside the arena's edge (away from the centre, where surfboards drop); the banana knocks it off and the KO follows.
    /// </summary>
    private static void ShootOff(Enemy enemy, int pad = 1, float charge = 0.2f)
    {
        Fire(new Vector2(1f, 0f), new Vector3(3f, 2f), enemy, new Vector3(5.6f, 2f), pad, charge);
        Run("wait 1");
    }

    /// <summary>
    /// Player pad-1 aims along the direction and charges; at the release it stands at the spot and
    /// the enemy at its spot.
    /// </summary>
    private static void Fire(Vector2 aim, Vector3 at, Enemy enemy, Vector3 enemyAt, int pad = 1, float charge = 0.2f)
    {
        Run($"stick gamepad{pad} right {aim.x} {aim.y}", $"press gamepad{pad} rightTrigger", $"wait {charge}");
        P(pad - 1).transform.position = at;
        enemy.transform.position = enemyAt;
        Run($"release gamepad{pad} rightTrigger");
    }

    /// <summary>
    /// Player pad-1 walks off the arena's south edge from near it and falls.
    /// </summary>
    private static void WalkOff(int pad = 1)
    {
        P(pad - 1).transform.position = new Vector3(0f, -4f);
        Run($"stick gamepad{pad} left 0 -1", "wait 1.5", $"stick gamepad{pad} left 0 0");
    }

    /// <summary>
    /// One KO (15 points; 12 if charged 0.5 s or more: no Quickscope) by the solo player, who then falls: game over.
    /// </summary>
    private static void ScoreAndFall(float charge = 0.2f)
    {
        ShootOff(WaitForEnemy(), 1, charge);
        WalkOff();
        Assert.True(Session.summaryCanvas.gameObject.activeSelf);
    }

    private static int Points(ModType type) =>
        Score.GetAllModMapPoints().Where(kv => kv.Key.type == type).Sum(kv => kv.Value);

    [Fact]
    public void WavesSpawnAndAShotScoresItsMods()
    {
        StartRun("ANA");
        ShootOff(WaitForEnemy());
        Assert.Equal(1, Score.GetTotalKOCount());
        Assert.Equal(15, Score.GetTotalScore()); // Bullet 10, OneShot x1.25 +2, Quickscope x1.25 +3
        Assert.Equal(new[] { 10, 2, 3 }, new[] { Points(ModType.Bullet), Points(ModType.OneShot), Points(ModType.Quickscope) });
        Assert.Contains("15", Lines); // the team total on the HUD
        Assert.True(Object.FindObjectsOfType<ScorePopupCanvas>().Length > 0);

        ShootOff(WaitForEnemy());
        ShootOff(WaitForEnemy());
        Run("wait 3");
        Assert.Equal(1, Session.enemySpawner.GetWaveNumber());
        Assert.Contains("Wave 1  Wave 1", Lines);
        Assert.Equal(45, Score.GetTotalScore());
    }

    [Fact]
    public void FallenPlayerIsRevivedByTheTeamsBerries()
    {
        StartRun("ANA", "BOB");
        WalkOff(2);
        Assert.False(P(1).IsAlive());
        Assert.Contains("Respawn: 5x", Lines);

        // The player walks onto each berry that lands (one at a time; a monkey may eat one first).
        for (int i = 0; i < 10 && ItemSpawnManager.instance.GetCollectedBerryCount() < 5; i++)
        {
            ItemSpawnManager.instance.SpawnBerriesRandom(1);
            Run("wait 1.5");
            foreach (Berry berry in Object.FindObjectsOfType<Berry>())
                P(0).transform.position = berry.transform.position;
            Run("wait 0.1");
            Assert.Equal(ItemSpawnManager.instance.GetCollectedBerryCount() == 5, P(1).GetComponent<Animator>().currentState == "monkey-appear");
        }
        Run("wait 1");
        Assert.True(P(1).IsAlive());
        Assert.DoesNotContain(Lines, l => l.StartsWith("Respawn:"));
    }

    [Fact]
    public void UndeadCheatComesBackByItself()
    {
        StartRun("UNDEAD");
        WalkOff();
        Assert.False(P(0).IsAlive());
        Run("wait 2");
        Assert.True(P(0).IsAlive());
        Assert.False(Session.summaryCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void GameOverShowsSummaryAndSavesTheProfile()
    {
        SaveProfile("ANA", highestWave: 0);
        StartRun("ANA");
        for (int i = 0; i < 3; i++)
            ShootOff(WaitForEnemy());
        Run("wait 3");
        WalkOff();
        Assert.True(Session.summaryCanvas.gameObject.activeSelf);
        Assert.Contains(Lines, l => l.Contains("Wave 1"));
        Run("wait 3");
        Assert.Contains("45", Lines);
        Assert.Contains(Lines, l => l.StartsWith("D+  x3")); // the rating, KO count

        SaveController.Load();
        var profile = SaveController.Data.playerProfileData.registeredProfiles.Single();
        Assert.Equal(1, profile.GetHighestWaveReached());
        Assert.Equal(45, profile.playerStats.totalPointsEarned);
        Assert.Equal(15, profile.playerStats.arcade_highestScorePopupValue); // the KO record
        Assert.Equal(P(0).GetPlayerConfig().monkeySpriteUID, profile.lastUsedMonkeySpriteUID);
    }

    /// <summary>
    /// After wave 5 the demo records are kept: a faster run sets the time, and the best demo score stays.
    /// </summary>
    [Fact]
    public void DemoRecordsAfterWave5KeepTheBestScore()
    {
        var saved = SaveProfile("ANA");
        saved.playerStats.arcade_highestDemoScore = 500;
        saved.playerStats.arcade_fastestDemoCompletionInSeconds = 600;
        SaveController.Save();
        StartRun("ANA");
        foreach (Enemy e in Session.GetEnemiesCopy())
            Object.Destroy(e.gameObject);
        Session.enemySpawner.waves = Enumerable.Range(0, 7)
            .Select(i => new EnemyWave { maxTotalSpawnValue = 1, startHere = i == 0, enemySpawns = new[] { Spawn(SpawnBehaviour.AfterHalfDelay, SpawnPos.Edge) } }).ToArray();
        Session.enemySpawner.ResetSpawner();
        for (int i = 0; i < 6; i++)
            ShootOff(WaitForEnemy());
        Run("wait 2.5");

        SaveController.Load();
        var profile = SaveController.Data.playerProfileData.registeredProfiles.Single();
        Assert.True(profile.playerStats.arcade_fastestDemoCompletionInSeconds < 600);
        Assert.Equal(500, profile.playerStats.arcade_highestDemoScore);
    }

    [Fact]
    public void LocalHighscoreStaysAfterRetryAndRestart()
    {
        string[] Board() => Lines.Where(l => l.Contains("ANA ") || l.Contains("BOB ")).OrderBy(l => l).ToArray();
        SaveProfile("ANA");
        SaveProfile("BOB");
        StartRun("ANA");
        ScoreAndFall(0.6f);
        Run("wait 1");
        Assert.Equal(new[] { "#1  ANA  12" }, Board()); // the post-game board ranks the run's entry

        Restart(); // another team: BOB, the next profile
        Run("click play", "wait 1", "click normal", "wait 1");
        Join("gamepad1", "buttonSouth");
        Run("tap gamepad1 rightShoulder", "tap gamepad1 buttonSouth", "wait 4");
        ScoreAndFall();
        Run("wait 1");
        Assert.Equal(new[] { "#1  BOB  15", "#2  ANA  12" }, Board());

        Run("tap gamepad1 buttonSouth", "wait 1"); // ready: retry
        WalkOff(); // 0 points: no row
        Assert.Equal(new[] { "#1  BOB  15", "#2  ANA  12" }, Board());
        Assert.Equal(new[] { "BOB 15", "ANA 12" }, SaveController.Data.highscoreData.localLeaderboard1P.Select(e => e.displayedNames + " " + e.score));

        Restart();
        Run("click highscores", "wait 1", "click local 1p");
        Assert.Contains("#1  BOB  15", Screen);
    }

    /// <summary>
    /// A live build's global board is the four-player one, but its post-game local board is the team's own count,
    /// so a lower score than the team's entry is not kept beside it.
    /// </summary>
    [Fact]
    public void LiveBuildShowsTheLocalBoardOfThePlayerCount()
    {
        SaveProfile("ANA");
        SaveController.Data.highscoreData.UpdateLeaderboard1P(new[] { "BOB", "ANA" }.Select((name, i) =>
            new ProtectedSaveFiles.SaveVariables.HighscoreDataBundle.HighscoreEntryData("1.0.0.0", new[] { name }, 30 - 10 * i, 0, 0)).ToArray());
        SaveController.Save();
        StartAtMenu(Server.Start(MenuScene.BuildVersion));
        GameManager.instance.buildType = BuildType.Live;
        Run("click play", "wait 1", "click normal", "wait 1");
        Join("gamepad1", "buttonSouth");
        Run("tap gamepad1 buttonSouth", "wait 4");
        ScoreAndFall();
        Run("wait 1");
        Assert.Equal(new[] { "#1  BOB  30", "#2  ANA  20" }, Lines.Where(l => l.Contains("ANA ") || l.Contains("BOB ")).OrderBy(l => l)); // ANA's 15 is not kept
    }

    [Fact]
    public void GlobalHighscoreIsUploadedAndDownloaded()
    {
        string server = Server.Start(MenuScene.BuildVersion);
        Server.Get(server + "YOUR_DREAMLO_PRIVATE_CODE_1P/add/ZED/5/0/0/1.0.0.0");
        SaveProfile("ANA").playerStats.arcade_fastestCompletionInSeconds = 1800; // has the leaderboard hats
        SaveController.Save();
        StartRunOn(server, "ANA");
        ScoreAndFall();
        Run("wait 1");
        Assert.Contains("ANA|15|", Server.Get(server + "YOUR_DREAMLO_PUBLIC_CODE_1P/pipe"));
        SaveController.Load();
        var profile = SaveController.Data.playerProfileData.registeredProfiles.Single();
        Assert.True(profile.HasUnlockedHat(44)); // the top ten of a board of one
        Assert.Equal(15, profile.playerStats.totalPointsEarned);

        Run("tap gamepad1 buttonEast", "tap gamepad1 buttonEast", "wait 2"); // skip, quit to the menu
        Run("click highscores", "wait 1", "click global 1p", "wait 1");
        Assert.Contains("#1  ANA  15", Screen);
    }

    [Fact]
    public void AllReadyRetriesAndLeaveGoesToTheMenu()
    {
        StartRun("ANA", "BOB");
        ShootOff(WaitForEnemy());
        WalkOff(1);
        WalkOff(2);
        Assert.True(Session.summaryCanvas.gameObject.activeSelf);
        Run("tap gamepad1 buttonSouth", "tap gamepad1 buttonSouth"); // skip the count (for all), ready
        Assert.True(Session.summaryCanvas.gameObject.activeSelf); // one is not ready yet
        Run("tap gamepad2 buttonSouth", "wait 1");
        Assert.False(Session.summaryCanvas.gameObject.activeSelf);
        Assert.Equal(0, Score.GetTotalScore());
        Assert.True(P(0).IsAlive() && P(1).IsAlive());

        WalkOff(1);
        WalkOff(2);
        Run("tap gamepad2 buttonEast", "tap gamepad2 buttonEast", "wait 2");
        Assert.Equal("MenuScene", SceneManager.GetSceneAt(0).name);
        var gameStartListeners = (System.Action)((IDictionary)typeof(EventManager).GetField("EventDictionary", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))[EventType.OnGameStart];
        Assert.DoesNotContain(gameStartListeners.GetInvocationList(), listener => listener.Target is Object target && !target); // none of the run's scene
        Run("tap keyboard downArrow", "tap keyboard enter", "wait 1");
        Assert.StartsWith("panel 4: highscores", Screen);
    }

    [Fact]
    public void PauseStopsTimeAndShowsThePauseScreen()
    {
        StartRun("ANA");
        Enemy enemy = WaitForEnemy();
        var music = GameManager.instance.musicPlayer.GetComponent<AudioSource>();
        float musicTime = music.time;
        Run("tap gamepad1 start");
        Vector3 position = enemy.transform.position;
        float time = Time.time;
        Run("wait 1");
        Assert.Equal(time, Time.time);
        Assert.Equal(position, enemy.transform.position);
        Assert.Contains(Lines, l => l.StartsWith("Paused"));
        Assert.False(music.isPlaying);

        Run("tap gamepad1 start", "wait 1");
        Assert.True(Time.time > time);
        Assert.True(music.time > musicTime); // the music goes on from where it was paused
        Assert.DoesNotContain(Lines, l => l.StartsWith("Paused"));

        Run("tap gamepad1 select", "wait 1"); // Quit does nothing unless paused
        Assert.Equal("ArcadeScene", SceneManager.GetSceneAt(0).name);
        Run("tap gamepad1 start", "tap gamepad1 select", "wait 2");
        Assert.StartsWith("panel 0: main", Screen);
        Assert.True(music.isPlaying); // quitting while paused leaves the menu's music on
    }

    [Fact]
    public void CheatProfileGetsItsPowerAndStaysOffTheHighscores()
    {
        string server = Server.Start(MenuScene.BuildVersion);
        Server.Get(server + "YOUR_DREAMLO_PRIVATE_CODE_1P/add/ZED/5/0/0/1.0.0.0");
        StartRunOn(server, "ANANAS");
        Assert.True(P(0).IsPineappleLoaded());
        ScoreAndFall();
        Assert.True(P(0).IsPineappleLoaded()); // infinite pineapples
        Assert.True(Score.GetTotalScore() > 0);
        Run("wait 1");
        Assert.Empty(SaveController.Data.highscoreData.localLeaderboard1P);
        Assert.DoesNotContain("ANANAS", Server.Get(server + "YOUR_DREAMLO_PUBLIC_CODE_1P/pipe"));
    }

    /// <summary>
    /// The monkeys' tackles push a standing player about two units each: an idle player is knocked
    /// off and the run ends.
    /// </summary>
    [Fact]
    public void IdlePlayerIsKnockedOutByTheMonkeys()
    {
        StartRun("ANA");
        float start = Time.time;
        while (P(0).IsAlive() && Time.time - start < 60f)
            Run("wait 0.5");
        Assert.False(P(0).IsAlive());
        Assert.True(Session.summaryCanvas.gameObject.activeSelf);
    }

    // ---- Weapons and items ----

    /// <summary>
    /// SwapWeapons takes the glove; a punch landing near its full reach is a Long Punch.
    /// </summary>
    [Fact]
    public void LongPunchFromTheGloveKnocksOut()
    {
        StartRun("ANA");
        Enemy enemy = WaitForEnemy();
        Run("tap gamepad1 buttonWest"); // swap to the glove
        Fire(new Vector2(1f, 0f), new Vector3(-1f, 0f), enemy, new Vector3(5.75f, 0f));
        Run("wait 1.5");
        Assert.Equal(1, Score.GetTotalKOCount());
        Assert.Equal(new[] { 10, 2 }, new[] { Points(ModType.Bullet), Points(ModType.LongPunch) });
    }

    [Fact]
    public void RecoilTackleKnocksOutAndTheTacklerStays()
    {
        StartRun("ANA");
        P(0).transform.position = new Vector3(-5f, 0f); // out of the monkey's reach until the shot
        Enemy enemy = WaitForEnemy();
        // Firing left dashes the player right into the monkey beside it: a heavy tackle.
        Fire(new Vector2(-1f, 0f), new Vector3(2f, 0f), enemy, new Vector3(3.25f, 0f));
        Run("wait 1.5");
        Assert.Equal(1, Score.GetTotalKOCount());
        Assert.Equal(new[] { 10, 3 }, new[] { Points(ModType.Tackle), Points(ModType.SuperTackle) });
        Assert.True(P(0).transform.position.magnitude < 2f); // the rebound leaves the tackler in the arena
    }

    /// <summary>
    /// A shot fired while hovering off the edge, whose recoil brings the player back in, earns the snorkel hat.
    /// </summary>
    [Fact]
    public void ShotFromOffTheEdgeThatBringsThePlayerBackEarnsTheSnorkelHat()
    {
        StartRun("ANA");
        Run("stick gamepad1 right 0 -1", "press gamepad1 rightTrigger", "wait 0.2");
        P(0).transform.position = new Vector3(0f, -6.8f);
        Run("wait 0.1", "release gamepad1 rightTrigger", "wait 1");
        Assert.True(P(0).IsAlive());
        Assert.True(SaveController.Data.playerProfileData.registeredProfiles.Single().HasUnlockedHat(45));
    }

    /// <summary>
    /// A monkey stepping on a peel spins and slides; one slipping while it hovers off the edge is Slippery.
    /// </summary>
    [Fact]
    public void PeelsMakeEnemiesSlip()
    {
        StartRun("ANA");
        Enemy enemy = WaitForEnemy();
        P(0).transform.position = new Vector3(-4f, 0f);
        enemy.transform.position = new Vector3(2f, 0f);
        Run("wait 0.2");
        Vector3 from = enemy.transform.position;
        BananaPeel peel = Object.Instantiate(Prefabs.Peel, from, Quaternion.identity);
        Run("wait 0.1");
        Assert.True(enemy.IsSlipping());
        Assert.Equal("monkey-spin", enemy.GetComponent<Animator>().currentState);
        Assert.False(peel);
        Run("wait 0.5");
        Assert.True(from.x - enemy.transform.position.x > 2.5f); // walking would take it 1.5

        // A monkey knocked off the edge slips on a peel lying past it: Slippery.
        Object.Instantiate(Prefabs.Peel, new Vector3(7.2f, 2f), Quaternion.identity);
        ShootOff(WaitForEnemy());
        Assert.Equal(1, Points(ModType.Slippery));
    }

    /// <summary>
    /// A dropped pineapple explodes when a monkey walks into it, pushing everyone near it away.
    /// </summary>
    [Fact]
    public void PineappleRoundLoadsTheShotAndPineapplesExplode()
    {
        StartRun("ANA");
        P(0).transform.position = new Vector3(-5f, 0f); // out of the monkey's reach until it is placed
        Enemy enemy = WaitForEnemy();
        ItemSpawnManager.instance.SpawnPineappleDrop(1f, 0f);
        Run("wait 0.5");
        Pineapple pineapple = Object.FindObjectOfType<Pineapple>();
        Assert.NotNull(pineapple);
        P(0).transform.position = new Vector3(-1f, 0f);
        enemy.transform.position = new Vector3(2f, 0f); // walks into it
        Run("wait 0.5");
        Assert.False(pineapple);
        Assert.True(P(0).transform.position.x < -1.5f && enemy.transform.position.x > 2.5f); // both blown away from it
        Run("wait 1");
        Assert.True(P(0).IsAlive());

        // A pineapple round dropped in the arena loads the cannon; the shot fired within 2 s is Cooking Hot.

        Object.Instantiate(Prefabs.PineappleRoundDrop, new Vector3(0f, -2f), Quaternion.identity);
        Run("wait 0.5");
        P(0).transform.position = new Vector3(0f, -2f);
        Run("wait 0.1");
        Assert.True(P(0).IsPineappleLoaded());
        ShootOff(WaitForEnemy());
        Assert.False(P(0).IsPineappleLoaded());
        Assert.Equal(10, Points(ModType.CookingHot));
    }

    /// <summary>
    /// While the wave's surfboard lies in the arena KOs are Nonchalant; the player who picks it up
    /// surfs off the edge instead of falling, and the board is used up on the way back.
    /// </summary>
    [Fact]
    public void SurfboardDropIsRiddenOffTheArena()
    {
        StartRun("ANA");
        ItemSpawnManager.instance.SpawnSurfboard();
        Run("wait 0.5");
        Assert.True(ItemSpawnManager.instance.isSurfboardSpawned);
        ShootOff(WaitForEnemy());
        Assert.Equal(5, Points(ModType.Nonchalance)); // a KO while the board lies there

        P(0).transform.position = new Vector3(0f, -2f);
        Run("stick gamepad1 left 0 1", "wait 0.5", "stick gamepad1 left 0 0", "wait 0.3");
        Assert.True(P(0).HasActiveSurfboard());
        Assert.False(ItemSpawnManager.instance.isSurfboardSpawned);
        WalkOff();
        Assert.True(P(0).IsAlive());
        Assert.True(P(0).GetComponentInChildren<Surfboard>().IsSurfing());
        Run("stick gamepad1 left 0 1", "wait 2");
        Assert.False(P(0).HasActiveSurfboard()); // used up on the way back
        Assert.True(P(0).IsAlive());
    }

    // ---- Enemies ----

    /// <summary>
    /// Stops the waves and removes their enemies; the player stands far off at the west.
    /// </summary>
    private static void ClearArena()
    {
        Session.enemySpawner.enabled = false;
        foreach (Enemy e in Session.GetEnemiesCopy())
            Object.Destroy(e.gameObject);
        P(0).transform.position = new Vector3(-5f, 0f);
    }

    /// <summary>
    /// A monkey eats a plum dropped on it and is cursed (3 s): it hunts the only other monkey, which
    /// is then put a unit beside it, so it starts a tackle. Returns the cursed monkey.
    /// </summary>
    private static Enemy CursedMonkeyBeside(out Enemy other)
    {
        ClearArena();
        Enemy monkey = Object.Instantiate(Prefabs.Monkey, new Vector3(3f, -2f), Quaternion.identity);
        other = Object.Instantiate(Prefabs.Monkey, new Vector3(3f, 3f), Quaternion.identity);
        Run("wait 0.6");
        Object.Instantiate(Prefabs.Plum, monkey.transform.position, Quaternion.identity);
        Run("wait 1.1");
        Assert.True(monkey.HasCurseType(CurseType.InvertMovement));
        other.transform.position = monkey.transform.position + new Vector3(1f, 0f);
        Run("wait 0.1");
        return monkey;
    }

    [Fact]
    public void MonkeyWalksOnWhenItsTackleTargetIsGone()
    {
        StartRun("ANA");
        Enemy monkey = CursedMonkeyBeside(out Enemy other);
        Object.Destroy(other.gameObject); // during the charge before the lunge
        Vector3 from = monkey.transform.position;
        Run("wait 1");
        Assert.True(Vector2.Distance(from, monkey.transform.position) > 1f);
    }

    /// <summary>
    /// A cursed monkey's tackle makes it a target for the other monkeys for a while; when its curse
    /// lifts it hunts again, not itself.
    /// </summary>
    [Fact]
    public void CursedMonkeyHuntsAgainWhenTheCurseLifts()
    {
        StartRun("ANA");
        Enemy monkey = CursedMonkeyBeside(out _);
        Run("wait 0.5");
        Assert.Contains(monkey, Session.GetCursedEnemies()); // it lunged at the other
        Run("wait 2.5");
        Assert.False(monkey.HasCurseType(CurseType.InvertMovement));
        Assert.NotNull(monkey.target);
        Assert.NotEqual<PhysicalObject>(monkey, monkey.target);
    }

    /// <summary>
    /// A monkey landing beside the player pushes it straight away (here diagonally, where the
    /// normalised offset rounds just under length 1).
    /// </summary>
    [Fact]
    public void LandingMonkeyPushesThePlayerAwayFromIt()
    {
        StartRun("ANA");
        ClearArena();
        Vector3 at = new Vector3(0.5f, 0.5f);
        P(0).transform.position = at;
        Object.Instantiate(Prefabs.Monkey, Vector3.zero, Quaternion.identity);
        Run("wait 1");
        Vector3 push = P(0).transform.position - at;
        Assert.True(push.magnitude > 1f && Vector2.Angle(push, at) < 5f, push.ToString());
    }

    [Fact]
    public void GorillaLandingOffTheArenaIsKnockedOut()
    {
        StartRun("ANA");
        ClearArena();
        Gorilla gorilla = (Gorilla)Object.Instantiate(Prefabs.Gorilla, new Vector3(2f, 0f), Quaternion.identity);
        gorilla.jumpCooldown = 2f;
        Animator animator = gorilla.GetComponent<Animator>();
        for (int i = 0; i < 200 && animator.currentState != "gorilla-jump"; i++)
            Run("wait 0.02");
        Run("wait 1.1"); // it stopped following; the landing is 0.1 s away
        gorilla.transform.position = new Vector3(8f, 0f);
        for (int i = 0; i < 20 && animator.currentState == "gorilla-jump"; i++)
            Run("wait 0.02");
        Assert.Equal("monkey-fall", animator.currentState); // at once, not at a later beat's check
    }

    /// <summary>
    /// A shaman with both players beside it warps once, to the arena's far side.
    /// </summary>
    [Fact]
    public void ShamanWarpsOnceFromTwoPlayersBesideIt()
    {
        StartRun("ANA", "BOB");
        ClearArena();
        P(0).transform.position = new Vector3(3f, 0.6f);
        P(1).transform.position = new Vector3(3f, -0.6f);
        Enemy shaman = Object.Instantiate(Prefabs.Shaman, new Vector3(3f, 0f), Quaternion.identity);
        Run("wait 0.1");
        Assert.True(shaman.transform.position.x < -4f, shaman.transform.position.ToString());
    }

    // ---- The rules the coop run rests on ----

    /// <summary>
    /// Cashes in a KO of the enemy carrying these mods (credited to the culprit) and returns the
    /// team points it added.
    /// </summary>
    private static int KO(Enemy enemy, Player culprit, params ModType[] mods)
    {
        var bundle = new ScoreModBundle();
        bundle.AccreditToEntity(culprit);
        foreach (ModType type in mods)
            bundle.AddScoreMod(ScoreModLibrary.instance.FetchMod(type));
        enemy.scoreModBundle = bundle;
        int before = Score.GetTotalScore();
        Score.CashInPointsFromKO(enemy, culprit);
        return Score.GetTotalScore() - before;
    }

    private static EnemySpawn Spawn(SpawnBehaviour behaviour, SpawnPos pos) =>
        new EnemySpawn { enemyPrefab = Prefabs.Monkey, spawnBehaviour = behaviour, spawnPos = pos };

    [Fact]
    public void SpawnsFollowTheirBehaviourAndTheWaveBudget()
    {
        StartRun("ANA");
        foreach (Enemy e in Session.GetEnemiesCopy())
            Object.Destroy(e.gameObject);
        EnemySpawner spawner = Session.enemySpawner;
        spawner.waves = new[]
        {
            new EnemyWave
            {
                maxTotalSpawnValue = 2, startHere = true,
                enemySpawns = new[] { Spawn(SpawnBehaviour.AfterHalfDelay, SpawnPos.Edge), Spawn(SpawnBehaviour.TogetherWithLast, SpawnPos.OppositeFromLast),
                    Spawn(SpawnBehaviour.AfterFullDelay, SpawnPos.Centre) },
            },
        };
        spawner.ResetSpawner();
        Run("wait 1.5");
        Assert.Empty(Session.enemies); // half of the 3.5 s interval
        Run("wait 0.3");
        Enemy first = Session.enemies.Single();
        Assert.Equal(0.75f * Session.arenaSize, first.transform.position.magnitude, 3);
        Run("wait 0.4"); // a quarter second after the last, budget or not
        Assert.Equal(-first.transform.position, Session.enemies[1].transform.position);

        Run("wait 4");
        Assert.Equal(2, Session.enemies.Count); // the wave's budget of 2 is spent
        spawner.OnEnemyKOed(first);
        Run("wait 0.2");
        Assert.Equal(3, Session.enemies.Count);
    }

    [Fact]
    public void KOPointsKeepOneBaseModAndPayACrowdRequestOnce()
    {
        StartRun("ANA");
        Enemy enemy = WaitForEnemy();
        enemy.spawnTime = -10f;
        Assert.Equal(12, KO(enemy, P(0), ModType.Bullet, ModType.Tackle)); // the tackle is dropped: 10, OneShot +2
        Assert.Equal(0, Points(ModType.Tackle));
        int baited = enemy.WasTacklingPlayer() ? 5 : 0;
        Assert.Equal(10 + baited, KO(enemy, null)); // nobody's: an Accident (Baited if it tackled) for the team alone
        Assert.Equal(12, Score.playerScoreTrackers[0].score);

        CrowdRequestHandler crowd = Session.enemySpawner.crowdRequestHandler;
        crowd.chanceForAnyRequest = 1f;
        crowd.crowdRequests = new[] { new CrowdRequest { weight = 1, scoreModType = ModType.Quickscope, extraPoints = 10, extraMtp = 1f, requiresOneOfEnemy = new Enemy.EnemyType[0] } };
        var wave = new EnemyWave { enemySpawns = new EnemySpawn[0] };
        wave.OnWaveStart();
        crowd.TryGenerateCrowdRequest(wave);
        Assert.Equal(25, KO(enemy, P(0), ModType.Bullet, ModType.Quickscope)); // 10, +2, +3, request +10
        Assert.Null(crowd.TryGetCurrentRequest());
        Assert.Equal(15, KO(enemy, P(0), ModType.Bullet, ModType.Quickscope));

        WalkOff();
        Assert.Equal(0, KO(enemy, null, ModType.Bullet)); // nothing once everyone is down
    }

    /// <summary>
    /// A shot's KOs worth over 50 points together become the one-shot record once the last has landed.
    /// </summary>
    [Fact]
    public void KOsOfOneShotOverFiftyPointsAreTheOneShotRecord()
    {
        StartRun("ANA");
        Enemy enemy = WaitForEnemy();
        enemy.spawnTime = -10f;
        int points = KO(enemy, P(0), ModType.Bullet, ModType.CookingHot, ModType.GorillaSmash) + KO(enemy, P(0), ModType.Bullet, ModType.CookingHot);
        Run("wait 1");
        Assert.True(points > 50);
        Assert.Equal(points, SaveController.Data.playerProfileData.registeredProfiles.Single().playerStats.arcade_mostPointsEarnedWithOneShot);
    }

    [Fact]
    public void SpawnKillsChainUpToTimesOnePointFive()
    {
        StartRun("ANA");
        Enemy enemy = WaitForEnemy();
        enemy.spawnTime = Time.time; // within 0.075 s per base point of landing
        Assert.Equal(new[] { 12, 14, 15, 15 }, Enumerable.Range(0, 4).Select(_ => KO(enemy, P(0), ModType.Bullet)));
        enemy.spawnTime = -10f;
        Assert.Equal(12, KO(enemy, P(0), ModType.Bullet)); // a one-shot, not a spawn kill: the chain breaks
        enemy.spawnTime = Time.time;
        Assert.Equal(12, KO(enemy, P(0), ModType.Bullet));
    }

    [Fact]
    public void EveryBerryCountsForEveryFallenPlayer()
    {
        StartRun("ANA", "BOB", "CY");
        WalkOff(2);
        WalkOff(3);
        Assert.Contains("Respawn: 5x", Lines);
        Assert.Contains("Respawn: 10x", Lines); // 5 more for each earlier fallen player
        for (int i = 0; i < 5; i++)
            EventManager.Invoke(EventType.OnBerryCollected);
        Assert.Equal("monkey-appear", P(1).GetComponent<Animator>().currentState);
        Assert.Equal(new[] { "Respawn: 5x" }, Lines.Where(l => l.StartsWith("Respawn:")));
    }
}
