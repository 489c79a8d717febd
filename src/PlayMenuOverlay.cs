/*
 * Chooses which control gets focus first when the play menu opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayMenuOverlay : MenuOverlay
{
    protected override void SelectFirstItem()
    {
        if (firstSelectedItem != null)
        {
            firstSelectedItem.Select();
        }
        else
        {
            Selectable[] items = GetComponentsInChildren<Selectable>();
            if (items != null && items.Length > 0)
            {
                // When the stored flag is 1, focus goes to the second child Selectable instead of
                // the first; a missing key reads as 0.
                if (PlayerPrefs.GetInt("playerKnowsHowToPlay") == 1)
                {
                    items[1].Select();
                }
                else
                {
                    items[0].Select();
                }
            }
        }
    }
}
