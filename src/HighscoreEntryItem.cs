/*
 * Renders one leaderboard row: the rank, the team's names, a monkey face chosen by rank, a hat and
 * the score. AssignTo fills the row from an entry, Clear and ShowMessage blank it and hide its
 * sprites, and SetRank or RemoveRank change only the rank. Sprite lookups go through the
 * PlayerConfigManager that Awake finds, so AssignTo and SetRank must not run before Awake.
 */
using ProtectedSaveFiles.SaveVariables;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HighscoreEntryItem : MonoBehaviour
{
    private PlayerConfigManager pcManager;

    [Header("References")]
    public Sprite placeholderSprite;

    [Header("Components")]
    public TMP_Text rankLabel;
    public Image monkeySpriteImage;
    public Image hatSpriteImage;
    public TMP_Text nameLabel;
    public TMP_Text scoreLabel;

    [HideInInspector]
    public HighscoreDataBundle.HighscoreEntryData entry;      

    protected virtual void Awake()
    {
        pcManager = FindObjectOfType<PlayerConfigManager>();   
    }

    public virtual void AssignTo(int rank, HighscoreDataBundle.HighscoreEntryData data)
    {
        entry = data;

        // A rank of -1, which the post-game climbing row passes, blanks the label. Any rank from 0
        // up is shown, so 3 becomes "#3".
        if (rank > -1)
            rankLabel.text = "#" + rank.ToString();
        else
            rankLabel.text = "";

        // With no names the method stops here: the entry and rank are updated, but the name,
        // sprites and score keep what they showed before.
        if (data.displayedNames == "" || data.displayedNames == null) return;
        nameLabel.text = data.displayedNames;

        // Rank 1 grins, rank 2 smiles, and every other rank, including -1, gets the neutral face.
        if (rank == 1)
            monkeySpriteImage.sprite = pcManager.GetMonkeySpriteByUID(entry.monkeySpriteUID).spriteGrinning;
        else if (rank == 2)
            monkeySpriteImage.sprite = pcManager.GetMonkeySpriteByUID(entry.monkeySpriteUID).spriteSmiling;
        else
            monkeySpriteImage.sprite = pcManager.GetMonkeySpriteByUID(entry.monkeySpriteUID).spriteNeutral;

        // White undoes the Color.clear that Clear and ShowMessage use to hide the image.
        monkeySpriteImage.color = Color.white;


        // An unknown hat UID falls back to the generic unknown-hat sprite instead of keeping the
        // previous hat.
        if (pcManager.GetHatSpriteByUID(data.hatSpriteUID) != null)
        {
            hatSpriteImage.sprite = pcManager.GetHatSpriteByUID(data.hatSpriteUID).sprite;
            hatSpriteImage.color = Color.white;
        }
        else
        {
            hatSpriteImage.sprite = pcManager.GetUnknownHatSprite();
            hatSpriteImage.color = Color.white;
        }


        scoreLabel.text = data.score.ToString();
    }

    /// <summary>
    /// Dashes the name and hides both sprites, but leaves the rank and score labels as they were.
    /// </summary>
    public virtual void Clear()
    {
        nameLabel.text = "---";

        monkeySpriteImage.sprite = placeholderSprite;
        monkeySpriteImage.color = Color.clear;

        hatSpriteImage.sprite = placeholderSprite;
        hatSpriteImage.color = Color.clear;
    }

    public void ShowMessage(string message)
    {
        nameLabel.text = message;
        scoreLabel.text = "---";

        monkeySpriteImage.sprite = placeholderSprite;
        monkeySpriteImage.color = Color.clear;

        hatSpriteImage.sprite = placeholderSprite;
        hatSpriteImage.color = Color.clear;
    }

    /// <summary>
    /// Reads the monkey UID from the stored entry, so it needs an earlier AssignTo. The name, hat
    /// and score stay unchanged.
    /// </summary>
    public virtual void SetRank(int rank)
    {
        rankLabel.text = "#" + rank.ToString();

        if (rank == 1)
            monkeySpriteImage.sprite = pcManager.GetMonkeySpriteByUID(entry.monkeySpriteUID).spriteGrinning;
        else if (rank == 2)
            monkeySpriteImage.sprite = pcManager.GetMonkeySpriteByUID(entry.monkeySpriteUID).spriteSmiling;
        else
            monkeySpriteImage.sprite = pcManager.GetMonkeySpriteByUID(entry.monkeySpriteUID).spriteNeutral;
    }

    public void RemoveRank()
    {
        rankLabel.text = "";
    }
}
