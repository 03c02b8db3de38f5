/*
 * Base for jackpot displays that poll a server on a fixed interval. Awake runs OnInit and then the
 * two virtual send hooks, and Update drives OnUpdate, which sends the jackpot request again each
 * time the timer passes m_IntervalTime. OnExit stops this and cancels scheduled resends, and
 * OnDestroy calls it. Subclasses fill in the send hooks and call SetGrandJpNumberAnim,
 * CheckCallbackError and ReSend from their callbacks.
 */
using UnityEngine;
using ALLAVEX;
using System;

namespace ALLAVEX
{
	public class JackpotBase : MonoBehaviour
	{
		public GameObject m_JackpotGO;
		public NumberAnimation m_JackpotNumAnim;

		double m_dLastJpPrize = 0;

		public float m_IntervalTime;
		Timer m_GetGrandJpTimer = new Timer();
		protected bool isExit = false;
		protected bool isResend = false;
		private bool isTimeCount = false;

		public int RedWinnerCountMax = -1;

		void Awake()
		{
            OnInit();
            SendGetJpCmd();
            SendGetWinnerList();
		}

        protected virtual void OnInit()
        {
            if (m_JackpotGO != null)
            {
				TigerCtrl.ShowGameObject(m_JackpotGO, false, 10000);
                m_JackpotNumAnim.SetNumberNow(0);
                // The counter animation lasts two seconds longer than the polling interval.
                m_JackpotNumAnim.totalAnimationTime = m_IntervalTime + 2;

                isExit = false;
                isResend = false;
            }
            
            m_GetGrandJpTimer.Reset();
            isTimeCount = true;
        }

		void Update()
		{
            OnUpdate();
		}

        protected virtual void OnUpdate()
        {
            // Polling stops once OnExit has set isExit and cleared isTimeCount.
            if (m_GetGrandJpTimer.IsAbove(m_IntervalTime, true) && !isExit && isTimeCount)
            {
                SendGetJpCmd();
            }
        }

        protected virtual void SendGetJpCmd()
        {

        }

        protected virtual void SendGetWinnerList()
        {

        }

		protected void SetGrandJpNumberAnim(double dTarget, bool IsDoCounter = true)
		{
			if (m_JackpotGO == null)
			{
				return;
			}
			
			TigerCtrl.ShowGameObject(m_JackpotGO, true, 10000);

			// Counts up only toward a higher target; a lower target, or IsDoCounter false, sets
			// the number at once, so the display never animates downward.
			if (IsDoCounter && m_JackpotNumAnim.currentNumber < dTarget)
			{
				m_JackpotNumAnim.SetTargetNumberAnimation(dTarget);
			}
			else
			{
				m_JackpotNumAnim.SetNumberNow(dTarget);
			}
		}

		protected void ReSend(string MethodName)
		{
			if (isExit) return;

			isResend = true;

			// Reseeds from a new GUID so the delay varies between 20 and 40 seconds. Invoke calls
			// the method by name, so MethodName must match a method on this component.
			UnityEngine.Random.seed = System.Guid.NewGuid().GetHashCode();
			float fResendTime = UnityEngine.Random.Range(20f, 40f);

			Invoke(MethodName, fResendTime);		
		}

		protected bool CheckCallbackError(CMD MethodName, string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN)
		{
			if (status != Ark.ArkClient.ResultStatus.SUCCESS) 
			{
				Debug.LogWarning("[" + MethodName.ToString() + "] sendCmd callback: sArkType=" + sArkType + " arkStatus=" + status.ToString());
				return false;
			} 
			else if (cmdData == null) 
			{
				Debug.LogWarning("[" + MethodName.ToString() + "] sArkType=" + sArkType + " arkStatus=" + status.ToString() + " arkData=null" + "  sn=" + sSN);
				return false;
			}

			// A status id above zero counts as a failure even when the transport reported success.
			JSON jStatus = cmdData.ToJSON("status");
			int iID = jStatus.ToInt("id");

			if (iID > 0)
			{
				return false;
			}

			return true;
		}
		
		public virtual void OnExit()
		{
			isTimeCount = false;
			isExit = true;
			
			// CancelInvoke drops every pending Invoke on this component, including a resend that
			// is waiting.
			if (isResend)
			{
				CancelInvoke();
			}	
		}

		void OnDestroy()
		{
			OnExit();
		}
		
	}
}
