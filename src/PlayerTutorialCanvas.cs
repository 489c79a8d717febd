/*
 * Shows a per-player tutorial of move, aim and shoot prompts, recolouring each prompt when its
 * input is reported and finishing the tutorial once all three have been seen. AssignTo must run
 * after Awake, because it uses the animator and sets each prompt's control scheme from the
 * player's input config.
 */
using UnityEngine;

public class PlayerTutorialCanvas : MonoBehaviour
{
    private Player player; //The player instance this tutorial prompt/canvas is assigned to

    public Color defaultColour;
    public Color completedColour;

    private bool isMoveInputDetected;
    private bool isAimInputDetected;
    private bool isShootInputDetected;

    public InputPrompt moveInputPrompt;
    public InputPrompt aimInputPrompt;
    public InputPrompt shootInputPrompt;

    private Animator animator;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void AssignTo(Player p)
    {
        player = p;
        moveInputPrompt.SetControlScheme(player.GetPlayerConfig().input);
        aimInputPrompt.SetControlScheme(player.GetPlayerConfig().input);
        shootInputPrompt.SetControlScheme(player.GetPlayerConfig().input);
        // The appear animation plays only when the profile's highest wave reached is zero;
        // otherwise no animation is started, though the prompts are still configured.
        if(p.GetPlayerConfig().GetProfile().GetHighestWaveReached() == 0)
        {
            animator.Play("tutorial-canvas-appear");
        }
    }

    public void OnMoveInputDetected()
    {
        isMoveInputDetected = true;
        moveInputPrompt.SetColour(completedColour);
        CheckIfTutorialCompleted();
    }

    public void OnAimInputDetected()
    {
        isAimInputDetected = true;
        aimInputPrompt.SetColour(completedColour);
        CheckIfTutorialCompleted();
    }

    public void OnShootInputDetected()
    {
        isShootInputDetected = true;
        shootInputPrompt.SetColour(completedColour);
        CheckIfTutorialCompleted();
    }

    private void CheckIfTutorialCompleted()
    {
        // Inputs can arrive in any order, and whichever of the three is reported last triggers
        // completion: the player is notified, a sound plays and the disappear animation starts.
        if(isMoveInputDetected && isAimInputDetected && isShootInputDetected)
        {
            player.OnTutorialFinished();
            GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.LeaderboardClimb);
            animator.Play("tutorial-canvas-disappear");
        }
    }
}
