/*
 * Routes achievement events to one PlayerAchievementTracker per player config. RegisterPlayers
 * builds the trackers from the play session's configs, and the handlers subscribed in Awake
 * forward progress, completion and clearing to the tracker for the given config. Loading the menu
 * scene empties the map. RegisterPlayers has to run before any of these events arrive, because
 * each handler indexes the map directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementProgressManager : MonoBehaviour
{
    /// <summary>
    /// Keyed by the PlayerConfig instance itself, so a config that never went through
    /// RegisterPlayers makes the indexers below throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<PlayerConfig, PlayerAchievementTracker> trackersMap = new();

    private void Awake()
    {
        EventManager.AddListener(EventType.OnMenuSceneLoaded, ClearTrackers);
        EventManager<PlayerConfig, int, int>.AddListener(EventType.OnAchievementProgressed, ProgressAchievement);
        EventManager<PlayerConfig, int>.AddListener(EventType.OnAchievementFullyProgressed, CompleteAchievement);
        EventManager<PlayerConfig, int>.AddListener(EventType.OnAchievementProgressCleared, ClearAchievementProgress);
    }

    public void RegisterPlayers()
    {
        // Clearing first drops trackers for players who are no longer in the session before the
        // current ones are added.
        trackersMap.Clear();

        foreach (PlayerConfig pConfig in PlaySessionManager.instance.GetConfigsFromPlayers())
        {
            trackersMap[pConfig] = new PlayerAchievementTracker(pConfig);
        }
    }

    public void ProgressAchievement(PlayerConfig pConfig, int hatUID, int progressPoints)
    {
        trackersMap[pConfig].ProgressAchievement(hatUID, progressPoints);
    }

    public void CompleteAchievement(PlayerConfig pConfig, int hatUID)
    {
        trackersMap[pConfig].CompleteAchievement(hatUID);
    }

    public void ClearAchievementProgress(PlayerConfig pConfig, int achievementUID)
    {
        trackersMap[pConfig].ClearProgress(achievementUID);
    }

    /// <summary>
    /// Not subscribed to any event here, so it only runs when called directly.
    /// </summary>
    public void RelockHat(PlayerConfig pConfig, int hatUID)
    {
        trackersMap[pConfig].RelockHat(hatUID);
    }

    private void ClearTrackers()
    {
        trackersMap.Clear();
    }

    private void OnDestroy()
    {
        // Removes the same method groups that Awake added, so the static event lists keep no
        // handlers of a destroyed object.
        EventManager.RemoveListener(EventType.OnMenuSceneLoaded, ClearTrackers);
        EventManager<PlayerConfig, int, int>.RemoveListener(EventType.OnAchievementProgressed, ProgressAchievement);
        EventManager<PlayerConfig, int>.RemoveListener(EventType.OnAchievementFullyProgressed, CompleteAchievement);
        EventManager<PlayerConfig, int>.RemoveListener(EventType.OnAchievementProgressCleared, ClearAchievementProgress);
    }
}
