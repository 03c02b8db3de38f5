using UnityEngine;

/// <summary>
/// 圖片相關資料
/// </summary>
public class AchievementPicData
{
    /// <summary>
    /// 檔名
    /// </summary>
    public Texture m_PicTexture;

    /// <summary>
    /// 圖片路徑
    /// </summary>
    public string m_sPicUrl = string.Empty;

    /// <summary>
    /// 檔名
    /// </summary>
    public string m_sPicName = string.Empty;

    /// <summary>
    /// 圖片文字?
    /// </summary>
    public string m_sText = string.Empty;

    /// <summary>
    /// 序數?
    /// </summary>
    public int m_iFrame = 0;

    /// <summary>
    /// 是否顯示新手勳章
    /// </summary>
    public bool m_isHR = false;

    /// <summary>
    /// 序數?
    /// </summary>
    public int m_iHRFrame = 0;
}

/// <summary>
/// 選單按鈕資料
/// </summary>
public class AchievementMenuBtnData
{
    /// <summary>
    /// 按鈕文字
    /// </summary>
    public string m_sTitle = string.Empty;

    /// <summary>
    /// 請求命令 工具 文字
    /// the command on the server side
    /// </summary>
    public string m_sCmd = string.Empty;

    /// <summary>
    /// 文字標在哪一個 種類上面 當樹枝角色 (父層語法字)
    /// </summary>
    public string m_sParent = string.Empty;
}

/// <summary>
/// 成就概略資訊
/// </summary>
public class AchievementSummeryBarData
{
    /// <summary>
    /// 按鈕文字
    /// </summary>
    public string m_sTitle = string.Empty;

    /// <summary>
    /// 進度最大值
    /// </summary>
    public double m_dMax = -1;

    /// <summary>
    /// 現在進度
    /// </summary>
    public double m_dCurrent = -1;
}

/// <summary>
/// 成就最新 Icon 資訊
/// </summary>
public class AchievementLatestIconData
{
    /// <summary>
    /// 圖片相關資料
    /// </summary>
    public AchievementPicData m_PicData = new AchievementPicData();

    /// <summary>
    /// 內容
    /// </summary>
    public string m_sContent = string.Empty;
}

/// <summary>
/// 成就細項資訊
/// </summary>
public class AchievementDetailData
{
    public bool m_isCanCollect = false;

    /// <summary>
    /// ID
    /// </summary>
    public string m_sID = string.Empty;

    /// <summary>
    /// ID
    /// </summary>
    public string m_sCategoryID = string.Empty;

    /// <summary>
    /// ID
    /// </summary>
    public string m_sLevelID = string.Empty;

    /// <summary>
    /// 圖片相關資料
    /// </summary>
    public AchievementPicData m_PicData = new AchievementPicData();

    /// <summary>
    /// 標題文字
    /// </summary>
    public string m_sTitle = string.Empty;

    /// <summary>
    /// 說明文字
    /// </summary>
    public string m_sContent = string.Empty;

    /// <summary>
    /// 分數
    /// </summary>
    public int m_iPoint = -1;

    /// <summary>
    /// 獎勵
    /// </summary>
    public int m_iReward = -1;

    /// <summary>
    /// 進度最大值
    /// </summary>
    public double m_dMax = -1;

    /// <summary>
    /// 現在進度
    /// </summary>
    public double m_dCurrent = -1;

    /// <summary>
    /// 日期
    /// </summary>
    public double m_dDate = -1;
}
