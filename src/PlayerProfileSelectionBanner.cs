/*
 * Drives one lobby window's profile banner: the name label, its colour, and the left and right
 * profile arrows. AssignTo shows a profile's name in the cheat colour or the default colour.
 * ToggleLB and ToggleRB set an arrow's tint and its clickability together. The lobby join, ready
 * and exit methods unlock or lock the arrows.
 */
using ProtectedSaveFiles;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerProfileSelectionBanner : MonoBehaviour
{
    public ProfileNameEditor nameEditor; // Must be assigned in inspector

    public TMP_Text profileNameLabel;
    public Image lbImage;
    public Image rbImage;
    public Button leftArrowButton;
    public Button rightArrowButton;
    public Color enabledColour;
    public Color disabledColour;
    public Color defaultNameColour;
    public Color cheatNameColour;
    public Color newProfileColour;

    public void AssignTo(PlayerProfileDataBundle.PlayerProfile profile)
    {
        profileNameLabel.text = profile.profileName;

        // The check uses the profile name, so a profile whose name is a cheat code is shown in
        // cheatNameColour.
        if (ProfileManager.instance.IsCheatCodeEntered(profile.profileName))
        {
            profileNameLabel.color = cheatNameColour;
        }
        else
        {
            profileNameLabel.color = defaultNameColour;
        }
    }

    public void ToggleLB(bool enable)
    {
        lbImage.color = enable ? enabledColour : disabledColour;
        leftArrowButton.interactable = enable;
    }

    public void ToggleRB(bool enable)
    {
        rbImage.color = enable ? enabledColour : disabledColour;
        rightArrowButton.interactable = enable;
    }

    /// <summary>
    /// Unity also calls a MonoBehaviour's Reset in the editor when the component is added or reset.
    /// Only the label text changes here, not its colour.
    /// </summary>
    public void Reset()
    {
        profileNameLabel.text = "...";
    }

    public void ToggleEditor(bool enable)
    {
        // After this call exactly one of the label and the editor is active.
        profileNameLabel.gameObject.SetActive(!enable);
        nameEditor.gameObject.SetActive(enable);
    }

    public void OnNewProfileSelected()
    {
        profileNameLabel.color = newProfileColour;
    }

    /// <summary>
    /// Unlike ToggleLB and ToggleRB, the join, exit and ready methods leave the arrow images'
    /// colours unchanged.
    /// </summary>
    public void OnLobbyJoin()
    {
        leftArrowButton.interactable = true;
        rightArrowButton.interactable = true;
    }

    public void OnLobbyExit()
    {
        profileNameLabel.text = "...";
        profileNameLabel.color = defaultNameColour;
        leftArrowButton.interactable = false;
        rightArrowButton.interactable = false;
    }

    public void OnPlayerReady()
    {
        leftArrowButton.interactable = false;
        rightArrowButton.interactable = false;
    }
}
