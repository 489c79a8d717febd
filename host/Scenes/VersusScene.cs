using TMPro;
using UnityEngine;

/// <summary>
/// Builds "VersusScene" as the scene file would: the PlaySessionManager with VersusScoreManager
/// (four score HUDs, the round popup), ItemSpawnManager and the disabled EnemySpawner (with its
/// CrowdRequestHandler) that versus code still reads, the arena and bounds, the camera rig, the
/// victory screen with the intermission rows, the pause screen, the out-of-bounds markers, the
/// respawn canvas (berries reach it in any mode) and the KO feed. The persistent objects come from the first MenuScene build.
/// </summary>
public static class VersusScene
{
    public static void Create()
    {
        ArcadeScene.CameraRig();
        ArcadeScene.Arena();
        ArcadeScene.BoundsTriggers();

        GameObject hud = Build.Object("HUD");
        TMP_Text roundPopupLabel = Build.Text("RoundPopup", hud, "");
        Animator roundPopupAnimator = ArcadeScene.PopupAnimator(roundPopupLabel.gameObject);
        VersusScoreHUD[] scoreHUDs = ScoreHUDs(hud);
        CrowdRequestHUD crowdRequestHUD = ArcadeScene.CrowdRequestHUD(hud);
        ArcadeScene.Feedback(hud);
        CustomCursor cursor = ArcadeScene.Cursor();

        ArcadeScene.RespawnCanvas();
        ArcadeScene.OutOfBoundsCanvas();
        ArcadeScene.PauseScreen();
        ArcadeScene.VictoryCanvas();

        GameObject psmObject = Build.Object("PlaySessionManager");
        PlaySessionManager psm = psmObject.AddComponent<PlaySessionManager>();
        psm.gameMode = GameMode.Versus;
        ArcadeScene.SetSession(psm, cursor);

        VersusScoreManager scoreManager = Build.Object<VersusScoreManager>("VersusScoreManager", psmObject);
        scoreManager.popupSpawnerPrefab = Prefabs.ScorePopupSpawner;
        scoreManager.roundPopupLabel = roundPopupLabel;
        scoreManager.roundPopupAnimator = roundPopupAnimator;
        scoreManager.scoreHUDs = scoreHUDs;
        scoreManager.requiredWinsForVictory = 3;

        ArcadeScene.ItemSpawnManager(psmObject);

        // Kept in the scene but disabled: with Init never called in versus its Update would throw.
        // Its Awake still runs, so its CrowdRequestHandler is found.
        ArcadeScene.EnemySpawner(psmObject, crowdRequestHUD).enabled = false;
    }

    /// <summary>
    /// Four player panels (each hides itself until a player is assigned), also listed by the
    /// VersusScoreHUDContainerManager.
    /// </summary>
    private static VersusScoreHUD[] ScoreHUDs(GameObject hud)
    {
        VersusScoreHUDContainerManager container = Build.Object<VersusScoreHUDContainerManager>("VersusScoreHUDs", hud);
        var huds = new VersusScoreHUD[4];
        for (int i = 0; i < huds.Length; i++)
        {
            VersusScoreHUD panel = Build.Object<VersusScoreHUD>("VersusScoreHUD" + (i + 1), container.gameObject);
            GameObject go = panel.gameObject;
            panel.playerSpriteIcon = Build.Image("PlayerSprite", go);
            panel.hatSpriteIcon = Build.Image("HatSprite", go);
            panel.playerNameLabel = Build.Text("Name", go, "");
            panel.livesLabel = Build.Text("Lives", go, "");
            panel.roundWinsLabel = Build.Text("RoundWins", go, "");
            panel.positionLabel = Build.Text("Position", go, "");
            huds[i] = panel;
        }
        container.scoreHUDs = huds;
        return huds;
    }
}
