/*
 * Reads the anniversary flag from ArgsCtrl once at Start and makes the center, left and right
 * decorations match it. Any reference left empty is skipped, and SetActive is only called when the
 * current state differs.
 */
using UnityEngine;

public class FH_AnniversaryManager : MonoBehaviour
{
	private bool m_bIsAnniversary;

	[SerializeField]
	private GameObject m_CenterGObj;
	[SerializeField]
	private GameObject m_LeftGObj;
	[SerializeField]
	private GameObject m_RightGObj;

	private void Start()
	{
		m_bIsAnniversary = ArgsCtrl.Instance.m_bIsBHD;
		ShowAnniversary();
	}

	private void ShowAnniversary()
	{
		//週年版本才顯示, 且判斷是否已經顯示外觀, 再做設定
		if (m_CenterGObj != null && m_CenterGObj.activeSelf != m_bIsAnniversary)
			m_CenterGObj.SetActive(m_bIsAnniversary);

		if (m_LeftGObj != null && m_LeftGObj.activeSelf != m_bIsAnniversary)
			m_LeftGObj.SetActive(m_bIsAnniversary);

		if (m_RightGObj != null && m_RightGObj.activeSelf != m_bIsAnniversary)
			m_RightGObj.SetActive(m_bIsAnniversary);
	}
}
