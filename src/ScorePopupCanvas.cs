/*
 * Fills a popup's first child Image and TMP text with a sprite and a "+points" label, and destroys
 * the popup on request.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScorePopupCanvas : MonoBehaviour
{
    private Image icon;
    private TMP_Text pointLabel;

    void Awake()
    {
        icon = GetComponentInChildren<Image>();
        pointLabel = GetComponentInChildren<TMP_Text>();
    }

    public void AssignTo(Sprite sprite, int pointValue)
    {
        if (sprite)
        {
            icon.sprite = sprite;
        }
        else
        {
            // With no sprite the icon is made fully transparent instead of showing an empty image.
            icon.color = Color.clear;
        }
        pointLabel.text = "+" + pointValue;
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
