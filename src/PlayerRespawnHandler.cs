/*
 * Shows a respawn countdown for a downed player and revives them once enough berries are
 * collected. AssignTo must run first: it stores the player, copies the monkey and hat icons, and
 * sets the count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerRespawnHandler : MonoBehaviour
{
    private Player player;
    public Image playerSpriteIcon;
    public Image hatSpriteIcon;
    private TMP_Text respawnLabel;
    private int requiredBerries;
    private int berriesLeftToCollect;

    public Color defaultLabelColour;
    public Color warningLabelColour;

    private void Awake()
    {
        respawnLabel = GetComponentInChildren<TMP_Text>();
    }

    private void UpdateLabelColour(int enemiesInArena)
    {
        respawnLabel.color = enemiesInArena < berriesLeftToCollect? defaultLabelColour : warningLabelColour;
    }

    public void AssignTo(Player p, int requiredBerriesForRevive)
    {
        player = p;
        playerSpriteIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(p.GetPlayerConfig()).spriteNeutral;
        hatSpriteIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(p.GetPlayerConfig());
        requiredBerries = requiredBerriesForRevive;
        berriesLeftToCollect = requiredBerries;
        respawnLabel.text = "Respawn: " + berriesLeftToCollect + "x";
    }

    /// <summary>
    /// Each berry lowers the count. Example: AssignTo with 3 shows "Respawn: 3x"; two berries show
    /// 2x and then 1x, and the third reaches 0, respawns the player and destroys only this
    /// component, not its GameObject.
    /// </summary>
    public void OnBerryCollected()
    {
        berriesLeftToCollect--;

        if (IsRequiredBerriesReached())
        {
            player.Respawn();
            Destroy(this);
            return;
        }
        else
            respawnLabel.text = "Respawn: " + berriesLeftToCollect + "x";
    }

    public bool IsRequiredBerriesReached()
    {
        return berriesLeftToCollect == 0;
    }

    /// <summary>
    /// Skips the countdown; unlike the berry path, it leaves this component in place.
    /// </summary>
    public void RespawnPlayerImmediately()
    {
        berriesLeftToCollect = 0;
        player.Respawn();
    }
}
