using UnityEngine;

/// <summary>
/// Base score HUD holding the total-score counter.
/// </summary>
public class ScoreHUD : MonoBehaviour
{
    protected ScoreCounter scoreCounter;

    private void Awake()
    {
        scoreCounter = GetComponentInChildren<ScoreCounter>();
    }

    public virtual void IncreaseScoreLabel(int points)
    {
    }

    public void ResetHUD()
    {
        scoreCounter.ResetTotalScoreLabel();
    }
}
