/*
 * Shows the how-to-play pages only while at least one lobby profile has not reached arcade wave 3,
 * and cycles through the pages every 6 seconds.
 */
using UnityEngine;

public class HowToPlayAutoScroller : MonoBehaviour
{
    private float timeSinceLastScroll;

    public GameObject[] pages;
    private int currentPageIndex;

    private void Awake()
    {
        // The listener is added in Awake and removed in OnDestroy, not tied to enabling, so the
        // check still reaches this object after it has hidden itself.
        EventManager.AddListener(EventType.OnLobbyProfileAssigned, CheckForRelevance);
    }

    private void CheckForRelevance()
    {
        // With no player configs, the current visibility is kept.
        if (PlayerConfigManager.instance.GetPlayerConfigs().Count == 0) return;

        var isScreenRelevant = false;
        foreach (var plrConfig in PlayerConfigManager.instance.GetPlayerConfigs())
        {
            // Configs without a profile are skipped, and one qualifying profile is enough to show
            // the pages.
            if (plrConfig.GetProfile() != null && plrConfig.GetProfile().playerStats.arcade_highestWaveReached < 3)
            {
                isScreenRelevant = true;
            }
        }
        gameObject.SetActive(isScreenRelevant);

        if (isScreenRelevant)
        {
            pages[currentPageIndex].SetActive(false);
            currentPageIndex = 0;
            pages[currentPageIndex].SetActive(true);
            timeSinceLastScroll = 0;
        }
    }

    private void Update()
    {
        timeSinceLastScroll += Time.deltaTime;

        if (timeSinceLastScroll >= 6)
        {
            pages[currentPageIndex].SetActive(false);
            // The index wraps to the first page: with 3 pages, index 2 goes to 0.
            currentPageIndex = (currentPageIndex + 1) % pages.Length;
            pages[currentPageIndex].SetActive(true);
            timeSinceLastScroll = 0;
        }
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener(EventType.OnLobbyProfileAssigned, CheckForRelevance);
    }
}
