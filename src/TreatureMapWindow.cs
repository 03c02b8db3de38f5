/*
 * Popup that draws a treasure map from the first campaign: a first section, repeated middle
 * sections and an end image, with reward nodes placed five per section. Init reads the campaign
 * and starts the countdown. It then either downloads the three background textures or lays out
 * nodes at once. SetMapsNode reuses pooled middle sections and tells the panel controller how far
 * it may scroll. On destroy the textures are freed and TreatureMapCtrl updates its button; when
 * time runs out, fresh sale data is requested.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class TreatureMapWindow : PopUpMessageBase
{
    #region constant

    /// <summary>
    /// Width of one map section in local units; each middle section sits this far right of the
    /// previous one.
    /// </summary>
    private const int MAPSIZE = 958;
    private const int MAP_END_SIZE = 555;
    private const int MAP_MAX_NODE = 5;
    #endregion

    #region var
    private Texture2D[] m_TextureAry;
    private bool m_isLoading = false;
    private JSON[] m_Products;
    private string m_Map_id = string.Empty;
    private string m_Campaign_id = string.Empty;
    private int m_MapStage_ID;
    private float m_Left_time;
    private bool m_bIsFirstOpen = true;

    [SerializeField]
    private TreatureMap m_FirstMap;
    [SerializeField]
    private TreatureMap[] m_MidMap;
    [SerializeField]
    private UITexture m_EndMap;
    [SerializeField]
    private Transform MapRoot;
    [SerializeField]
    private TreatureMapPanelCtrl m_TreatureMapPanel;
    [SerializeField]
    private string[] m_sTreasureCoinBags;
    [SerializeField]
    private CountDownTimer m_CountDownTimer;
    private List<TreatureMap> m_MidMapPool = new List<TreatureMap>();
    #endregion

    public void Init(JSON[] Data)
    {
        SortPanelDepth();
        ShowBlackScreenBlock(true);
        ShowLoadingScreenBlock(true);
        ShowUIRoot(false);
        // While a download runs, Init only shows the blocking screens and does not read the new
        // data.
        if (m_isLoading)
        {
            return;
        }
        JSON data = Data[0];
        m_Products = data.ToArray<JSON>("product_content");
        string[] url = data.ToArray<string>("bg_pic_url");
        m_MapStage_ID = data.ToInt("stage_id");
        m_Map_id = data.ToString("map_id");
        m_Campaign_id = data.ToString("campaign_id");
        m_Left_time = data.ToFloat("left_time");

        if (m_CountDownTimer != null)
        {
            m_CountDownTimer.SetCountDownTime(m_Left_time, TimeUp);
            m_CountDownTimer.StartCounting();
        }

        // Downloads when no textures are held yet, or when the stage id is 0.
        if (m_TextureAry == null || m_MapStage_ID == 0)
        {
            StartCoroutine(DownloadTexture(url));
        }
        else
        {
            SetMapsNode();
            ShowLoadingScreenBlock(false);
            ShowUIRoot(true);
        }
    }

    private void SetMapsNode() 
    {
        int rewardCount = m_Products.Length;
        int x = rewardCount / MAP_MAX_NODE;
        if (x * MAP_MAX_NODE < rewardCount)
            x++;

        int onNodeIndex = 0;

        m_FirstMap.SetMapStageID(m_MapStage_ID, m_Map_id, m_Campaign_id, rewardCount);
        m_FirstMap.Clear();
        // The first section takes at most five nodes, the same count as MAP_MAX_NODE.
        int firstMapCount = rewardCount > 5 ? 5 : rewardCount;
        for (int i = 0; i < firstMapCount; i++)
        {   
            m_FirstMap.SetNodeData(onNodeIndex ,m_Products[onNodeIndex]);
            onNodeIndex++;
        }


        int midMapCount = 0;
        TreatureMap mid_map = null;
        for (int i = onNodeIndex; i < rewardCount; i++)
        {
            // A new middle section starts whenever the node index is a multiple of five. Example
            // with 12 products: nodes 5–9 go to section 1 at x=958, nodes 10–11 to section 2 at
            // x=1916, and the end image sits at 1916+555=2471.
            if (onNodeIndex % MAP_MAX_NODE == 0)
            {
                if (m_MidMapPool.Count > midMapCount)
                {
                    mid_map = m_MidMapPool[midMapCount];
                }
                else 
                {
                    // Alternates between the first two templates by section parity: odd sections
                    // use template 1, even ones template 0.
                    mid_map = Instantiate(m_MidMap[midMapCount % 2].gameObject, MapRoot).GetComponent<TreatureMap>();
                    m_MidMapPool.Add(mid_map);
                }
                midMapCount++;

                mid_map.SetDepth(midMapCount);
                mid_map.transform.localPosition = new Vector3(MAPSIZE * midMapCount, 0, 0);
                mid_map.transform.localScale = Vector3.one;
                mid_map.SetMapStageID(m_MapStage_ID, m_Map_id, m_Campaign_id, rewardCount);
                mid_map.Clear();

                mid_map.gameObject.SetActive(true);
            }

            mid_map.SetNodeData(onNodeIndex, m_Products[onNodeIndex]);
            onNodeIndex++;
        }
        m_EndMap.transform.localPosition = new Vector3(MAPSIZE * midMapCount + MAP_END_SIZE, 0, 0);
        float endPos = 0;
        // With no middle sections the scroll end stays 0, so the panel cannot move.
        if (mid_map != null)
        {
            endPos = mid_map.transform.localPosition.x;
        }
        m_TreatureMapPanel.SetTreatureMapEndPosition(endPos);

        if (m_bIsFirstOpen) 
        {
            // Only on first open, the panel starts at the section holding the current stage.
            // Example: stage 7 gives 7/5=1, so x=-958.
            int startMapIndex = m_MapStage_ID / MAP_MAX_NODE;
            m_TreatureMapPanel.SetStartPanelPos(new Vector2(-startMapIndex * MAPSIZE, 0));
            m_bIsFirstOpen = false;
        }

    }
    IEnumerator DownloadTexture(string[] textsUrl)
    {
        m_isLoading = true;
        m_TextureAry = new Texture2D[textsUrl.Length];
        for (int i = 0; i < textsUrl.Length; i++)
        {
            // Uses a local copy when a file name is known, otherwise loads the URL directly.
            string _sLocalFileName = DragonCtrl.GetLocalFilename(textsUrl[i]);
            string _sFilePath = string.Empty;

            if (string.IsNullOrEmpty(_sLocalFileName))
            {
                _sFilePath = textsUrl[i];
            }
            else
            {
                _sFilePath = Downloader.GetLocalURL(Downloader.FileType.ADPic, _sLocalFileName);
            }

            WWW _www = new WWW(_sFilePath);

            yield return _www;

            if (BaseFunc.IsJPG(_www))
            {
                Debug.LogError(" CRM MAP TREATURE download error ");
            }

            // A texture needs no error and more than 10 bytes. A single failed image closes the
            // window and stops loading.
            if (string.IsNullOrEmpty(_www.error) && _www.size > 10)
            {
                m_TextureAry[i] = _www.texture;
            }
            else
            {
                Close();
                m_isLoading = false;
                yield break;
            }
        }
        // Texture 0 is the first section, texture 1 every middle template, and texture 2 the end
        // image.
        m_FirstMap.m_BGTexture.mainTexture = m_TextureAry[0];
        for (int i = 0; i < m_MidMap.Length; i++)
        {
            m_MidMap[i].m_BGTexture.mainTexture = m_TextureAry[1];
        }

        m_EndMap.mainTexture = m_TextureAry[2];
        m_isLoading = false;
        SetMapsNode();

        ShowLoadingScreenBlock(false);
        ShowUIRoot(true);
    } 

    public void ShowLoadingScreenBlock(bool isShow = true) 
    {
        base.ShowLoadingScreenBlock(isShow);
    }

    public void Close()
    {
        base.ShowLoadingScreenBlock(false);
        // Hides the loading block before closing through the same path as the X button.
        ClickXButton(null);
    }

    public void OnDestroy()
    {
        for (int i = 0; i < m_TextureAry.Length; i++)
        {
            Destroy(m_TextureAry[i]);
        }

        // Lets the controller either refetch or show its entry button again.
        if (TreatureMapCtrl.Instance != null)
        {
            TreatureMapCtrl.Instance.CheckBtnActive();
        }
    }

    private void TimeUp() 
    {
        ShowBlackScreenBlock(true);
        ShowLoadingScreenBlock(true);
        // The blocks stay up until the controller's reply reopens or closes the map.
        TreatureMapCtrl.Instance.SendTreasureCmd();
    }
}
