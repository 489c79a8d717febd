using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Monitors changes in number of players from the player config manager, and assigns
/// player config windows accordingly
/// </summary>
public class PlayerConfigWindowAssigner : MonoBehaviour
{
    private PlayerConfigWindow[] playerConfigWindows;

    private void Awake()
    {
        // Includes inactive children so windows that are hidden at load can still be assigned.
        playerConfigWindows = GetComponentsInChildren<PlayerConfigWindow>(true);
    }

    /// <summary>
    /// Assign a lobby joinable window panel to a player when they join the lobby
    /// </summary>
    public void AssignButtonToPlayer(PlayerConfig pConfig)
    {
        // First throws when every window is taken, so no more players may join than there are
        // windows.
        playerConfigWindows.First(window => window.playerConfig == null).AssignTo(pConfig);
    }

    /// <summary>
    /// Remove a player from their config window
    /// </summary>
    public void UnassignButtonFromPlayer(PlayerConfig pConfig)
    {
        // Guards against a call before Awake has filled the window array.
        if (playerConfigWindows == null || playerConfigWindows.Length == 0)
        {
            return;
        }

        // Matches by reference; a config that has no window is ignored.
        PlayerConfigWindow cWindow = playerConfigWindows.FirstOrDefault(window => window.playerConfig == pConfig);

        if (cWindow != null)
        {
            cWindow.ResetConfig();
        }
    }

    /// <summary>
    /// Registers an existing list of configs to the current config windows
    /// </summary>
    /// <param name="configs">The configs to assign to free windows</param>
    public void AssignWindowToExistingPlayers(List<PlayerConfig> configs)
    {
        foreach (PlayerConfig conf in configs)
        {
            // Configs fill free windows in list order; more configs than free windows throws.
            playerConfigWindows.First(window => window.playerConfig == null).AssignTo(conf);
        }
    }

    public PlayerConfigWindow[] GetConfigWindows()
    {
        return playerConfigWindows;
    }
}
