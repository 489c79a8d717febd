/*
 * Builds one ready row per session player under this canvas and passes refresh and score-finished
 * calls on to every row. RegisterPlayers rebuilds the rows from scratch. TogglePlayerReady updates
 * one player's row and restarts the session through OnRetry once every row reports ready.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IntermissionReadyCanvas : MonoBehaviour
{
    private readonly List<IntermissionReadyHandler> intermissionReadyHandlers = new();
    private GameManager gm;
    public IntermissionReadyHandler readyHandlerPrefab;

    private void Awake()
    {
        gm = FindObjectOfType<GameManager>();
    }

    public void RegisterPlayers()
    {
        ClearHandlers();

        foreach (var p in PlaySessionManager.instance.players) RegisterPlayer(p);
    }

    private void RegisterPlayer(Player p)
    {
        // The row is spawned at the canvas position and then reparented; SetParent keeps that
        // world position.
        var newHandler = Instantiate(readyHandlerPrefab, transform.position, Quaternion.identity);
        newHandler.AssignTo(p);
        newHandler.transform.SetParent(transform);

        intermissionReadyHandlers.Add(newHandler);
    }

    public void TogglePlayerReady(bool isReady, Player p)
    {
        // First throws if p has no row, so RegisterPlayers must already have run with p among the
        // session players.
        var handler = intermissionReadyHandlers.First(h => h.player == p);

        if (isReady) handler.OnReadyButtonPressed();

        if (!isReady) handler.OnCancelButtonPressed();

        // This is checked after each toggle, so the last player to ready up triggers the retry.
        if (intermissionReadyHandlers.All(h => h.isPlayerReady)) PlaySessionManager.instance.OnRetry();
    }

    private void ClearHandlers()
    {
        // The children are destroyed and the list is emptied, so no destroyed row is looked up.
        var handlers = GetComponentsInChildren<IntermissionReadyHandler>();

        foreach (var h in handlers) Destroy(h.gameObject);
        intermissionReadyHandlers.Clear();
    }

    public void RefreshHandlers()
    {
        foreach (var h in intermissionReadyHandlers) h.Refresh();
    }

    public void RefreshHandlers_Versus()
    {
        foreach (var h in intermissionReadyHandlers) h.Refresh_Versus();
    }

    public void OnCountingScoreFinished()
    {
        foreach (var h in intermissionReadyHandlers) h.OnCountingScoreFinished();
    }
}
