/*
 * Ensures a GameManager exists by instantiating the assigned prefab in Awake when lookup returns
 * null.
 */
using UnityEngine;

namespace HexFit
{
    public class Loader : MonoBehaviour
    {
        public GameManager gameManager;

        void Awake()
        {
            if(GameManager.instance == null)
            {
                Instantiate(gameManager);
            }
        }
    }
}
