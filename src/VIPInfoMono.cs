/*
 * Displays a VIP level and its reward rates on assigned NGUI widgets. InitUI takes a VIPInfo,
 * passes its level to ChangeVIPLv and writes each rate as a multiplier. ChangeVIPLv swaps the
 * symbol sprite, sets localized level text through GetVipLabel and toggles the effect object.
 * Every widget reference is optional and is skipped when unassigned.
 */
using UnityEngine;

public class VIPInfoMono : MonoBehaviour
{
	public NGUISpriteChange m_SymbolSp;
	public float m_fSymbolHigherWithStar;
	public float m_fSymbolWidthMax;
	public float m_fSymbolHeightMax;
	public UILabel m_VPLabel;
	public UILabel m_BuyCoinRateLabel;
	public UILabel m_VPRateLabel;
	public UILabel m_SharePostRateLabel;
	public UILabel m_DailyRateLabel;
	public UILabel m_VIPLabel;
	public MultLangBehaviour m_VipMultLabel;
	public GameObject m_Effect;

	private Vector3 m_SymbolPos = Vector3.zero;

	private void Awake()
	{
		if (m_SymbolSp != null && m_SymbolPos == m_SymbolPos)
		{
			m_SymbolPos = m_SymbolSp.gameObject.transform.localPosition;
		}
	}

	public void ChangeVIPLv(int iLv)
	{
		// Sprites are zero-based, so level 3 picks sprite 2; levels outside 1 to the sprite count
		// keep the current sprite.
		if (m_SymbolSp != null && iLv > 0 && iLv <= m_SymbolSp.SpriteTotalNum)
		{
			m_SymbolSp.ChangeSprite(iLv - 1);
		}

		if (m_VIPLabel != null)
		{
			MultLang.SetLabel(m_VIPLabel, MultLangSet.Comm, GetVipLabel(iLv));
		}

		if (m_VipMultLabel != null)
		{
			// Fills the "vip" slot with the localized level name; ChangeVipLabel can later
			// overwrite the same slot with raw text.
			m_VipMultLabel.SetLabelString("vip", MultLang.GetText(MultLangSet.Comm, GetVipLabel(iLv)));
		}

		if (m_Effect != null)
		{
			// The effect is shown only at Diamond and hidden for every other level.
			m_Effect.SetActive(iLv == (int)VIPLv.Diamond);
		}
	}
	public void ChangeVipLabel(string strContent)
	{
		if (m_VipMultLabel != null)
		{
			m_VipMultLabel.SetLabelString("vip", strContent);
		}
	}

	public void InitUI(VIPInfo vVipInfo)
	{
		if (vVipInfo == null)
		{
			Debug.LogError("VIPInfoMono vVipInfo == null");
			return;
		}

		////修改VIP等級
		ChangeVIPLv(vVipInfo.m_iVIPLv);

		////修改螃蟹兑换比例
		float fBuyCoinRate = vVipInfo.m_fBuyCoinRate;

		////修改VP兑换比例
		float fVPRate = vVipInfo.m_fVPRate;

		////修改圖片分享獎勵比例
		float fSharePostRate = vVipInfo.m_fSharePostRate;

		////修改每日在線獎勵比例
		float fDailyRate = vVipInfo.m_fDailyRate;


		if (m_BuyCoinRateLabel != null)
		{
			// Uses default float formatting, so a rate of 1.5 shows as x1.5.
			m_BuyCoinRateLabel.text = "x" + fBuyCoinRate;
		}

		if (m_VPRateLabel != null)
		{
			m_VPRateLabel.text = "x" + fVPRate;
		}

		if (m_SharePostRateLabel != null)
		{
			m_SharePostRateLabel.text = "x" + fSharePostRate;
		}

		if (m_DailyRateLabel != null)
		{
			m_DailyRateLabel.text = "x" + fDailyRate;
		}
	}


    public static Txt GetVipLabel(VIPLv _VipLv)
    {
        // Casts the enum and uses the integer overload.
        return GetVipLabel((int)_VipLv );
    }
     /// <summary>
     /// VIP lv str
     /// </summary>
     /// <param name="_iVipLv">VIPLv 1,2,3,4,5,6</param>
     /// <returns></returns>
    public static Txt GetVipLabel(int _iVipLv)
    {
        // Any value that matches none of the six cases falls back to the level 1 text.
        Txt eTxt = Txt.VIP_LEVEL_1;
        switch (_iVipLv)
        {
            case (int)VIPLv.Bronze: eTxt = Txt.VIP_LEVEL_1;     break;
            case (int)VIPLv.Silver: eTxt = Txt.VIP_LEVEL_2;      break;
            case (int)VIPLv.Gold: eTxt = Txt.VIP_LEVEL_3;      break;
            case (int)VIPLv.Ruby: eTxt = Txt.VIP_LEVEL_4;      break;
            case (int)VIPLv.Emerald: eTxt = Txt.VIP_LEVEL_5;      break;
            case (int)VIPLv.Diamond: eTxt = Txt.VIP_LEVEL_6;      break;
            default: break;
        }
        return eTxt;
    }
}
