/*
 * Drives one jackpot pool display: a number counter moving between a base and a target. Callers
 * set the base, which jumps the counter, then the target, which either animates from the current
 * number or jumps to it. During a win display the target can be stored without moving the counter,
 * and ReConuter later replays base-to-target. Two objects mark the enabled and disabled look, and
 * Awake turns both off.
 */
using UnityEngine;

namespace QUAVATO
{
	public class InGameJackpotPoolItem : MonoBehaviour
	{
		#region FIELD

		[SerializeField]
		protected NumberAnimation m_AwardCounter;
		[SerializeField]
		protected GameObject m_DisableObject;
		[SerializeField]
		protected GameObject m_EnableObject;
		[SerializeField]
		protected GameObject m_ShowGetJPObject;
		[SerializeField]
		protected bool m_IsCustomJackpot;

		/// <summary>
		/// Target value: JackpotTargetPool returns this, while JackpotNowPool reads the counter's
		/// current number.
		/// </summary>
		protected double m_Award;
		//保存上次顯示獎金
		protected double m_PoolBase;
		#endregion
		#region PROPERTY
		public double JackpotTargetPool
		{
			get
			{
				return m_Award;
			}
		}

		public double JackpotNowPool
		{
			get
			{
				return m_AwardCounter.GetCurrentNumber();
			}
		}

		public bool CheckIsCustomJackpot
		{
			get
			{
				return m_IsCustomJackpot;
			}
		}
		#endregion
		#region UNITY_EVENT
		void Awake()
		{
			if (m_DisableObject != null)
				m_DisableObject.SetActive(false);
			if (m_EnableObject != null)
				m_EnableObject.SetActive(false);
		}
		#endregion
		#region METHOD
		public virtual void SetCounterTime(float CounterDurationTime)
		{
			m_AwardCounter.totalAnimationTime = CounterDurationTime;
		}

		public virtual void SetBase(double Base)
		{
			m_PoolBase = Base;
			m_AwardCounter.SetNumberNow(Base);
		}

		public virtual void SetAward(double Award , bool IsPlayAnimation )
		{
			m_Award = Award;
			if (IsPlayAnimation)
			{
				m_AwardCounter.SetTargetNumberAnimation(Award, true);
			}
			else
			{
				m_AwardCounter.SetNumberNow(m_Award);
			}
		}

		/// <summary>
		/// 只更新資料不做動畫，用於中獎顯示中
		/// </summary>
		public void SetAwardOnlySave(double Award)
		{
			m_Award = Award;
		}

		public virtual void GetJackpotAwardEffect( double Award)
		{
			if (m_ShowGetJPObject != null)
				m_ShowGetJPObject.SetActive(true);
		}

		public virtual double GetCurrentNumber()
		{
			return m_AwardCounter.GetCurrentNumber();
		}

		public virtual void HideJackpotAwardEffect()
		{
			if (m_ShowGetJPObject != null)
				m_ShowGetJPObject.SetActive(false);
		}

		/// <summary>
		/// Jumps back to the last SetBase value and animates to the latest target, including any
		/// target stored by SetAwardOnlySave.
		/// </summary>
		public virtual void ReConuter()
		{
			m_AwardCounter.SetNumberNow(m_PoolBase);
			m_AwardCounter.SetTargetNumberAnimation(m_Award, false);
		}

		public virtual void SetEnable()
		{
			if (m_DisableObject != null)
				m_DisableObject.SetActive(false);
			if (m_EnableObject != null)
				m_EnableObject.SetActive(true);
		}

		public virtual void SetDisable()
		{
			if (m_DisableObject != null)
				m_DisableObject.SetActive(true);
			if (m_EnableObject != null)
				m_EnableObject.SetActive(false);
		}

		#endregion
	}
}
