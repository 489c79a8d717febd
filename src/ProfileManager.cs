/*
 * Maintains the lobby's list of player profiles and records which of them are taken. Start loads
 * the save data and fills the available list with the saved profiles. It then adds any default
 * profile whose name is not saved yet, registering and saving those defaults as it goes. Lobby
 * code steps through the list with the Assign methods, which mark profiles selected and set them
 * on a player config, and releases them with DeselectProfile or SetProfileSelected. Profiles
 * created in the lobby are held in a cache and written to the save only at game start, and only if
 * a player uses them. The class also builds an uppercase word list from a CSV to vet profile
 * names, and matches names against cheat codes.
 */
using ProtectedSaveFiles.Basic;
using System.Collections.Generic;
using System.Linq;
using static ProtectedSaveFiles.PlayerProfileDataBundle;
using UnityEngine;

public class ProfileManager : MonoBehaviour
{
    public static ProfileManager instance;

    public PlayerProfile[] defaultProfiles;

    /// <summary>
    /// Order matters: saved profiles come first, then new defaults, then profiles cached this
    /// session, and indexes used by the Assign methods refer to this order.
    /// </summary>
    readonly List<PlayerProfile> availableProfiles = new List<PlayerProfile>();
    List<PlayerProfile> selectedProfiles = new List<PlayerProfile>();
    /// <summary>
    /// Profiles made this session and not yet saved; it is created in Start, so it must not be used
    /// before then.
    /// </summary>
    List<PlayerProfile> cachedProfiles;

    [TextArea]
    public string censorListCSV;
    private List<string> censorList;
    public string[] cheatCodes;

    private void Awake() 
    {
        if (instance == null)
        {
            instance = this;

            EventManager.AddListener(EventType.OnGameStart, RegisterCachedNewProfiles);
        }
        else
            Destroy(gameObject);
    }
    void Start()
    {
        SaveController.Load();
           
        cachedProfiles = new List<PlayerProfile>();

        availableProfiles.Clear();
        foreach(PlayerProfile profile in SaveController.Data.playerProfileData.registeredProfiles)
        {
            if(profile != null)
                availableProfiles.Add(profile);
        }

        foreach (PlayerProfile profile in defaultProfiles)
        {
            if (profile == null)
                continue;

            // Defaults are matched to saved profiles by name, so a saved profile with the same
            // name replaces the default.
            bool alreadyRegistered = SaveController.Data.playerProfileData.registeredProfiles.Any(
                p => (p?.profileName == profile.profileName));
            if (alreadyRegistered)
                continue;

            availableProfiles.Add(profile);

            if(SaveController.Data.playerProfileData.registeredProfiles.All(
                p => (p?.profileName != profile.profileName)))
                RegisterNewProfile(profile);
        }

        InitCensor();
    }

    private void InitCensor()
    {
        censorList = new List<string>();
        string[] lines = censorListCSV.Split('\n');
        foreach (string l in lines)
        {
            // Quotes, commas and carriage returns are trimmed only from the ends of each line.
            string trimmed = l.Trim(new char[] {'"', ',', '\r'});
            // Entries longer than six characters are skipped and never censored, and blank lines
            // are skipped.
            if (trimmed.Length > 6 || trimmed.Length == 0)
                continue;

            censorList.Add(trimmed.ToUpper());
        }

        // With an empty CSV the list stays empty and the log names no word.
        Debug.Log("Added words like: " + censorList.FirstOrDefault());
    }

    /// <summary>
    /// Steps by delta from currentIndex, skipping profiles already taken, and returns null when
    /// stepping past either end. The event fires once the profile is assigned, so listeners see it.
    /// </summary>
    public PlayerProfile AssignProfile(int currentIndex, int delta, PlayerConfig config)
    {
        int newIndex = currentIndex + delta;

        // Stepping past either end, as when every profile is taken, assigns nothing.
        if (newIndex < 0 || newIndex > availableProfiles.Count - 1)
            return null;

        // Worked case: with A, B, C available and B taken, stepping right from A lands on B,
        // recurses from B and assigns C.
        if (selectedProfiles.Contains(availableProfiles[newIndex]))
            return AssignProfile(newIndex, delta, config);

        selectedProfiles.Add(availableProfiles[newIndex]);
        config.SetProfile(availableProfiles[newIndex]);
        EventManager.Invoke(EventType.OnLobbyProfileAssigned);

        return availableProfiles[newIndex];
    }

    public int GetIndexOfProfile(PlayerProfile profile)
    {
        return availableProfiles.IndexOf(profile);
    }

    public bool IsFirstAvailableProfile(PlayerProfile profile)
    {
        if (profile == null)
            return false;
        int indexOfProfile = GetIndexOfProfile(profile);
        
        if (indexOfProfile == 0)
            return GetIndexOfProfile(profile) == 0;

        // Every profile before this one must already be selected; a profile missing from the list
        // gets index -1, the loop does not run and the result is true.
        for (int i = indexOfProfile - 1; i >= 0; i--)
        {
            if (!selectedProfiles.Contains(availableProfiles[i]))
                return false;
        }

        return true;
    }

    public bool IsLastAvailableProfile(PlayerProfile profile)
    {
        if (profile == null)
            return false;
        
        // Only the position is checked here; unlike the first-profile check, whether later
        // profiles are selected is ignored.
        return GetIndexOfProfile(profile) == availableProfiles.Count - 1;
    }

    public PlayerProfile AssignLastProfile(PlayerConfig config)
    {
        // Starting one past the end makes the first step land on the last index.
        int currentIndex = availableProfiles.Count;
        return AssignProfile(currentIndex, -1, config);
    }

    public void SaveChangesToProfile(PlayerProfile profile)
    {
        DeselectProfile(profile);
    }

    public PlayerProfile AssignFirstAvailableProfile(PlayerConfig config)
    {
        // by assigning minus one we only have to go to the right
        int currentIndex = -1;
        return AssignProfile(currentIndex, 1, config);
    }
    
    public void DeselectProfile(PlayerProfile profile)
    {
        if (profile == null)
            return;
        
        selectedProfiles.Remove(profile);
    }
    
    public bool IsProfileNameInUse(string profileName)
    {
        return availableProfiles.Any(p => (p.profileName == profileName));
    }

    public bool IsAtLeastOneProfileAvailable()
    {
        if (availableProfiles == null)
            return false;

        // Counts free profiles by difference, which holds while every selected profile is also in
        // the available list.
        return availableProfiles.Count - selectedProfiles.Count >= 1;
    }

    public bool AreNoProfilesSelected()
    {
        return availableProfiles.All(p => !selectedProfiles.Contains(p));
    }

    public PlayerProfile GetFirstProfile()
    {
        return availableProfiles[0];
    }

    public void CacheNewProfile(string newProfileName)
    {
        PlayerProfile newProfile = new PlayerProfile(newProfileName);
        cachedProfiles.Add(newProfile);

        // Usable in the lobby at once, but saved only by RegisterCachedNewProfiles at game start.
        availableProfiles.Add(newProfile);
    }

    void RegisterCachedNewProfiles()
    {
        foreach(PlayerProfile p in cachedProfiles)
        {
            // A cached profile that no player config holds at game start stays unsaved; the cache
            // is not cleared, so a later game start can still save it.
            if (PlayerConfigManager.instance.GetPlayerConfigs().Select(c => c.GetProfile()).Contains(p))
                RegisterNewProfile(p);
        }
    }

    void RegisterNewProfile(PlayerProfile newProfile)
    {
        // This check keeps repeated game starts from adding the same profile twice.
        if (SaveController.Data.playerProfileData.registeredProfiles.Contains(newProfile))
            return;
        
        SaveController.Data.playerProfileData.registeredProfiles.Add(newProfile);
        SaveController.Save();

        Debug.Log("Profile registered: " + newProfile.profileName);
    }

    public void ClearProfiles()
    {
        availableProfiles.Clear();
        selectedProfiles.Clear();
        cachedProfiles.Clear();
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener(EventType.OnGameStart, RegisterCachedNewProfiles);
    }

    public bool AreNoProfilesRegistered()
    {
        return availableProfiles.Count == 0;
    }

    public void SetProfileSelected(PlayerProfile profile, bool isSelected)
    {
        if (isSelected)
            selectedProfiles.Add(profile);
        else
            selectedProfiles.Remove(profile);
    }

    public List<string> GetCensorList()
    {
        return censorList;
    }

    public bool IsNameSFW(string enteredName)
    {
        foreach (string s in censorList)
        {
            // Contains here is ordinal and case-sensitive, and entries are stored uppercased, so
            // only an uppercase occurrence in the name is matched.
            if (enteredName.Contains(s))
                return false;
        }
        return true;
    }

    public bool IsCheatCodeEntered(string profileName)
    {
        // Needs an exact, case-sensitive match with one of the codes.
        return cheatCodes.Contains(profileName);
    }

    public void DeleteProfile(PlayerProfile profile)
    {
        SaveController.Data.playerProfileData.DeleteProfile(profile);
        SaveController.Save();

        availableProfiles.Remove(profile);

        if (cachedProfiles.Contains(profile))
            cachedProfiles.Remove(profile);
    }
}
