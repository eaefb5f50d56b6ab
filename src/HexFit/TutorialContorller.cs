using System;
using UnityEngine;

namespace HexFit
{
    /// <summary>
    /// The first game's tutorial; closing it runs tutorialClosedAction and removes the panel.
    /// </summary>
    public class TutorialContorller : MonoBehaviour
    {
        public Action tutorialClosedAction;

        public void OnCloseClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
            if (tutorialClosedAction != null)
            {
                tutorialClosedAction();
            }
            Destroy(gameObject);
        }
    }
}
