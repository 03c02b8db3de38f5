/*
 * Fills the bet labels on an info page with values from the bet UI, the first time that page is
 * shown while this object is active.
 */
using UnityEngine;

namespace QUAVATO
{
public class G54_InfoBetValue : MonoBehaviour
{
    #region Serialize Param
    [SerializeField]
    private GameInfoPage m_InfoPage;
    [SerializeField]
    private GameObject m_BetRoot;
    [SerializeField]
    private G54_BetUI m_BetUICtrl;
    #endregion Serialize Param

    #region Private Param
    private UILabel[] m_LabelAry = null;
    private int m_LabelAryLength = 0;

    private Coroutine m_WaitForCounterInit = null;

    private double[] m_BetValueAry = null;
    #endregion Private Param

    #region Private Field
    private readonly WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();
    #endregion Private Field

    #region Mono method
    private void Awake()
    {
        // Inactive labels are included too, and this order is the order in which Show assigns
        // values.
        m_LabelAry = m_BetRoot.GetComponentsInChildren<UILabel>(true);
        m_LabelAryLength = m_LabelAry.Length;

        if (m_InfoPage != null)
        {
            m_InfoPage.Event_ShowPage += OnShowPage;
        }
    }

    private void OnDestroy()
    {
        if (m_InfoPage != null)
        {
            m_InfoPage.Event_ShowPage -= OnShowPage;
        }
    }
    #endregion Mono method

    #region Public method
    public void Show(double[] ValueAry)
    {
        for (int i = 0; i < m_LabelAryLength; ++i)
        {
            // ValueAry needs at least one entry per label; each value is multiplied by 88 and
            // formatted with grouping and no decimals, so 12.5 * 88 = 1100 gives "1,100" in an
            // en-US culture.
            m_LabelAry[i].text = (ValueAry[i] * 88).ToString("N0");
        }
    }
    #endregion Public method

    #region Callback method
    private void OnShowPage()
    {
        // A coroutine cannot start on an inactive object; returning keeps the subscription, so a
        // later show tries again.
        if (!this.gameObject.activeInHierarchy)
            return;

        if (m_BetValueAry == null)
        {
            // The bet values are fetched once and reused on later calls.
            m_BetValueAry = m_BetUICtrl.GetBetValueAry();
        }
        m_WaitForCounterInit = StartCoroutine(WaitForCounterInit());
    }
    #endregion

    #region Coroutine method
    private System.Collections.IEnumerator WaitForCounterInit()
    {
        yield return m_WaitForEndOfFrame;

        Show(m_BetValueAry);

        if (m_InfoPage != null)
        {
            // Unsubscribing here means the labels are filled only once per instance.
            m_InfoPage.Event_ShowPage -= OnShowPage;
        }
    }
    #endregion
}
}
