using System;

/// <summary>
/// One scoring modifier on a shot or KO: a fresh copy of its kind's values that callers may change.
/// </summary>
[Serializable]
public class ScoreMod
{
    public ScoreModData data;
    public int basePoints;
    public float multiplier;
    public string feedText;

    public ScoreMod(ScoreModData data)
    {
        this.data = data;
        basePoints = data.basePoints;
        multiplier = data.multiplier;
        feedText = data.feedText;
    }

    /// <summary>
    /// The points this mod adds on top of the points summed before it. Flat points take precedence
    /// over the multiplier; a multiplier adds its share of the previous points, so base 10
    /// followed by a ×1.25 mod gives 10 and then 2.5 rounded.
    /// </summary>
    public int DetermineTotalPointValue(int prevPoints)
    {
        if (basePoints > 0)
            return basePoints;

        // Rounds like Mathf.RoundToInt: halves go to the even number, so 2.5 gives 2.
        return (int)Math.Round(prevPoints * (multiplier - 1));
    }
}
