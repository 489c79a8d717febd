/*
 * Plays a looping soundtrack and builds a beat clock from the audio source's playback position, so
 * beats follow the music rather than frame time. Start works out beat length and reaction window
 * from bpm and starts loading an optional OGG file from StreamingAssets, which replaces the loop
 * once it is ready. Each Update restarts the loop if the source stopped while the game is
 * unpaused, then Metronome advances the timer, raises beat events and counts down the rhythm-score
 * reset. DetermineIfRhythmShot reads the same timer to judge whether a shot lands near a beat,
 * then raises and caps rhythmScore and plays the coin sound for that score.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class MusicPlayer : MonoBehaviour
{
    AudioSource audioSource;
    public AudioClip loopable;
    public SfxPlayer rhythmSfxPlayer;
    /// <summary>
    /// Stays false until Update first starts the loop; it gates rhythm scoring and decides whether
    /// a loaded custom track must replace the clip that is already playing.
    /// </summary>
    bool isPlayingLoopable;

    [Header("Rhythm-related")]
    public AudioClip[] coinSounds;
    float beatDuration;

    [Range(0, 1)]
    public float timingReactionWindowRatio;
    float reactionWindow;

    float lastTime;
    float deltaTime;
    float timer;
    int beatCounter;
    int rhythmScore;
    /// <summary>
    /// Beats left before rhythmScore drops back to 0; a rhythm shot sets it and each beat in
    /// Metronome lowers it.
    /// </summary>
    int beatsBeforeRhythmScoreReset;

    float lastRhythmShotTime;

    public float bpm = 182;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        lastTime = 0;
        deltaTime = 0;
        timer = 0;
        // At the default 182 bpm a beat lasts 60/182 ≈ 0.33 s, and a ratio of 0.2 gives a window
        // of ≈ 0.066 s on each side of the beat. Both values are computed only here, so changing
        // bpm later has no effect.
        beatDuration = 60 / bpm; // seconds per beat
        reactionWindow = beatDuration * timingReactionWindowRatio;

        StartCoroutine(TryLoadCustomSoundtrack());
    }

    IEnumerator TryLoadCustomSoundtrack()
    {
        string path = Application.dataPath + "/StreamingAssets/" + "custom.ogg";
        if (File.Exists(path))
        {
            UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.OGGVORBIS);
            ((DownloadHandlerAudioClip)uwr.downloadHandler).streamAudio = true;
            yield return uwr.SendWebRequest();
            DownloadHandlerAudioClip dHA = (DownloadHandlerAudioClip)uwr.downloadHandler;
            if (dHA.isDone)
            {
                if (dHA.audioClip != null) // should not be null anymore but just to be safe...
                {
                    loopable = DownloadHandlerAudioClip.GetContent(uwr);
                    // If the loop has not started yet, assigning loopable is enough, because
                    // Update picks it up when it first starts playback.
                    if (isPlayingLoopable) // the default loop already started: switch it to the custom track
                    {
                        audioSource.clip = loopable;
                        audioSource.Play();
                    }
                    Debug.Log("Playing song using Audio Source!");
                }
                else
                {
                    Debug.Log("Couldn't find a valid AudioClip :(");
                }
            }
            else
            {
                Debug.Log("The download process is not completely finished.");
            }
        }
        else
        {
            Debug.Log("Unable to locate converted song file.");
        }
    }

    void Update()
    {
        // While the game is paused (time scale 0) the source is paused, not ended:
        // TogglePause(false) resumes it where it was.
        if (!audioSource.isPlaying && Time.timeScale > 0)
        {
            isPlayingLoopable = true;
            audioSource.clip = loopable;
            audioSource.loop = true;
            audioSource.Play();
        }

        Metronome();
    }

    void Metronome()
    {
        if (audioSource.time < beatDuration) // when audio source time loops
        {
            timer = audioSource.time;
        }

        // The step is measured on audioSource.time rather than Time.deltaTime, so a paused source
        // adds nothing and the beat stays in step with the clip.
        deltaTime = audioSource.time - lastTime;
        timer += deltaTime;

        if (timer >= beatDuration)
        {
            beatCounter += 1;

            EventManager.Invoke(EventType.OnBeatHit);
            // Every fourth beat since start also raises OnFourthBeatHit; beatCounter is never
            // reset.
            if (beatCounter % 4 == 0)
            {
                EventManager.Invoke(EventType.OnFourthBeatHit);
            }

            // Subtracting instead of zeroing keeps the overshoot, so it carries into the next
            // beat.
            timer -= beatDuration;


            if (beatDuration > 60f / bpm * 2f) // safety check
            {
                Debug.LogWarning("SOMETHING WENT WRONG HERE");
            }

            if (rhythmScore > 0 && beatsBeforeRhythmScoreReset > 0)
            {
                beatsBeforeRhythmScoreReset -= 1;
                if (beatsBeforeRhythmScoreReset == 0)
                {
                    rhythmScore = 0;
                }
            }
        }
        lastTime = audioSource.time;
    }

    public bool DetermineIfRhythmShot()
    {
        if (!isPlayingLoopable) return false; // we should only do rhythm logic when actually playing our music..

        // The timer measures time since the last beat, so a shot counts when it falls within
        // reactionWindow after a beat or within reactionWindow before the next one.
        if (timer < reactionWindow || timer > beatDuration - reactionWindow)
        {
            int subtract = 4;

            // The cap depends on how recent the previous rhythm shot was: under 2.5 beats allows
            // up to 4, under 3.5 up to 3, under 4.5 up to 2, otherwise 1. Example: with
            // rhythmScore 3 and the last shot 3 beats ago, subtract is 2, so the score becomes
            // Clamp(4, 0, 3) = 3.
            if (Time.time - lastRhythmShotTime < beatDuration * 2.5f)
            {
                subtract = 1;
            }
            else if (Time.time - lastRhythmShotTime < beatDuration * 3.5f)
            {
                subtract = 2;
            }
            else if (Time.time - lastRhythmShotTime < beatDuration * 4.5f)
            {
                subtract = 3;
            }

            rhythmScore = Mathf.Clamp(rhythmScore + 1, 0, 5 - subtract);
            PlayMetronomeSound();

            EventManager<int>.Invoke(EventType.OnRhythmShot, rhythmScore);

            // A shot just after a beat gets 5 beats before the reset, and a shot just before the
            // next beat gets 6, because that next beat comes almost at once and uses up one count.
            beatsBeforeRhythmScoreReset = (timer < reactionWindow) ? 5 : 6;
            lastRhythmShotTime = Time.time;

            return true;
        }
        else
        {
            return false;
        }
    }

    public int GetRhythmScore()
    {
        return rhythmScore;
    }

    void PlayMetronomeSound()
    {
        // rhythmScore is between 1 and 4 here, so coinSounds needs at least four entries, one per
        // score level.
        rhythmSfxPlayer.SetClip(coinSounds[rhythmScore - 1]);
        rhythmSfxPlayer.Play();
    }

    public void SetVolume(float value)
    {
        // The input is scaled to a tenth, so 1 gives a volume of 0.1; GetVolume returns this
        // scaled value, not the input.
        audioSource.volume = .1f * value;
    }

    public void TogglePause(bool isGamePaused)
    {
        if (isGamePaused)
        {
            audioSource.Pause();
        }
        else
        {
            audioSource.UnPause();
        }
    }

    public float GetVolume()
    {
        return audioSource.volume;
    }

    public void ToggleMute(bool enable)
    {
        audioSource.mute = enable;
    }

}
