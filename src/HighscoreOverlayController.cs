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

        // Moving down at the bottom of the list (normalized y under 0.01) hands focus to the back
        // button.
        if (eventData.moveDir == MoveDirection.Down && scrollRect.normalizedPosition.y < 0.01f)
            backButton.Select();
    }

    public void OnScroll(PointerEventData eventData)
    {
        int scrollDir = 0;

        if (eventData.scrollDelta.y > 0)
            scrollDir = 1;
        else if (eventData.scrollDelta.y < 0)
            scrollDir = -1;

        if (scrollDir == 0) return;

        float contentSize = scrollRect.content.sizeDelta.y;
        // The step scales with frame time and is divided by content height, so each wheel tick
        // moves a small, frame-rate dependent amount.
        float scrollAmt = scrollDir * Time.deltaTime;

        scrollRect.verticalNormalizedPosition += scrollAmt / contentSize;
    }
}
