/*
 * Persistent singleton that holds the player's progress and settings and sets up startup services.
 * Awake reads the passed-level counts per difficulty, the tip count, the last difficulty, the ad
 * flag and the daily free-tip record from PlayerPrefs. Each setter and tip method writes its
 * change back at once, so the stored values follow memory. Awake also widens the layout margin so
 * whole hex rows fill the camera height, and registers the ad, cross-promotion and rating
 * triggers. Level screens read progress through GetPassedLevelOfDifficulty and report wins through
 * LevelCompleted.
 */
using System.Collections.Generic;
using UnityEngine;
using Umeng;
using DG.Tweening;
using System;

namespace HexFit
{
    public class GameManager : MonoBehaviour
    {
        private static GameManager s_instance;

        //获取实例
        public static GameManager instance
        {
            get
            {
                // Lazy lookup: it reuses a GameManager already in the scene, and only creates a
                // new object when none exists, so this getter never returns null.
                if(!s_instance)
                {
                    //查找场景内有没有已经实例化的，GameManager 是一个组件在一个对象上
                    s_instance = FindObjectOfType(typeof(GameManager)) as GameManager;
                    if(!s_instance)
                    {
                        //创建一个对象添加组件
                        var obj = new GameObject("GameManager");
                        s_instance = obj.AddComponent<GameManager>();
                    }
                    //标记组件在切换场景时不销毁
                    DontDestroyOnLoad(s_instance.gameObject);
                }
                return s_instance;
            }
        }

        public int scale = 2;

        public float margin
        {
            get
            {
                return m_Margin;
            }
        }
        /// <summary>
        /// Starting margin in world units; Awake enlarges it, so read margin only after Awake has
        /// run.
        /// </summary>
        private float m_Margin = 0.85f;
        private bool m_AdEnabled = true;
        /// <summary>
        /// The chosen level is kept only in memory and is not saved to PlayerPrefs, unlike
        /// difficulty.
        /// </summary>
        public int level
        {
            set
            {
                m_CurrentLevel = value;
            }
            get
            {
                return m_CurrentLevel;
            }
        }
        public GameDifficulty difficulty
        {
            set
            {
                m_CurrentDifficulty = value;
                PlayerPrefs.SetInt(GameConsts.LAST_DIFFICULTY_KEY, (int)m_CurrentDifficulty);
            }
            get
            {
                return m_CurrentDifficulty;
            }
        }
        public int tip
        {
            get
            {
                return m_TipsCount;
            }
        }
        public bool adEnabled
        {
            set
            {
                m_AdEnabled = value;
                // The flag is stored as 1 or 0, and Awake reads it back with a default of 1, so
                // ads are on until turned off.
                PlayerPrefs.SetInt(GameConsts.ADVERTISEMENT_KEY, Convert.ToInt32(m_AdEnabled));
            }
            get
            {
                return m_AdEnabled;
            }
        }
        /// <summary>
        /// Highest passed level per difficulty; a missing key throws KeyNotFoundException in
        /// LevelCompleted and GetPassedLevelOfDifficulty.
        /// </summary>
        private Dictionary<GameDifficulty, int> m_PassedLevelDict;
        /// <summary>
        /// Day stamp as year*10000 + month*100 + day, so ordinary integer comparison follows
        /// calendar order.
        /// </summary>
        private int lastDate;
        private int freeTips;
        private int m_CurrentLevel;
        private GameDifficulty m_CurrentDifficulty;
        private int m_TipsCount;
        // Use this for initialization
        void Awake()
        {
            // A second GameManager, for example from reloading the first scene, destroys itself
            // and returns before any setup runs twice.
            if(s_instance == null)
            {
                s_instance = this;
            }
            else if(s_instance != this)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            float orthographicSize = Camera.main.orthographicSize;
            float cellSize = 0.665f;
            float side = cellSize * 0.5f;
            // Counts how many hex rows of height 0.665 fit in the camera height after margins;
            // each row adds 1.5 × side, and the top row's point another 0.5 × side. With
            // orthographic size 5: (10 - 1.7 - 0.166) / 0.499 gives 16.
            float rowNumber = Mathf.FloorToInt((orthographicSize * 2 - m_Margin * 2 - 0.5f * side) / (1.5f * side));
            // Space left after the whole rows is split between top and bottom. With size 5 and 16
            // rows the rows take 8.146, leaving 0.154, so the margin becomes 0.85 + 0.077 = 0.927.
            float remainSpace = orthographicSize * 2 - m_Margin * 2 - (1.5f * rowNumber * side + 0.5f * side);
            m_Margin = m_Margin + remainSpace * 0.5f;

            m_PassedLevelDict = new Dictionary<GameDifficulty, int>();
            foreach(KeyValuePair<GameDifficulty, string> pair in GameConsts.PASSED_LEVEL)
            {
                m_PassedLevelDict[pair.Key] = PlayerPrefs.GetInt(pair.Value, 0);
            }
            m_TipsCount = PlayerPrefs.GetInt(GameConsts.TIP_KEY, GameConsts.DEFAULT_TIP_COUNT);
            m_CurrentDifficulty = (GameDifficulty)PlayerPrefs.GetInt(GameConsts.LAST_DIFFICULTY_KEY, (int)GameDifficulty.Easy);
            m_AdEnabled = Convert.ToBoolean(PlayerPrefs.GetInt(GameConsts.ADVERTISEMENT_KEY, 1));
            freeTips = PlayerPrefs.GetInt(GameConsts.FREE_TIPS_KEY, 0);
            lastDate = PlayerPrefs.GetInt(GameConsts.LAST_DATE_KEY, 0);
            System.DateTime date = System.DateTime.Today;
            int today = date.Year * 10000 + date.Month * 100 + date.Day;
            // A new day resets the free-tip count; IsFreeTipsAvailable runs the same check for
            // sessions that span midnight.
            if(today > lastDate)
            {
                freeTips = 0;
                lastDate = today;
                PlayerPrefs.SetInt(GameConsts.FREE_TIPS_KEY, 0);
                PlayerPrefs.SetInt(GameConsts.LAST_DATE_KEY, lastDate);
            }
            Umeng.Analytics.StartWithAppKeyAndChannelId(GameConsts.UMENG_KEY, GameConsts.APPSTORE);
            Social.localUser.Authenticate(success =>
            {
                Debug.Log("authenticate successfully.");
            });
            // When this trigger fires, the callback shows the interstitial if it is loaded and
            // reloads it after it closes; otherwise it only starts a load so a later firing can
            // show it.
            EventTrigger.instance.SetTriggerCondition(GameConsts.TRIGGER_SHOWAD_ON_GAMEOVER, 5, true, true, () =>
            {
                if(GDTAd.Instance.IsInterstitalLoaded("YOUR_GDT_INTERSTITIAL_ID_EASY"))
                {
                    GDTAd.Instance.ShowInterstitial("YOUR_GDT_INTERSTITIAL_ID_EASY",  delegate()
                    {
                        GDTAd.Instance.LoadInterstitial("YOUR_GDT_INTERSTITIAL_ID_EASY", null);
                    });
                }
                else
                {
                    GDTAd.Instance.LoadInterstitial("YOUR_GDT_INTERSTITIAL_ID_EASY", null);
                }
            });
            // Shows the cross-promotion prefab from Resources only when the checked app is not
            // installed, and just logs when the prefab is absent.
            EventTrigger.instance.SetTriggerCondition(GameConsts.TRIGGER_SHOW_CROSS_PROMOTION, 2, true, true, () => 
            {
                if(NativeBridge.instance.CheckAppInstalled("com.welvefen.swapcolor"))
                {
                    Debug.Log("app installed");
                }
                else
                {
                    Debug.Log("show cross promotion");
                    GameObject go = Resources.Load<GameObject>("CrossPromotion");
                    if(go == null)
                    {
                        Debug.Log("No CrossPromotion found in Resources folder.");
                    }
                    else
                    {
                        Instantiate(go);
                    }
                }
            });
            RateApp.instance.SetAppID(GameConsts.APPID);
            RateApp.instance.SetPromptCondition(GameConsts.TRIGGER_SHOW_RATE_PROMPT, 20, true);
            GDTAd.Instance.CreateInterstitial("YOUR_GDT_INTERSTITIAL_ID_EASY");
            GDTAd.Instance.CreateInterstitial("YOUR_GDT_INTERSTITIAL_ID_HARD");
            GDTAd.Instance.LoadInterstitial("YOUR_GDT_INTERSTITIAL_ID_EASY", null);
            GDTAd.Instance.LoadInterstitial("YOUR_GDT_INTERSTITIAL_ID_HARD", null);
            // Reports the cross-promotion event once per Awake, so the trigger counts app
            // launches.
            EventTrigger.instance.EventOccurs(GameConsts.TRIGGER_SHOW_CROSS_PROMOTION);
        }

        // Update is called once per frame
        void Update()
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                // Returns right away so no other key is handled in the frame the app is asked to
                // quit.
                NativeBridge.instance.ExitApp();
                return;
            }
            if(Input.GetKeyDown(KeyCode.S))
            {
                Debug.Log(Application.dataPath);
                string folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + "/Documents/screenshot/";
                System.IO.Directory.CreateDirectory(folder);
                // Files are named by time to the second, so two captures in the same second
                // overwrite each other; scale multiplies the capture resolution.
                string imagePath = folder + System.DateTime.Now.ToString("HH_mm_ss") + ".png";
                ScreenCapture.CaptureScreenshot(imagePath, scale);
            }
        }

        void OnApplicationPause(bool paused)
        {
            
        }

        public void LevelCompleted()
        {
            // Progress moves only when the level just finished is the first unpassed one: with 3
            // passed, winning level 4 makes it 4, while replaying level 2 changes nothing.
            if(m_CurrentLevel == m_PassedLevelDict[difficulty] + 1)
            {
                m_PassedLevelDict[difficulty]++;
                PlayerPrefs.SetInt(GameConsts.PASSED_LEVEL[difficulty], m_PassedLevelDict[difficulty]);
            }
        }

        public int GetPassedLevelOfDifficulty(GameDifficulty d)
        {
            return m_PassedLevelDict[d];
        }
        
        public void GetTips(int tip)
        {
            m_TipsCount += tip;
            PlayerPrefs.SetInt(GameConsts.TIP_KEY, m_TipsCount);
        }

        /// <summary>
        /// Adds to the usable tip total through GetTips and also counts toward today's free-tip
        /// limit.
        /// </summary>
        public void GetFreeTips(int tip)
        {
            GetTips(tip);
            freeTips += tip;
            PlayerPrefs.SetInt(GameConsts.FREE_TIPS_KEY, freeTips);
        }

        public void ConsumeTip()
        {
            m_TipsCount--;
            PlayerPrefs.SetInt(GameConsts.TIP_KEY, m_TipsCount);
        }

        /// <summary>
        /// Checks only and does not record anything; GetFreeTips must be called to count the tips.
        /// With MAX_TIPS_PER_DAY tips already taken, any request of 1 or more returns false.
        /// </summary>
        public bool IsFreeTipsAvailable(int tips)
        {
            System.DateTime date = System.DateTime.Today;
            int today = date.Year * 10000 + date.Month * 100 + date.Day;
            if(today > lastDate)
            {
                freeTips = 0;
                lastDate = today;
                PlayerPrefs.SetInt(GameConsts.FREE_TIPS_KEY, 0);
                PlayerPrefs.SetInt(GameConsts.LAST_DATE_KEY, lastDate);
            }
            if(freeTips + tips > GameConsts.MAX_TIPS_PER_DAY)
            {
                return false;
            }
            return true;
        }
    }
}
