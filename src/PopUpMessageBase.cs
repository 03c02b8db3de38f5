/*
 * Shared helpers for pop-up windows. They show a darkening block behind the window and a loading
 * block in front of it, each scaled for landscape or portrait. They also set panel depths so the
 * black block sits just under the sorted panels and the loading block just over them. The X and
 * cancel buttons both close through one path, which passes the window's object to
 * PopUpMessageCtrl.DestroyPopUpMessageMult and plays the close sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopUpMessageBase : MonoBehaviour {

    public GameObject m_UIRoot;
    public GameObject m_BlackScreenBlock;
    public GameObject m_LoadingScreenBlock;

    /// <summary>
    /// Panels in draw order; element 0 is the anchor that the others are stacked on.
    /// </summary>
    public List<UIPanel> m_UIPanelSortList;

    public PopUpMessageBase() {
    }

    public virtual void Root(JSON _JSON) {
    }

    protected void ShowUIRoot(bool _isShow) {
        if (m_UIRoot != null && m_UIRoot.activeInHierarchy != _isShow) {
            m_UIRoot.SetActive(_isShow);
        }
    }

    /// <summary>
    /// In portrait, a BoxCollider on the block, if there is one, is also resized to 1920 by 1080;
    /// landscape leaves the collider as it is. Close buttons are resized afterwards even when there
    /// is no block.
    /// </summary>
    protected void ShowBlackScreenBlock(bool _isShow = true) {
        if (m_BlackScreenBlock != null) {
            if (ScreenCtrl.Instance.IsScreenLandscape) {
                m_BlackScreenBlock.transform.localScale = new Vector3(2.5f, 2.5f, 1);
            }
            else {
                m_BlackScreenBlock.transform.localScale = new Vector3(3f, 3.5f, 1);
                BoxCollider boxColider = m_BlackScreenBlock.GetComponent<BoxCollider>();
                if (boxColider != null) {
                    boxColider.size = new Vector3(1920f, 1080f, 1);
                }
            }
            m_BlackScreenBlock.SetActive(_isShow);
        }

        ResizeCloseBtn();
    }

    /// <summary>
    /// In portrait only, doubles the scale of every child UIButton named BUTTON_X or X in any
    /// letter case, inactive ones included.
    /// </summary>
    private void ResizeCloseBtn()
    {
        if (ScreenCtrl.Instance.IsScreenPortrait)
        {
            UIButton[] achild = this.gameObject.GetComponentsInChildren<UIButton>(true);
            if (achild != null)
            {
                for (int i = 0; i < achild.Length; i++)
                {
                    if (achild[i].name.ToUpper() == "BUTTON_X" || achild[i].name.ToUpper() == "X")
                    {
                        achild[i].transform.localScale = new Vector3(2, 2, 1);
                    }
                }
            }
        }
    }

    protected void ShowLoadingScreenBlock(bool _isShow) {
        if (m_LoadingScreenBlock != null) {
            // Only child sprites named black are rescaled, to 3 in portrait and 2.5 in landscape.
            // The default search does not find sprites under inactive objects.
            UISprite[] achild = m_LoadingScreenBlock.GetComponentsInChildren<UISprite>();
            if (achild != null) {
                for (int i = 0; i < achild.Length; i++) {
                    if (achild[i].spriteName == "black") {
                        if (!ScreenCtrl.Instance.IsScreenLandscape) {
                            achild[i].transform.localScale = new Vector3(3, 3);
                        } else {
                            achild[i].transform.localScale = new Vector3(2.5f, 2.5f);
                        }
                    }
                }
            }
            if (m_LoadingScreenBlock.activeInHierarchy != _isShow) {
                m_LoadingScreenBlock.SetActive(_isShow);
            }
        }
    }

    /// <summary>
    /// Example: if panel 0 has depth 10 and there are three panels, panels 1 and 2 become 11 and
    /// 12, the black block 9 and the loading block 13 (the last panel plus one). Panel 0 keeps its
    /// depth.
    /// </summary>
    protected void SortPanelDepth() {
        if (m_UIPanelSortList.Count != 0 && m_UIPanelSortList != null && m_UIPanelSortList[0] != null) {
            int baseDepth = m_UIPanelSortList[0].depth;

            for (int i = 1 ; i < m_UIPanelSortList.Count ; i++) {
                if (m_UIPanelSortList[i] != null) {
                    m_UIPanelSortList[i].depth = baseDepth + i;
                }
            }
        }

        if (m_BlackScreenBlock != null && m_BlackScreenBlock.GetComponent<UIPanel>() && m_UIPanelSortList.Count != 0 && m_UIPanelSortList[0] != null) {
            m_BlackScreenBlock.GetComponent<UIPanel>().depth = m_UIPanelSortList[0].depth - 1;
        }

        if (m_LoadingScreenBlock != null && m_LoadingScreenBlock.GetComponent<UIPanel>() && m_UIPanelSortList.Count != 0 && m_UIPanelSortList[m_UIPanelSortList.Count -1] != null) {
            m_LoadingScreenBlock.GetComponent<UIPanel>().depth = m_UIPanelSortList[m_UIPanelSortList.Count -1].depth + 1;
        }
    }

    public void SetLoadingScreenBlockDepth(int _iDepth) {
        if (m_LoadingScreenBlock != null && m_LoadingScreenBlock.GetComponent<UIPanel>() != null) {
            m_LoadingScreenBlock.GetComponent<UIPanel>().depth = _iDepth;
        }
    }

    /// <summary>
    /// Anchored on _iBaseDepth instead of panel 0's depth, and panel 0 is not moved. Example: base
    /// 20 with three panels gives 21 and 22, black block 19 and loading block 23 (base plus count).
    /// </summary>
    public void SortPanelDepth(int _iBaseDepth) {
        if (m_UIPanelSortList.Count != 0 && m_UIPanelSortList != null && m_UIPanelSortList[0] != null) {
            int baseDepth = _iBaseDepth;

            for (int i = 1 ; i < m_UIPanelSortList.Count ; i++) {
                if (m_UIPanelSortList[i] != null) {
                    m_UIPanelSortList[i].depth = baseDepth + i;
                }
            }
        }

        if (m_BlackScreenBlock != null && m_BlackScreenBlock.GetComponent<UIPanel>()) {
            m_BlackScreenBlock.GetComponent<UIPanel>().depth = _iBaseDepth - 1;
        }

        if (m_LoadingScreenBlock != null && m_LoadingScreenBlock.GetComponent<UIPanel>()) {
            m_LoadingScreenBlock.GetComponent<UIPanel>().depth = _iBaseDepth + m_UIPanelSortList.Count;
        }
    }

    protected void StartSound() {
        PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.WINDOW_OPEN);
    }

    public virtual void ClickXButton(JSON js = null) {
        CloseMessage(js);
    }

    public void ClickCancelButton(JSON js = null) {
        CloseMessage(js);
    }

    /// <summary>
    /// An exception from the destroy call is logged instead of thrown, so the close sound still
    /// plays. The sound is skipped when there is no CommSound instance.
    /// </summary>
    private void CloseMessage(JSON js = null) {
        try {
            PopUpMessageCtrl.DestroyPopUpMessageMult(gameObject);
        } catch (System.Exception e) {
            Debug.LogError(e.ToString());
        }
        if (PrefabSingleton<CommSound>.Instance != null) {
            PrefabSingleton<CommSound>.Instance.PlaySound(CommSound.SOUND_ID.WINDOW_CLOSE);
        }
    }
}

/// <summary>
/// Keeps the JSON passed to SetData in m_JSONData, which subclasses can also read through the ebg
/// property.
/// </summary>
public class PopUpMessageBaseData : PopUpMessageBase {

    protected JSON m_JSONData;
    protected JSON ebg { get { return m_JSONData; } set { m_JSONData = value; } }

    public PopUpMessageBaseData() : base() {
    }

    public virtual void SetData(JSON jsonData) {
        m_JSONData = jsonData;
    }
}
