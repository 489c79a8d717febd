/*
 * Drives a menu button's animator and sounds: the animator's enable-triggers flag gates the hover
 * and select sounds, and is set either in Awake or when EmitImpactParticles runs.
 * EmitImpactParticles also plays the landing sound and fires button-disabled for a button that is
 * not interactable. Appear activates the object and plays button-appear, and cancel input is
 * passed to MainUIController's back handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Animator))]
public class AnimatedButton : MonoBehaviour, IPointerEnterHandler, ISelectHandler, ICancelHandler
{
    [HideInInspector]
    public Button button;

    ParticleSystem dirtParticles;
    ParticleSystem dustParticles;
    Animator animator;
    SfxPlayer sfxPlayer;

    public AudioClip hoverSfx;
    public AudioClip landingSfx;

    public bool enableSpawnAnimation;

    void Awake()
    {
        button = GetComponent<Button>();
        animator = GetComponentInChildren<Animator>();
        sfxPlayer = GetComponent<SfxPlayer>();

        // With no spawn animation, hover sounds are enabled at once and the disabled trigger fires
        // straight away for a button that is not interactable.
        if (!enableSpawnAnimation)
        {
            animator.SetBool("enable-triggers", true);
            if (!button.interactable)
                animator.SetTrigger("button-disabled");
        }
    }

    /// <summary>
    /// Does the trigger set-up that Awake skips when enableSpawnAnimation is on, so a spawning
    /// button stays silent on hover until this runs.
    /// </summary>
    public void EmitImpactParticles()
    {
        animator.SetBool("enable-triggers", true);
        if (!GetComponent<Button>().interactable)
            animator.SetTrigger("button-disabled");

        sfxPlayer.PlayOneShot(landingSfx);
    }

    public void Appear()
    {
        gameObject.SetActive(true);
        animator.Play("button-appear");
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (animator.GetBool("enable-triggers"))
        {
            sfxPlayer.PlayOneShot(hoverSfx);
        }
    }

    public virtual void OnSelect(BaseEventData eventData)
    {
        if (animator.GetBool("enable-triggers"))
        {
            sfxPlayer.PlayOneShot(hoverSfx);
        }
    }

    public void OnCancel(BaseEventData eventData)
    {
        // Cancel from any of these buttons goes through the one shared back handler.
        MainUIController.instance.OnBack();
    }
}
