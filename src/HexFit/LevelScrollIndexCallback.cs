/*
 * Fills one cell of a scrolling level list and starts the level when it is tapped. ScrollCellIndex
 * gets a zero-based index and sets one of three looks from the saved progress: with 3 levels
 * passed, levels 1 to 3 show as passed, level 4 as unlocked, and level 5 and above as locked with
 * the number hidden and the button disabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HexFit
{
    public class LevelScrollIndexCallback : MonoBehaviour
    {
        public GameDifficulty difficulty;
        public Text levelText;
        public Image image;
        public Button button;

        public Sprite passedSprite;
        public Sprite lockSprite;
        public Sprite unlockSprite;

        private int level;

        public void ScrollCellIndex(int idx)
        {
            level = idx + 1;
            int passedLevel = GameManager.instance.GetPassedLevelOfDifficulty(difficulty);
            if(level <= passedLevel)
            {
                image.sprite = passedSprite;
                levelText.text = level.ToString();
                levelText.enabled = true;
                button.interactable = true;
            }
            else if(level == passedLevel + 1)
            {
                image.sprite = unlockSprite;
                levelText.text = level.ToString();
                levelText.enabled = true;
                button.interactable = true;
            }
            else if(level > passedLevel + 1)
            {
                image.sprite = lockSprite;
                levelText.enabled = false;
                button.interactable = false;
            }
        }

        public void OnLevelSelected()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
            GameManager.instance.level = level;
            // The difficulty setter also saves it as the last difficulty before the scene switch.
            GameManager.instance.difficulty = difficulty;
            SceneSwitch.instance.LevelToGame();
        }
    }
}
