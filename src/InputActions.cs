/*
 * Builds an InputActionAsset from inline JSON with two maps, Menu and Player, and two control
 * schemes: PC (keyboard and mouse) and Controller (gamepad). Each binding names the scheme it
 * belongs to through its groups. The constructor parses the asset, then resolves some of the
 * actions into fields with throwIfNotFound, so renaming one in the JSON fails when the wrapper is
 * built. MenuActions and PlayerActions are thin struct views over the wrapper: their properties
 * read those fields, and Enable or Disable toggles a whole map.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, in the shape of the C# wrapper Unity generates from an .inputactions asset (the asset
/// JSON is below). Each PlayerInput holds its own copy of this asset: the host sets the player prefab's
/// PlayerInput.actions to new InputActions().asset. The InputActions objects the game creates itself (Player,
/// PlayerConfigWindow) are separate copies: they only supply action names, and enabling their maps drives nothing.
///
/// The Menu map comes first: "Leave" and "ReadyUp" are in both maps and a lookup by bare name (FindAction("Leave"))
/// takes the first map, so Player and PlayerConfigWindow both listen to the Menu actions, which are the ones enabled
/// in the lobby and after a player is KO'd (intermission). The README lists the bindings.
///
/// Holding FireDown charges the shot and releasing it (FireUp) fires (Player.OnFireDown/OnFireUp).
/// </summary>
public class InputActions
{
    public InputActions()
    {
        // Some keys are shared between maps: Enter and buttonSouth drive both Trigger and ReadyUp;
        // escape is Leave in Menu but Pause in Player; buttonNorth is DeleteProfile in Menu but
        // Screech in Player. Which one fires depends on the map enabled. FireDown uses Press,
        // which fires on press, and FireUp uses Press(behavior=1), PressBehavior.ReleaseOnly,
        // which fires on release. Move and Aim use 2DVector composites of four keys. NameInput
        // binds anyKey.
        asset = InputActionAsset.FromJson(@"
            {
                ""name"": ""InputActions"",
                ""maps"": [
                    {
                        ""name"": ""Menu"",
                        ""actions"": [
                            {""name"": ""Leave"", ""type"": ""Button""},
                            {""name"": ""Trigger"", ""type"": ""Button""},
                            {""name"": ""ReadyUp"", ""type"": ""Button""},
                            {""name"": ""PreviousProfile"", ""type"": ""Button""},
                            {""name"": ""NextProfile"", ""type"": ""Button""},
                            {""name"": ""PreviousMonkey"", ""type"": ""Button""},
                            {""name"": ""NextMonkey"", ""type"": ""Button""},
                            {""name"": ""PreviousHat"", ""type"": ""Button""},
                            {""name"": ""NextHat"", ""type"": ""Button""},
                            {""name"": ""DeleteProfile"", ""type"": ""Button""},
                            {""name"": ""NameInput"", ""type"": ""Button""}
                        ],
                        ""bindings"": [
                            {""path"": ""<Keyboard>/escape"", ""groups"": ""PC"", ""action"": ""Leave""},
                            {""path"": ""<Gamepad>/buttonEast"", ""groups"": ""Controller"", ""action"": ""Leave""},
                            {""path"": ""<Keyboard>/enter"", ""groups"": ""PC"", ""action"": ""Trigger""},
                            {""path"": ""<Gamepad>/buttonSouth"", ""groups"": ""Controller"", ""action"": ""Trigger""},
                            {""path"": ""<Keyboard>/enter"", ""groups"": ""PC"", ""action"": ""ReadyUp""},
                            {""path"": ""<Gamepad>/buttonSouth"", ""groups"": ""Controller"", ""action"": ""ReadyUp""},
                            {""path"": ""<Keyboard>/q"", ""groups"": ""PC"", ""action"": ""PreviousProfile""},
                            {""path"": ""<Gamepad>/leftShoulder"", ""groups"": ""Controller"", ""action"": ""PreviousProfile""},
                            {""path"": ""<Keyboard>/e"", ""groups"": ""PC"", ""action"": ""NextProfile""},
                            {""path"": ""<Gamepad>/rightShoulder"", ""groups"": ""Controller"", ""action"": ""NextProfile""},
                            {""path"": ""<Keyboard>/leftArrow"", ""groups"": ""PC"", ""action"": ""PreviousMonkey""},
                            {""path"": ""<Gamepad>/dpad/left"", ""groups"": ""Controller"", ""action"": ""PreviousMonkey""},
                            {""path"": ""<Keyboard>/rightArrow"", ""groups"": ""PC"", ""action"": ""NextMonkey""},
                            {""path"": ""<Gamepad>/dpad/right"", ""groups"": ""Controller"", ""action"": ""NextMonkey""},
                            {""path"": ""<Keyboard>/downArrow"", ""groups"": ""PC"", ""action"": ""PreviousHat""},
                            {""path"": ""<Gamepad>/dpad/down"", ""groups"": ""Controller"", ""action"": ""PreviousHat""},
                            {""path"": ""<Keyboard>/upArrow"", ""groups"": ""PC"", ""action"": ""NextHat""},
                            {""path"": ""<Gamepad>/dpad/up"", ""groups"": ""Controller"", ""action"": ""NextHat""},
                            {""path"": ""<Keyboard>/delete"", ""groups"": ""PC"", ""action"": ""DeleteProfile""},
                            {""path"": ""<Gamepad>/buttonNorth"", ""groups"": ""Controller"", ""action"": ""DeleteProfile""},
                            {""path"": ""<Keyboard>/anyKey"", ""groups"": ""PC"", ""action"": ""NameInput""}
                        ]
                    },
                    {
                        ""name"": ""Player"",
                        ""actions"": [
                            {""name"": ""Move"", ""type"": ""Value"", ""expectedControlType"": ""Vector2""},
                            {""name"": ""Aim"", ""type"": ""Value"", ""expectedControlType"": ""Vector2""},
                            {""name"": ""MouseAim"", ""type"": ""Value"", ""expectedControlType"": ""Vector2""},
                            {""name"": ""FireDown"", ""type"": ""Button""},
                            {""name"": ""FireUp"", ""type"": ""Button""},
                            {""name"": ""Screech"", ""type"": ""Button""},
                            {""name"": ""Pause"", ""type"": ""Button""},
                            {""name"": ""Quit"", ""type"": ""Button""},
                            {""name"": ""SwapWeapons"", ""type"": ""Button""},
                            {""name"": ""ReadyUp"", ""type"": ""Button""},
                            {""name"": ""Leave"", ""type"": ""Button""}
                        ],
                        ""bindings"": [
                            {""name"": ""WASD"", ""path"": ""2DVector"", ""action"": ""Move"", ""isComposite"": true},
                            {""name"": ""up"", ""path"": ""<Keyboard>/w"", ""groups"": ""PC"", ""action"": ""Move"", ""isPartOfComposite"": true},
                            {""name"": ""down"", ""path"": ""<Keyboard>/s"", ""groups"": ""PC"", ""action"": ""Move"", ""isPartOfComposite"": true},
                            {""name"": ""left"", ""path"": ""<Keyboard>/a"", ""groups"": ""PC"", ""action"": ""Move"", ""isPartOfComposite"": true},
                            {""name"": ""right"", ""path"": ""<Keyboard>/d"", ""groups"": ""PC"", ""action"": ""Move"", ""isPartOfComposite"": true},
                            {""path"": ""<Gamepad>/leftStick"", ""groups"": ""Controller"", ""action"": ""Move""},
                            {""name"": ""Arrows"", ""path"": ""2DVector"", ""action"": ""Aim"", ""isComposite"": true},
                            {""name"": ""up"", ""path"": ""<Keyboard>/upArrow"", ""groups"": ""PC"", ""action"": ""Aim"", ""isPartOfComposite"": true},
                            {""name"": ""down"", ""path"": ""<Keyboard>/downArrow"", ""groups"": ""PC"", ""action"": ""Aim"", ""isPartOfComposite"": true},
                            {""name"": ""left"", ""path"": ""<Keyboard>/leftArrow"", ""groups"": ""PC"", ""action"": ""Aim"", ""isPartOfComposite"": true},
                            {""name"": ""right"", ""path"": ""<Keyboard>/rightArrow"", ""groups"": ""PC"", ""action"": ""Aim"", ""isPartOfComposite"": true},
                            {""path"": ""<Gamepad>/rightStick"", ""groups"": ""Controller"", ""action"": ""Aim""},
                            {""path"": ""<Mouse>/position"", ""groups"": ""PC"", ""action"": ""MouseAim""},
                            {""path"": ""<Mouse>/leftButton"", ""interactions"": ""Press"", ""groups"": ""PC"", ""action"": ""FireDown""},
                            {""path"": ""<Gamepad>/rightTrigger"", ""interactions"": ""Press"", ""groups"": ""Controller"", ""action"": ""FireDown""},
                            {""path"": ""<Mouse>/leftButton"", ""interactions"": ""Press(behavior=1)"", ""groups"": ""PC"", ""action"": ""FireUp""},
                            {""path"": ""<Gamepad>/rightTrigger"", ""interactions"": ""Press(behavior=1)"", ""groups"": ""Controller"", ""action"": ""FireUp""},
                            {""path"": ""<Keyboard>/space"", ""groups"": ""PC"", ""action"": ""Screech""},
                            {""path"": ""<Gamepad>/buttonNorth"", ""groups"": ""Controller"", ""action"": ""Screech""},
                            {""path"": ""<Keyboard>/escape"", ""groups"": ""PC"", ""action"": ""Pause""},
                            {""path"": ""<Gamepad>/start"", ""groups"": ""Controller"", ""action"": ""Pause""},
                            {""path"": ""<Keyboard>/q"", ""groups"": ""PC"", ""action"": ""Quit""},
                            {""path"": ""<Gamepad>/select"", ""groups"": ""Controller"", ""action"": ""Quit""},
                            {""path"": ""<Mouse>/rightButton"", ""groups"": ""PC"", ""action"": ""SwapWeapons""},
                            {""path"": ""<Gamepad>/buttonWest"", ""groups"": ""Controller"", ""action"": ""SwapWeapons""},
                            {""path"": ""<Keyboard>/enter"", ""groups"": ""PC"", ""action"": ""ReadyUp""},
                            {""path"": ""<Gamepad>/buttonSouth"", ""groups"": ""Controller"", ""action"": ""ReadyUp""},
                            {""path"": ""<Keyboard>/backspace"", ""groups"": ""PC"", ""action"": ""Leave""},
                            {""path"": ""<Gamepad>/buttonEast"", ""groups"": ""Controller"", ""action"": ""Leave""}
                        ]
                    }
                ],
                ""controlSchemes"": [
                    {""name"": ""PC"", ""bindingGroup"": ""PC"", ""devices"": [{""devicePath"": ""<Keyboard>""}, {""devicePath"": ""<Mouse>""}]},
                    {""name"": ""Controller"", ""bindingGroup"": ""Controller"", ""devices"": [{""devicePath"": ""<Gamepad>""}]}
                ]
            }");
        // Menu
        m_Menu = asset.FindActionMap("Menu", throwIfNotFound: true);
        // Looked up on the Menu map rather than the asset, so "Leave" resolves to the Menu action,
        // not Player's. ReadyUp, DeleteProfile and NameInput get no field but stay reachable by
        // name through asset.
        m_Menu_Leave = m_Menu.FindAction("Leave", throwIfNotFound: true);
        m_Menu_Trigger = m_Menu.FindAction("Trigger", throwIfNotFound: true);
        m_Menu_PreviousProfile = m_Menu.FindAction("PreviousProfile", throwIfNotFound: true);
        m_Menu_NextProfile = m_Menu.FindAction("NextProfile", throwIfNotFound: true);
        m_Menu_PreviousMonkey = m_Menu.FindAction("PreviousMonkey", throwIfNotFound: true);
        m_Menu_NextMonkey = m_Menu.FindAction("NextMonkey", throwIfNotFound: true);
        m_Menu_PreviousHat = m_Menu.FindAction("PreviousHat", throwIfNotFound: true);
        m_Menu_NextHat = m_Menu.FindAction("NextHat", throwIfNotFound: true);
        // Player
        m_Player = asset.FindActionMap("Player", throwIfNotFound: true);
        // Only the Player map's three Vector2 value actions get fields; its button actions are
        // found by name.
        m_Player_Move = m_Player.FindAction("Move", throwIfNotFound: true);
        m_Player_Aim = m_Player.FindAction("Aim", throwIfNotFound: true);
        m_Player_MouseAim = m_Player.FindAction("MouseAim", throwIfNotFound: true);
    }

    /// <summary>
    /// The parsed asset this wrapper owns; MenuScene gives it to the player prefab's PlayerInput.
    /// </summary>
    public InputActionAsset asset { get; }

    // Menu
    private readonly InputActionMap m_Menu;
    private readonly InputAction m_Menu_Leave;
    private readonly InputAction m_Menu_Trigger;
    private readonly InputAction m_Menu_PreviousProfile;
    private readonly InputAction m_Menu_NextProfile;
    private readonly InputAction m_Menu_PreviousMonkey;
    private readonly InputAction m_Menu_NextMonkey;
    private readonly InputAction m_Menu_PreviousHat;
    private readonly InputAction m_Menu_NextHat;

    /// <summary>
    /// Holds only the wrapper reference, so every copy reads the same Menu actions.
    /// </summary>
    public struct MenuActions
    {
        private InputActions m_Wrapper;

        public MenuActions(InputActions wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Leave => m_Wrapper.m_Menu_Leave;
        public InputAction Trigger => m_Wrapper.m_Menu_Trigger;
        public InputAction PreviousProfile => m_Wrapper.m_Menu_PreviousProfile;
        public InputAction NextProfile => m_Wrapper.m_Menu_NextProfile;
        public InputAction PreviousMonkey => m_Wrapper.m_Menu_PreviousMonkey;
        public InputAction NextMonkey => m_Wrapper.m_Menu_NextMonkey;
        public InputAction PreviousHat => m_Wrapper.m_Menu_PreviousHat;
        public InputAction NextHat => m_Wrapper.m_Menu_NextHat;

        /// <summary>
        /// Enables every action in the Menu map, including those that have no property here.
        /// </summary>
        public void Enable()
        {
            m_Wrapper.m_Menu.Enable();
        }

        public void Disable()
        {
            m_Wrapper.m_Menu.Disable();
        }
    }

    /// <summary>
    /// Builds a new struct on each access. This is cheap because the struct stores nothing but the
    /// wrapper.
    /// </summary>
    public MenuActions Menu => new MenuActions(this);

    // Player
    private readonly InputActionMap m_Player;
    private readonly InputAction m_Player_Move;
    private readonly InputAction m_Player_Aim;
    private readonly InputAction m_Player_MouseAim;

    /// <summary>
    /// Like MenuActions, but over the Player map.
    /// </summary>
    public struct PlayerActions
    {
        private InputActions m_Wrapper;

        public PlayerActions(InputActions wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Move => m_Wrapper.m_Player_Move;
        public InputAction Aim => m_Wrapper.m_Player_Aim;
        public InputAction MouseAim => m_Wrapper.m_Player_MouseAim;

        /// <summary>
        /// Enables every Player action, including the button actions found only by name.
        /// </summary>
        public void Enable()
        {
            m_Wrapper.m_Player.Enable();
        }

        public void Disable()
        {
            m_Wrapper.m_Player.Disable();
        }
    }

    /// <summary>
    /// Builds a new struct on each access; all of them share this wrapper's Player map.
    /// </summary>
    public PlayerActions Player => new PlayerActions(this);
}
