/*
 * Passes the ToScene name to SceneLoader.LoadScene whenever GoToNextScene is called.
 */
using UnityEngine;

namespace NorleTro.SceneTransition.Example
{
    public class GoScript : MonoBehaviour
    {
        public string ToScene;

        public void GoToNextScene()
        {
            SceneLoader.LoadScene(ToScene);
        }
    }
}
