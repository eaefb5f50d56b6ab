using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace NorleTro.SceneTransition
{
    /// <summary>
    /// Loads a scene behind a loading screen with a spinner and a "Loading..." text; the screen goes
    /// once the scene is loaded.
    /// </summary>
    public class SceneLoader : MonoBehaviour
    {
        public static void LoadScene(string sceneName)
        {
            GameObject screen = new GameObject("LoadingScreen");
            DontDestroyOnLoad(screen);

            GameObject spinner = new GameObject("Spinner", typeof(LoadingSpinner));
            spinner.transform.SetParent(screen.transform, false);

            GameObject text = new GameObject("Text", typeof(Text), typeof(LoadingText));
            text.transform.SetParent(screen.transform, false);

            SceneLoader loader = screen.AddComponent<SceneLoader>();
            loader.StartCoroutine(loader.Load(sceneName));
        }

        IEnumerator Load(string sceneName)
        {
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
            while (!operation.isDone)
            {
                yield return null;
            }
            Destroy(gameObject);
        }
    }
}
