/*
 * Animates one menu panel in and out and drops its animated buttons in one at a time after it
 * appears. Disappear only plays the exit clip; the object is deactivated when Anim_SetInactive is
 * called.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class MenuOverlay : MonoBehaviour
{
    public Animator animator;

    [HideInInspector] public bool isCurrentlyActive;

    private AnimatedButton[] buttons;

    public float delayBetweenButtonDrops = 0.35f;
    public bool reverseButtonAnimation;

    public int overlayIndexOnBack;

    public Selectable firstSelectedItem;

    protected virtual void Awake()
    {
        buttons = GetComponentsInChildren<AnimatedButton>(true);
    }

    public virtual void Appear(bool slideForward)
    {
        isCurrentlyActive = true;
        gameObject.SetActive(true);
        animator.Play(slideForward ? "overlay-appear" : "overlay-appear-backwards");

        // Buttons are collected again on each appear, so ones added or removed since Awake are
        // included.
        buttons = GetComponentsInChildren<AnimatedButton>(true);

        SelectFirstItem();

        StartCoroutine(ShowButtons(delayBetweenButtonDrops));
    }

    protected virtual void SelectFirstItem()
    {
        if (firstSelectedItem)
        {
            firstSelectedItem.Select();
        }
        else
        {
            // Without the true flag only active selectables are found, and the first one gets
            // focus.
            var selectables = GetComponentsInChildren<Selectable>();
            if (selectables is { Length: > 0 })
                selectables[0].Select();
        }
    }

    private IEnumerator ShowButtons(float delay)
    {
        foreach (var button in buttons)
            button.gameObject.SetActive(false);

        // Example: with three buttons and a 0.35 s delay, they appear at 0.35, 0.70 and 1.05 s;
        // reverseButtonAnimation starts from the last one.
        var tempButton = reverseButtonAnimation ? buttons.Reverse().ToArray() : buttons;

        if (tempButton is { Length: > 0 })
            foreach (var button in tempButton)
            {
                yield return new WaitForSeconds(delay);
                button.Appear();
            }
    }

    public virtual void Disappear(bool slideForward)
    {
        // The flag is cleared right away, so _SetActivePanel treats the panel as hidden while its
        // exit clip plays.
        isCurrentlyActive = false;
        animator.Play(slideForward ? "overlay-disappear" : "overlay-disappear-backwards");
    }

    public void Anim_SetInactive()
    {
        gameObject.SetActive(false);
    }
}
