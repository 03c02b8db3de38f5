/*
 * Shows an extra-reward button with a level image and an optional times counter. SetExtraTimes
 * fills it and shows it, and Close hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UGUI_ExtraBtn : MonoBehaviour
{
    [SerializeField]
    Text m_ExtraTimes;
    [SerializeField]
    Image m_LevelImg;
    [SerializeField]
    Sprite[] m_LevelSprites;

    [SerializeField]
    GameObject m_TimesObj;

    /// <summary>
    /// Starting at -1 makes the first call always apply a level image.
    /// </summary>
    int m_iNowLevel = -1;
    public void SetExtraTimes(int times,int level)
    {
        //Level圖片檢查與切換
        if (level != m_iNowLevel)
        {
            m_iNowLevel = level;
            // A level beyond the sprite array keeps the previous image but is still recorded.
            if (m_LevelSprites.Length > m_iNowLevel)
            {
                m_LevelImg.sprite = m_LevelSprites[m_iNowLevel];
                m_LevelImg.SetNativeSize();
            }
        }
        //如果次數只有1,不顯示
        if (times > 1)
        {
            m_TimesObj.SetActive(true);
            m_ExtraTimes.text = times.ToString();
        }
        else
        {
            m_TimesObj.SetActive(false);
        }
        if(!gameObject.activeInHierarchy)
            gameObject.SetActive(true);
    }

    public void Close()
    {
        if (gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }
    }
}
