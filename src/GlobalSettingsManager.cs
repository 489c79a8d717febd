/*
 * Keeps display, control and audio settings in memory on a single instance. Audio changes are
 * forwarded at once to GlobalSfxPlayer, and SaveSettings writes all of them to PlayerPrefs. The
 * other setters only store their value.
 */
using UnityEngine;

public class GlobalSettingsManager : MonoBehaviour
{
    public static GlobalSettingsManager instance;

    // Settings
    private bool enableScreenshake = true;
    /// <summary>
    /// Stored as given with no range check, and saved under the key screenshakeIntensity.
    /// </summary>
    private int screenshakeIntensityLevel = 1;
    private bool showAimIndicators = true;
    private bool showPlayerNames = true;
    private bool inverseAimDir = false;
    private bool cameraFollowsP1 = false;
    private bool enableSpeedrunTimer = false;

    /// <summary>
    /// Volumes are kept exactly as passed and forwarded unchanged by their setters.
    /// </summary>
    private float musicVolume = 1f;
    private float sfxVolume = 1f;
    private float screechVolume = 1f;
    private bool isEverythingMuted = false;

    /// <summary>
    /// A second copy destroys its whole GameObject, including any other components on it, while the
    /// first instance stays registered.
    /// </summary>
    private void Awake()
    {
        // Make this the singleton

        if (instance == null)
        {
            // If there is not already an instance of GlobalSettingsManager, set it to this.
            instance = this;
        }
        else
        {
            //If instance already exists:
            //Destroy this, this enforces our singleton pattern so there can only be one instance of GlobalSettingsManager.
            Destroy(gameObject);
        }
    }

    public void SetEnableScreenshake(bool enable)
    {
        enableScreenshake = enable;
    }

    public void SetShowPlayerNames(bool enable)
    {
        showPlayerNames = enable;
    }

    public void SetShowAimIndicators(bool enable)
    {
        showAimIndicators = enable;
    }

    public void SetInverseAimDir(bool enable)
    {
        inverseAimDir = enable;
    }

    public void SetCameraFollowsP1(bool enable)
    {
        cameraFollowsP1 = enable;
    }

    public void SetEnableSpeedrunTimer(bool enable)
    {
        enableSpeedrunTimer = enable;
    }

    public void SetMuteEverything(bool enable)
    {
        isEverythingMuted = enable;
        // Needs GlobalSfxPlayer.instance to exist when called, as do the three volume setters.
        GlobalSfxPlayer.instance.ToggleMute(enable);
    }
    public void SetMusicVolume(float volume)
    {
        musicVolume = volume;
        GlobalSfxPlayer.instance.SetMusicVolume(volume);
    }

    public void SetSfxVolume(float volume)
    {
        sfxVolume = volume;
        GlobalSfxPlayer.instance.SetGlobalSfxVolume(volume);
    }

    public void SetScreechVolume(float volume)
    {
        screechVolume = volume;
        GlobalSfxPlayer.instance.SetMonkeyScreechVolume(volume);
    }

    public void SaveSettings()
    {
        // Booleans are stored as 1 or 0 ints. These key strings must match whatever reads the
        // preferences back.
        PlayerPrefs.SetInt("enableScreenshake", enableScreenshake ? 1 : 0);
        PlayerPrefs.SetInt("screenshakeIntensity", screenshakeIntensityLevel);
        PlayerPrefs.SetInt("showPlayerNames", showPlayerNames ? 1 : 0);
        PlayerPrefs.SetInt("showAimIndicators", showAimIndicators ? 1 : 0);
        PlayerPrefs.SetInt("inverseAimDir", inverseAimDir ? 1 : 0);
        PlayerPrefs.SetInt("cameraFollowsP1", cameraFollowsP1 ? 1 : 0);
        PlayerPrefs.SetInt("enableSpeedrunTimer", enableSpeedrunTimer ? 1 : 0);
        PlayerPrefs.SetFloat("musicVolume", musicVolume);
        PlayerPrefs.SetFloat("sfxVolume", sfxVolume);
        PlayerPrefs.SetFloat("screechVolume", screechVolume);
        PlayerPrefs.SetInt("isEverythingMuted", isEverythingMuted ? 1 : 0);
        // Writes the preferences to storage now rather than when the application quits.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Only stores the level and forwards nothing, unlike the audio setters.
    /// </summary>
    public void SetScreenshakeIntensity(int intensityLevel)
    {
        screenshakeIntensityLevel = intensityLevel;
    }
}
