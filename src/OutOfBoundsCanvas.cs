/*
 * Keeps one edge indicator per out-of-bounds player, taken from a pool of displays under each of
 * four border holders. AssignDisplayToPlayer frees the player's current display, then claims the
 * first unoccupied one on the given border. UpdateDisplay moves that display along its edge, and
 * TryHideDisplay hides and frees it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OutOfBoundsCanvas : MonoBehaviour
{
    private readonly Dictionary<Player, OutOfBoundsDisplay> playerDisplays = new();

    public Transform displayNorthHolder;
    public Transform displayEastHolder;
    public Transform displaySouthHolder;
    public Transform displayWestHolder;

    private List<OutOfBoundsDisplay> displaysNorth;
    private List<OutOfBoundsDisplay> displaysEast;
    private List<OutOfBoundsDisplay> displaysSouth;
    private List<OutOfBoundsDisplay> displaysWest;

    private void Awake()
    {
        // The true flag includes inactive displays, so hidden pool members are found too.
        displaysNorth = displayNorthHolder.GetComponentsInChildren<OutOfBoundsDisplay>(true).ToList();
        displaysEast = displayEastHolder.GetComponentsInChildren<OutOfBoundsDisplay>(true).ToList();
        displaysSouth = displaySouthHolder.GetComponentsInChildren<OutOfBoundsDisplay>(true).ToList();
        displaysWest = displayWestHolder.GetComponentsInChildren<OutOfBoundsDisplay>(true).ToList();
    }

    public void UpdateDisplay(Player player)
    {
        // Players without an assigned display are ignored.
        if (!playerDisplays.ContainsKey(player)) return;

        // North and South displays are updated on x, East and West on y.
        switch (playerDisplays[player].border)
        {
            case Border.North:
                playerDisplays[player].UpdateXPosition(player);
                break;
            case Border.East:
                playerDisplays[player].UpdateYPosition(player);
                break;
            case Border.South:
                playerDisplays[player].UpdateXPosition(player);
                break;
            case Border.West:
                playerDisplays[player].UpdateYPosition(player);
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public void AssignDisplayToPlayer(Player player, Border border)
    {
        TryHideDisplay(player);

        switch (border)
        {
            case Border.North:
                // First throws if every display on that border is occupied. TryAdd always adds
                // here, because TryHideDisplay has just removed any earlier entry.
                playerDisplays.TryAdd(player, displaysNorth.First(d => !d.IsOccupied()));
                break;
            case Border.East:
                playerDisplays.TryAdd(player, displaysEast.First(d => !d.IsOccupied()));
                break;
            case Border.South:
                playerDisplays.TryAdd(player, displaysSouth.First(d => !d.IsOccupied()));
                break;
            case Border.West:
                playerDisplays.TryAdd(player, displaysWest.First(d => !d.IsOccupied()));
                break;
            default:
                throw new System.ArgumentOutOfRangeException(nameof(border), border, null);
        }
    }

    public void TryHideDisplay(Player player)
    {
        // This returns at once for a player with no display, so it can run before every
        // assignment.
        if (!playerDisplays.ContainsKey(player)) return;

        playerDisplays[player].Hide();
        playerDisplays.Remove(player);
    }
}
