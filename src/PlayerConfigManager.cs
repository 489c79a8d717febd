/*
 * Manages the lobby's player roster and each player's monkey and hat choice, through a single
 * instance exposed as instance. OnPlayerJoined and OnPlayerLeft add or remove PlayerConfig
 * entries, attach or detach them through the PlayerConfigWindowAssigner, and re-check the ready
 * countdown after each change. A menu-scene load removes every player input and its config. The
 * sprite and hat methods step an index through the sprites and hatSprites arrays with wraparound,
 * skip hats the player may not use, and keep each config's index and UID fields in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtectedSaveFiles;
using ProtectedSaveFiles.Basic;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerConfigManager : MonoBehaviour
{
    private MainUIController mainUIController;
    private PlayerInputManager piManager;
    /// <summary>
    /// Found on each menu-scene load, with inactive objects included, and used by OnPlayerLeft,
    /// RefreshAllBumperIcons and OnLobbyExit. OnPlayerJoined looks up its own copy instead.
    /// </summary>
    private PlayerConfigWindowAssigner configWindowAssigner;
    /// <summary>
    /// Kept in join order. OnPlayerReady indexes it by the ID it receives, so that ID must be a
    /// position in this list and not a playerIndex.
    /// </summary>
    private List<PlayerConfig> playerConfigs;
    public PlayerSprite[] sprites;
    public HatSprite[] hatSprites;
    public Sprite unknownHatSprite;

    public static PlayerConfigManager instance { get; private set; }

    private void Awake()
    {
        // A second copy destroys its own GameObject and returns before it sets instance or
        // subscribes, so only the first copy listens.
        if (instance)
        {
            Debug.LogWarning("SINGLETON - Trying to create another instance! (not good)");
            Destroy(gameObject);
            return;
        }

        instance = this;
        piManager = GetComponent<PlayerInputManager>();
        playerConfigs = new List<PlayerConfig>();

        EventManager.AddListener(EventType.OnMenuSceneLoaded, OnMenuSceneLoaded);
    }

    // OnMenuSceneLoaded
    // - Purges all player inputs and their configs on the menu scene
    private void OnMenuSceneLoaded()
    {
        configWindowAssigner = FindObjectOfType<PlayerConfigWindowAssigner>(true);

        // Walks down from piManager.playerCount - 1 and reads PlayerInput.all at the same
        // position. Each input's matching config, if there is one, is set to not ready, removed,
        // and has its profile deselected before the input's GameObject is destroyed.
        for (int i = piManager.playerCount - 1; i >= 0; --i)
        {
            PlayerInput pi = PlayerInput.all[i];
            PlayerConfig conf = playerConfigs.FirstOrDefault(p => p.playerIndex == pi.playerIndex);
            if (conf != null)
            {
                // Reset config player ready and remove from playerConfigs
                conf.isReady = false;
                playerConfigs.Remove(conf);

                ProfileManager.instance.DeselectProfile(conf.GetProfile());
            }

            Destroy(PlayerInput.all[i].gameObject);
        }
    }

    public void OnPlayerReady(int playerID, bool isReady = true)
    {
        playerConfigs[playerID].isReady = isReady;
        // Every change in readiness re-runs the countdown check, which starts the countdown only
        // when all players are ready.
        ToggleCountdown();
    }

    public void OnPlayerJoined(PlayerInput pi)
    {
        // Check if lobby is interactable - if it is not, the window assigner will be null so the player should be ignored

        PlayerConfigWindowAssigner configWindowAssigner = FindObjectOfType<PlayerConfigWindowAssigner>(false);
        // FindObjectOfType with false finds only active objects, so a hidden lobby gives null and
        // the join is ignored without creating a config.
        if (!configWindowAssigner || !configWindowAssigner.gameObject.activeInHierarchy || !configWindowAssigner.gameObject.activeSelf)
        {
            return;
        }

        Debug.Log(playerConfigs.Count);

        // check for duplicate players
        if (!playerConfigs.Any(p => p.playerIndex == pi.playerIndex))
        {
            pi.transform.SetParent(transform);
            PlayerConfig pConfig = new(pi);
            playerConfigs.Add(pConfig);

            // Takes the first window with no config. If every window is taken, First throws
            // InvalidOperationException.
            configWindowAssigner.AssignButtonToPlayer(pConfig);

            // Log player count change
            EventManager<int>.Invoke(EventType.OnLobbyPlayerCountChanged, playerConfigs.Count);
        }

        // Also runs when the join was a duplicate, which re-checks readiness against the unchanged
        // list.
        ToggleCountdown();
    }

    public void OnPlayerLeft(PlayerInput pi)
    {
        PlayerConfig pConfig = playerConfigs.FirstOrDefault(p => p.playerIndex == pi.playerIndex);

        // An input that never got a config, for example one that joined while the lobby was
        // hidden, leaves without side effects.
        if (pConfig == null)
        {
            return;
        }

        pConfig.isReady = false;
        playerConfigs.Remove(pConfig);

        ProfileManager.instance.DeselectProfile(pConfig.GetProfile());

        // Uses the window assigner cached at the last menu-scene load.
        configWindowAssigner.UnassignButtonFromPlayer(pConfig);

        // Player #1 disconnected or manually left game (from menus) - kick everyone else!
        if (pConfig.playerIndex == 0)
        {
            // Iterates over a copy, because removing from playerConfigs while enumerating it
            // directly would throw InvalidOperationException.
            foreach (PlayerConfig p in new List<PlayerConfig>(playerConfigs))
            {
                playerConfigs.Remove(p);
                ProfileManager.instance.DeselectProfile(p.GetProfile());
                configWindowAssigner.UnassignButtonFromPlayer(p);
            }

            playerConfigs = new List<PlayerConfig>();
        }

        // Runs after the kick above, so the countdown sees the players who are left.
        ToggleCountdown();

        // Log player count change
        EventManager<int>.Invoke(EventType.OnLobbyPlayerCountChanged, playerConfigs.Count);
    }

    public List<PlayerConfig> GetPlayerConfigs()
    {
        return playerConfigs;
    }

    private void ToggleCountdown()
    {
        // Inactive objects are included in the search. Whether the lobby is live is decided by the
        // isActiveAndEnabled check below.
        LobbyCountdown countdown = FindObjectOfType<LobbyCountdown>(true);

        // Check if lobby is interactable - if it is not, the countdown should be ignored
        if (!countdown.isActiveAndEnabled)
        {
            return;
        }

        // Coop starts the countdown with one or more players who are all ready, and Versus needs
        // at least two who are all ready. Any other case stops it, and a mode other than these two
        // leaves it as it is. Example: Versus with two players, one of them ready, reaches
        // StopCountdown.
        if (GameManager.instance.gameMode == GameMode.Coop)
        {
            // Start ready countdown
            if (playerConfigs.Count > 0)
            {
                if (playerConfigs.All(config => config.isReady))
                {
                    // Begin countdown
                    countdown.StartCountdown();
                    return;
                }
            }

            // Stop ready countdown
            countdown.StopCountdown();
        }
        else if (GameManager.instance.gameMode == GameMode.Versus)
        {
            // Start ready countdown
            if (playerConfigs.Count >= 2)
            {
                if (playerConfigs.All(config => config.isReady))
                {
                    // Begin countdown
                    countdown.StartCountdown();
                    return;
                }
            }

            // Stop ready countdown
            countdown.StopCountdown();
        }
    }

    public void RegisterNewProfiles()
    {
        foreach (PlayerConfig pConfig in playerConfigs)
        {
        }
    }

    public void ResetConfigs()
    {
        // Joining is disabled before the teardown, so no new input can be added while the list is
        // emptied.
        PlayerInputManager.instance.DisableJoining();

        // Iterates over a copy so the removals don't disturb the enumeration. Each config's input
        // GameObject is destroyed along with the config.
        foreach (PlayerConfig playerConfig in new List<PlayerConfig>(playerConfigs))
        {
            Destroy(playerConfig.input.gameObject);
            playerConfigs.Remove(playerConfig);
        }

        playerConfigs = new List<PlayerConfig>();
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener(EventType.OnMenuSceneLoaded, OnMenuSceneLoaded);
    }

    /// <summary>
    /// Steps back one monkey sprite with wraparound. With four sprites, index 0 gives (4 + 0 - 1) %
    /// 4 = 3. isTaken is not checked.
    /// </summary>
    public int AssignPreviousSpriteToPlayer(PlayerConfig config)
    {
        // Add array length and subtract 1 to avoid negative numbers, then wrap
        int newIndex = (sprites.Length + config.monkeySpriteIndex - 1) % sprites.Length;
        config.monkeySpriteIndex = newIndex;
        config.monkeySpriteUID = sprites[newIndex].UID;
        return newIndex;
    }

    /// <summary>
    /// With four sprites, index 3 gives (3 + 1) % 4 = 0.
    /// </summary>
    public int AssignNextSpriteToPlayer(PlayerConfig config)
    {
        // Increment the index then wrap if necessary
        int newIndex = (config.monkeySpriteIndex + 1) % sprites.Length;
        config.monkeySpriteIndex = newIndex;
        config.monkeySpriteUID = sprites[newIndex].UID;
        return newIndex;
    }

    public int AssignFirstAvailableSpriteToPlayer(PlayerConfig config)
    {
        int newIndex = 0;
        // Only index 0 is checked for isTaken. If it is taken, the result is whichever sprite
        // follows the config's current index, with no further check.
        if (sprites[newIndex].isTaken)
        {
            return AssignNextSpriteToPlayer(config);
        }

        config.monkeySpriteIndex = newIndex;
        config.monkeySpriteUID = sprites[newIndex].UID;
        return newIndex;
    }

    public Sprite GetSpriteFromID(int index)
    {
        return sprites[index].spriteNeutral;
    }

    public PlayerSprite GetSpriteByPlayerConfig(PlayerConfig config)
    {
        return sprites[config.monkeySpriteIndex];
    }

    /// <summary>
    /// Any Expression outside the listed cases logs an error and returns null.
    /// </summary>
    public Sprite GetExpressionSprite(PlayerConfig config, Expression exp)
    {
        switch (exp)
        {
            case Expression.Neutral:
                return sprites[config.monkeySpriteIndex].spriteNeutral;
            case Expression.Smiling:
                return sprites[config.monkeySpriteIndex].spriteSmiling;
            case Expression.Grinning:
                return sprites[config.monkeySpriteIndex].spriteGrinning;
            case Expression.Shocked:
                return sprites[config.monkeySpriteIndex].spriteShocked;
            case Expression.WhenKOed:
                return sprites[config.monkeySpriteIndex].spriteWhenKOd;
            case Expression.Screech:
                return sprites[config.monkeySpriteIndex].spriteScreech;
            default:
                break;
        }

        Debug.LogError("ERROR");
        return null;
    }

    /// <summary>
    /// Steps back one hat, then keeps stepping back while HasPlayerUnlockedHat rejects the index.
    /// Example: with four hats, current index 1 and hat 0 locked, index 0 is rejected and the
    /// search moves on to 3.
    /// </summary>
    public int AssignPreviousHatToPlayer(PlayerConfig config)
    {
        // Add array length and subtract 1 to avoid negative numbers, then wrap
        int newIndex = (hatSprites.Length + config.hatSpriteIndex - 1) % hatSprites.Length;

        // Skip if the player does not have this unlocked
        if (!HasPlayerUnlockedHat(config, newIndex))
        {
            return TryAssignPreviousHatRecursive(config, newIndex);
        }

        config.hatSpriteIndex = newIndex;
        config.hatSpriteUID = hatSprites[newIndex].UID;
        return newIndex;
    }

    public int AssignLastUsedMonkeySpriteToPlayer(PlayerConfig pConfig)
    {
        // First throws InvalidOperationException if no sprite has the profile's last-used UID.
        // Otherwise IndexOf returns that sprite's position in the array.
        int newIndex = sprites.ToList().IndexOf(sprites.First(ms => ms.UID == pConfig.GetProfile().lastUsedMonkeySpriteUID));

        pConfig.monkeySpriteIndex = newIndex;
        pConfig.monkeySpriteUID = sprites[newIndex].UID;
        return newIndex;
    }

    public int AssignLastUsedHatToPlayer(PlayerConfig pConfig)
    {
        // Same lookup for hats, so the stored hat UID must exist in hatSprites.
        int newIndex = hatSprites.ToList().IndexOf(hatSprites.First(hs => hs.UID == pConfig.GetProfile().lastUsedHatSpriteUID));

        pConfig.hatSpriteIndex = newIndex;
        pConfig.hatSpriteUID = hatSprites[newIndex].UID;
        return newIndex;
    }

    /// <summary>
    /// Attempts to find the previous valid hat
    /// </summary>
    /// <param name="index">The index to step back from</param>
    /// <returns>The index of the assigned hat</returns>
    private int TryAssignPreviousHatRecursive(PlayerConfig config, int index)
    {
        // Uses the same wraparound as AssignPreviousHatToPlayer. The walk stops at the first index
        // that passes HasPlayerUnlockedHat. Because it wraps, it comes back to the player's
        // current hat if no other hat qualifies and that one does.
        int newIndex = (hatSprites.Length + index - 1) % hatSprites.Length;

        if (!HasPlayerUnlockedHat(config, newIndex))
        {
            return TryAssignPreviousHatRecursive(config, newIndex);
        }

        config.hatSpriteIndex = newIndex;
        config.hatSpriteUID = hatSprites[newIndex].UID;
        return newIndex;
    }

    public int AssignNextHatToPlayer(PlayerConfig config)
    {
        // Increment the index then wrap if necessary
        int newIndex = (config.hatSpriteIndex + 1) % hatSprites.Length;

        // Skip if the player does not have this unlocked
        if (!HasPlayerUnlockedHat(config, newIndex))
        {
            return TryAssignNextHatRecursive(config, newIndex);
        }

        config.hatSpriteIndex = newIndex;
        config.hatSpriteUID = hatSprites[newIndex].UID;
        return newIndex;
    }

    /// <summary>
    /// Attempts to find the next valid hat
    /// </summary>
    /// <param name="index">The index to step forward from</param>
    /// <returns>The index of the assigned hat</returns>
    private int TryAssignNextHatRecursive(PlayerConfig config, int index)
    {
        // Forward counterpart of the backward walk: with four hats, index 3 wraps to 0.
        int newIndex = (index + 1) % hatSprites.Length;

        if (!HasPlayerUnlockedHat(config, newIndex))
        {
            return TryAssignNextHatRecursive(config, newIndex);
        }

        config.hatSpriteIndex = newIndex;
        config.hatSpriteUID = hatSprites[newIndex].UID;
        return newIndex;
    }

    private bool HasPlayerUnlockedHat(PlayerConfig config, int index)
    {
        // A hat can be chosen if it is free by default, owned by the profile, or in its seasonal
        // month. So a seasonal hat can be worn during its month without being unlocked.
        return hatSprites[index].unlockedByDefault
            || config.GetProfile().HasUnlockedHat(hatSprites[index].UID)
            || hatSprites[index].IsInSeason();
    }

    public Sprite GetHatSpriteByPlayerConfig(PlayerConfig config)
    {
        return hatSprites[config.hatSpriteIndex].sprite;
    }

    public Sprite GetLastUsedMonkeySprite(PlayerConfig config)
    {
        return sprites.First(ms => ms.UID == config.GetProfile().lastUsedMonkeySpriteUID).spriteNeutral;
    }

    public Sprite GetLastUsedHatSprite(PlayerConfig config)
    {
        return hatSprites.First(hs => hs.UID == config.GetProfile().lastUsedHatSpriteUID).sprite;
    }

    public Sprite GetHatSpriteFromIndex(int hatID)
    {
        return hatSprites[hatID].sprite;
    }

    public PlayerSprite GetMonkeySpriteByUID(int UID)
    {
        return sprites.First(ms => ms.UID == UID);
    }

    public HatSprite GetHatSpriteByUID(int UID)
    {
        return hatSprites.First(hs => hs.UID == UID);
    }

    public void RefreshAllBumperIcons()
    {
        foreach (PlayerConfigWindow configWindow in configWindowAssigner.GetConfigWindows())
        {
            // Windows with no assigned config, or whose config has no profile, are left unchanged.
            PlayerProfileDataBundle.PlayerProfile profile = null;
            if (configWindow.playerConfig != null)
            {
                profile = configWindow.playerConfig.GetProfile();
            }

            if (profile != null)
            {
                // LB is disabled only when the profile is the first available one and no profile
                // is available. RB is enabled unless the empty profile is selected.
                configWindow.profileSelectionBanner.ToggleLB(!ProfileManager.instance.IsFirstAvailableProfile(profile) || ProfileManager.instance.IsAtLeastOneProfileAvailable());

                configWindow.profileSelectionBanner.ToggleRB(!configWindow.IsEmptyProfileSelected());
            }
        }
    }

    public void ResetHatChoice(PlayerConfig config)
    {
        if (config.GetProfile() == null)
        {
            return;
        }

        SaveController.Load();

        CheckForSeasonalHats();
    }

    private void CheckForSeasonalHats()
    {
    }

    public void OnLobbyExit()
    {
        // Returns every window's banner to its exit state, whether or not a player is assigned to
        // that window.
        foreach (PlayerConfigWindow configWindow in configWindowAssigner.GetConfigWindows())
        {
            configWindow.profileSelectionBanner.OnLobbyExit();
        }
    }

    public Sprite GetUnknownHatSprite()
    {
        return unknownHatSprite;
    }

    public void ResetPlayerSprites(PlayerConfig config)
    {
        // Puts both choices back on index 0 and UID 0 without checking isTaken or hat unlocks.
        config.monkeySpriteIndex = 0;
        config.monkeySpriteUID = 0;
        config.hatSpriteIndex = 0;
        config.hatSpriteUID = 0;
    }
}

/// <summary>
/// Holds one joined player's lobby state. Each index field is paired with a UID field, and the
/// PlayerConfigManager assign methods write both together. playerIndex comes from the PlayerInput,
/// and the manager matches configs by it.
/// </summary>
public class PlayerConfig
{
    public PlayerInput input;
    /// <summary>
    /// Starts as null and is set through SetProfile. The unlock checks and last-used lookups read
    /// it, so it must be set before they run.
    /// </summary>
    private PlayerProfileDataBundle.PlayerProfile profile;
    public int playerIndex;
    public int monkeySpriteIndex;
    public int hatSpriteIndex;
    public int monkeySpriteUID;
    public int hatSpriteUID;
    public bool isReady;

    public PlayerConfig(PlayerInput pi)
    {
        playerIndex = pi.playerIndex;
        input = pi;
    }

    public PlayerProfileDataBundle.PlayerProfile GetProfile()
    {
        return profile;
    }

    public void SetProfile(PlayerProfileDataBundle.PlayerProfile p)
    {
        profile = p;
    }
}

[Serializable]
public class PlayerSprite
{
    public int UID;

    public Sprite spriteNeutral;
    public Sprite spriteSmiling;
    public Sprite spriteGrinning;
    public Sprite spriteShocked;
    public Sprite spriteWhenKOd;
    public Sprite spriteScreech;
    public Sprite spriteSurprised;

    /// <summary>
    /// Hidden from the inspector. AssignFirstAvailableSpriteToPlayer reads it, and only for index
    /// 0.
    /// </summary>
    [HideInInspector]
    public bool isTaken = false;
}

[Serializable]
public class HatSprite
{
    public int UID;
    public Sprite sprite;

    [Header("Unlock variables")]
    public bool unlockedByDefault;

    // Can the hat show up in New Profile's selection or does it need to be unlocked
    public bool isSecretUnlock;
    public string unlockText;
    /// <summary>
    /// The total points PlayerAchievementTracker must collect before it completes this hat.
    /// </summary>
    public int progressPointsRequired;

    public bool IsInSeason()
    {
        // Compares unlockText exactly with two month strings and checks the local DateTime.Now
        // month. Any other text is never in season.
        return unlockText switch
        {
            "Unlocks in month [11]" => DateTime.Now.Month == 11,
            "Unlocks in month [12]" => DateTime.Now.Month == 12,
            _ => false,
        };
    }
}
