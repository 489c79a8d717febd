using TMPro;
using UnityEngine;

/// <summary>
/// Counts the run time from the scene start (or the last retry) in scaled time, so a paused game
/// does not count. The label shows only when the "enableSpeedrunTimer" setting is on.
/// </summary>
public class SpeedrunCounter : MonoBehaviour
{
    public TMP_Text timeLabel;

    private double timeInSeconds;
    private bool isCounting = true;

    private void Start()
    {
        timeLabel.gameObject.SetActive(PlayerPrefs.GetInt("enableSpeedrunTimer", 0) == 1);
    }

    private void Update()
    {
        if (!isCounting)
            return;

        timeInSeconds += Time.deltaTime;
        timeLabel.text = Util.ConvertSecondsToDurationString(timeInSeconds);
    }

    public void RestartTimer()
    {
        timeInSeconds = 0;
        isCounting = true;
    }

    public double GetTimeInSeconds()
    {
        return timeInSeconds;
    }

    public string GetTimeAsStringAndStopCounting()
    {
        isCounting = false;
        return Util.ConvertSecondsToDurationString(timeInSeconds);
    }
}
