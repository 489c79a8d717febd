/// <summary>
/// Passes each score increase straight to the counter's total-score label.
/// </summary>
public class CoopScoreHUD : ScoreHUD
{
    public override void IncreaseScoreLabel(int points)
    {
        scoreCounter.UpdateTotalScoreLabel(points);
    }
}
