using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists one respawn handler per knocked-out arcade player. Every collected berry counts toward
/// every fallen player, and a handler is removed once its player is back.
/// </summary>
public class RespawnCanvas : MonoBehaviour
{
    public PlayerRespawnHandler respawnHandlerPrefab;
    public Transform handlerContainer;

    private readonly List<PlayerRespawnHandler> respawnHandlers = new List<PlayerRespawnHandler>();

    public void RegisterPlayer(Player player, int requiredBerriesForRevive)
    {
        PlayerRespawnHandler newHandler = Instantiate(respawnHandlerPrefab, handlerContainer.position, Quaternion.identity);
        newHandler.transform.SetParent(handlerContainer);
        newHandler.AssignTo(player, requiredBerriesForRevive);

        respawnHandlers.Add(newHandler);
    }

    public void OnBerryCollected()
    {
        // Iterates over a copy because finished handlers are removed inside the loop.
        foreach (PlayerRespawnHandler handler in new List<PlayerRespawnHandler>(respawnHandlers))
        {
            handler.OnBerryCollected();

            // The handler respawns its player and removes only its own component, so its row is
            // destroyed here.
            if (handler.IsRequiredBerriesReached())
            {
                respawnHandlers.Remove(handler);
                Destroy(handler.gameObject);
            }
        }
    }

    public void ReviveAllPlayers()
    {
        foreach (PlayerRespawnHandler handler in respawnHandlers)
        {
            handler.RespawnPlayerImmediately();
        }

        RemoveAndDestroyAllHandlers();
    }

    /// <summary>
    /// Drops every row without respawning anyone; the retry respawns the players itself.
    /// </summary>
    public void RemoveAndDestroyAllHandlers()
    {
        foreach (PlayerRespawnHandler handler in respawnHandlers)
        {
            Destroy(handler.gameObject);
        }

        respawnHandlers.Clear();
    }
}
