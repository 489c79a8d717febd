/*
 * Starts hidden on awake; ToggleShow shows the screen while paused and passes the inverse flag to
 * the session manager's custom cursor toggle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseScreen : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void ToggleShow(bool isGamePaused)
    {
        // Toggle cursor display
        PlaySessionManager.instance.ToggleCustomCursorOnPause(!isGamePaused);

        // Show Pause Screen
        gameObject.SetActive(isGamePaused);
    }
}
