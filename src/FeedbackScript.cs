using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The KO feed and the achievement and personal-record popups. Each item is a SlotContent that
/// glides to its own layout container; it plays its remove animation after a while (KO rows also
/// when the feed is full) and then deregisters itself.
/// </summary>
public class FeedbackScript : MonoBehaviour
{
    public SlotContent slotContentPrefab;
    public RectTransform slotContainerPrefab;
    public RectTransform koFeedContainerParent;
    public RectTransform popupContainerParent;

    public int maxKOFeedItems = 5;
    public float itemLifetime = 4f;

    private readonly List<SlotContent> koFeedItems = new List<SlotContent>();
    private readonly List<SlotContent> popupItems = new List<SlotContent>();

    private void Awake()
    {
        EventManager<ScoreModBundle, Entity, int>.AddListener(EventType.OnCreateNewKOFeedItem, OnCreateNewKOFeedItem);
        EventManager<PlayerConfig, Sprite>.AddListener(EventType.OnCreateNewAchievementPopup, OnCreateNewAchievementPopup);
        EventManager<PlayerConfig, string>.AddListener(EventType.OnCreateNewPBPopup, OnCreateNewPBPopup);
    }

    private void OnDestroy()
    {
        EventManager<ScoreModBundle, Entity, int>.RemoveListener(EventType.OnCreateNewKOFeedItem, OnCreateNewKOFeedItem);
        EventManager<PlayerConfig, Sprite>.RemoveListener(EventType.OnCreateNewAchievementPopup, OnCreateNewAchievementPopup);
        EventManager<PlayerConfig, string>.RemoveListener(EventType.OnCreateNewPBPopup, OnCreateNewPBPopup);
    }

    /// <summary>
    /// KOs credited to something other than a player show without a monkey.
    /// </summary>
    private void OnCreateNewKOFeedItem(ScoreModBundle bundle, Entity source, int points)
    {
        PlayerConfig pConfig = source is Player player ? player.GetPlayerConfig() : null;
        int basePoints = bundle.GetBaseMod().basePoints;

        RectTransform container = CreateContainer(koFeedContainerParent);
        SlotContent item = CreateItem(container);
        item.AssignTo(this, pConfig, basePoints, DetermineMostValuableMod(bundle), points, DeterminePointsColour(basePoints, points), container);

        ShowItem(koFeedItems, item);

        if (koFeedItems.Count > maxKOFeedItems)
        {
            RemoveItem(koFeedItems, koFeedItems[0]);
        }
    }

    private void OnCreateNewAchievementPopup(PlayerConfig pConfig, Sprite unlockedHatSprite)
    {
        RectTransform container = CreateContainer(popupContainerParent);
        SlotContent item = CreateItem(container);
        item.AssignToAchievement(this, pConfig, unlockedHatSprite, "New hat unlocked!", container);

        ShowItem(popupItems, item);
    }

    private void OnCreateNewPBPopup(PlayerConfig pConfig, string recordText)
    {
        RectTransform container = CreateContainer(popupContainerParent);
        SlotContent item = CreateItem(container);
        item.AssignToPB(this, pConfig, recordText, container);

        ShowItem(popupItems, item);
    }

    private RectTransform CreateContainer(RectTransform containerParent)
    {
        RectTransform container = Instantiate(slotContainerPrefab, containerParent.position, Quaternion.identity);
        container.SetParent(containerParent);
        return container;
    }

    private SlotContent CreateItem(RectTransform container)
    {
        SlotContent item = Instantiate(slotContentPrefab, container.position, Quaternion.identity);
        item.transform.SetParent(transform);
        return item;
    }

    private void ShowItem(List<SlotContent> items, SlotContent item)
    {
        items.Add(item);
        StartCoroutine(_RemoveAfterLifetime(items, item));
    }

    private IEnumerator _RemoveAfterLifetime(List<SlotContent> items, SlotContent item)
    {
        yield return new WaitForSeconds(itemLifetime);
        RemoveItem(items, item);
    }

    /// <summary>
    /// Items already on their way out (or gone) are not in the list any more.
    /// </summary>
    private void RemoveItem(List<SlotContent> items, SlotContent item)
    {
        if (items.Remove(item))
        {
            item.PlayRemoveAnimation();
        }
    }

    /// <summary>
    /// Called by a slot when its remove animation ends, including removals started elsewhere (a
    /// retry removes every slot).
    /// </summary>
    public void DeregisterItem(SlotContent item)
    {
        koFeedItems.Remove(item);
        popupItems.Remove(item);
    }

    /// <summary>
    /// The bonus mod that added the most points, in the order the points were summed. A KO with no
    /// bonus mod shows its base mod.
    /// </summary>
    private ScoreMod DetermineMostValuableMod(ScoreModBundle bundle)
    {
        ScoreMod baseMod = bundle.GetBaseMod();
        ScoreMod mostValuableMod = baseMod;
        int highestPoints = 0;
        int prevPoints = 0;

        foreach (ScoreMod mod in bundle.mods)
        {
            int points = mod.DetermineTotalPointValue(prevPoints);
            prevPoints += points;

            if (mod != baseMod && (mostValuableMod == baseMod || points > highestPoints))
            {
                mostValuableMod = mod;
                highestPoints = points;
            }
        }

        return mostValuableMod;
    }

    /// <summary>
    /// Uses the same bands as the slot's monkey face: 2x the base points is good, 2.5x great and 5x
    /// awesome.
    /// </summary>
    private Color DeterminePointsColour(int basePoints, int points)
    {
        float multiplier = (1f / basePoints) * points;

        return (multiplier >= 5) ? GameManager.instance.awesomeColour :
            (multiplier >= 2.5) ? GameManager.instance.greatColour :
            (multiplier >= 2) ? GameManager.instance.goodColour :
            Color.white;
    }
}
