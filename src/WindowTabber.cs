using TMPro;
using UnityEngine;

/// <summary>
/// The tab strip of a tabbed window. It holds the current tab index, highlights that tab's label
/// and raises OnWindowTabChanged whenever the tab changes.
/// </summary>
public class WindowTabber : MonoBehaviour
{
    public TMP_Text[] tabLabels;
    public Color selectedTabColour;
    public Color defaultTabColour;

    private int currentTabIndex;

    /// <summary>
    /// The window opens on its first tab (HighscoreOverlay.Appear shows tab 0 itself), so only the
    /// index and the highlight are reset here, without raising the event.
    /// </summary>
    private void OnEnable()
    {
        currentTabIndex = 0;
        RefreshTabLabels();
    }

    public void ToPreviousTab()
    {
        SelectTab(currentTabIndex - 1);
    }

    public void ToNextTab()
    {
        SelectTab(currentTabIndex + 1);
    }

    /// <summary>
    /// Also the click target of each tab's button. Stepping past the first or last tab does
    /// nothing.
    /// </summary>
    public void SelectTab(int tabIndex)
    {
        if (tabIndex < 0 || tabIndex >= tabLabels.Length || tabIndex == currentTabIndex)
            return;

        currentTabIndex = tabIndex;
        RefreshTabLabels();

        EventManager<int>.Invoke(EventType.OnWindowTabChanged, currentTabIndex);
    }

    private void RefreshTabLabels()
    {
        for (int i = 0; i < tabLabels.Length; i++)
        {
            tabLabels[i].color = i == currentTabIndex ? selectedTabColour : defaultTabColour;
        }
    }
}
