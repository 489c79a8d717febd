using TMPro;
using UnityEngine;

/// <summary>
/// The versus overlay above a player (a child of Player). It tracks the player's lives, hitpoints
/// and round wins; a player who loses the last life is benched until the next round.
/// </summary>
public class PlayerVersusCanvas : MonoBehaviour
{
    public int maxLives = 3;
    public int maxHitpoints = 3;

    public TMP_Text livesLabel;
    public GameObject pineappleIndicator;

    private Player player;
    private int remainingLives;
    private int hitpoints;
    private int wins;

    private void Awake()
    {
        player = GetComponentInParent<Player>();
    }

    /// <summary>
    /// The overlay is shown only in versus.
    /// </summary>
    public void InitCanvas(bool isVersus)
    {
        gameObject.SetActive(isVersus);

        ResetLives();
        ResetWins();
        ResetHitpoints();
        OnPineappleShotFired();
    }

    /// <summary>
    /// The pineapple indicator follows the loaded ammo; firing hides it at once.
    /// </summary>
    private void Update()
    {
        if (player.IsPineappleLoaded() != pineappleIndicator.activeSelf)
            pineappleIndicator.SetActive(player.IsPineappleLoaded());
    }

    public Player GetPlayer()
    {
        return player;
    }

    public int GetRemainingLives()
    {
        return remainingLives;
    }

    public int GetWins()
    {
        return wins;
    }

    public int GetHitpoints()
    {
        return hitpoints;
    }

    public void SubtractLife()
    {
        remainingLives--;
        livesLabel.text = "x" + remainingLives;

        VersusScoreManager vScoreManager = PlaySessionManager.instance.TryGetVersusScoreManager();
        vScoreManager.SetPlayerLives(player.GetPlayerConfig(), remainingLives);

        // Out of lives: the player sits out until the round ends.
        if (remainingLives == 0)
        {
            vScoreManager.BenchPlayer(player);
        }
    }

    public void ResetLives()
    {
        remainingLives = maxLives;
        livesLabel.text = "x" + remainingLives;
    }

    public void ResetWins()
    {
        wins = 0;
    }

    public void ResetHitpoints()
    {
        hitpoints = maxHitpoints;
    }

    public void RestoreHealth(int points)
    {
        hitpoints += points;
        if (hitpoints > maxHitpoints)
            hitpoints = maxHitpoints;
    }

    /// <summary>
    /// Also reached at the end of an arcade run (PlaySessionManager.OnFinalWaveCompleted), where
    /// only the count changes; the round-win bonus exists only in versus.
    /// </summary>
    public void OnRoundWon()
    {
        wins++;

        if (GameManager.instance.gameMode == GameMode.Versus)
        {
            VersusScoreManager vScoreManager = PlaySessionManager.instance.TryGetVersusScoreManager();
            vScoreManager.IncreaseScore(player.GetPlayerConfig(), vScoreManager.CashInBonusPointsFromRoundWin(player), null);
        }
    }

    public void OnPineappleShotFired()
    {
        pineappleIndicator.SetActive(false);
    }
}
