/*
 * A leaderboard row that eases each frame toward its linked container, so reordering the
 * containers animates the rows. AssignTo shows and resets the row and records its starting rank,
 * and later ranks are compared with that rank to pick the monkey expression. The remove animation
 * ends in Anim_Destroy, which hides the row and its container and raises OnEntryItemRemoved.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ProtectedSaveFiles.SaveVariables;

public class DynamicHighscoreEntryItem : HighscoreEntryItem
{
    Animator animator;

    // An association to a container, whose stable position is important for navigation purposes.
    // If there are less entries than the amount of containers, some containers remain inactive.
    public RectTransform linkedContainer;

    int initialRank;
    public Color highlightEntryNameColour;
    public Color cheatEntryNameColour;

    bool isClimbingItem;
    
    protected override void Awake()
    {
        base.Awake();
        
        animator = GetComponent<Animator>();
    }

    public override void AssignTo(int rank, HighscoreDataBundle.HighscoreEntryData data)
    {
        gameObject.SetActive(true);

        // Clears any highlight and snaps to the container, so a reused row neither keeps an old
        // colour nor slides in from its old spot.
        Highlight(false);
        ForceToTargetPosition();

        initialRank = rank;

        base.AssignTo(rank, data);
    }

    public void SetAsClimbingItem()
    {
        isClimbingItem = true;
    }
    
    public override void SetRank(int rank)
    {
        rankLabel.text = "#" + rank.ToString();

        // Climbing above the starting rank takes precedence: with initialRank 5, rank 3 shows the
        // surprised sprite, while rank 1 held from the start shows the grinning one.
        if (rank < initialRank)
        {
            monkeySpriteImage.sprite = PlayerConfigManager.instance.GetMonkeySpriteByUID(entry.monkeySpriteUID).spriteSurprised;
        }
        else if (rank == 1)
        {
            monkeySpriteImage.sprite = PlayerConfigManager.instance.GetMonkeySpriteByUID(entry.monkeySpriteUID).spriteGrinning;
        }
        else if (rank == 2)
        {
            monkeySpriteImage.sprite = PlayerConfigManager.instance.GetMonkeySpriteByUID(entry.monkeySpriteUID).spriteSmiling;
        }
        else
        {
            monkeySpriteImage.sprite = PlayerConfigManager.instance.GetMonkeySpriteByUID(entry.monkeySpriteUID).spriteNeutral;
        }
    }

    void Update()
    {
        if (transform.position != linkedContainer.position)
        {
            // Covers a tenth of the remaining gap per frame: a row 100 units away is 90 away after
            // one frame, then 81, so the motion slows as it nears the container.
            transform.position = Vector2.Lerp(transform.position, linkedContainer.position, 0.1f);
        }
    }

    public void PlayRemoveAnimation()
    {
        animator.Play("entryItem-remove");
    }

    public void Anim_Destroy()
    {
        linkedContainer.gameObject.SetActive(false);
        gameObject.SetActive(false);
        
        EventManager<DynamicHighscoreEntryItem>.Invoke(EventType.OnEntryItemRemoved, this);
    }

    public void Highlight(bool highlight)
    {
        if (highlight)
        {
            // The cheat colour only applies to the climbing row, so stored rows keep the usual
            // highlight.
            if (isClimbingItem && PlaySessionManager.instance.areCheatsEnabled)
            {
                nameLabel.color = cheatEntryNameColour;
                rankLabel.color = cheatEntryNameColour;
                return;
            }

            nameLabel.color = highlightEntryNameColour;
            rankLabel.color = highlightEntryNameColour;
        }
        else
        {
            nameLabel.color = Color.white;
            rankLabel.color = Color.white;
        }
    }

    public void ForceToTargetPosition()
    {
        transform.position = linkedContainer.position;
    }

    public void SetInitialRank(int rank)
    {
        this.initialRank = rank;
    }
}
