/*
 * Detaches the barrier from its parent Entity when it disappears, so it stays at the old spot.
 * When it reappears it is reattached at the parent's origin, and it forwards an animation call to
 * EnableWarp.
 */
using UnityEngine;
public class ShamanBarrier : MonoBehaviour
{
    private Entity entity;
    private Animator animator;


    private void Awake()
    {
        entity = GetComponentInParent<Entity>();
        animator = GetComponent<Animator>();
    }

    public void PlayDisappearAnimation()
    {
        transform.SetParent(null);
        animator.Play("shaman-barrier-disappear");
    }
    public void PlayReappearAnimation(string animName)
    {
        transform.SetParent(entity.transform);
        transform.localPosition = Vector2.zero;
        animator.Play(animName);
    }

    public void Anim_EnableWarp()
    {
        entity.EnableWarp();
    }
}
