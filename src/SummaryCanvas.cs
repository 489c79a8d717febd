using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end-of-run screen in arcade. It counts the team score up (the new highscore entry climbs the
/// leaderboard with it), lists the points per score mod, and then shows the rating and lets the
/// players ready up. Any ready or cancel press during the count skips to the end (OnSummarySkip).
/// </summary>
public class SummaryCanvas : MonoBehaviour
{
    public IntermissionReadyCanvas intermissionReadyCanvas;
    public PerformanceIndicator performanceIndicator;

    public TMP_Text totalScoreLabel;
    public TMP_Text waveLabel;
    public TMP_Text timeLabel;

    public RectTransform modPointsContainer;
    public RectTransform modPointsItemPrefab;

    /// <summary>
    /// The count takes this many steps of 0.02 seconds, whatever the score.
    /// </summary>
    public int countingSteps = 100;

    private readonly List<RectTransform> modPointsItems = new List<RectTransform>();
    private PostGameHighscoreCanvas postGameHighscoreCanvas;
    private PlayerConfig[] playerConfigs;
    private bool isCountingScore;
    private bool isClimbing;

    private void Awake()
    {
        EventManager.AddListener(EventType.OnSummarySkip, OnSummarySkip);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener(EventType.OnSummarySkip, OnSummarySkip);
    }

    public void ShowSummary(PlayerConfig[] configs, string timeString)
    {
        playerConfigs = configs;
        gameObject.SetActive(true);

        waveLabel.text = "Wave " + PlaySessionManager.instance.enemySpawner.GetWaveNumber();
        timeLabel.text = timeString;
        totalScoreLabel.text = "0";
        ShowModPoints();

        intermissionReadyCanvas.RefreshHandlers();
        performanceIndicator.ResetPerformanceIndicator();

        // OnShow registers a qualifying score and shows the local or global board it reached. It
        // activates the container of that board's climbing item only when the score earns a place.
        postGameHighscoreCanvas = PlaySessionManager.instance.postGameHighscoreCanvas;
        postGameHighscoreCanvas.OnShow(configs);
        isClimbing = postGameHighscoreCanvas.GetComponentInChildren<DynamicLeaderboardView>().climbingItem.linkedContainer.gameObject.activeSelf;

        isCountingScore = true;
        StartCoroutine(_CountScore());
    }

    private void ShowModPoints()
    {
        foreach (RectTransform item in modPointsItems)
        {
            Destroy(item.gameObject);
        }
        modPointsItems.Clear();

        foreach (KeyValuePair<ScoreModData, int> modPoints in CoopScoreManager.instance.GetAllModMapPoints().OrderByDescending(kvp => kvp.Value))
        {
            RectTransform item = Instantiate(modPointsItemPrefab, modPointsContainer.position, Quaternion.identity);
            item.SetParent(modPointsContainer);
            item.GetComponentInChildren<Image>().sprite = modPoints.Key.icon;
            item.GetComponentInChildren<TMP_Text>().text = "+" + modPoints.Value;
            modPointsItems.Add(item);
        }
    }

    private IEnumerator _CountScore()
    {
        int totalScore = CoopScoreManager.instance.GetTotalScore();
        int step = Mathf.Max(1, totalScore / countingSteps);
        int shownScore = 0;

        while (shownScore < totalScore)
        {
            yield return new WaitForSeconds(0.02f);

            // A skip during the wait has already shown the end result.
            if (!isCountingScore)
                yield break;

            shownScore += step;
            if (shownScore > totalScore)
                shownScore = totalScore;
            ShowScore(shownScore);
        }

        FinishCounting(false);
    }

    private void ShowScore(int shownScore)
    {
        totalScoreLabel.text = shownScore.ToString();

        if (isClimbing)
        {
            postGameHighscoreCanvas.UpdateClimbingItem(shownScore);
        }
    }

    private void OnSummarySkip()
    {
        if (isCountingScore)
        {
            FinishCounting(true);
        }
    }

    /// <summary>
    /// Shows the final score and rating, drops the entry that the new one pushed off the board, and
    /// lets the players ready up.
    /// </summary>
    private void FinishCounting(bool skipAnimation)
    {
        isCountingScore = false;
        ShowScore(CoopScoreManager.instance.GetTotalScore());

        if (isClimbing)
        {
            postGameHighscoreCanvas.RemoveEntryFromItemList(playerConfigs);
        }

        performanceIndicator.DetermineRating(true, skipAnimation);
        intermissionReadyCanvas.OnCountingScoreFinished();
    }

    public void Hide()
    {
        isCountingScore = false;
        gameObject.SetActive(false);

        // After a shown summary (a retry), the next run's board starts from the saved entries
        // again, as the start of a run does.
        if (postGameHighscoreCanvas)
            postGameHighscoreCanvas.LoadHighscores();
    }
}
