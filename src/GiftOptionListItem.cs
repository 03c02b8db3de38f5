/*
 * One gift choice row in the gift option window. The row stays hidden until Root shows it and
 * fills it with an item's gift value and gem cost, then remembers the owning window. Its send
 * button hands the stored item back to that window.
 */
using UnityEngine;

public class GiftOptionListItem : MonoBehaviour 
{
	[SerializeField] UILabel[] m_GiftValueLabelAry;
	[SerializeField] UILabel[] m_CostValueLabelAry;
	
	[SerializeField] Transform m_UIRoot;

	private GiftOptionMessageCtrl.ItemData m_ItemData;
	private GiftOptionMessageWindow m_Window;

	void Start()
	{
		if(m_UIRoot.gameObject.activeInHierarchy)
		{
			m_UIRoot.gameObject.SetActive(false);
		}
	}
	
	public void Root(GiftOptionMessageCtrl.ItemData _Data, GiftOptionMessageWindow _Window)
	{
		m_UIRoot.gameObject.SetActive(true);
		m_Window = _Window;
		
		m_ItemData = _Data;
		
		for(int i = 0; i < m_GiftValueLabelAry.Length; i++)
		{
			// N0 adds group separators and drops decimals, so 1234567 shows as 1,234,567 under an
			// English culture.
			m_GiftValueLabelAry[i].text = _Data.dGiftValue.ToString("N0");
		}
		
		for(int i = 0; i < m_CostValueLabelAry.Length; i++)
		{
			m_CostValueLabelAry[i].text = _Data.dCost.ToString("N0");
		}
	}
	
	public void ClickSendBtn()
	{
		// A send click before Root has run has no window and is only logged.
		if(m_Window !=null)
		{
			m_Window.ClickSendGiftBtn(m_ItemData);
		}
		else
		{
			Debug.LogError("[GiftBox] Window is null in Item !");
		}
	}
}
