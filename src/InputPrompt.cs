/*
 * Shows a button icon that matches the player's input device, beside a label that can be tinted
 * along with the icon.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.DualShock;
using UnityEngine.UI;

public class InputPrompt : MonoBehaviour
{
    private Image image;
    private TMP_Text label;

    public Sprite pcIcon;
    public Sprite xbIcon;
    public Sprite psIcon;

    private void Awake()
    {
        image = GetComponentInChildren<Image>();
        label = GetComponentInChildren<TMP_Text>();
    }

    public void SetControlScheme(PlayerInput playerInput)
    {
        var scheme = playerInput.currentControlScheme;

        // Scheme names other than "PC" and "Controller" leave the current sprite in place.
        if (scheme == "PC")
            image.sprite = pcIcon;
        else if (scheme == "Controller")
        {
            // Only the first paired device is checked; any device that is not a DualShock gets the
            // Xbox icon.
            if (playerInput.devices[0] is DualShockGamepad)
                image.sprite = psIcon;
            else image.sprite = xbIcon;
        }

        // Resizes the image to the new sprite's own pixel size.
        image.SetNativeSize();
    }

    public void ToggleActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetColour(Color colour)
    {
        image.color = colour;
        label.color = colour;
    }
}
