/*
 * Sets the icon on a player's ready button: SetTo puts the A sprite into the first input image for
 * Join and Ready, and the B sprite for Cancel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerReadyButton : MonoBehaviour
{
    [Header("References")] public Sprite inputIconA;
    public Sprite inputIconB;
    public Sprite inputIconSpace;
    public Sprite inputIconEsc;

    [Header("Components")] public Image[] inputImages;
    public TMP_Text actionTextLabel;

    /// <summary>
    /// Needs at least one entry in inputImages; only entry 0 changes.
    /// </summary>
    public void SetTo(State state)
    {
        switch (state)
        {
            case State.Join:
                inputImages[0].sprite = inputIconA;
                break;
            case State.Ready:
                inputImages[0].sprite = inputIconA;
                break;
            case State.Cancel:
                inputImages[0].sprite = inputIconB;
                break;
        }
    }

    public enum State
    {
        Join,
        Ready,
        Cancel
    }
}
