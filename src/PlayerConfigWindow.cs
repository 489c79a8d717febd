/*
 * Runs one player's panel in the lobby as a state machine: the panel joins, picks or creates a
 * save profile, customizes monkey and hat, marks ready, or leaves. AssignTo binds the player's
 * input actions to the handlers below, picks a starting profile and sets the first state. Each
 * handler branches on currentState. SwitchToState is the single place that stores the new state,
 * shows or hides every prompt, and reports leave or ready to PlayerConfigManager. ResetConfig and
 * OnGameStart remove the handlers again through ClearInputActions, and Update adds hold-to-repeat
 * for the hat keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using ProtectedSaveFiles;
using UnityEngine.InputSystem.Controls;

using Slider = UnityEngine.UI.Slider;

public class PlayerConfigWindow : MonoBehaviour
{
    /// <summary>
    /// Found once in Awake and used for most profile calls here; the availability checks in
    /// OnDeleteProfile and SwitchToState go through ProfileManager.instance instead.
    /// </summary>
    private ProfileManager profileManager;

    /// <summary>
    /// SwitchToState shows or hides each of these prompts for every state, so a new prompt must
    /// also be set in every case there.
    /// </summary>
    [Header("References")] public InputPrompt promptCustomize;
    public InputPrompt promptChangeName;
    public InputPrompt promptJoin;
    public InputPrompt promptReady;
    public InputPrompt promptConfirm;
    public InputPrompt promptLeave;
    public InputPrompt promptCancel;
    public InputPrompt promptToMainMenu;
    public InputPrompt promptNewProfile;

    public InputPrompt promptPreviousProfile;
    public InputPrompt promptNextProfile;
    public InputPrompt promptDeleteProfile;
    public InputPrompt promptConfirmDeleteText;
    public InputPrompt promptConfirmDelete;

    /// <summary>
    /// This component's own action set: its Menu map is enabled and Player map disabled while a
    /// player is assigned, ResetConfig reverses that, and OnDestroy disables both.
    /// </summary>
    private InputActions inputSystemControls;

    [Header("Components")] public Image playerAppearanceBackground;
    public Image playerIcon;
    public Image hatIcon;
    /// <summary>
    /// The first Animator among the children, found in Awake; it gets the "jiggle" trigger when
    /// Trigger is pressed in the Ready state.
    /// </summary>
    private Animator appearancePreviewAnimator;
    public SfxPlayer drumAudioSource;
    public MonkeySfxPlayer monkeySfxPlayer;

    private List<int> availableHatSprites;

    // Variables
    public PlayerConfig playerConfig { get; private set; }
    /// <summary>
    /// Found in Awake; SwitchToState touches it on every call, including the one in Start, so it
    /// must be a child of this object.
    /// </summary>
    public PlayerProfileSelectionBanner profileSelectionBanner { get; private set; }

    /// <summary>
    /// In SwitchToState, 0 shows the to-main-menu prompt and any higher value the leave prompt;
    /// OnLeave decides the actual exit by playerConfig.playerIndex instead.
    /// </summary>
    [Header("Variables")] public int configIndex;
    /// <summary>
    /// Null means the empty "+" slot is selected, that is, no profile is bound to this panel.
    /// </summary>
    private ProtectedSaveFiles.PlayerProfileDataBundle.PlayerProfile playerProfile;

    private State currentState;
    /// <summary>
    /// Adds up deltaTime and is reset after each repeat check in Update, which spaces held-key
    /// repeats at least 0.1 s apart.
    /// </summary>
    private float timeSinceLastKeyPressAction;
    /// <summary>
    /// The PreviousHat and NextHat actions, kept so Update can poll whether they are still held.
    /// </summary>
    private InputAction keyDownInputAction;
    private InputAction keyUpInputAction;

    /// <summary>
    /// Time.time of the latest performed hat press; Update starts repeating only 0.4 s after it.
    /// </summary>
    private float lastKeyPressStart;

    /// <summary>
    /// The OnGameStart listener added here is removed in OnDestroy.
    /// </summary>
    private void Awake()
    {
        profileManager = FindObjectOfType<ProfileManager>();
        profileSelectionBanner = GetComponentInChildren<PlayerProfileSelectionBanner>();
        appearancePreviewAnimator = GetComponentInChildren<Animator>();

        inputSystemControls = new InputActions();
        EventManager.AddListener(EventType.OnGameStart, OnGameStart);
    }

    /// <summary>
    /// With no player assigned yet, the Inactive case skips the profile and PlayerConfigManager
    /// calls and only resets prompts and the banner.
    /// </summary>
    private void Start()
    {
        SwitchToState(State.Inactive);
    }

    /// <summary>
    /// Binds a joined player's config to this panel. A first free monkey sprite is set so the icon
    /// is never empty; if any profile is available, that profile's last-used monkey and hat replace
    /// it and the panel enters GettingReady, otherwise it enters EmptyProfileSelected with no
    /// profile.
    /// </summary>
    public void AssignTo(PlayerConfig pConfig)
    {
        playerConfig = pConfig;

        playerAppearanceBackground.gameObject.SetActive(true);
        PlayerConfigManager.instance.AssignFirstAvailableSpriteToPlayer(playerConfig);
        playerIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(playerConfig).spriteNeutral;
        playerIcon.gameObject.SetActive(true);
        hatIcon.gameObject.SetActive(true);

        RefreshAvailableHats();

        // The lobby actions looked up next are switched on by the "Menu" action map.
        playerConfig.input.SwitchCurrentActionMap("Menu");

        // Each subscription here has a matching removal in ClearInputActions by the same action
        // name; a new handler needs both, or it stays attached after the game starts.
        playerConfig.input.actions.FindAction("Leave").performed += OnLeave;
        playerConfig.input.actions.FindAction("Trigger").performed += OnTrigger;
        playerConfig.input.actions.FindAction("PreviousProfile").performed += OnPreviousProfile;
        playerConfig.input.actions.FindAction("NextProfile").performed += OnNextProfile;
        playerConfig.input.actions.FindAction("PreviousMonkey").performed += OnLeft;
        playerConfig.input.actions.FindAction("NextMonkey").performed += OnRight;
        playerConfig.input.actions.FindAction("PreviousHat").performed += OnDown;
        playerConfig.input.actions.FindAction("NextHat").performed += OnUp;
        playerConfig.input.actions.FindAction("DeleteProfile").performed +=
            OnDeleteProfile;
        playerConfig.input.actions.FindAction("NameInput").performed += OnNameInput;

        // The same two actions subscribed to OnDown and OnUp above, kept for the held-key polling
        // in Update.
        keyDownInputAction = playerConfig.input.actions.FindAction("PreviousHat");
        keyUpInputAction = playerConfig.input.actions.FindAction("NextHat");

        inputSystemControls.Player.Disable();
        inputSystemControls.Menu.Enable();

        if (profileManager.IsAtLeastOneProfileAvailable())
        {
            playerProfile = profileManager.AssignFirstAvailableProfile(playerConfig);
            profileSelectionBanner.AssignTo(playerProfile);
            // LB is shown unless the assigned profile is the first available one; RB is shown.
            profileSelectionBanner.ToggleLB(!profileManager.IsFirstAvailableProfile(playerProfile));
            profileSelectionBanner.ToggleRB(true);
            PlayerConfigManager.instance.AssignLastUsedMonkeySpriteToPlayer(playerConfig);
            PlayerConfigManager.instance.AssignLastUsedHatToPlayer(playerConfig);
            playerIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(playerConfig).spriteNeutral;
            hatIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(playerConfig);
            // Called after playerProfile is set, so the delete prompt in the GettingReady case
            // sees an available profile.
            SwitchToState(State.GettingReady);
        }
        else
        {
            playerProfile = null;
            SwitchToState(State.EmptyProfileSelected);
            profileSelectionBanner.ToggleLB(profileManager.IsAtLeastOneProfileAvailable());
            profileSelectionBanner.ToggleRB(false);
        }

        // Passing true includes inactive children, so prompts hidden by SwitchToState also get
        // this player's control scheme.
        InputPrompt[] prompts = GetComponentsInChildren<InputPrompt>(true);
        foreach (InputPrompt prompt in prompts)
            prompt.SetControlScheme(playerConfig.input);
    }

    private void AssignSavedMonkeySprite(int lastChosenMonkeySpriteUID)
    {
    }

    /// <summary>
    /// Repeats the hat action while a hat key is held. Example: NextHat is performed at t = 1.0,
    /// OnUp runs once and lastKeyPressStart becomes 1.0; if the key is still held after t = 1.4,
    /// OnUp runs again about every 0.1 s. If both keys are held, OnDown wins.
    /// </summary>
    private void Update()
    {
        if (playerConfig == null)
            return;

        timeSinceLastKeyPressAction += Time.deltaTime;
        if (Time.time - lastKeyPressStart > 0.4f && timeSinceLastKeyPressAction >= 0.1f)
        {
            if (keyDownInputAction.IsPressed())
                OnDown();
            else if (keyUpInputAction.IsPressed())
                OnUp();
            // Reset even when no key is held, so the first repeat comes no sooner than 0.1 s after
            // the delay ends.
            timeSinceLastKeyPressAction = 0f;

        }
    }

    /// <summary>
    /// Clears the player's hat choice in PlayerConfigManager and shows the hat sprite that results.
    /// </summary>
    private void RefreshAvailableHats()
    {
        if (playerConfig == null)
            return;

        PlayerConfigManager.instance.ResetHatChoice(playerConfig);
        hatIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(playerConfig);
    }

    private void Input_OnActionTriggered(InputAction.CallbackContext obj)
    {
        if (obj.action.name == inputSystemControls.Menu.Leave.name)
            OnLeave(obj);
        else if (obj.action.name == inputSystemControls.Menu.Trigger.name)
            OnTrigger(obj);
        else if (obj.action.name == inputSystemControls.Menu.PreviousProfile.name)
            OnPreviousProfile(obj);
        else if (obj.action.name == inputSystemControls.Menu.NextProfile.name)
            OnNextProfile(obj);
        else if (obj.action.name == inputSystemControls.Menu.PreviousMonkey.name)
            OnLeft(obj);
        else if (obj.action.name == inputSystemControls.Menu.NextMonkey.name)
            OnRight(obj);
        else if (obj.action.name == inputSystemControls.Menu.PreviousHat.name)
            OnDown(obj);
        else if (obj.action.name == inputSystemControls.Menu.NextHat.name)
            OnUp(obj);
    }

    /// <summary>
    /// Steps back one level from the current state. Leaving from GettingReady or
    /// EmptyProfileSelected makes the panel Inactive, which releases the profile and calls
    /// OnPlayerLeft; only the player with playerIndex 0 also takes the whole lobby back to the
    /// menu.
    /// </summary>
    private void OnLeave(InputAction.CallbackContext context)
    {
        if (playerConfig == null)
            return;

        bool isAllowedToReturnToMainMenu = playerConfig.playerIndex == 0;
        switch (currentState)
        {
            case State.Inactive:
                break;
            case State.GettingReady:
                // Switched before ExitLobby, so this player is already released when the lobby
                // exit is reported.
                SwitchToState(State.Inactive);
                if (isAllowedToReturnToMainMenu)
                    ExitLobby();
                break;
            case State.EmptyProfileSelected:
                SwitchToState(State.Inactive);
                if (isAllowedToReturnToMainMenu)
                    ExitLobby();
                break;
            case State.Ready:
                SwitchToState(State.GettingReady);
                // The Ready case of SwitchToState reports true, but the GettingReady case reports
                // nothing, so the false report must be made here.
                PlayerConfigManager.instance.OnPlayerReady(playerConfig.playerIndex, false);
                break;
            case State.CreatingNewProfile:
                SwitchToState(State.EmptyProfileSelected);
                profileSelectionBanner.ToggleEditor(false);
                break;
            case State.ConfirmProfileDelete:
                SwitchToState(State.GettingReady);
                // Puts back the neutral face that OnDeleteProfile replaced with the shocked one.
                playerIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(playerConfig).spriteNeutral;
                break;
        }
    }

    /// <summary>
    /// Raises OnMenuBack, tells PlayerConfigManager the lobby is closing, keeps the Menu map on,
    /// and briefly cycles the EventSystem.
    /// </summary>
    private void ExitLobby()
    {
        EventManager.Invoke(EventType.OnMenuBack);
        PlayerConfigManager.instance.OnLobbyExit();
        inputSystemControls.Player.Disable();
        inputSystemControls.Menu.Enable();
        StartCoroutine(_RefreshEventSystem());
    }

    /// <summary>
    /// Turns the scene's EventSystem off for 0.25 s and then back on; as a coroutine on this
    /// component it stops early if this object is disabled or destroyed in that time.
    /// </summary>
    private IEnumerator _RefreshEventSystem()
    {
        EventSystem eventSystem = FindObjectOfType<EventSystem>();
        eventSystem.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.25f);
        eventSystem.gameObject.SetActive(true);
    }

    /// <summary>
    /// The confirm action: it moves the panel forward one state, or in the editor and delete states
    /// it runs the pending action.
    /// </summary>
    private void OnTrigger(InputAction.CallbackContext context)
    {
        if (playerConfig == null)
            return;

        switch (currentState)
        {
            case State.Inactive:
                SwitchToState(State.GettingReady);
                break;
            case State.GettingReady:
                SwitchToState(State.Ready);
                break;
            case State.EmptyProfileSelected:
                SwitchToState(State.CreatingNewProfile);
                break;
            case State.Ready:
                // In Ready, Trigger only plays a jiggle, a screech and a drum; the state stays
                // Ready.
                appearancePreviewAnimator.SetTrigger("jiggle");
                monkeySfxPlayer.PlayRandomScreech();
                drumAudioSource.Play(0.05f);
                break;
            case State.CreatingNewProfile:
                // CreateNewProfile can return without changing the state, and the panel then stays
                // in the name editor.
                CreateNewProfile();
                break;
            case State.ConfirmProfileDelete:
                DeleteProfile();
                break;
        }
    }

    /// <summary>
    /// Only from GettingReady and only when a profile exists: it asks for confirmation with a
    /// shocked face and a sound. Trigger then calls DeleteProfile, and Leave cancels.
    /// </summary>
    private void OnDeleteProfile(InputAction.CallbackContext obj)
    {
        if (playerConfig == null)
            return;
        if (!ProfileManager.instance.IsAtLeastOneProfileAvailable())
            return;

        if (currentState == State.GettingReady)
        {
            SwitchToState(State.ConfirmProfileDelete);
            playerIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(playerConfig).spriteShocked;
            GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.DeleteProfilePrompt);
        }
    }

    /// <summary>
    /// Rejects names that fail IsValidProfileName, are already in use or fail IsNameSFW, with no
    /// sound or message, leaving the editor open. Otherwise it caches the new profile, binds the
    /// profile that AssignLastProfile returns, and resets monkey and hat to entry 0.
    /// </summary>
    private void CreateNewProfile()
    {
        if (!profileSelectionBanner.nameEditor.IsValidProfileName())
        {
            return;
        }

        string newProfileName = profileSelectionBanner.nameEditor.DetermineNewProfileName();
        if (profileManager.IsProfileNameInUse(newProfileName) || !profileManager.IsNameSFW(newProfileName))
        {
            return;
        }

        // Set before playerProfile is filled in; this branch of SwitchToState does not read
        // playerProfile.
        SwitchToState(State.GettingReady);
        profileManager.CacheNewProfile(newProfileName);
        playerProfile = profileManager.AssignLastProfile(playerConfig);
        PlayerConfigManager.instance.ResetPlayerSprites(playerConfig);
        playerIcon.sprite = PlayerConfigManager.instance.sprites[0].spriteNeutral;
        hatIcon.sprite = PlayerConfigManager.instance.hatSprites[0].sprite;

        profileSelectionBanner.AssignTo(playerProfile);
        profileSelectionBanner.ToggleLB(!profileManager.IsFirstAvailableProfile(playerProfile));
        profileSelectionBanner.ToggleRB(true);
    }

    /// <summary>
    /// Deletes the profile that playerConfig.GetProfile() returns and then moves forward one slot.
    /// The state is set to GettingReady first because CycleThroughProfiles returns at once in any
    /// state other than GettingReady or EmptyProfileSelected. If no profile follows, the panel ends
    /// on the empty slot.
    /// </summary>
    private void DeleteProfile()
    {
        if (playerConfig == null)
            return;

        SwitchToState(State.GettingReady);
        profileManager.DeleteProfile(playerConfig.GetProfile());
        CycleThroughProfiles(1);
        playerIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(playerConfig).spriteNeutral;
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.DeleteProfileConfirm);
    }

    /// <summary>
    /// Stores the state and hides the name editor before the switch, so only CreatingNewProfile
    /// shows it again. Beyond the prompts, Inactive releases the profile and the player, Ready
    /// reports the player ready, and EmptyProfileSelected writes "+" as the banner name.
    /// </summary>
    private void SwitchToState(State newState)
    {
        currentState = newState;
        profileSelectionBanner.ToggleEditor(false);
        switch (newState)
        {
            case State.Inactive:
                promptCustomize.ToggleActive(false);
                promptChangeName.ToggleActive(false);
                promptJoin.ToggleActive(true);
                promptReady.ToggleActive(false);
                promptConfirm.ToggleActive(false);
                promptNewProfile.ToggleActive(false);
                promptLeave.ToggleActive(false);
                promptCancel.ToggleActive(false);
                promptToMainMenu.ToggleActive(false);
                promptPreviousProfile.ToggleActive(false);
                promptNextProfile.ToggleActive(false);
                promptDeleteProfile.ToggleActive(false);
                promptConfirmDeleteText.ToggleActive(false);
                promptConfirmDelete.ToggleActive(false);
                // Runs even with no player assigned, so the banner resets on the first call from
                // Start too.
                profileSelectionBanner.OnLobbyExit();
                if (playerConfig != null)
                {
                    if (playerProfile != null)
                        profileManager.SetProfileSelected(playerProfile, false);
                    // The profile is released before the player is reported gone.
                    PlayerConfigManager.instance.OnPlayerLeft(playerConfig.input);
                }

                profileSelectionBanner.Reset();
                break;
            case State.GettingReady:
                promptCustomize.ToggleActive(true);
                promptChangeName.ToggleActive(false);
                promptJoin.ToggleActive(false);
                promptReady.ToggleActive(true);
                promptConfirm.ToggleActive(false);
                promptNewProfile.ToggleActive(false);
                promptLeave.ToggleActive(configIndex > 0);
                promptCancel.ToggleActive(false);
                promptToMainMenu.ToggleActive(configIndex == 0);
                promptPreviousProfile.ToggleActive(true);
                promptNextProfile.ToggleActive(true);
                // Checked again on each entry, so the prompt stays hidden once no profile is
                // available.
                promptDeleteProfile.ToggleActive(ProfileManager.instance.IsAtLeastOneProfileAvailable());
                promptConfirmDeleteText.ToggleActive(false);
                promptConfirmDelete.ToggleActive(false);
                profileSelectionBanner.OnLobbyJoin();
                break;
            case State.EmptyProfileSelected:
                promptCustomize.ToggleActive(false);
                promptChangeName.ToggleActive(false);
                promptJoin.ToggleActive(false);
                promptReady.ToggleActive(false);
                promptConfirm.ToggleActive(false);
                promptNewProfile.ToggleActive(true);
                promptLeave.ToggleActive(configIndex > 0);
                promptCancel.ToggleActive(false);
                promptToMainMenu.ToggleActive(configIndex == 0);
                promptPreviousProfile.ToggleActive(true);
                promptNextProfile.ToggleActive(true);
                promptDeleteProfile.ToggleActive(false);
                promptConfirmDeleteText.ToggleActive(false);
                promptConfirmDelete.ToggleActive(false);
                profileSelectionBanner.profileNameLabel.text = "+";
                break;
            case State.Ready:
                promptCustomize.ToggleActive(false);
                promptChangeName.ToggleActive(false);
                promptJoin.ToggleActive(false);
                promptReady.ToggleActive(false);
                promptConfirm.ToggleActive(false);
                promptNewProfile.ToggleActive(false);
                promptLeave.ToggleActive(false);
                promptCancel.ToggleActive(true);
                promptToMainMenu.ToggleActive(false);
                promptPreviousProfile.ToggleActive(false);
                promptNextProfile.ToggleActive(false);
                promptDeleteProfile.ToggleActive(false);
                promptConfirmDeleteText.ToggleActive(false);
                promptConfirmDelete.ToggleActive(false);
                profileSelectionBanner.OnPlayerReady();
                // Reads playerConfig.playerIndex, so Ready can only be entered with a player
                // assigned.
                PlayerConfigManager.instance.OnPlayerReady(playerConfig.playerIndex, true);
                break;
            case State.CreatingNewProfile:
                promptCustomize.ToggleActive(false);
                promptChangeName.ToggleActive(true);
                promptJoin.ToggleActive(false);
                promptReady.ToggleActive(false);
                promptConfirm.ToggleActive(true);
                promptNewProfile.ToggleActive(false);
                promptLeave.ToggleActive(false);
                promptCancel.ToggleActive(true);
                promptToMainMenu.ToggleActive(false);
                promptPreviousProfile.ToggleActive(false);
                promptNextProfile.ToggleActive(false);
                promptDeleteProfile.ToggleActive(false);
                promptConfirmDeleteText.ToggleActive(false);
                promptConfirmDelete.ToggleActive(false);
                profileSelectionBanner.ToggleEditor(true);
                break;
            case State.ConfirmProfileDelete:
                promptCustomize.ToggleActive(false);
                promptChangeName.ToggleActive(false);
                promptJoin.ToggleActive(false);
                promptReady.ToggleActive(false);
                promptConfirm.ToggleActive(false);
                promptNewProfile.ToggleActive(false);
                promptLeave.ToggleActive(false);
                promptCancel.ToggleActive(true);
                promptToMainMenu.ToggleActive(false);
                promptPreviousProfile.ToggleActive(false);
                promptNextProfile.ToggleActive(false);
                promptDeleteProfile.ToggleActive(false);
                promptConfirmDeleteText.ToggleActive(true);
                promptConfirmDelete.ToggleActive(true);
                break;
            default:
                // Thrown for a value that is not one of the State cases above.
                throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
        }
    }

    private void OnPreviousProfile(InputAction.CallbackContext context)
    {
        if (playerConfig == null)
            return;

        CycleThroughProfiles(-1);
    }

    private void OnNextProfile(InputAction.CallbackContext context)
    {
        if (playerConfig == null)
            return;

        CycleThroughProfiles(1);
    }

    /// <summary>
    /// Public equivalent of OnPreviousProfile, with the same null guard, for calls that do not come
    /// from input.
    /// </summary>
    public void ToPreviousProfile()
    {
        if (playerConfig == null)
            return;
        CycleThroughProfiles(-1);
    }

    /// <summary>
    /// Public equivalent of OnNextProfile.
    /// </summary>
    public void ToNextProfile()
    {
        if (playerConfig == null)
            return;
        CycleThroughProfiles(1);
    }

    /// <summary>
    /// Moves the selection by step (-1 or +1) through the profiles plus the "+" slot, but only in
    /// GettingReady or EmptyProfileSelected. From the "+" slot, +1 does nothing and -1 binds
    /// AssignLastProfile. From a profile, its changes are saved, then AssignProfile picks the
    /// neighbour; a null result puts the panel on the "+" slot. Example: on the last profile, +1
    /// makes AssignProfile return null, and the panel shows "+" with sprite and hat entry 0.
    /// </summary>
    private void CycleThroughProfiles(int step)
    {
        if (currentState != State.GettingReady && currentState != State.EmptyProfileSelected)
            return;

        if (step == -1)
        {
            // Going back stops at the first available profile or when none are registered.
            if (profileManager.IsFirstAvailableProfile(playerProfile) || profileManager.AreNoProfilesRegistered())
                return;
        }

        if (playerProfile == null)
        {
            if (step == 1)
                return;
            else if (step == -1)
            {
                playerProfile = profileManager.AssignLastProfile(playerConfig);
                SwitchToState(State.GettingReady);
                GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
                PlayerConfigManager.instance.RefreshAllBumperIcons();
            }
        }
        else
        {
            // The current profile is saved before playerProfile is replaced, because the old
            // reference is gone after the assignment.
            profileManager.SaveChangesToProfile(playerProfile);
            playerProfile =
                profileManager.AssignProfile(profileManager.GetIndexOfProfile(playerProfile), step, playerConfig);
            GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
            PlayerConfigManager.instance.RefreshAllBumperIcons();
        }

        // Null here means the "+" slot: from a profile, AssignProfile returned no neighbour.
        if (playerProfile == null)
        {
            SwitchToState(State.EmptyProfileSelected);
            profileSelectionBanner.OnNewProfileSelected();
            PlayerConfigManager.instance.RefreshAllBumperIcons();

            // Entry 0 of the sprite and hat lists is shown for the "+" slot, the same as for a
            // newly created profile.
            playerIcon.sprite = PlayerConfigManager.instance.sprites[0].spriteNeutral;
            hatIcon.sprite = PlayerConfigManager.instance.hatSprites[0].sprite;
            return;
        }

        // A real profile is selected: its last-used monkey and hat are applied to the config and
        // then shown.
        profileSelectionBanner.AssignTo(playerProfile);
        PlayerConfigManager.instance.AssignLastUsedMonkeySpriteToPlayer(playerConfig);
        PlayerConfigManager.instance.AssignLastUsedHatToPlayer(playerConfig);
        playerIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(playerConfig).spriteNeutral;
        hatIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(playerConfig);
    }

    /// <summary>
    /// In GettingReady it picks the previous monkey sprite. In CreatingNewProfile, and only with
    /// the "Controller" scheme, it moves the name editor's letter cursor back. Keyboard players
    /// type through OnNameInput instead, and other states ignore it.
    /// </summary>
    private void OnLeft(InputAction.CallbackContext context)
    {
        switch (currentState)
        {
            case State.GettingReady:
                PlayerConfigManager.instance.AssignPreviousSpriteToPlayer(playerConfig);
                playerIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(playerConfig).spriteNeutral;
                GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
                break;
            case State.CreatingNewProfile:
                // Compared with the exact scheme name, so a renamed scheme turns off controller
                // name entry.
                if (playerConfig.input.currentControlScheme == "Controller")
                {
                    profileSelectionBanner.nameEditor.ToPreviousInputLetter();
                    GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
                }

                break;
        }
    }

    private void OnRight(InputAction.CallbackContext context)
    {
        switch (currentState)
        {
            case State.GettingReady:
                PlayerConfigManager.instance.AssignNextSpriteToPlayer(playerConfig);
                playerIcon.sprite = PlayerConfigManager.instance.GetSpriteByPlayerConfig(playerConfig).spriteNeutral;
                GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
                break;
            case State.CreatingNewProfile:
                if (playerConfig.input.currentControlScheme == "Controller")
                {
                    profileSelectionBanner.nameEditor.ToNextInputLetter();
                    GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
                }

                break;
        }
    }

    /// <summary>
    /// In CreatingNewProfile it scans every key of the Keyboard that InputSystem.GetDevice returns,
    /// and acts on each key pressed this frame: backspace deletes one character, letters are added
    /// in upper case, and all other keys are dropped. The tick sound plays once per call, even when
    /// nothing was added.
    /// </summary>
    private void OnNameInput(InputAction.CallbackContext context)
    {
        if (currentState == State.CreatingNewProfile)
        {
#pragma warning disable CS0618
            foreach (KeyControl keyControl in InputSystem.GetDevice<Keyboard>().allKeys)
#pragma warning restore
            {
                if (keyControl.wasPressedThisFrame)
                {
                    // The key name is the part after the last '/' of the control's text, e.g. a
                    // path ending "/Keyboard/a" gives "a" and "/Keyboard/backspace" gives
                    // "backspace".
                    string keyValue = keyControl.ToString().Split('/').Last();
                    if (keyValue == "backspace")
                    {
                        profileSelectionBanner.nameEditor.OnBackspace();
                        continue;
                    }

                    char character = ConvertToAlphanumeric(keyValue);
                    Debug.Log(keyValue + " --> " + character.ToString());
                    // '\0' marks a key that ConvertToAlphanumeric rejected.
                    if (character == 0)
                        continue;
                    profileSelectionBanner.nameEditor.RegisterCharacter(character);
                }
            }

            GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
        }
    }

    /// <summary>
    /// Accepts only one-character letter names and returns them in upper case, so "a" gives 'A';
    /// "1" (not a letter) and "space" (longer than one character) both give '\0'.
    /// </summary>
    private char ConvertToAlphanumeric(string inputValue)
    {
        if (inputValue.Length == 1 && char.IsLetter(inputValue[0]))
        {
            return char.ToUpper(inputValue[0]);
        }
        else {
            return '\0';
        }
    }

    /// <summary>
    /// Records the press time so Update waits 0.4 s before repeating, then runs the shared action.
    /// </summary>
    private void OnUp(InputAction.CallbackContext context)
    {
        lastKeyPressStart = Time.time;
        OnUp();
    }

    /// <summary>
    /// Shared by the performed event and Update's repeat: it selects the next hat in GettingReady,
    /// or the next name character for a "Controller" player in CreatingNewProfile.
    /// </summary>
    private void OnUp()
    {
        switch (currentState)
        {
            case State.GettingReady:
                PlayerConfigManager.instance.AssignNextHatToPlayer(playerConfig);
                hatIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(playerConfig);
                GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
                break;
            case State.CreatingNewProfile:
                if (playerConfig.input.currentControlScheme == "Controller")
                {
                    profileSelectionBanner.nameEditor.ToNextCharacter();
                    GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
                }

                break;
        }
    }

    /// <summary>
    /// Records the press time for Update's repeat delay, then runs the shared action.
    /// </summary>
    private void OnDown(InputAction.CallbackContext context)
    {
        lastKeyPressStart = Time.time;
        OnDown();
    }

    /// <summary>
    /// Mirror of OnUp(): previous hat, or previous name character for a controller player.
    /// </summary>
    private void OnDown()
    {
        switch (currentState)
        {
            case State.GettingReady:
                PlayerConfigManager.instance.AssignPreviousHatToPlayer(playerConfig);
                hatIcon.sprite = PlayerConfigManager.instance.GetHatSpriteByPlayerConfig(playerConfig);
                GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
                break;
            case State.CreatingNewProfile:
                if (playerConfig.input.currentControlScheme == "Controller")
                {
                    profileSelectionBanner.nameEditor.ToPreviousCharacter();
                    GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.UITick, 0.025f);
                }

                break;
        }
    }

    private void CycleThroughMonkeys(InputAction.CallbackContext context, int step)
    {
    }

    private void CycleThroughHats(InputAction.CallbackContext context, int step)
    {
    }

    /// <summary>
    /// Detaches the player: handlers are removed while playerConfig.input still exists, then the
    /// input object is destroyed and playerConfig set to null, which makes Update and every
    /// null-guarded handler return early. playerConfig must be non-null when this is called.
    /// </summary>
    public void ResetConfig()
    {
        ClearInputActions();
        Destroy(playerConfig.input.gameObject);
        playerConfig = null;

        playerAppearanceBackground.gameObject.SetActive(false);
        playerIcon.gameObject.SetActive(false);
        hatIcon.gameObject.SetActive(false);

        // The reverse of AssignTo: the Player map on, the Menu map off.
        inputSystemControls.Player.Enable();
        inputSystemControls.Menu.Disable();
    }

    /// <summary>
    /// When the game starts, the lobby handlers are removed, but playerConfig is kept.
    /// </summary>
    private void OnGameStart()
    {
        if (playerConfig == null)
            return;

        ClearInputActions();
    }

    /// <summary>
    /// Mirror of the subscriptions in AssignTo. Removing a delegate that is not attached does
    /// nothing in C#, so calling this after OnGameStart and again in ResetConfig does no harm.
    /// </summary>
    private void ClearInputActions()
    {
        playerConfig.input.actions.FindAction("Leave").performed -= OnLeave;
        playerConfig.input.actions.FindAction("Trigger").performed -= OnTrigger;
        playerConfig.input.actions.FindAction("PreviousProfile").performed -= OnPreviousProfile;
        playerConfig.input.actions.FindAction("NextProfile").performed -= OnNextProfile;
        playerConfig.input.actions.FindAction("PreviousMonkey").performed -= OnLeft;
        playerConfig.input.actions.FindAction("NextMonkey").performed -= OnRight;
        playerConfig.input.actions.FindAction("PreviousHat").performed -= OnDown;
        playerConfig.input.actions.FindAction("NextHat").performed -= OnUp;
        playerConfig.input.actions.FindAction("DeleteProfile").performed -= OnDeleteProfile;
        playerConfig.input.actions.FindAction("NameInput").performed -= OnNameInput;
    }

    /// <summary>
    /// Removes the listener added in Awake, so no callback runs on this destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.RemoveListener(EventType.OnGameStart, OnGameStart);
        inputSystemControls.Player.Disable();
        inputSystemControls.Menu.Disable();
    }

    /// <summary>
    /// True while the "+" slot is selected, that is, while no profile is bound.
    /// </summary>
    public bool IsEmptyProfileSelected()
    {
        return currentState == State.EmptyProfileSelected;
    }
}
