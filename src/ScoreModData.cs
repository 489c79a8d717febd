using System;
using UnityEngine;

/// <summary>
/// The shared definition of one mod kind: its icon and the values each fetched ScoreMod starts
/// with. There is one instance per kind, so it also serves as the key of per-mod score maps.
/// </summary>
[Serializable]
public class ScoreModData
{
    public ScoreModLibrary.ModType type;
    public Sprite icon;
    public int basePoints;
    public float multiplier;
    public string feedText;

    public ScoreModData(ScoreModLibrary.ModType type, int basePoints, float multiplier, string feedText)
    {
        this.type = type;
        this.basePoints = basePoints;
        this.multiplier = multiplier;
        this.feedText = feedText;
    }
}
