using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Changes scenes through the loading scene: LoadScene records the target in
/// GameManagersScript.CurrentScene and opens the loading scene, whose LoadingProgress fetches what
/// the target needs and then loads it. The instance lives across scene loads, so callers whose
/// objects are about to be destroyed can run LoadScene on it.
/// </summary>
public class SceneManagerScript : MonoBehaviour
{
    /// <summary>
    /// Name under which the loading scene is registered.
    /// </summary>
    public const string LoadingSceneName = "Loading";

    public static SceneManagerScript instance;

    void Awake()
    {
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

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Ends when the loading scene has replaced the current one; the coroutine stops earlier if
    /// its host belonged to the old scene.
    /// </summary>
    public static IEnumerator LoadScene(Scenes scene)
    {
        DgLog.Log("[Scene Manager] Load " + scene);
        GameManagersScript.CurrentScene = scene;
        AsyncOperation loadingOperation = SceneManager.LoadSceneAsync(LoadingSceneName);
        while (!loadingOperation.isDone)
        {
            yield return null;
        }
    }
}
