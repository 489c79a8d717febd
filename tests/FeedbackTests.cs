using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using ModType = ScoreModLibrary.ModType;

/// <summary>
/// Music and rhythm shots, impact feedback, the in-game tutorial; then the rhythm
/// window and the screenshake intensity rules.
/// </summary>
public class FeedbackTests : VersusTest
{
    /// <summary>
    /// Runs frames until the metronome's next beat.
    /// </summary>
    private static void RunToBeat()
    {
        // The lambda sets this captured local, and the same onBeat instance goes to RemoveListener
        // so the listener really is removed. The loop has no frame limit, so a metronome that
        // never beats hangs the test.
        bool beat = false;
        Action onBeat = () => beat = true;
        EventManager.AddListener(EventType.OnBeatHit, onBeat);
        while (!beat)
            StandIn.Frame();
        EventManager.RemoveListener(EventType.OnBeatHit, onBeat);
    }

    /// <summary>
    /// ANA holds fire and lets go on the second beat from now, late by offset seconds.
    /// </summary>
    private static void ShootOnBeat(float offset = 0f)
    {
        InputDriver.Press("gamepad1", "rightTrigger");
        RunToBeat();
        RunToBeat();
        // With offset 0 the trigger is let go in the very frame in which the second beat fired.
        StandIn.RunSeconds(offset);
        InputDriver.Release("gamepad1", "rightTrigger");
    }

    /// <summary>
    /// Runs the action with the console captured (the rumble stand-in prints there).
    /// </summary>
    private static string Console(Action action)
    {
        TextWriter console = System.Console.Out;
        var captured = new StringWriter();
        System.Console.SetOut(captured);
        try
        {
            action();
        }
        finally
        {
            // Restored in finally, so an assertion failing inside action does not leave later
            // console output captured.
            System.Console.SetOut(console);
        }
        return captured.ToString();
    }

    private byte[] WriteCustomSoundtrack()
    {
        // These bytes are only compared back with the playing clip's data, so any content serves;
        // the stub loader keeps a file's bytes as AudioClip.data without decoding them.
        byte[] ogg = { 0x4f, 0x67, 0x67, 0x53 };
        Directory.CreateDirectory(Path.Combine(Folder, "StreamingAssets"));
        File.WriteAllBytes(Path.Combine(Folder, "StreamingAssets", "custom.ogg"), ogg);
        return ogg;
    }

    [Fact]
    public void CustomSoundtrackPlaysAndShotsOnTheBeatAreRhythmShots()
    {
        byte[] ogg = WriteCustomSoundtrack();
        StartVersus();
        var source = GameManager.instance.musicPlayer.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Equal(ogg, source.clip.data);

        var streaks = new List<int>();
        // Each rhythm shot reports the current streak, so two on-beat shots in a row give 1 and
        // then 2.
        EventManager<int>.AddListener(EventType.OnRhythmShot, streaks.Add);
        Run("stick gamepad1 right 0 1");
        ShootOnBeat();
        Run("stick gamepad1 right 0 -1"); // aim back, so the recoil brings ANA back
        ShootOnBeat();
        Assert.Equal(new[] { 1, 2 }, streaks);
        Assert.True(P(0).scoreModBundle.HasModOfType(ModType.MusicalShot));

        // Released 0.15 seconds after the beat: no rhythm event fires, and afterwards the
        // musical-shot mod is no longer held.
        ShootOnBeat(0.15f);
        Assert.Equal(new[] { 1, 2 }, streaks);
        Assert.False(P(0).scoreModBundle.HasModOfType(ModType.MusicalShot));
    }

    [Fact]
    public void CustomSoundtrackLoadedAfterTheLoopStartedTakesItsPlace()
    {
        byte[] ogg = WriteCustomSoundtrack();
        Start();
        var source = GameManager.instance.musicPlayer.GetComponent<AudioSource>();
        // At half a frame step the intro finishes within the first frame, before custom.ogg is in
        // place, so the loop has to switch to the custom clip later.
        source.clip.length = StandIn.step / 2; // the intro ends before custom.ogg has loaded
        Run("wait 1");
        Assert.True(source.isPlaying);
        Assert.Equal(ogg, source.clip.data);
    }

    [Fact]
    public void TackleShakesTheScreenStopsTimeAndRumblesTheTacklersPad()
    {
        SaveProfile("ANA");
        SaveProfile("BOB");
        StartAtMenu();
        // One click on screenshake intensity changes the preference before the match, and the
        // checks below expect hitstun to reach a 0.1 time scale.
        Run("click settings", "wait 1", "click screenshake intensity", "click back", "wait 1", "click play", "wait 1", "click versus", "wait 1");
        JoinAndReady();
        Transform rig = UnityEngine.Object.FindObjectOfType<ImpactSimulator>().transform.parent;

        // BOB, just right of ANA, fires away from her: the recoil tackles her.
        P(1).transform.position = P(0).transform.position + new Vector3(1.1f, 0f, 0f);
        Run("stick gamepad2 right 1 0", "press gamepad2 rightTrigger", "wait 0.3");
        bool shaken = false;
        float slowest = 1f;
        string rumble = Console(() =>
        {
            InputDriver.Release("gamepad2", "rightTrigger");
            for (int i = 0; i < 5; i++)
            {
                StandIn.Frame();
                // The rig rests at (0, 0, -10); any other position during these five frames counts
                // as a shake.
                shaken |= rig.position != new Vector3(0f, 0f, -10f);
                slowest = Math.Min(slowest, Time.timeScale);
            }
        });
        Assert.True(shaken);
        Assert.Equal(0.1f, slowest);
        // Only the tackler's pad, the second one, rumbles; the first pad stays silent.
        Assert.Contains("Rumble Two: 1 1", rumble);
        Assert.DoesNotContain("Rumble One", rumble);
        // One second later time runs at normal speed again and the rig is back at rest.
        Run("wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(new Vector3(0f, 0f, -10f), rig.position);

        // BOB's glove punch on ANA rumbles BOB's pad.
        Run("tap gamepad2 buttonWest");
        P(1).transform.position = P(0).transform.position - new Vector3(2f, 0f, 0f);
        rumble = Console(() => Run("press gamepad2 rightTrigger", "wait 0.2", "release gamepad2 rightTrigger", "wait 0.5"));
        Assert.Contains("Rumble Two", rumble);
        Assert.DoesNotContain("Rumble One", rumble);
    }

    [Fact]
    public void NewProfileSeesTutorialPromptsTickOffAsItPlays()
    {
        StartVersus(anasHighestWave: 0);
        Assert.Equal(1, Lines.Count(l => l == "Move")); // ANA's only: BOB has played before
        var tutorial = P(0).GetComponentInChildren<PlayerTutorialCanvas>();
        Color Tick(InputPrompt prompt) => prompt.GetComponentInChildren<TMP_Text>().color;

        // Moving and then releasing the stick completes Move but leaves Aim at its default colour;
        // the Shoot prompt shows only once aiming is done.
        Run("stick gamepad1 left 1 0", "stick gamepad1 left 0 0");
        Assert.Equal(tutorial.completedColour, Tick(tutorial.moveInputPrompt));
        Assert.Equal(tutorial.defaultColour, Tick(tutorial.aimInputPrompt));
        Run("stick gamepad1 right 0 1");
        Assert.Equal(tutorial.completedColour, Tick(tutorial.aimInputPrompt));
        Assert.Contains("Shoot", Lines);

        // After a shot and a one-second wait, neither the Move nor the Shoot prompt is among the
        // screen lines.
        Run("press gamepad1 rightTrigger", "wait 0.3", "release gamepad1 rightTrigger", "wait 1");
        Assert.DoesNotContain("Move", Lines);
        Assert.DoesNotContain("Shoot", Lines);
    }

    [Fact]
    public void RhythmWindowSpansTheBeatAndOnlyCloseShotsGrowTheStreak()
    {
        StartAtMenu();
        StandIn.RunSeconds(2f); // past the intro, into the loop
        MusicPlayer music = GameManager.instance.musicPlayer;
        RunToBeat();
        StandIn.RunSeconds(0.1f);
        Assert.False(music.DetermineIfRhythmShot()); // between beats

        var streak = new List<int>();
        void OnBeats(int beats, int framesAfter = 0)
        {
            for (int i = 0; i < beats; i++)
                RunToBeat();
            for (int i = 0; i < framesAfter; i++)
                StandIn.Frame();
            Assert.True(music.DetermineIfRhythmShot());
            streak.Add(music.GetRhythmScore());
        }
        OnBeats(1);
        // With framesAfter 15 the shot lands just before the following beat and still counts, so
        // the window spans both sides of a beat.
        OnBeats(1, 15); // just before the next beat
        OnBeats(1);
        OnBeats(1);
        OnBeats(1);
        OnBeats(4); // spaced out: the streak drops to 2
        OnBeats(7); // after a long pause it starts again
        // Trace: close shots one beat apart give 1, 2, 3, 4, and the fifth stays at 4, so the
        // streak stops at 4; four beats apart it drops to 2, and seven beats apart it restarts at
        // 1.
        Assert.Equal(new[] { 1, 2, 3, 4, 4, 2, 1 }, streak);
    }

    [Fact]
    public void ScreenshakeAndHitstunFollowTheIntensityPreference()
    {
        StartVersus();
        Transform rig = UnityEngine.Object.FindObjectOfType<ImpactSimulator>().transform.parent;
        string Impact(float velocity)
        {
            bool shaken = false;
            float slowest = 1f;
            string rumble = Console(() =>
            {
                // Raises the impact directly with 2, the given velocity and false; the five frames
                // after it record any shake and the slowest time scale, then one second lets both
                // settle before the next call.
                EventManager<int, float, bool>.Invoke(EventType.OnImpact, 2, velocity, false);
                for (int i = 0; i < 5; i++)
                {
                    StandIn.Frame();
                    shaken |= rig.position != new Vector3(0f, 0f, -10f);
                    slowest = Math.Min(slowest, Time.timeScale);
                }
                StandIn.RunSeconds(1f);
            });
            // A full response reads "shake hitstun rumble " without the trailing space, and no
            // response at all gives "".
            return (shaken ? "shake " : "") + (slowest < 1f ? "hitstun " : "") + (rumble.Contains("Rumble Three: 1 1") ? "rumble" : "");
        }

        // No preference saved yet: level 1, as the settings show.
        Assert.Equal("shake rumble", Impact(20f));
        Assert.Equal("shake hitstun rumble", Impact(40f));
        // SetInt without Save still takes effect, because reads go through the same cached values.
        PlayerPrefs.SetInt("screenshakeIntensity", 2);
        Assert.Equal("shake hitstun rumble", Impact(20f));
        // Level 2 already gives hitstun at velocity 20, while level 0 turns off shake, hitstun and
        // rumble even at 40.
        PlayerPrefs.SetInt("screenshakeIntensity", 0);
        Assert.Equal("", Impact(40f));
    }
}
