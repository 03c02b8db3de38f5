/*
 * A popup shows a VIP limit taken from its setup JSON on every VIP symbol sprite. The upgrade
 * button opens the top bar's coin panel on its gem page and then closes the popup.
 */
using UnityEngine;

public class GiftBoxAskVipUpgradeWindow : PopUpMessageBase 
{
	public NGUISpriteChange[] m_VipSymbolSpriteChangeAry;

	// Use this for initialization
	void Start () 
	{
		SortPanelDepth();
		StartSound();
	}
	
	public override void Root(JSON _JSON)
	{
		// The sprite index is one below vip_limit, so a vip_limit of 3 selects sprite 2.
		int iVipLimit = _JSON.ToInt("vip_limit") - 1;
		ChangeVipSymbol(iVipLimit);
		base.Root(_JSON);
	}	

	void ChangeVipSymbol(int _iVipLimit)
	{
		for(int i = 0; i < m_VipSymbolSpriteChangeAry.Length; i++)
		{
			m_VipSymbolSpriteChangeAry[i].ChangeSprite(_iVipLimit);
		}
	}
	
	public void ClickUpgradeBtn()
	{
		if(TopBarMainRoot.MonoRef != null)
		{
			TopBarMainRoot.MonoRef.ClickCoinButton(false ,"gem");
		}
		base.ClickXButton();
	}
	
	public void ClickComfirmBtn()
	{
		base.ClickXButton();
	}
	
}
