/*
 * Drives the icon that opens the MeowBoss window. It has a red dot and a set of parent objects
 * that are hidden while a pop-up is shown. Init lights the dot only when the server's
 * last_fill_time differs from the saved value, then saves it, and a null payload hides the icon.
 * Start runs a coroutine that polls the pop-up state every quarter second for the object's life.
 */
using System.Collections;
using UnityEngine;

public class MeowBossRootIcon : MonoBehaviour
{
    [Tooltip("設定紅點")]
    [SerializeField]
    private RedDotNotification m_RedDot;
    [Tooltip("上層物件Tf")]
    [SerializeField]
    private Transform[] m_RootTfAry;


    /// <summary>
    /// Holds the last active state set on the parents, so SetActive is called only when the pop-up
    /// state changes.
    /// </summary>
    private bool m_isEnable = true;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(JSON _JsData)
    {
        if (_JsData != null)
        {
            double last_fill_time = _JsData.ToDouble("last_fill_time");

            if (last_fill_time > 0)
            {
                // For example, a saved value of 1000 and a server value of 1200 shows the dot and
                // saves 1200; the next Init with 1200 hides it.
                if (Local.GetLong(SaveType.MEOW_BOSS_UPDATE_TIME) != last_fill_time)
                {
                    // 產物達上限時首次顯示紅點
                    m_RedDot.SetActive(true);
                }
                else
                {
                    m_RedDot.SetActive(false);
                }

                Local.SetLong(SaveType.MEOW_BOSS_UPDATE_TIME, (long)last_fill_time);
            }
            else
            {
                m_RedDot.SetActive(false);
            }
        }
        else
        {
            m_RedDot.SetActive(false);
            gameObject.SetActive(false);
        }
    }

    void Start()
    {
        StartCoroutine(CheckPopup());
    }

    IEnumerator CheckPopup()
    {
        // The starting state comes from the first parent, so m_RootTfAry needs at least one entry.
        m_isEnable = m_RootTfAry[0].gameObject.activeInHierarchy;
        WaitForSeconds _Wait = new WaitForSeconds(0.25f);
        while (true)
        {
            if (PopUpMessageCtrl.IsNowShowMessage())
            {
                if (m_isEnable)
                {
                    for (int j = 0; j < m_RootTfAry.Length; j++)
                    {
                        m_RootTfAry[j].gameObject.SetActive(false);
                    }
                    m_isEnable = false;
                }
            }
            else
            {
                if (!m_isEnable)
                {
                    for (int j = 0; j < m_RootTfAry.Length; j++)
                    {
                        m_RootTfAry[j].gameObject.SetActive(true);
                    }
                    m_isEnable = true;
                }
            }

            yield return _Wait;
        }
    }

    /// <summary>
    /// 點擊主圖標
    /// </summary>
    public void ClickIcon()
    {
        PopUpMessageCtrl.ShowMessage(PopUpMessageCtrl.SocialPanelMessageType.MEOW_BOSS_MESSAGE_WINDOW, null, true);
        m_RedDot.SetActive(false);
    }
}
