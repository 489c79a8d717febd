using UnityEngine;

/// <summary>
/// The player's surfboard power-up (a child of Player). While activated, leaving the arena starts a
/// ride on the water instead of coyote time; coming back ends the ride and uses the board up.
/// </summary>
public class Surfboard : MonoBehaviour
{
    private SpriteRenderer sr;
    private bool isActivated;
    private bool isSurfing;
    private bool isConsumed;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        sr.enabled = false;
    }

    public void Activate()
    {
        isActivated = true;
        isConsumed = false;
        sr.enabled = true;
    }

    public void Deactivate()
    {
        isActivated = false;
        isSurfing = false;
        isConsumed = false;
        sr.enabled = false;
    }

    public bool IsActivated()
    {
        return isActivated;
    }

    public bool IsSurfing()
    {
        return isSurfing;
    }

    /// <summary>
    /// True once the board has carried the player off the arena; it goes when they come back.
    /// </summary>
    public bool IsConsumed()
    {
        return isConsumed;
    }

    public void OnArenaExit()
    {
        isSurfing = true;
        isConsumed = true;
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.Surfing);
    }

    public void OnArenaEnter()
    {
        Deactivate();
    }

    public void UpdateRotation(Vector2 movDir)
    {
        // With no move input the board keeps its heading.
        if (movDir.magnitude > 0f)
        {
            transform.right = movDir;
        }
    }
}
