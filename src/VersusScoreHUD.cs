using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player's versus HUD panel: monkey, hat and name, remaining lives, round wins and the
/// current placing. Panels without a player stay hidden.
/// </summary>
public class VersusScoreHUD : MonoBehaviour
{
    public Image playerSpriteIcon;
    public Image hatSpriteIcon;
    public TMP_Text playerNameLabel;
    public TMP_Text livesLabel;
    public TMP_Text roundWinsLabel;
    public TMP_Text positionLabel;

    private PlayerConfig playerConfig;
    private int roundWins;

    private void Awake()
    {
        // Assigning a player activates the panel, which must not hide it again.
        if (playerConfig == null)
            gameObject.SetActive(false);
    }

    public void AssignToPlayer(PlayerConfig pConfig)
    {
        playerConfig = pConfig;

        playerSpriteIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(pConfig).spriteNeutral;
        hatSpriteIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(pConfig);
        playerNameLabel.text = pConfig.GetProfile().profileName;
        ResetRoundWins();
        SetPlayerLives(PlaySessionManager.instance.players.First(p => p.GetPlayerConfig() == pConfig).GetRemainingLivesInVersus());

        gameObject.SetActive(true);
    }

    public bool IsAssignedToPlayer(PlayerConfig pConfig)
    {
        return playerConfig == pConfig;
    }

    public void RegisterRoundWin()
    {
        roundWins++;
        roundWinsLabel.text = "Wins: " + roundWins;
    }

    public void ResetRoundWins()
    {
        roundWins = 0;
        roundWinsLabel.text = "Wins: " + roundWins;
    }

    public void SetPlayerLives(int remainingLives)
    {
        livesLabel.text = "Lives: " + remainingLives;
    }

    /// <summary>
    /// rankIndex 0 is first place.
    /// </summary>
    public void UpdatePositionLabel(int rankIndex)
    {
        string[] positions = { "1st", "2nd", "3rd", "4th" };
        positionLabel.text = positions[rankIndex];
    }
}
