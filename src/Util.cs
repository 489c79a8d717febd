/*
 * Holds small stateless helpers for linear range mapping, time formatting and random unit
 * directions.
 */
using System;
using UnityEngine;
using Int = System.Int32;

public static class Util
{
    /// <summary>
    /// Example: Remap(5, 0, 10, 0, 100) gives 50. If to1 equals from1, the float division yields
    /// infinity or NaN.
    /// </summary>
    public static float Remap(float value, float from1, float to1, float from2, float to2)
    {
        return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    }
    public static string ConvertSecondsToDurationString(double timeInSeconds)
    {
        int minutes = (int)Math.Floor(timeInSeconds / 60);
        int seconds = (int)Math.Floor(timeInSeconds % 60);
        // Example: 75.456 s gives minutes 1, seconds 15 and hundredths floor(7545.6 % 100) = 45,
        // which formats as "01:15.45".
        int hundredths = (int)Math.Floor((timeInSeconds * 100) % 100);

        string minutesText = (minutes < 10) ? "0" + minutes : minutes.ToString();
        string secondsText = (seconds < 10) ? "0" + seconds : seconds.ToString();
        string hundredthsText = (hundredths < 10) ? "0" + hundredths : hundredths.ToString();

        return minutesText + ":" + secondsText + "." + hundredthsText;
    }

    public static Vector2 RandomDir ()
    {
        Vector2 rand = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
        // A random point in the square is normalized to length 1; a zero vector stays zero.
        return rand.normalized;
    }

}
