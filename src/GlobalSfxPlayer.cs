/*
 * Plays sound effects by enum key and drives the audio mixer's volume groups. Start builds the
 * key-to-clips map from the inspector list and applies the saved volume and mute settings, so Play
 * works only after Start has run. Each play picks one clip at random from the key's array and
 * fires it as a one-shot on this object's single AudioSource.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class GlobalSfxPlayer : MonoBehaviour
{
    public static GlobalSfxPlayer instance;
    
    public enum SFX { Dizzy, EatApple, LandInArena, Bonk, UITick, Fall, BananaPeelSpawn, ImpactLight, ImpactMedium, ImpactHeavy, MonkeySlip,
    MonkeyCoyoteHover, LeaderboardClimb, RoundStart, RoundEnd, ImpactTackle, PineappleExplosion, CountdownBleep, Surfing, Sparkle, Powerup, PlumImpact,
    MetalClang, HatUnlocked, DeleteProfilePrompt, DeleteProfileConfirm, RampageActivated, RampageConsumed, MintKO, PinkKO, Invincible, InvincibleReflect, InvincibleLift,
    KingGorillaSpawn}
    
    private readonly Dictionary<SFX, AudioClip[]> soundMap = new Dictionary<SFX, AudioClip[]>();
    
    public AudioMixer mixer;
    private AudioSource audioSource;

    public SoundEffect[] sounds;

    private void Awake() {
        if (instance == null) {
            instance = this;
            audioSource = GetComponent<AudioSource>();
        } else {
            Destroy(gameObject);
        }
    }

    void Start() {
        foreach (SoundEffect sfx in sounds) {
            // Add throws on a repeated key, so each SFX value may appear only once in sounds, and
            // a key absent from sounds makes Play throw.
            soundMap.Add(sfx.sfxEnum, sfx.clips);
        }
        
        SetMusicVolume(PlayerPrefs.GetFloat("musicVolume", 1f));
        SetGlobalSfxVolume(PlayerPrefs.GetFloat("sfxVolume", 1f));
        SetMonkeyScreechVolume(PlayerPrefs.GetFloat("screechVolume", 1f));
        ToggleMute(PlayerPrefs.GetInt("isEverythingMuted", defaultValue: 0) != 0);
    }

    #region Playing Methods
    public void Play(SFX sfx) {
        audioSource.pitch = 1f;
        // Integer Random.Range excludes the upper bound, so the index stays inside the array; the
        // array needs at least one clip.
        var randomizer = Random.Range(0, soundMap[sfx].Length);
        audioSource.PlayOneShot(soundMap[sfx][randomizer]);
    }
    
    public void Play(SFX sfx, float pitchVar) {
        // Pitch varies evenly around 1; for example, a pitchVar of 0.1 gives a pitch between 0.9
        // and 1.1.
        audioSource.pitch = 1 + Random.Range(-pitchVar, pitchVar);
        var randomizer = Random.Range(0, soundMap[sfx].Length);
        audioSource.PlayOneShot(soundMap[sfx][randomizer]);
    }

    public void PlayPitched(SFX sfx, float pitch) {
        audioSource.pitch = pitch;
        var randomizer = Random.Range(0, soundMap[sfx].Length);
        audioSource.PlayOneShot(soundMap[sfx][randomizer]);
    }
    #endregion

    #region Volume
    public void SetMusicVolume(float volume) {
        // Turns a linear slider value into decibels: 1 gives 0 dB, 0.5 about -6 dB, and the 0.001
        // floor gives -60 dB, which avoids taking the log of zero.
        var vol = Mathf.Clamp(volume, 0.001f, 1.0f);
        mixer.SetFloat("MusicVolume", Mathf.Log10(vol) * 20);
    }

    public void SetGlobalSfxVolume(float volume) {
        var vol = Mathf.Clamp(volume, 0.001f, 1.0f);
        mixer.SetFloat("SfxVolume", Mathf.Log10(vol) * 20);
    }

    public void SetMonkeyScreechVolume(float volume) {
        var vol = Mathf.Clamp(volume, 0.001f, 1.0f);
        mixer.SetFloat("ScreechVolume", Mathf.Log10(vol) * 20);
    }

    public void ToggleMute(bool enable) {
        // Muting sets the master group to -80 dB and unmuting sets it to 0 dB, independent of the
        // three group volumes.
        mixer.SetFloat("MasterVolume", enable ? -80 : 0);
    }
    #endregion
    
}

[System.Serializable]
public class SoundEffect
{
    public GlobalSfxPlayer.SFX sfxEnum;
    public AudioClip[] clips;
}
