using UnityEngine;

/// <summary>
/// A player-held cannon. It turns with the owner's aim, shows the charge and knockback indicators
/// while fire is held, and makes the projectile when the owner fires (Player.Fire calls Launch).
/// </summary>
public abstract class Weapon : MonoBehaviour
{
    public Player owner { get; private set; }
    public float recoilMtp = 1f;

    [Header("Weapon | Indicators")]
    [SerializeField] private SpriteRenderer aimIndicator;
    [SerializeField] private SpriteRenderer chargeIndicator;
    [SerializeField] private Sprite[] chargeSprites;
    [SerializeField] private SpriteRenderer knockbackIndicator;
    // Index 0 = moving along the aim, 6 = moving against it (Player.DetermineKnockbackIndicatorSprite).
    [SerializeField] private Sprite[] knockbackIndicatorSprites;

    protected SpriteRenderer sr;
    protected Animator animator;
    protected SfxPlayer launchSfxPlayer;

    private bool isCharging;
    private float chargeTimer;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        launchSfxPlayer = GetComponent<SfxPlayer>();
    }

    protected virtual void Update()
    {
        if (!isCharging)
        {
            return;
        }

        // The last charge sprite shows once the owner's chargeTime is reached, when releasing fires.
        chargeTimer += Time.deltaTime;
        float chargeRatio = Mathf.Clamp(chargeTimer / owner.chargeTime, 0f, 1f);
        chargeIndicator.sprite = chargeSprites[(int)(chargeRatio * (chargeSprites.Length - 1))];
    }

    /// <summary>
    /// Creates the projectile at the cannon; the owner then launches it.
    /// </summary>
    public abstract Bullet Launch();

    public void AssignTo(Player owner)
    {
        this.owner = owner;
    }

    public void OnFireDown()
    {
        isCharging = true;
        chargeTimer = 0f;
        chargeIndicator.enabled = true;
        knockbackIndicator.enabled = true;
    }

    public void OnFireUp()
    {
        StopCharging();
    }

    public void CancelShot()
    {
        StopCharging();
    }

    public void OnRespawn()
    {
        StopCharging();
        // A glove destroyed while out (e.g. on retry) never returns to show the cannon again.
        sr.color = Color.white;
    }

    public void UpdateLookDir(Vector2 dir)
    {
        transform.right = dir;
    }

    public void SetKnockbackIndicatorSprite(int index)
    {
        knockbackIndicator.sprite = knockbackIndicatorSprites[index];
    }

    public void EnableAimIndicators(bool enable)
    {
        aimIndicator.enabled = enable;
    }

    public void PlaySwapInAnim()
    {
        animator.Play("cannon-swap-in");
    }

    private void StopCharging()
    {
        isCharging = false;
        chargeIndicator.enabled = false;
        knockbackIndicator.enabled = false;
    }
}
