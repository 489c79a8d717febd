using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A screen-edge marker for one off-screen player. It sits on its border and slides along it with
/// the player: north and south markers follow the player's x, east and west markers its y.
/// </summary>
public class OutOfBoundsDisplay : MonoBehaviour
{
    public Border border;
    public Image playerSpriteIcon;
    public Image hatSpriteIcon;

    private Player player;

    public bool IsOccupied()
    {
        return player != null;
    }

    public void UpdateXPosition(Player p)
    {
        Show(p);
        Vector3 screenPos = Camera.main.WorldToScreenPoint(p.transform.position);
        transform.position = new Vector3(screenPos.x, transform.position.y, transform.position.z);
    }

    public void UpdateYPosition(Player p)
    {
        Show(p);
        Vector3 screenPos = Camera.main.WorldToScreenPoint(p.transform.position);
        transform.position = new Vector3(transform.position.x, screenPos.y, transform.position.z);
    }

    /// <summary>
    /// The first update after an assignment shows the marker with that player's monkey and hat.
    /// </summary>
    private void Show(Player p)
    {
        if (player == p)
            return;

        player = p;
        playerSpriteIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(p.GetPlayerConfig()).spriteNeutral;
        hatSpriteIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(p.GetPlayerConfig());
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        player = null;
        gameObject.SetActive(false);
    }
}
