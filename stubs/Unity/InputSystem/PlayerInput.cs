// Stand-in for Unity's Input System package: PlayerInput (one joined player: its own copy of the actions, paired
// devices, control scheme) and PlayerInputManager (joining; messages OnPlayerJoined/OnPlayerLeft to its GameObject).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        private static readonly List<PlayerInput> allPlayers = new();
        internal readonly List<InputDevice> pairedDevices = new();

        /// <summary>
        /// The host sets this on the player prefab (playerInput.actions = new InputActions().asset); every
        /// instance replaces it with its own copy when it awakes, as Unity does for a second player of one asset.
        /// </summary>
        public InputActionAsset actions { get; set; }

        public int playerIndex { get; internal set; } = -1;

        public string currentControlScheme { get; internal set; }

        public ReadOnlyArray<InputDevice> devices => new(pairedDevices);

        public static ReadOnlyArray<PlayerInput> all => new(allPlayers);

        public event Action<InputAction.CallbackContext> onActionTriggered;

        /// <summary>Enables the named map and disables every other map of this player's actions.</summary>
        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            var target = actions.FindActionMap(mapNameOrId, true);
            foreach (var map in actions.maps)
                map.enabled = map == target;
        }

        internal void Trigger(InputAction.CallbackContext context)
        {
            InputAction.Invoke(onActionTriggered, context);
        }

        /// <summary>Adds a joined player to <see cref="all"/>, kept in playerIndex order.</summary>
        internal void Register()
        {
            int i = 0;
            while (i < allPlayers.Count && allPlayers[i].playerIndex < playerIndex)
                i++;
            allPlayers.Insert(i, this);
        }

        internal static void Forget()
        {
            allPlayers.Clear();
        }

        private void Awake()
        {
            if (actions != null)
                actions = actions.Copy();
        }

        private void OnDestroy()
        {
            if (!allPlayers.Remove(this))
                return;
            if (PlayerInputManager.instance)
                PlayerInputManager.instance.gameObject.SendMessage("OnPlayerLeft", this);
        }
    }

    public class PlayerInputManager : MonoBehaviour
    {
        public static PlayerInputManager instance { get; private set; }

        /// <summary>Set by the host: a prefab GameObject with a PlayerInput whose actions are set.</summary>
        public GameObject playerPrefab { get; set; }

        /// <summary>Off until EnableJoining (LobbyOverlay turns it on while the lobby is shown).</summary>
        public bool joiningEnabled { get; private set; }

        public int playerCount => PlayerInput.all.Count;

        public void EnableJoining()
        {
            joiningEnabled = true;
        }

        public void DisableJoining()
        {
            joiningEnabled = false;
        }

        private void OnEnable()
        {
            if (instance == null)
                instance = this;
        }

        private void OnDisable()
        {
            if (instance == this)
                instance = null;
        }
    }
}
