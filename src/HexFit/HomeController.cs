/*
 * Home-screen button handlers: each plays the button sound and then changes scene, opens the
 * purchase panel, opens a web page, starts rating or toggles sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HexFit
{
    public class HomeController : MonoBehaviour 
    {
        public GameObject m_purchasePanel;
        public Toggle m_SoundToggle;
        public GameObject m_storeButton;
        // Use this for initialization
        void Start () 
        {
            // The toggle is inverted: on means muted, which is why OnSoundClicked passes !isOn.
            m_SoundToggle.isOn = !SoundManager.instance.soundEnabled;
        }

        // Update is called once per frame
        void Update () 
        {
            
        }

        public void OnClassicClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
            // Classic and Extra do the same thing; the level screen does not learn which button
            // was pressed.
            SceneSwitch.instance.HomeToLevel();
        }

        public void OnExtraClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
            SceneSwitch.instance.HomeToLevel();
        }

        public void OnPurchaseClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
            GameObject panel = Instantiate(m_purchasePanel, Vector3.zero, Quaternion.identity);
            // Passing false keeps the prefab's local layout when it is placed under the canvas
            // parent.
            panel.transform.SetParent(gameObject.transform.parent, false);
        }

        public void OnMoreGameClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
            Application.OpenURL(GameConsts.ARTIST_URL);
        }

        public void OnRateClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
            RateApp.instance.Rate();
        }

        public void OnSoundClicked(bool isOn)
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
            SoundManager.instance.EnableSound(!isOn);
        }
    }
}
