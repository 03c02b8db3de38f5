/*
 * Shows a level badge and an optional count of extra times, and shows or hides its own GameObject.
 * SetExtraTimes changes the sprite only when the level differs from the one stored in m_iNowLevel,
 * and it always makes the object active. Close hides the object again.
 */
using UnityEngine;

public class NGUI_ExtraBtn : MonoBehaviour {

    [SerializeField]
    UILabel m_ExtraTimes;
    [SerializeField]
    UISprite m_LevelImg;
    [SerializeField]
    GameObject m_TimesObj;

    /// <summary>
    /// Starts at -1, so the first SetExtraTimes call sets the sprite unless that call also passes
    /// -1.
    /// </summary>
    int m_iNowLevel = -1;

    public void SetExtraTimes(int times, int level) {
        if (level != m_iNowLevel) {
            m_iNowLevel = level;
            m_LevelImg.spriteName = LevelToSpriteName(m_iNowLevel);
        }
        // A count of 1 or less hides the counter. For example, times 3 shows "3", while times 1
        // hides the whole counter object.
        if (times > 1) {
            m_TimesObj.SetActive(true);
            m_ExtraTimes.text = times.ToString();
        } else {
            m_TimesObj.SetActive(false);
        }
        if (!this.gameObject.activeInHierarchy) {
            this.gameObject.SetActive(true);
        }
    }

    public void Close() {
        if (this.gameObject.activeInHierarchy) {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps levels 0 through 4 to a suffix. Any other level, negatives included, gets the same
    /// suffix as level 4.
    /// </summary>
    private string LevelToSpriteName(int level) {
        string levelname = "Level_";
        switch (level) {
            case 0:
                levelname = levelname + "Ss";
                break;
            case 1:
                levelname = levelname + "S";
                break;
            case 2:
                levelname = levelname + "A";
                break;
            case 3:
                levelname = levelname + "B";
                break;
            case 4:
                levelname = levelname + "C";
                break;
            default:
                levelname = levelname + "C";
                break;
        }
        return levelname;
    }
}
