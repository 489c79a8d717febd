/*
 * A menu button that, on hover or selection, plays the base hover sound, then shows its own panel
 * and hides each one listed in txToHide.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameModeButton : AnimatedButton
{
    public RectTransform txToShow;
    public RectTransform[] txToHide;
    
    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);

        ShowCorrespondingItem();
    }
    
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        
        ShowCorrespondingItem();
    }

    void ShowCorrespondingItem()
    {
        // Showing comes first, so a transform listed in both places ends up hidden.
        txToShow.gameObject.SetActive(true);

        foreach (RectTransform rtx in txToHide)
        {
            rtx.gameObject.SetActive(false);
        }
    }
}
