/*
 * Fills the pass card announcement popup's coin, VP, VIP icon and tip labels from the pass card
 * status read when the window is constructed, then plays an open sound. When the window is
 * disabled, it parses the product JSON cached in Start. From that result it opens either a VIP
 * upgrade popup or the collect pass card popup.
 */
using UnityEngine;
using System;
using System.Globalization;

public class PassCardAnnouncementWindow : PopUpMessageBase
{
	public UILabel 								m_CoinUILabel;
	public UILabel 								m_VPUIlabel;
	public UILabel 								m_UpPayTipUILabel;
	public UILabel 								m_DownPayTipUILabel;
	public NGUISpriteChange						m_VipIcon;
	public AudioCtrlManager 					_AudioCtrlManager;

	private JSON 								_ProductDataJSon;
	private PassCardCtrl.PassCardStatus 		m_PassCardStatus = PassCardCtrl.Instance.m_PassCardStatus;

	void Start()
	{
		_ProductDataJSon = PassCardCtrl.Instance._DataJSon;

		SortPanelDepth ();
		InitUI ();
	}

	public void InitUI()
	{
		if (m_PassCardStatus == null) {
			return;
		}

		// The sprite index is the VIP level minus one, so level 3 selects sprite 2.
		m_VipIcon.ChangeSprite (m_PassCardStatus.m_iVIPLv - 1);


		MultLang.SetLabel (m_CoinUILabel, m_PassCardStatus.m_iCoin.ToString ("N0"));
		MultLang.SetLabel (m_VPUIlabel, m_PassCardStatus.m_iVP.ToString ());

		string sPayTipText = MultLang.GetText (Txt.PASS_CARD_PAY_TIP_COLLECT) + "." + 
			MultLang.GetText (Txt.PASS_CARD_PAY_TIP_MISS_COLLECT);
		MultLang.SetLabel (m_UpPayTipUILabel, sPayTipText);

		// The expire time is read as seconds since the Unix epoch, so 86400 gives 2 January 1970.
		DateTime timeStamp = new DateTime(1970, 1, 1).AddSeconds((long)m_PassCardStatus.m_iExpireTime);

		// The month abbreviation comes from the current UI culture rather than the game's language
		// setting.
		string sMonthName = CultureInfo.CurrentUICulture.DateTimeFormat.GetAbbreviatedMonthName (timeStamp.Month);
		string sDate = string.Format("{0} {1},{2}",  sMonthName, timeStamp.Day, timeStamp.Year);
		string sDownText = string.Format(MultLang.GetText (Txt.PASS_CARD_ANNOUNCEMENT_RENEW_DATE), sDate);
		MultLang.SetLabel (m_DownPayTipUILabel, sDownText);

		if (LanguageCtrl.Instance._LanguageType == LanguageCtrl.LanguageType.TH)
			m_DownPayTipUILabel.spacingX = 2;

		_AudioCtrlManager.PlaySound ("AnnouncementPopUpOpen", true, false);
	}

	public void OnClickOKBtn()
	{
		ClickCancelButton (null);
	}

	/// <summary>
	/// A follow-up popup appears only if Start cached product data before the window was disabled.
	/// </summary>
	private void OnDisable ()
	{
		if (_ProductDataJSon != null) {

			GetProductData _ProductData = new GetProductData ();

			BuyCtrl.ParseProductDataRef_Deep (ref _ProductData, _ProductDataJSon, GetProductData.TYPE.NOMARL);

			VIPInfo[] vipInfoAry = new VIPInfo[]{ _ProductData.m_nowVIP, _ProductData.m_nextVIP };

			if (_ProductData.m_bIsVIPUp) {
				PopUpMessageCtrl.ShowVIPUpMessage (PopUpMessageCtrl.ToolPanelType.VIP_UPGRADE_MESSAGE, vipInfoAry, VipUpgradeMessageWindow.TYPE.PASSCARD, _ProductData, true);
			} else {
				PopUpMessageCtrl.ShowToolPanelPopUpMessage (PopUpMessageCtrl.ToolPanelType.COLLECT_PASS_CARD_MESSAGE, null, true);
			}
		}
	}
}
