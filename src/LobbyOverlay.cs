/*
 * Opens player joining while this overlay is shown and closes it when it hides, loading saved data
 * each time it appears.
 */
using UnityEngine.InputSystem;

public class LobbyOverlay : MenuOverlay
{
    private PlayerInputManager piManager;

    protected override void Awake()
    {
        base.Awake();

        // Uses the first PlayerInputManager found in the scene.
        piManager = FindObjectOfType<PlayerInputManager>();
    }

    public override void Appear(bool slideForward)
    {
        base.Appear(slideForward);
        piManager.EnableJoining();

        ProtectedSaveFiles.Basic.SaveController.Load();
    }

    public override void Disappear(bool slideForward)
    {
        base.Disappear(slideForward);

        piManager.DisableJoining();
    }
}
