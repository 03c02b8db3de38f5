/// <summary>
/// auto-spin 的設定
/// </summary>
public class AutoSpinInfo
{
    public int m_iCountType; //count type決定次數
    /// <summary> 拉霸機轉到的sub_type </summary>
    public int m_iLV; //選到LV決定轉到幾古
    public bool m_bEnable;


    /// <summary>
    /// Copies the arguments unchanged and makes no range checks.
    /// </summary>
    public AutoSpinInfo(int iCountType, int iLV, bool bEnable)
    {
        m_iCountType = iCountType;
        m_iLV = iLV;
        m_bEnable = bEnable;
    }

    public override string ToString()
    {
        // For new AutoSpinInfo(2, 5, true) this gives "[AutoSpinInfo: m_iCountType: 2, m_iLV: 5,
        // m_bEnable: True]".
        return string.Format("[AutoSpinInfo: m_iCountType: {0}, m_iLV: {1}, m_bEnable: {2}]",
            m_iCountType, m_iLV, m_bEnable);
    }
}
