using System.Collections.Generic;

namespace HexFit
{
    /// <summary>
    /// PlayerPrefs keys, event names, tip rules, and the IDs of outside services.
    /// </summary>
    public static class GameConsts
    {
        public const string TIP_KEY = "tips";
        public const string FREE_TIPS_KEY = "free_tips";
        public const string LAST_DATE_KEY = "last_date";
        public const string LAST_DIFFICULTY_KEY = "last_difficulty";
        public const string ADVERTISEMENT_KEY = "advertisement";
        public const string MUSIC_SETTING = "music_setting";
        public const string TUTORIAL_KEY = "tutorial";

        // Levels passed per difficulty are saved under these keys.
        public static readonly Dictionary<GameDifficulty, string> PASSED_LEVEL = new Dictionary<GameDifficulty, string>()
        {
            { GameDifficulty.Easy, "passed_level_easy" },
            { GameDifficulty.Hard, "passed_level_hard" },
        };

        // Added to a difficulty's level number to find its level file: Easy plays files 1-3, Hard
        // files 4-5.
        public static readonly Dictionary<GameDifficulty, int> START_LEVEL = new Dictionary<GameDifficulty, int>()
        {
            { GameDifficulty.Easy, 0 },
            { GameDifficulty.Hard, 3 },
        };

        public const int DEFAULT_TIP_COUNT = 5;
        public const int MAX_TIP_COUNT = 100;
        public const int TIPS_PER_AD = 3;
        public const int MAX_TIPS_PER_DAY = 9;

        public const string TRIGGER_SHOWAD_ON_GAMEOVER = "trigger_showad_on_gameover";
        public const string TRIGGER_SHOW_CROSS_PROMOTION = "trigger_show_cross_promotion";
        public const string TRIGGER_SHOW_RATE_PROMPT = "trigger_show_rate_prompt";

        public const string APPID = "YOUR_APP_ID";
        public const string UMENG_KEY = "YOUR_UMENG_KEY";
        public const string APPSTORE = "YOUR_APPSTORE_CHANNEL";
        public const string ARTIST_URL = "YOUR_ARTIST_URL";

        // The cross-promotion server.
        public const string SERVER_URL = "http://localhost:8642/";
    }
}
