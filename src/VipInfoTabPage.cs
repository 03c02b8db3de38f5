/*
 * Fills the VIP tab. On Start it subscribes to VipMessageCtrl's event, sends the VIP request and
 * blocks the window with a loading screen. Once VipMessageCtrl has parsed the reply and raised the
 * event, InitData fills one row per tier, the current and next tier boxes, the point bar and the
 * points-needed label, then lifts the block. OnDestroy removes the handler.
 */
using UnityEngine;
using System.Collections.Generic;

public class VipInfoTabPage : MonoBehaviour 
{
    public VIPInfoMono m_NowVipMono;
    public VIPInfoMono m_NextVipMono;
    public ScrollBarManager m_ScrollBar;
    public UILabel m_VipPointLabel;
    public UILabel m_NeedVipPoint;
    public Transform m_NowVIPBg;
    public VipAllInfoMessageWindow m_VipAllInfoMessageWindow;
    public List<VipInfoLabel> m_VipInfo = new List<VipInfoLabel>();
    private VipMessageCtrl m_Ctrl = VipMessageCtrl.Instance;

    void Start()
    {
        VipMessageCtrl.s_GetVipInfoCallback += this.GetVipInfoCallback;
        m_Ctrl.SendGetVipInfo();
        m_VipAllInfoMessageWindow.ShowLoadingScreenBlock(true);
    }

    void OnDestroy()
    {
        VipMessageCtrl.s_GetVipInfoCallback -= this.GetVipInfoCallback;
    }

    public void GetVipInfoCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        InitData(cmdData);
    }

    void InitData(JSON _Data)
    {
        UserData user = UserData.Instance;
        // Reads the list VipMessageCtrl rebuilt for this reply. Rows line up with entries by
        // index, and rows for null entries are left as they were.
        List<JSON> L = m_Ctrl.VipInfoJSList;
        for (int i = 0; i < L.Count; ++i)
        {
            if (null != L[i])
            {
                JSON json = L[i];
                m_VipInfo[i].InitUI(json);
            }
        }

        m_NowVipMono.InitUI(user.m_VIPInfo);
        // The next-tier box gets a fresh VIPInfo carrying only the next level.
        VIPInfo s_vipInfo = new VIPInfo();
        s_vipInfo.m_iVIPLv = user.m_VIPInfo.m_iVIPNextLv;
        m_NextVipMono.InitUI(s_vipInfo);

        // At the tier one past the list length the index is the last row, Count-1; every other
        // tier uses the zero-based row level-1.
        int fixlv = user.m_iVIPLv == (m_Ctrl.VipInfoJSList.Count + 1) ? m_Ctrl.VipInfoJSList.Count - 1 : user.m_iVIPLv - 1;
        double dMin, dValue, dMax;
        // Tier 6 shows a full bar (10 of 10) and zero points needed. Other tiers span the bar from
        // this tier's threshold to the next. Example: need 1,000, next 5,000, points 2,500. This
        // gives a value of 1,500 of 4,000, the label "2,500 / 5,000" and 2,500 more needed.
        if (user.m_iVIPLv == 6)
        {
            dMin = 0;
            dValue = 10;
            dMax = 10;
            m_VipPointLabel.text = user.m_iVPNum.ToString("N0") + " / " + m_Ctrl.VipInfoJSList[fixlv].ToInt("need_vip_point").ToString("N0");
            m_NeedVipPoint.text = string.Format(MultLang.GetText(Txt.NEED_MORE_VP), "0");
        }
        else 
        {
            dMin = 0;
            dValue = user.m_iVPNum - m_Ctrl.VipInfoJSList[fixlv].ToInt("need_vip_point");
            dMax = m_Ctrl.VipInfoJSList[fixlv].ToInt("next_vip_point") - m_Ctrl.VipInfoJSList[fixlv].ToInt("need_vip_point");
            m_VipPointLabel.text = user.m_iVPNum.ToString("N0") + " / " + m_Ctrl.VipInfoJSList[fixlv].ToInt("next_vip_point").ToString("N0");
            int n_needvp = m_Ctrl.VipInfoJSList[fixlv].ToInt("next_vip_point") - user.m_iVPNum;
            m_NeedVipPoint.text = string.Format(MultLang.GetText(Txt.NEED_MORE_VP), n_needvp.ToString("N0"));
        }

        m_ScrollBar.SetFillAmount(dMin, 0, dValue, dMax);

        SetNowVIPbg();
        m_VipAllInfoMessageWindow.ShowLoadingScreenBlock(false);
    }

    void SetNowVIPbg()
    {
        // Levels 1 to 6 move the highlight under that tier's row, at index level minus one, and
        // level 6 also swaps the sprite. Any other level hides the highlight.
        if (UserData.Instance.m_iVIPLv > 0 && UserData.Instance.m_iVIPLv < 7)
        {
            m_NowVIPBg.parent = m_VipInfo[UserData.Instance.m_iVIPLv - 1].transform;
            m_NowVIPBg.localPosition = new Vector3(-1, 3, 0);
            if (UserData.Instance.m_iVIPLv == 6)
            {
                m_NowVIPBg.gameObject.GetComponent<UISprite>().spriteName = "UIVIP_select_bg-1";
            }
        }
        else
        {
            m_NowVIPBg.gameObject.SetActive(false);
        }
    }
}
