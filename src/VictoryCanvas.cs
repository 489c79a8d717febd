using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end-of-match screen in versus: the winner's monkey, hat and name, above the intermission
/// rows where players ready up for a rematch or quit.
/// </summary>
public class VictoryCanvas : MonoBehaviour
{
    public IntermissionReadyCanvas intermissionReadyCanvas;

    public Image winnerSpriteIcon;
    public Image winnerHatSpriteIcon;
    public TMP_Text winnerNameLabel;

    public void AssignToAndShow(PlayerConfig winner)
    {
        winnerSpriteIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(winner).spriteGrinning;
        winnerHatSpriteIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(winner);
        winnerNameLabel.text = winner.GetProfile().profileName + " wins!";

        gameObject.SetActive(true);

        // Versus has no score count, so the rows go straight to Ready (or Quit when the demo's
        // versus limit is reached).
        intermissionReadyCanvas.RefreshHandlers_Versus();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
