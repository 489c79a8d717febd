/*
 * Keeps a leaderboard of rows ordered by score, with a separate climbing row for the current run.
 * Sorting reorders the tagged containers, and each row then eases to its container's new place;
 * only the top ten rows get a rank label. Removing a row starts its animation, and that row's
 * OnEntryItemRemoved event calls back here to renumber the rest without it. OnGameStart records
 * each row's starting rank, and the listeners added in Awake are removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using ProtectedSaveFiles.SaveVariables;

public class DynamicLeaderboardView : LeaderboardView
{
    public RectTransform entryItemParent;
    
    RectTransform[] containers; // relative to which the items will position themselves
    public DynamicHighscoreEntryItem climbingItem; // relative to which items will move if they're higher in ranking

    protected override void Awake()
    {
        base.Awake();

        // Containers are found by tag among all children, inactive ones too, so their count is the
        // board's capacity even while some rows are hidden.
        containers = GetComponentsInChildren<RectTransform>(true).Where(rtx => rtx.CompareTag("HighscoreEntryContainer")).ToArray();

        EventManager<DynamicHighscoreEntryItem>.AddListener(EventType.OnEntryItemRemoved, RefreshRankIndicesPostItemRemoval);
        EventManager.AddListener(EventType.OnGameStart, SetInitialRank);
    }

    public void SortContainers()
    {
        var source = items.Cast<DynamicHighscoreEntryItem>().ToList();
        List<DynamicHighscoreEntryItem> sortedList = new(source);
        
        sortedList.Sort(delegate (DynamicHighscoreEntryItem a, DynamicHighscoreEntryItem b)
        {
            return b.entry.score.CompareTo(a.entry.score);
        });

        for (int i = 0; i < items.Count; i++)
        {
            // Example: the row at source index 3 with the highest score gets sortedIndex 0, shows
            // #1 and its container becomes the first sibling. A row sorted to index 10 or more
            // loses its rank label.
            int sortedIndex = sortedList.IndexOf(source[i]);

            if (sortedIndex < 10)
            {
                source[i].SetRank(sortedIndex + 1);
            }
            else
            {
                source[i].RemoveRank();
            }

            source[i].linkedContainer.SetSiblingIndex(sortedIndex);
        }

        // items takes the sorted order, so later lookups such as GetClimbingItemIndex see rows in
        // score order.
        items = new List<HighscoreEntryItem>(sortedList);
    }

    // Should be called post-re-positioning animations.
    public void RefreshRankIndices(DynamicHighscoreEntryItem itemThatWasRemoved = null)
    {
        var source = items.Cast<DynamicHighscoreEntryItem>().ToList();
        
        // Leaving out the removed row lets the rows below it move up one rank. Unlike
        // SortContainers, this reorders neither items nor containers.
        if (itemThatWasRemoved != null && source.Contains(itemThatWasRemoved))
        {
            source.Remove(itemThatWasRemoved);
        }
        
        List<DynamicHighscoreEntryItem> sortedList = new(source);
        
        sortedList.Sort(delegate (DynamicHighscoreEntryItem a, DynamicHighscoreEntryItem b)
        {
            return b.entry.score.CompareTo(a.entry.score);
        });
        
        for (int i = 0; i < source.Count; i++)
        {
            int sortedIndex = sortedList.IndexOf(source[i]);

            if (sortedIndex < 10)
            {
                source[i].SetRank(sortedIndex + 1);
            }
            else
            {
                source[i].RemoveRank();
            }
        }
    }

    void RefreshRankIndicesPostItemRemoval(DynamicHighscoreEntryItem itemThatWasRemoved) => RefreshRankIndices(itemThatWasRemoved);

    void SetInitialRank()
    {
        var source = items.Cast<DynamicHighscoreEntryItem>().ToList();
        List<DynamicHighscoreEntryItem> sortedList = new(source);
        
        sortedList.Sort(delegate (DynamicHighscoreEntryItem a, DynamicHighscoreEntryItem b)
        {
            return b.entry.score.CompareTo(a.entry.score);
        });

        for (int i = 0; i < source.Count; i++)
        {
            // Each row's starting rank is its current index in items.
            source[i].SetInitialRank(i);
        }
    }

    public List<HighscoreDataBundle.HighscoreEntryData> GetEntries() => items.Select(item => item.entry).ToList();

    /// <summary>
    /// Puts the board back as it was built, so a run's board starts with no row left over from the
    /// last run: the items in hierarchy order (the climbing item last), unranked, each entry item
    /// and its container shown, the climbing item and its container hidden.
    /// </summary>
    public void ResetItems()
    {
        items = GetComponentsInChildren<HighscoreEntryItem>(true).ToList();

        for (int i = 0; i < items.Count; i++)
        {
            var item = (DynamicHighscoreEntryItem)items[i];
            item.RemoveRank();
            // Deactivating first stops a remove animation still playing, as the animator starts
            // over in its default state when enabled again.
            item.gameObject.SetActive(false);
            item.gameObject.SetActive(item != climbingItem);
            item.linkedContainer.gameObject.SetActive(item != climbingItem);
            item.linkedContainer.SetSiblingIndex(i);
        }
    }

    public void RegisterClimbingItem(DynamicHighscoreEntryItem climbingEntryItem)
    {
        // Only the container is shown here; the climbingItem field is left unchanged.
        climbingEntryItem.linkedContainer.gameObject.SetActive(true);
    }

    public int GetClimbingItemIndex()
    {
        return items.IndexOf(climbingItem);
    }

    public DynamicHighscoreEntryItem TryGetCorrespondingItem(PlayerConfig[] pConfigs)
    {
        // Returns the first stored row whose players match pConfigs, skipping the climbing row, or
        // null when none does.
        foreach (var item in items.Where(i => i != climbingItem))
        {
            if (LocalHighscoreManager.instance.HasIdenticalPlayerList(item.entry, pConfigs))
                return (DynamicHighscoreEntryItem)item;
        }
        
        return null;
    }

    /// <summary>
    /// Gives the row just above the climbing row in items, so the climbing row must be in items and
    /// not first.
    /// </summary>
    public HighscoreDataBundle.HighscoreEntryData GetEntryDataFromNextItem() => items[GetClimbingItemIndex() - 1].entry;

    public void RemoveItem(DynamicHighscoreEntryItem item, bool isClimbingItem = false)
    {
        // The row is hidden and the ranks are refreshed only when its Anim_Destroy runs, not here.
        item.PlayRemoveAnimation();

        if (isClimbingItem)
            climbingItem = null;
    }

    public DynamicHighscoreEntryItem GetLastItem() => (DynamicHighscoreEntryItem)items.FindLast(i => i != climbingItem);

    public bool IsScoreSufficient(int score)
    {
        // A free container admits any score. On a full board the score must strictly beat the last
        // non-climbing row, so a score of 500 against a last score of 500 fails.
        if (GetEntries().Count < containers.Length)
            return true;

        return score > GetLastItem().entry.score;
    }

    void OnDestroy()
    {
        EventManager<DynamicHighscoreEntryItem>.RemoveListener(EventType.OnEntryItemRemoved, RefreshRankIndicesPostItemRemoval);
        EventManager.RemoveListener(EventType.OnGameStart, SetInitialRank);
    }
}
