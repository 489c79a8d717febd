/*
 * Adds mouse-wheel scrolling and a gamepad exit to the back button for the highscore window's
 * scroll list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HighscoreOverlayController : TabbedWindowController, IScrollHandler
{
    public ScrollRect scrollRect;
    public Button backButton;
    public InputPrompt promptInput_Back;

    public RectTransform contentPanel;
    private HighscoreEntryItem[] items;
    private int currentItemIndex;

    private void Awake()
    {
        items = contentPanel.GetComponentsInChildren<HighscoreEntryItem>();
    }

    public override void OnMove(AxisEventData eventData)
    {
        base.OnMove(eventData);

        // A normalized y near 0 is the bottom of the list, so moving down from there hands focus
        // to the back button.
        if (eventData.moveDir == MoveDirection.Down && scrollRect.normalizedPosition.y < 0.01f)
            backButton.Select();
    }

    public void OnScroll(PointerEventData eventData)
    {
        int scrollDir = 0;

        // Only the wheel's direction counts, so a large delta still scrolls a single step.
        if (eventData.scrollDelta.y > 0)
            scrollDir = 1;
        else if (eventData.scrollDelta.y < 0)
            scrollDir = -1;

        if (scrollDir == 0) return;

        float contentSize = scrollRect.content.sizeDelta.y;
        // Each wheel tick moves the list by a tenth of the content height, one of the board's ten
        // entries.
        float scrollAmt = scrollDir * contentSize / 10f;

        // Dividing by contentSize again makes each step 0.1 of the normalized range: a height of
        // 800 gives a scrollAmt of 80, and 80 / 800 = 0.1.
        scrollRect.verticalNormalizedPosition += scrollAmt / contentSize;
    }
}
