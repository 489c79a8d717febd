/*
 * Keeps one table of KO score mods, each with its type, points, multiplier and label, and hands
 * out mods by type. The first component to run Awake becomes the static instance, and any later
 * one destroys its own GameObject, so lookups go through instance once Awake has run. FetchModData
 * finds the table entry for a type, and FetchMod passes that entry to a new ScoreMod.
 * SortByListIndex orders mods by where their data sits in the table, which is how the table order
 * becomes the scoring order.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the definition of every mod kind. The list order is the order in which a KO's mods are
/// scored: base mods first, then flat bonuses, then multipliers, so a multiplier applies to all
/// the points before it.
/// </summary>
public class ScoreModLibrary : MonoBehaviour
{
    /// <summary>
    /// This is null until the first Awake. This class never clears it, so it keeps pointing at the
    /// first component.
    /// </summary>
    public static ScoreModLibrary instance;

    /// <summary>
    /// Lookups match on the type field stored in each table entry, not on the enum's numeric value.
    /// Every value here has exactly one table entry.
    /// </summary>
    public enum ModType
    {
        Bullet,
        Tackle,
        Accident,
        Baited,
        StickingTogether,
        Slippery,
        BrownTown,
        Resourceful,
        Pineapple,
        CookingHot,
        SuperTackle,
        SnipeShot,
        LongPunch,
        LongPunchCombo,
        LongPunchComboFast,
        GorillaSmash,
        MakingFriends,
        MovingMountains,
        MultiKO,
        DualShot,
        FriendlyFire,
        Teamwork,
        Nonchalance,
        OneShot,
        SpawnKill,
        Quickscope,
        MusicalShot,
        GoingFast,
        SurfShot,
        Rampage,
        Cursed,
        ShamanTackle,
        AroundTheWorld,
        CrowdRequest
    }

    // Base mods take the entity's basePointsOnKO when cashed in; several callers overwrite the
    // points or multiplier of the mod they fetch.
    private List<ScoreModData> modDataList = new List<ScoreModData>
    {
        new ScoreModData(ModType.Bullet, 10, 1f, "Bullet"),
        new ScoreModData(ModType.Tackle, 10, 1f, "Tackle"),
        new ScoreModData(ModType.Accident, 10, 1f, "Accident"),
        new ScoreModData(ModType.Baited, 5, 1f, "Baited"),
        new ScoreModData(ModType.StickingTogether, 1, 1f, "Sticking Together"),
        new ScoreModData(ModType.Slippery, 1, 1f, "Slippery"),
        new ScoreModData(ModType.BrownTown, 5, 1f, "Brown Town"),
        new ScoreModData(ModType.Resourceful, 5, 1f, "Resourceful"),
        new ScoreModData(ModType.Pineapple, 5, 1f, "Pineapple"),
        new ScoreModData(ModType.CookingHot, 10, 1f, "Cooking Hot"),
        new ScoreModData(ModType.SuperTackle, 3, 1f, "Super Tackle"),
        new ScoreModData(ModType.SnipeShot, 2, 1f, "Snipe Shot"),
        new ScoreModData(ModType.LongPunch, 2, 1f, "Long Punch"),
        new ScoreModData(ModType.LongPunchCombo, 3, 1f, "Long Punch Combo"),
        new ScoreModData(ModType.LongPunchComboFast, 6, 1f, "Fast Long Punch Combo"),
        new ScoreModData(ModType.GorillaSmash, 10, 1f, "Gorilla Smash"),
        new ScoreModData(ModType.MakingFriends, 5, 1f, "Making Friends"),
        new ScoreModData(ModType.MovingMountains, 5, 1f, "Moving Mountains"),
        new ScoreModData(ModType.MultiKO, 5, 1f, "Multi KO"),
        new ScoreModData(ModType.DualShot, 5, 1f, "Dual Shot"),
        new ScoreModData(ModType.FriendlyFire, 5, 1f, "Friendly Fire"),
        new ScoreModData(ModType.Teamwork, 5, 1f, "Teamwork"),
        new ScoreModData(ModType.Nonchalance, 5, 1f, "Nonchalance"),
        new ScoreModData(ModType.OneShot, 0, 1.25f, "One Shot"),
        new ScoreModData(ModType.SpawnKill, 0, 1.25f, "Spawn Kill"),
        new ScoreModData(ModType.Quickscope, 0, 1.25f, "Quickscope"),
        new ScoreModData(ModType.MusicalShot, 0, 1.25f, "Musical Shot"),
        new ScoreModData(ModType.GoingFast, 0, 1.25f, "Going Fast"),
        new ScoreModData(ModType.SurfShot, 0, 1.25f, "Surf Shot"),
        new ScoreModData(ModType.Rampage, 0, 1.25f, "Rampage"),
        new ScoreModData(ModType.Cursed, 0, 1.25f, "Cursed"),
        new ScoreModData(ModType.ShamanTackle, 0, 1.25f, "Shaman Tackle"),
        new ScoreModData(ModType.AroundTheWorld, 0, 1.25f, "Around The World"),
        new ScoreModData(ModType.CrowdRequest, 0, 1f, "Crowd Request")
    };

    void Awake()
    {
        // A duplicate destroys its whole GameObject, not just this component, and leaves instance
        // pointing at the first one.
        if (instance == null)
            instance = this;
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Returns a new mod each call, so callers can change its values.
    /// </summary>
    public ScoreMod FetchMod(ModType type)
    {
        return new ScoreMod(FetchModData(type));
    }

    /// <summary>
    /// List.Find returns the first entry whose type matches, or the default of ScoreModData when no
    /// entry matches.
    /// </summary>
    public ScoreModData FetchModData(ModType type)
    {
        return modDataList.Find(d => d.type == type);
    }

    /// <summary>
    /// This is a comparison for List.Sort that compares each mod's data by its table position,
    /// found with IndexOf. For example, a Bullet mod (index 0) sorts before a OneShot mod (index
    /// 23), so the 1.25 multiplier is applied after the base points. Data that is not in the table
    /// gets index -1 and sorts before everything.
    /// </summary>
    public int SortByListIndex(ScoreMod a, ScoreMod b)
    {
        return modDataList.IndexOf(a.data).CompareTo(modDataList.IndexOf(b.data));
    }
}
