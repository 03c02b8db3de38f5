/*
 * Drives one selectable jackpot bag through an Animator and a scale tween. The integer Status
 * parameter is 0 after reset, 1 on an accepted click, 2 to open with a callback, 3 to open dark
 * and 4 for a restored result. Init must run first; Reset readies the bag for a new round, and
 * SetRecovery shows an already known prize. OnPlayBagOpenGift and OnOpenPrizeFinished are public
 * callbacks that show the prize and report completion. Writes made before the Animator initializes
 * are kept in flags and applied by a coroutine that OnEnable starts and OnDisable stops.
 */
using System.Collections;
using UnityEngine;
using System;
using DG.Tweening;

namespace QUAVATO
{
    public class G54_JackpotBag : MonoBehaviour
	{
		#region Public Param
		/// <summary>
		/// Set by Init and passed to Event_ClickBag; PrizeIndex stays -1 until a prize is assigned.
		/// </summary>
		[System.NonSerialized] public int BagIndex = -1;
		[System.NonSerialized] public int PrizeIndex = -1;
		#endregion Public Param

		#region Public Field
		/// <summary>
		/// Given BagIndex, returns whether the click may go on; with no handler, every click goes
		/// on.
		/// </summary>
		public System.Func<int, bool> Event_ClickBag;
		#endregion Public Field

		#region Private Field
		private System.Action Event_OpenFinishedCallback = null;

		private int m_PrizeCount = 0;
		private bool m_IsDark = false;
        /// <summary>
        /// Pending Animator writes kept for when it initializes; if both flags are set, recovery
        /// wins.
        /// </summary>
        private bool m_IsAnimatorNeedReset = false;
        private bool m_IsAnimatorNeedRecovery = false;
		private UIWidget[] m_WidgetAry = null;

		private WaitUntil m_WaitUntilAnimatorInitialized;
		private Coroutine m_CheckAnimatorInitializdCoroutine;
		#endregion Private Field

		#region Inspector Param
		[SerializeField] private Animator m_Animator;
		[SerializeField] private BoxCollider m_Collider;
		[SerializeField] private GameObject m_BagSkin;
		[SerializeField] private TweenScale m_TweenScale;

		[SerializeField] private GameObject[] m_PrizeAry;
		[SerializeField] private GameObject[] m_SmoothAry;
		#endregion Inspector Param

		#region Property
		public int PrizeCount { get { return m_PrizeCount; } }
		#endregion Property
		

		#region Mono method
		void OnEnable()
		{
			if (m_IsAnimatorNeedRecovery || m_IsAnimatorNeedReset)
			{
				m_CheckAnimatorInitializdCoroutine = StartCoroutine(WaitForAnimtorInitilized());
			}
		}
		void OnDisable()
		{
			if (m_CheckAnimatorInitializdCoroutine != null)
			{
				StopCoroutine(m_CheckAnimatorInitializdCoroutine);
				m_CheckAnimatorInitializdCoroutine = null;
			}
		}
		#endregion Mono method


		#region Public method
		public void Init(int Index)
		{
			BagIndex = Index;
			m_PrizeCount = m_PrizeAry.Length;
			// OnEnable's coroutine waits on this object, so Init must run before a deferred write
			// can be applied.
			m_WaitUntilAnimatorInitialized = new WaitUntil(() => m_Animator.isInitialized); //註冊Function，Wait為true時關掉該Coroutine
		}

		public void Exit()	//For Clear
		{
			Event_OpenFinishedCallback = null;

			if (m_Animator.isInitialized)
			{
				m_Animator.SetInteger("Status", 0);
				m_Animator.SetBool("Recovery", false);
			}

			m_Animator.enabled = false;
			m_TweenScale.enabled = false;
			m_Collider.enabled = false;

			if (m_WidgetAry != null)
			{
				// Undoes the single depth raise from ShowFinalEffect; clearing the array keeps a
				// second Exit from lowering the depths again.
				for (int i = 0, max = m_WidgetAry.Length; i < max; i++)
				{
					--m_WidgetAry[i].depth;
				}

				m_WidgetAry = null;
			}
		}

		public void Reset()
		{
			PrizeIndex = -1;
			m_Animator.enabled = true;
			m_IsDark = false;
            m_IsAnimatorNeedRecovery = false;
            m_IsAnimatorNeedReset = false;

            // Parameters cannot be written before the Animator initializes, so the write is
            // deferred and is only applied on the next OnEnable.
            if (m_Animator.isInitialized)
            {
                m_Animator.SetInteger("Status", 0);
                m_Animator.SetBool("Recovery", false);
            }
            else
            {
                m_IsAnimatorNeedReset = true;
            }

            m_TweenScale.enabled = false;
			m_Collider.enabled = false;

			m_BagSkin.GetComponent<ALLAVEX.AnimationEvents>().OnStart();
			m_TweenScale.transform.localScale = new Vector3(1f, 1f, 1f);

			Event_OpenFinishedCallback = null;

			// m_SmoothAry needs at least as many entries as m_PrizeAry.
			for (int i = 0; i < m_PrizeCount; ++i)
			{
				m_PrizeAry[i].GetComponentInChildren<UISprite>().color = Color.white;
				m_PrizeAry[i].SetActive(false);
				m_SmoothAry[i].SetActive(false);
			}
		}

		public void SetRecovery(int PrizeID)
		{
			// A negative PrizeID leaves the bag untouched.
			if (PrizeID > -1)
			{
				PrizeIndex = PrizeID;

				m_BagSkin.gameObject.SetActive(false);
				m_BagSkin.GetComponent<ALLAVEX.AnimationEvents>().OnStart();
				m_TweenScale.gameObject.SetActive(true);
				m_TweenScale.GetComponent<ALLAVEX.AnimationEvents>().OnStart();

				SetPrize(PrizeID);
				// Disables the collider; because PrizeIndex is already set, later
				// SetChooseEnable(true) calls are refused until Reset.
				SetChooseEnable(false);

                if (m_Animator.isInitialized)
                {
                    m_Animator.SetInteger("Status", 4);
                    m_Animator.SetBool("Recovery", true);
                }
                else
                {
                    m_IsAnimatorNeedRecovery = true;
                }
            }
		}

		public void SetChooseEnable(bool IsEnable)
		{
			// Enabling is refused once a prize is assigned, while disabling always works.
			if (IsEnable == true && PrizeIndex > -1)
				return;

			m_Collider.enabled = IsEnable;
		}
		public void SetPrizeOpen(int PrizeID, System.Action CallbackEvent)
		{
			m_IsDark = false;
			Event_OpenFinishedCallback = CallbackEvent;
			// Only stores the callback here; it runs when OnOpenPrizeFinished is called.
			m_Animator.SetInteger("Status", 2);
			PrizeIndex = PrizeID;
		}
		public void SetPrizeAllOpenAndDark(int PrizeID)
		{
			m_IsDark = true;
			// m_IsDark makes OnPlayBagOpenGift play the dark gift state instead of the normal one.
			m_Animator.SetInteger("Status", 3);
			PrizeIndex = PrizeID;
			m_TweenScale.enabled = false;
		}

		private void SetPrize(int PrizeID)
		{
			PrizeIndex = PrizeID;

			for (int i = 0; i < m_PrizeCount; ++i)
			{
				// Shows only the matching prize object; a PrizeID of -1 or out of range hides them
				// all.
				bool isPrize = i == PrizeID;
				m_PrizeAry[i].SetActive(isPrize);
			}
		}

		public void ShowPrewinEffect(int PrizeID)
		{
			m_SmoothAry[PrizeID].SetActive(true);
		}

		public void ShowFinalEffect(int PrizeID)
		{
			ShowPrewinEffect(PrizeID);
			// The Animator is disabled so the scale tween alone controls the bag, restarted from
			// its beginning.
			m_Animator.enabled = false;
			m_TweenScale.enabled = true;
			m_TweenScale.ResetToBeginning(true);
			m_TweenScale.tweenFactor = 0f;
			m_TweenScale.PlayForward();

			// Each widget under the tween goes up one depth step so it draws above others at its
			// old depth; Exit lowers them again.
			m_WidgetAry = m_TweenScale.GetComponentsInChildren<UIWidget>();

			for (int i = 0, max = m_WidgetAry.Length; i < max; i++)
			{
				++m_WidgetAry[i].depth;
			}
		}
		#endregion Public method


		#region Callback method
		public void OnPlayBagOpenGift()
		{
			int hash = 0;
            if (m_IsDark)
            {
				hash = Animator.StringToHash("Bag_Gift.Bag_DarkGift");
            }
			else
            {
				hash = Animator.StringToHash("Bag_Gift.Bag_Gift");
			}

			// Plays the state directly by its full path hash, then shows the prize stored by the
			// preceding open call.
			m_Animator.Play(hash);
			SetPrize(PrizeIndex);
		}

		public void OnOpenPrizeFinished()
		{
			if (Event_OpenFinishedCallback != null)
				Event_OpenFinishedCallback();
		}

		public void OnClickBag()
		{
			bool IsCanClickDown = true;

			if (Event_ClickBag != null)
			{
				//Return True : 符合點擊可以下去
				//Return False : 不是目前該點擊的扭吧
				IsCanClickDown = Event_ClickBag(BagIndex);
			}

			if (IsCanClickDown)
				m_Animator.SetInteger("Status", 1);
		}
		#endregion Callback method

		#region Coroutine method
		private IEnumerator WaitForAnimtorInitilized()
		{
			// Waits until the Animator reports it is initialized, then applies whichever write is
			// pending.
			yield return m_WaitUntilAnimatorInitialized;

			if (m_IsAnimatorNeedRecovery)
			{
				m_Animator.SetInteger("Status", 4);
				m_Animator.SetBool("Recovery", true);
			}
			else if (m_IsAnimatorNeedReset)
			{
				m_Animator.SetInteger("Status", 0);
				m_Animator.SetBool("Recovery", false);
			}

			m_IsAnimatorNeedRecovery = false;
			m_IsAnimatorNeedReset = false;
		}
		#endregion Coroutine method
	}
}
