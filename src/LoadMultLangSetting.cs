/*
 * Feeds per-language text and picture assets into MultLang once the Android layer reports that its
 * initialization has finished. Awake, Start and Update each poll
 * AndroidStub.IsAndroidInitFinished. The first of them to see it true sets m_bHasInit and calls
 * LoadTextData, so these hooks load the data at most once, even if readiness arrives several
 * frames late. LoadTextData picks the asset whose array index equals MultLang.NowLangType and
 * falls back to index 0 when that index is past the end of the array.
 */
using UnityEngine;

public class LoadMultLangSetting : MonoBehaviour 
{
    public MultLangSet m_MultLangSet = MultLangSet.Default;
    public TextAsset[] m_txtData = null;
    public TextAsset[] m_picData = null;

    /// <summary>
    /// 是否已經初始化完成
    /// </summary>
    private bool m_bHasInit = false;
    private bool m_bIsSupportReady = false;

    /// <summary>
    /// 除了載入，重組後也需檢查是否已初始化
    /// </summary>
    /// <returns></returns>
    public bool IsInit()
    {
        return m_bHasInit;
    }

    void Awake()
    {
        m_bIsSupportReady = AndroidStub.IsAndroidInitFinished;
        if (!m_bHasInit && m_bIsSupportReady)
        {
            m_bHasInit = true;

            LoadTextData();
        }
    }

    // Use this for initialization
    void Start ()
    {
        m_bIsSupportReady = AndroidStub.IsAndroidInitFinished;
        if (!m_bHasInit && m_bIsSupportReady)
        {
            m_bHasInit = true;

            LoadTextData();
        }
    }

    void Update()
    {
        // Polling every frame covers Android init finishing after Awake and Start have already
        // run; once m_bHasInit is set, later frames do nothing.
        m_bIsSupportReady = AndroidStub.IsAndroidInitFinished;
        if (!m_bHasInit && m_bIsSupportReady)
        {
            m_bHasInit = true;

            LoadTextData();
        }
    }

    /// <summary>
    /// 這是給輪具自行載入語系資料掛進去的
    /// </summary>
    public void LoadTextData()
    {
        // 校正輸入範圍
        if (-1 < (int)m_MultLangSet && (int)m_MultLangSet < 2)
        {
            // 如果是輪具自行填寫語系資料的話，確保顯示用語系為全域語系
            int langType = (int)MultLang.NowLangType;

            // 要求 MultLang 做事的狀態，指定讀取語系
            MultLang.OnLoadLangType = (MultLang.LangType)langType;

            // 設定文字語系檔
            if (m_txtData != null)
            {
                // An out-of-range language index falls back to entry 0, e.g. NowLangType 2 with a
                // two-entry array loads m_txtData[0].
                if (langType >= m_txtData.Length)
                    langType = 0;

                // The length check still matters after the fallback, because an empty array makes
                // index 0 itself out of range.
                if (langType < m_txtData.Length && m_txtData[langType] != null)
                {
                    MultLang.SetTextData(m_MultLangSet, m_txtData[langType], MultLang.WidgetType.Label); // 全域文字語系
                }
            }

            // 設定圖圖語系檔
            if (m_picData != null)
            {
                // langType may already have been reset to 0 by the text fallback above, in which
                // case picture entry 0 is used even if m_picData is long enough.
                if (langType >= m_picData.Length)
                    langType = 0;

                if (langType < m_picData.Length && m_picData[langType] != null)
                {
                    MultLang.SetTextData(m_MultLangSet, m_picData[langType], MultLang.WidgetType.Picture);
                }
            }
        }
    }
}
