using UnityEngine;
using TMPro;

/// <summary>
/// The total-score label: adds each increase to the total it shows.
/// </summary>
public class ScoreCounter : MonoBehaviour
{
    private TMP_Text label;
    private int totalScore;

    void Awake()
    {
        label = GetComponentInChildren<TMP_Text>();
    }

    public void UpdateTotalScoreLabel(int points)
    {
        totalScore += points;
        label.text = totalScore.ToString();
    }

    public void ResetTotalScoreLabel()
    {
        totalScore = 0;
        label.text = totalScore.ToString();
    }
}
