/*
 * Holds the win and bet figures of one award and passes them to the shared platform award effect.
 * SetAwardData clears the stored figures and then copies them from a ShowAwardArgs. Each
 * ShowPlatformAward overload builds a PlatformAwardData, with the win divided by the total bet as
 * its odds, and invokes GenericGDK.Instance.Event_PlatformAwardShow, returning the float that
 * handler gives back. Before invoking, each overload subscribes PlatformAwardEnd to the GDK's end
 * event. PlatformAwardEnd removes that subscription and then raises this class's own
 * Event_PlatformAwardEnd.
 */
using System;
using UnityEngine;
namespace QUAVATO
{
	public abstract class GG_AwardControllerBase : MonoBehaviour
	{
		#region - Events -
		/// <summary>
		/// Raised by PlatformAwardEnd after the GDK reports that the effect has finished. It never
		/// fires if no handler was attached to Event_PlatformAwardShow, because no subscription is
		/// made in that case.
		/// </summary>
		public Action Event_PlatformAwardEnd;
		#endregion - Events -
		#region - Attributes For Inspector -
		/// <summary>
		/// 是否大獎以上才在Platform出現
		/// </summary>
		[SerializeField]
		protected bool m_bIsOnlyBigWinUp;
		#endregion - Attributes For Inspector -
		#region - Public -
		public float AnnounceSGTime { get{ return m_fAnnounceSGTime; } }
		public float DelayShowSkipTime { get{ return m_fDelayShowSkipTime; } }
		/// <summary>
		/// Init this GG_AwardControllerBase.
		/// </summary>
		public virtual void Init()
		{
		}
		/// <summary>
		/// 重置贏分獎金資料
		/// </summary>
		public virtual void ResetAwardData()
		{
			m_dThisWin = 0;
			m_dTotalWin = 0;
			m_dThisTotalBet = 0;
			m_dThisLineBet = 0;
			m_WinType = GenericGDK.WinType.NoWin;
		}
		/// <summary>
		/// 贏分獎金參數使用專屬格式 <see cref="GenericGameDataSet.ShowAwardArgs">ShowAwardArgs</see> for the container of Award data.
		/// </summary>
		public virtual void SetAwardData (GenericGameDataSet.ShowAwardArgs _args)
		{
			// Clears the stored figures first, then overwrites all five values from _args.
			ResetAwardData ();
			m_dThisWin = _args.ThisWin;
			m_dTotalWin = _args.TotalWin;
			m_dThisTotalBet = _args.ThisTotalBet;
			m_dThisLineBet = _args.ThisLineBet;
			m_WinType = _args.WinType;
		}

		/// <summary>
		/// 平台贏分(當次贏分)特效接口
		/// </summary>
		/// <returns>Return skip time</returns>
		/// <param name="_useTotalWin">If set to <c>true</c> 使用 m_dTotalWin 贏分資料.</param>
		public virtual float ShowPlatformAward ( bool _useTotalWin = true)
		{
			// Odds are the win divided by the total bet: a total win of 500 on a total bet of 50
			// gives m_fWinOdds 10.
			GenericGDK.PlatformAwardData d = new GenericGDK.PlatformAwardData();
			// 贏分、m_dThisTotalBet 轉成 float m_fWinOdds
			d.m_WinType = m_WinType;
			d.m_OnlyBigWinUp = m_bIsOnlyBigWinUp;
			if(_useTotalWin)
			{
				d.m_fWinOdds = 0.0f;
				// The odds stay 0 when either the bet or the win is zero or negative, which also
				// avoids dividing by zero.
				if (m_dThisTotalBet > 0 && m_dTotalWin > 0) {
					d.m_fWinOdds = (float)(m_dTotalWin / m_dThisTotalBet);
				}
				d.m_dWinNumber = m_dTotalWin;
			}
			else
			{
				d.m_fWinOdds = 0.0f;
				if (m_dThisTotalBet > 0 && m_dThisWin > 0) {
					d.m_fWinOdds = (float)(m_dThisWin / m_dThisTotalBet);
				}
				d.m_dWinNumber = m_dThisWin;
			}
			float result = 0;
			// With no show handler, nothing is subscribed and 0 is returned.
			if(GenericGDK.Instance.Event_PlatformAwardShow != null)
			{
				// Subscribing before the invoke means an end event raised during the show call
				// still reaches PlatformAwardEnd. Each call adds another copy of the handler, and
				// each PlatformAwardEnd call removes only one copy.
				GenericGDK.Instance.Event_PlatformAwardEnd += PlatformAwardEnd;
				result = GenericGDK.Instance.Event_PlatformAwardShow (d);
			}
			return result;
		}
		/// <summary>
		/// Uses the caller's win instead of a stored one, but still divides it by the stored
		/// m_dThisTotalBet. For example, _win 300 on a total bet of 100 gives odds 3, and the
		/// stored m_WinType is used.
		/// </summary>
		public virtual float ShowPlatformAward( double _win )
		{
			GenericGDK.PlatformAwardData d = new GenericGDK.PlatformAwardData();
			// _win、m_dThisTotalBet 轉成 float m_fWinOdds
			d.m_WinType = m_WinType;
			d.m_fWinOdds = 0.0f;
			d.m_OnlyBigWinUp = m_bIsOnlyBigWinUp;
			if(m_dThisTotalBet > 0 && _win> 0 )
			{
				d.m_fWinOdds = (float)(_win / m_dThisTotalBet);
			}
			d.m_dWinNumber = _win;
			float result = 0;
			if(GenericGDK.Instance.Event_PlatformAwardShow != null)
			{
				GenericGDK.Instance.Event_PlatformAwardEnd += PlatformAwardEnd;
				result = GenericGDK.Instance.Event_PlatformAwardShow (d);
			}
			return result;
		}
		/// <summary>
		/// 平台贏分特效接口
		/// </summary>
		/// <param name="_win">贏分資料</param>
		/// <param name="_odds">贏分賠率接口</param>
		/// <param name="_winType">_打的WinType類型</param>
		/// <returns>Return skip time</returns>
		public virtual float ShowPlatformAward( double _win , float _odds , GenericGDK.WinType _winType)
		{
			// The caller supplies the odds and the win type directly, so none of the stored win or
			// bet figures are read.
			GenericGDK.PlatformAwardData d = new GenericGDK.PlatformAwardData();
			d.m_WinType = _winType;
			d.m_dWinNumber  = _win;
		    d.m_fWinOdds = _odds;
			d.m_OnlyBigWinUp = m_bIsOnlyBigWinUp;
			float result = 0;
			if(GenericGDK.Instance.Event_PlatformAwardShow != null)
			{
				GenericGDK.Instance.Event_PlatformAwardEnd += PlatformAwardEnd;
				result = GenericGDK.Instance.Event_PlatformAwardShow (d);
			}
			return result;
		}
		#endregion - Public -

		#region - Protected -
		// 中獎慶賀特效結束事件，將事件關閉後，丟出另一個訊息
		protected virtual void PlatformAwardEnd()
		{
			// Removes this handler first, so a later end event from another effect does not notify
			// this controller again.
			GenericGDK.Instance.Event_PlatformAwardEnd -= PlatformAwardEnd;
			if (Event_PlatformAwardEnd != null) {
				Event_PlatformAwardEnd ();
			}
		}
		/// <summary>
		/// Used as the win, and in the odds, when ShowPlatformAward is called with _useTotalWin
		/// true.
		/// </summary>
		protected double m_dTotalWin;


		/// <summary>
		/// Used as the win, and in the odds, when _useTotalWin is false.
		/// </summary>
		protected double m_dThisWin;


		/// <summary>
		/// The divisor for the odds in the first two overloads; when it is zero or less, the odds
		/// stay 0.
		/// </summary>
		protected double m_dThisTotalBet;


		protected double m_dThisLineBet;


		/// <summary>
		/// 得獎類型 <see cref="GenericGDK.WinType">WinType</see> for the type of Win.
		/// </summary>
		protected GenericGDK.WinType m_WinType;

		/// <summary>
		/// Announce場時間
		/// </summary>
		[SerializeField]
		protected float m_fAnnounceSGTime = 10.0f;
		/// <summary>
		/// 延遲顯示Skip按鈕的時間
		/// </summary>
		[SerializeField]
		protected float m_fDelayShowSkipTime = 2.0f;

		#endregion - Protected -
		#region - Uniuty Function -
		/// <summary>
		/// Removes the subscription so the GDK's event does not call into a destroyed controller.
		/// Removing a handler that is not subscribed has no effect.
		/// </summary>
		void OnDestroy()
		{
			// 為了平台事件have return,所以在切換Scene時強制拿掉
			GenericGDK.Instance.Event_PlatformAwardEnd -= PlatformAwardEnd;
		}
		#endregion - Uniuty Function -
	}
}
