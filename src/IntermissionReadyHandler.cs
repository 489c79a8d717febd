/*
 * Drives one player's row on the end-of-round summary. The row has a score-counting phase that can
 * be skipped, then a totals phase where the player readies up or quits to the menu. Presses arrive
 * through the global ready and cancel events it subscribes to in Awake and through direct calls
 * from its canvas. Refresh starts the counting phase, Refresh_Versus jumps straight to totals, and
 * OnCountingScoreFinished moves to totals. isFinishedCounting and currentState track the phase,
 * and isPlayerReady is what the canvas checks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IntermissionReadyHandler : MonoBehaviour
{
    private enum State
    {
        CountingScore,
        TotalScoreShown
    }

    [HideInInspector] public Player player;

    public Image playerSprite;
    public Image hatSprite;

    public TMP_Text readyLabel;
    public TMP_Text cancelLabel;

    public Color readyColour;
    public Color notReadyColour;
    public Color unavailableColour;

    [HideInInspector] public bool isPlayerReady;
    private State currentState;
    private bool isFinishedCounting;

    private void Awake()
    {
        // Every row listens to the same global events, so one broadcast press reaches all rows;
        // OnDestroy removes both listeners.
        EventManager.AddListener(EventType.OnPlayerReady, OnReadyButtonPressed);
        EventManager.AddListener(EventType.OnPlayerCancelReady, OnCancelButtonPressed);
    }

    public void AssignTo(Player p)
    {
        player = p;

        // In Coop, the player whose index matches the MVP index gets the grinning sprite. Everyone
        // else, and every Versus player, gets the neutral one.
        if (GameManager.instance.gameMode == GameMode.Coop)
            playerSprite.sprite =
                player.GetPlayerConfig().playerIndex == CoopScoreManager.instance.GetMVPIndex()
                    ? PlayerConfigManager.instance.GetSpriteByPlayerConfig(p.GetPlayerConfig()).spriteGrinning
                    : PlayerConfigManager.instance.GetSpriteByPlayerConfig(p.GetPlayerConfig()).spriteNeutral;
        else
            playerSprite.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(p.GetPlayerConfig())
                .spriteNeutral;

        hatSprite.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(p.GetPlayerConfig());
        // The true argument includes inactive prompts, so hidden ones also get this player's
        // control scheme.
        var prompts = GetComponentsInChildren<InputPrompt>(true);

        foreach (var prompt in prompts) prompt.SetControlScheme(player.GetPlayerConfig().input);

        readyLabel.color = notReadyColour;

        cancelLabel.text = "Quit";
    }

    public void OnReadyButtonPressed()
    {
        // && binds tighter than ||, so Versus always passes and Coop passes only once all players
        // are KO'd or the final wave is finished.
        if (GameManager.instance.gameMode == GameMode.Versus ||
            GameManager.instance.gameMode == GameMode.Coop &&
            (PlaySessionManager.instance.AreAllPlayersKOd() ||
             PlaySessionManager.instance.GetEnemySpawner().IsFinalWaveFinished()))
        {
            // A press during counting skips to totals instead of readying, so readying takes a
            // second press.
            if (isFinishedCounting)
            {
                if (GameManager.instance.gameMode == GameMode.Coop ||
                    GameManager.instance.IsVersusGamePermitted())
                {
                    isPlayerReady = true;
                    readyLabel.color = readyColour;
                    cancelLabel.text = "Cancel";
                }
                else if (!GameManager.instance.IsVersusGamePermitted())
                {
                    // When Versus isn't permitted, Ready quits to the menu, which matches the Quit
                    // label that Refresh_Versus sets.
                    MySceneManager.instance.LoadScene("MenuScene");
                }
            }
            else
            {
                EventManager.Invoke(EventType.OnSummarySkip);
                cancelLabel.text = "Quit";
                OnCountingScoreFinished();
            }
        }
    }

    public void OnCancelButtonPressed()
    {
        if (GameManager.instance.gameMode == GameMode.Versus ||
            GameManager.instance.gameMode == GameMode.Coop &&
            (PlaySessionManager.instance.AreAllPlayersKOd() ||
             PlaySessionManager.instance.GetEnemySpawner().IsFinalWaveFinished()))
        {
            switch (currentState)
            {
                // Cancel while counting also skips rather than quitting.
                case State.CountingScore:
                    EventManager.Invoke(EventType.OnSummarySkip);
                    OnCountingScoreFinished();
                    break;

                case State.TotalScoreShown:
                    // Cancel first withdraws a ready; only a press while not ready leaves, and it
                    // shows the cursor before loading the menu.
                    if (isPlayerReady)
                    {
                        isPlayerReady = false;
                        readyLabel.color = notReadyColour;
                        cancelLabel.text = "Quit";
                    }
                    else
                    {
                        Cursor.visible = true;
                        MySceneManager.instance.LoadScene("MenuScene");
                    }

                    break;
                default:
                    MySceneManager.instance.LoadScene("MenuScene");
                    break;
            }
        }
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener(EventType.OnPlayerReady, OnReadyButtonPressed);
        EventManager.RemoveListener(EventType.OnPlayerCancelReady, OnCancelButtonPressed);
    }

    public void Refresh()
    {
        // This is the counting phase, so both buttons read Skip until OnCountingScoreFinished
        // runs.
        isFinishedCounting = false;

        isPlayerReady = false;
        readyLabel.text = "Skip";
        readyLabel.color = notReadyColour;
        cancelLabel.text = "Skip";
        currentState = State.CountingScore;
    }

    public void Refresh_Versus()
    {
        isFinishedCounting = true;

        isPlayerReady = false;
        readyLabel.text = GameManager.instance.IsVersusGamePermitted() ? "Ready" : "Quit";
        readyLabel.color = notReadyColour;
        cancelLabel.text = "Quit";
        currentState = State.TotalScoreShown;
    }

    public void OnCountingScoreFinished()
    {
        isFinishedCounting = true;

        readyLabel.text = "Ready";
        cancelLabel.text = "Quit";
        currentState = State.TotalScoreShown;
    }
}
