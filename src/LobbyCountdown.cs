/*
 * Runs a three-step countdown with a bleep per step and starts the game on reaching zero; the
 * running and hidden states are animator clips.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LobbyCountdown : MonoBehaviour
{
    private int currentCount = 3;
    private GameManager gm;
    public TMP_Text countdownLabel;

    private Animator animator;
    public GameMode gameMode;

    private void Awake()
    {
        gm = FindObjectOfType<GameManager>();
        animator = GetComponent<Animator>();
    }

    public void StartCountdown()
    {
        if (!gameObject.activeSelf) return;

        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.CountdownBleep);

        // The count is reset on every start, so a stopped and restarted countdown begins at 3
        // again.
        currentCount = 3;
        countdownLabel.text = currentCount.ToString();
        animator.Play("countdown-running");
    }

    public void StopCountdown()
    {
        if (!gameObject.activeSelf) return;

        animator.Play("countdown-hidden");
    }

    public void Anim_OnSecondPassed()
    {
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.CountdownBleep);
        // Starting from 3, the labels read 2, 1 and then 0, and the third call triggers
        // gm.StartGame.
        currentCount--;
        countdownLabel.text = currentCount.ToString();

        if (currentCount == 0) gm.StartGame();
    }
}
