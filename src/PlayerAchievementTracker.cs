/*
 * Tracks one player's progress toward hats that must be unlocked, and unlocks them in that
 * player's saved profile. The constructor starts a zero counter for each hat that is neither free
 * by default nor already owned. ProgressAchievement adds points, and once the hat's
 * progressPointsRequired is reached it calls CompleteAchievement and drops the counter.
 * CompleteAchievement and RelockHat get the profile through PlaySessionManager and save right
 * after changing it.
 */
using System.Collections.Generic;
using ProtectedSaveFiles;
using ProtectedSaveFiles.Basic;
using UnityEngine;

public class PlayerAchievementTracker
{
    public readonly PlayerConfig playerConfig;
    private readonly Dictionary<int, int> progressMap = new();

    public PlayerAchievementTracker(PlayerConfig pConfig)
    {
        playerConfig = pConfig;

        // Build tracked achievements from data
        foreach (HatSprite hatSpr in PlayerConfigManager.instance.hatSprites)
        {
            // The config's profile must already be set, since the owned-hat check reads it.
            if (!hatSpr.unlockedByDefault && !pConfig.GetProfile().HasUnlockedHat(hatSpr.UID))
            {
                progressMap.Add(hatSpr.UID, 0);
            }
        }
    }

    public void ProgressAchievement(int UID, int progressPoints)
    {
        if (!progressMap.ContainsKey(UID)) return;

        HatSprite achievementSprite = PlayerConfigManager.instance.GetHatSpriteByUID(UID);
        // Example: with progressPointsRequired 5, a stored value of 3 and progressPoints 2, the
        // total is 5, which meets the threshold below.
        progressMap[UID] += progressPoints;

        if (progressMap[UID] >= achievementSprite.progressPointsRequired)
        {
            CompleteAchievement(UID);
            // Removing the UID makes the early return above ignore any further progress for this
            // hat.
            progressMap.Remove(UID); // Stop tracking
        }
    }

    public void CompleteAchievement(int hatUID)
    {
        PlayerProfileDataBundle.PlayerProfile assignedProfile = PlaySessionManager.instance.GetRegisteredProfileFromConfig(playerConfig);

        if (assignedProfile != null)
        {
            // Returning here also skips the sound, the popup and the save for a hat the profile
            // already owns.
            if (assignedProfile.HasUnlockedHat(hatUID)) return; // do not unlock more than once

            // Play an SFX to show that a hat is unlocked
            GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.HatUnlocked);

            // Create a new popup
            EventManager<PlayerConfig, Sprite>.Invoke(EventType.OnCreateNewAchievementPopup, playerConfig, PlayerConfigManager.instance.GetHatSpriteByUID(hatUID).sprite);

            // Unlock the hat in the player's profile
            assignedProfile.UnlockHat(hatUID);
            SaveController.Save();
        }
        else Debug.LogWarning("Could not find profile to unlock hat for!");
    }

    public void RelockHat(int hatUID)
    {
        PlayerProfileDataBundle.PlayerProfile assignedProfile = PlaySessionManager.instance.GetRegisteredProfileFromConfig(playerConfig);

        if (assignedProfile != null)
        {
            assignedProfile.LockHat(hatUID);
            SaveController.Save();
        }
        else Debug.LogWarning("Could not find profile to lock hat for!");
    }

    public void ClearProgress(int UID)
    {
        // A hat that was never tracked, or has already been completed, stays untracked instead of
        // getting a new counter.
        if (!progressMap.ContainsKey(UID)) return;
        progressMap[UID] = 0;
    }
}
