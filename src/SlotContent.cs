/*
 * A UI feed entry that shows a player's face and hat sprites with a text label and glides toward a
 * container RectTransform. An Assign method must run before Update, which moves toward the target
 * they set. The stored FeedbackScript lets Anim_Destroy deregister the entry before destroying
 * both it and its container.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SlotContent : MonoBehaviour
{
    private FeedbackScript feedbackScript;
    private RectTransform rectTx;
    private Animator animator;
    private PlayerConfig playerConfig;
    private RectTransform targetTx;
    public Image playerSpriteIcon;
    public Image hatSpriteIcon;
    public TMP_Text pointsLabel;
    public Image bonusModIcon;
    public TMP_Text descriptionLabel;

    void Awake()
    {
        rectTx = GetComponent<RectTransform>();
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame closes 10% of the remaining distance, so motion slows as it nears the target.
        if (transform.position != targetTx.position)
            transform.position = Vector2.Lerp(transform.position, targetTx.position, 0.1f);
    }

    public void AssignTo(FeedbackScript fbs, PlayerConfig pConfig, int basePoints, ScoreMod mostValuableMod, int points, Color colour, RectTransform container)
    {
        feedbackScript = fbs;
        playerConfig = pConfig;
        if (pConfig != null)
        {
            // Ratio of awarded to base points, e.g. 250 of 100 gives 2.5; a zero basePoints makes
            // it infinite, or NaN when points is also zero.
            float multiplier = (1f / basePoints) * points;
            // Thresholds are tested from highest down, so 2.5 picks the grinning sprite and NaN
            // falls through to neutral.
            Sprite playerSpriteToAssign = 
                (multiplier >= 5) ? PlayerConfigManager.instance.GetSpriteByPlayerConfig(pConfig).spriteShocked :
                (multiplier >= 2.5) ? PlayerConfigManager.instance.GetSpriteByPlayerConfig(pConfig).spriteGrinning : 
                (multiplier >= 2) ? PlayerConfigManager.instance.GetSpriteByPlayerConfig(pConfig).spriteSmiling : 
                PlayerConfigManager.instance.GetSpriteByPlayerConfig(pConfig).spriteNeutral;

            playerSpriteIcon.sprite = playerSpriteToAssign;
            hatSpriteIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(pConfig);
        }

        // Without a mod, the description is empty and the mod icon keeps its previous sprite and
        // colour.
        string mostValuableModText = "";
        if (mostValuableMod != null)
        {
            bonusModIcon.sprite = mostValuableMod.data.icon;
            // White shows the icon sprite without a colour tint.
            bonusModIcon.color = Color.white;
            mostValuableModText = mostValuableMod.feedText;
        }

        pointsLabel.text = "+" + points;
        pointsLabel.color = colour;
        descriptionLabel.text = mostValuableModText;

        targetTx = container;
    }

    public void AssignToAchievement(FeedbackScript fbs, PlayerConfig pConfig, Sprite unlockedHatSprite, string text, RectTransform container)
    {
        feedbackScript = fbs;
        playerConfig = pConfig;
        if (pConfig != null)
        {
            // Achievements show the unlocked hat rather than the player's current one.
            playerSpriteIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(pConfig).spriteGrinning;
            hatSpriteIcon.sprite = unlockedHatSprite;
        }

        descriptionLabel.text = text;

        targetTx = container;
    }

    public void AssignToPB(FeedbackScript fbs, PlayerConfig pConfig, string recordText, RectTransform container)
    {
        feedbackScript = fbs;
        playerConfig = pConfig;
        if (pConfig != null)
        {
            playerSpriteIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(pConfig).spriteGrinning;
            hatSpriteIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(pConfig);
        }

        descriptionLabel.text = recordText;

        targetTx = container;
    }

    public PlayerConfig GetPlayerConfig()
    {
        return playerConfig;
    }

    public void PlayRemoveAnimation()
    {
        animator.SetTrigger("removeItem");
    }

    public void RemoveSprites()
    {
        playerSpriteIcon.sprite = null;
        hatSpriteIcon.sprite = null;
    }

    public void Anim_Destroy()
    {
        feedbackScript.DeregisterItem(this);
        // The container is destroyed too, so the entry's target slot disappears with it.
        Destroy(targetTx.gameObject);
        Destroy(gameObject);
    }
}
