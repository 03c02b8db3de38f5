/*
 * Holds scene references and state for a special bonus and super bonus display. The class declares
 * these fields and nothing else, with no methods.
 */
using UnityEngine;

public class SpBonusMono : MonoBehaviour 
{
	//+++ Field
	public GameObject m_SpecialBonusBtnOn = null;
	public GameObject m_SpecialBonusBtnOff = null;
	public GameObject m_SuperBounsBtnOn = null;
	
	
	public UILabel m_SpecialBonusTimeLabel = null;
	public UILabel m_SpecialBonusWin = null;
	public UILabel m_CollectLabel = null;
	
	public GameObject m_SpBonusAnimate = null;
	public GameObject m_SuperBonusAnimate = null;
	
	public GameObject m_InputFiledControl = null;
	public GameObject m_ObjNumberAni = null;
	//---

	private const int con_iMaxStarCnt = 4;
	
	private float m_fConut1Sec = 1.0f; //protect

	public bool m_bNeedOpenSuperBonus = false;//protect
	public bool m_bIsShowSuperBonus = false;//public
	public bool m_bAutoShowFinalStar = false; //public

	/// <summary>
	/// These static flags and money totals are shared by every instance and outlive scene loads,
	/// unlike the instance fields.
	/// </summary>
	public static bool st_bNeedDoSuperBonus = false;//public
	static public double st_dEntryDailyGameMoney = 0;//public
	static public double st_dDailyGetMoney = 0;//public

	private bool m_bIsPushSpBonus = false;//private
	private bool m_bIsGetSpBonus_UpdateMoney = false;//private
	private bool m_bDoDailyBonusEffect = false;//private

	private bool m_bResetCountSpecialBonusTime = false;//private
	private double m_dGetMoney = 0;//private
	//--
}
