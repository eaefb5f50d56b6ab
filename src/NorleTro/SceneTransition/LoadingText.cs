/*
 * Animates a UI Text label as "Loading" plus a cycling run of dots, stepping every 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NorleTro.SceneTransition
{
    public class LoadingText : MonoBehaviour
    {
        float lastUpdate = 0;

        int numElipses = 1;

        // Update is called once per frame
        void Update()
        {
            // A lastUpdate of 0 forces the first redraw at once.
            if (lastUpdate == 0 || Time.time > lastUpdate + 0.3f)
            {
                string str = "Loading";
                for (int i = 0; i < numElipses; i++)
                {
                    str += ".";
                }

                GetComponent<Text>().text = str;

                // Dot count cycles 1, 2, 3, 0, then repeats.
                numElipses = numElipses == 3 ? 0 : numElipses + 1;

                lastUpdate = Time.time;
            }
        }
    }
}
