using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the game's scenes and keeps the managers that live across them. After each load it raises
/// that scene's loaded event; the first menu scene raises OnMenuSceneLoaded from Start.
/// </summary>
public class MySceneManager : MonoBehaviour
{
    public static MySceneManager instance;

    private void Awake()
    {
        // A re-loaded menu scene brings a second copy, which destroys itself.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Start runs after every Awake of the first menu scene, so the other singletons are set by now.
    /// PlayerConfigManager's PlayerInputs are parented under it, and GameManager's components are
    /// its children, so both go along.
    /// </summary>
    private void Start()
    {
        DontDestroyOnLoad(GameManager.instance.gameObject);
        DontDestroyOnLoad(PlayerConfigManager.instance.gameObject);
        DontDestroyOnLoad(GlobalHighscoreManager.instance.gameObject);
        DontDestroyOnLoad(ScoreModLibrary.instance.gameObject);

        EventManager.Invoke(EventType.OnMenuSceneLoaded);
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
        StartCoroutine(_RaiseSceneLoadedEvent(sceneName));
    }

    /// <summary>
    /// The load finishes at the end of this frame, so the event waits one frame; by then the new
    /// scene's objects are awake.
    /// </summary>
    private IEnumerator _RaiseSceneLoadedEvent(string sceneName)
    {
        yield return null;

        switch (sceneName)
        {
            case "MenuScene":
                EventManager.Invoke(EventType.OnMenuSceneLoaded);
                break;
            case "ArcadeScene":
                EventManager.Invoke(EventType.OnArcadeSceneLoaded);
                break;
            case "VersusScene":
                EventManager.Invoke(EventType.OnVersusSceneLoaded);
                break;
        }
    }
}
