/*
 * Forwards a full-charge signal from this cannon to its parent Rogue and plays this object's
 * Animator states by name.
 */
using UnityEngine;

public class RogueCannon : MonoBehaviour {
    private Rogue rogue;
    private Animator animator;
    void Awake() {
        // GetComponentInParent also searches this object itself before its ancestors.
        rogue = GetComponentInParent<Rogue>();
        animator = GetComponent<Animator>();
    }

    public void Anim_OnFullyCharged() {
        rogue.OnFullyCharged();
    }
    public void PlayAnimation(string animName) {
        animator.Play(animName);
    }
}
