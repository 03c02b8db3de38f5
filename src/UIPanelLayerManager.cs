/*****************************************************
* 描    述: 底層 UIPanelLayerManager，用以控管一個Root底下所有Panel繪圖層級
******************************************************/
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps, for every UIPanel under this object, its current depth and a planned depth counted up
/// from m_iInitLayer; SetInitLayer only plans new depths, and Apply writes the plan to the panels.
/// </summary>
public class UIPanelLayerManager : MonoBehaviour {

    #region CLASS DECLARTION
    /// <summary>
    /// 層級資訊單位
    /// </summary>
    [Serializable]
    public class LayerData
    {
        /// <summary>
        /// 參考用 UIPanel
        /// </summary>
        public UIPanel m_UIPanel;

        /// <summary>
        /// 一開場時的繪圖層級
        /// </summary>
        public int m_iCurrentLayerOrder;

        /// <summary>
        /// 設定後的繪圖層級
        /// </summary>
        public int m_iAfterLayerOrder;

        /// <summary>
        /// 與前層的預設間差
        /// </summary>
        public int m_iSpacingBeforeLayer;

        /// <summary>
        /// 初始設定
        /// </summary>
        /// <param name="_uiPanel"></param>
        /// <param name="_currentLayerOrder"></param>
        /// <param name="_afterLayerOrder"></param>
        public LayerData(UIPanel _uiPanel, int _currentLayerOrder, int _afterLayerOrder)
        {
            m_UIPanel = _uiPanel;
            m_iCurrentLayerOrder = _currentLayerOrder;
            m_iAfterLayerOrder = _afterLayerOrder;
            m_iSpacingBeforeLayer = 1;
        }
    }
    #endregion

	#region PUBLIC VAR
    /// <summary>
    /// 層級起始值
    /// </summary>
    [HideInInspector]
    public int m_iInitLayer = 0;

    /// <summary>
    /// 所有 Panel 層級資訊清單
    /// </summary>
    [HideInInspector]
    public List<LayerData> m_LayerDataList = new List<LayerData>();
	#endregion

    /// <summary>
    /// 取得所有 UIPanel
    /// </summary>
	public void FindAllUIPanelFromHierarchy()
    {
        m_LayerDataList.Clear();

        // Inactive panels are included, and the order this call returns decides each panel's
        // planned depth.
        UIPanel[] uiPanelAry = GetComponentsInChildren<UIPanel>(true);

        // At least one UIPanel must exist on or under this object, because element 0's depth seeds
        // m_iInitLayer.
        m_iInitLayer = uiPanelAry[0].depth;

        for (int i = 0; i < uiPanelAry.Length; i++)
        {
            // Planned depths are consecutive from the first panel's depth, e.g. panels at depths
            // 5, 12 and 3 are planned as 5, 6 and 7.
            LayerData layerData = new LayerData(uiPanelAry[i], uiPanelAry[i].depth, m_iInitLayer + i);
            m_LayerDataList.Add(layerData);
        }
    }

    /// <summary>
    /// 設定起始繪圖層級
    /// </summary>
    /// <param name="_initLayer">傳入值</param>
    public void SetInitLayer(int _initLayer)
    {
        m_iInitLayer = _initLayer;

        for (int i = 0; i < m_LayerDataList.Count; i++)
        {
            // Only the plan changes here; each panel is reset to its recorded current depth, so
            // nothing shifts on screen until Apply.
            m_LayerDataList[i].m_iAfterLayerOrder = m_iInitLayer + i;

            m_LayerDataList[i].m_UIPanel.depth = m_LayerDataList[i].m_iCurrentLayerOrder;
        }
    }

    /// <summary>
    /// 套用層級指定
    /// </summary>
    public void Apply()
    {
        for (int i = 0; i < m_LayerDataList.Count; i++)
        {
            // After Apply the current and planned depths match, so a later SetInitLayer resets
            // panels to these applied values, e.g. SetInitLayer(20) then plans 20, 21 and 22.
            m_LayerDataList[i].m_iCurrentLayerOrder = m_LayerDataList[i].m_iAfterLayerOrder;

            m_LayerDataList[i].m_UIPanel.depth = m_LayerDataList[i].m_iCurrentLayerOrder;
        }
    }
}
