/*
 * Loads a named scene additively at most once and unloads it again, tracking its state in a flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public string sceneName;
    bool isLoaded;

    // Start is called before the first frame update
    void Start()
    {
        // Marks the scene loaded if it is already open, so LoadScene will not add a second copy.
        if (SceneManager.sceneCount > 0)
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (SceneManager.GetSceneAt(i).name == sceneName)
                {
                    isLoaded = true;
                }
            }
        }
    }

    public void LoadScene()
    {
        if (!isLoaded)
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            isLoaded = true;
        }
    }

    public void UnloadScene()
    {
        if (isLoaded)
        {
            SceneManager.UnloadSceneAsync(sceneName);
            // Cleared as soon as the unload starts, before the asynchronous unload finishes.
            isLoaded = false;
        }
    }
}
