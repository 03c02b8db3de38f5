/*
 * Animates a jackpot winner-list panel with DOTween: it fades and slides into place, stays for a
 * set time, then fades out and is moved far off screen. Each tween ID is a fixed key plus
 * m_ListIndex, so several lists can run side by side and be queried, restarted or killed by ID.
 * Init sets the index and stay time and hides the panel. ShowList runs a 0.3 second appear tween
 * and then starts the stay timer, which ends by calling HideList. SetContent clones a given object
 * into the content root.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
	public class UGUI_InGameJackpotWinnerList : MonoBehaviour
	{
	    [SerializeField]
		private CanvasGroup m_RootGroup;
	    [SerializeField]
		private RectTransform m_ContentRoot;

		[SerializeField]
		private float m_TargetPosY = -15f;
	    private int m_ListIndex = -1;
		/// <summary>
		/// Seconds the list stays fully shown before HideList runs; Init overwrites it.
		/// </summary>
		private float m_WinnerListExistTime = 3f;
		/// <summary>
		/// Added to y to park the hidden panel far away. TweenWinnerList sets y absolutely, so
		/// showing the panel needs no matching subtraction.
		/// </summary>
		private const float c_WinnerListHidePosY = 100000f;

		private const string c_WinnerListTweenKey = "WinnerListTween";
		private const string c_WinnerListExistTweenKey = "WinnerListExistTween";

		private void OnDestroy ()
		{
			KillTweenAnima ();
		}

	    public void KillTweenAnima()
		{
	        if (DOTween.IsTweening(c_WinnerListExistTweenKey + m_ListIndex))
			{
	            DOTween.Kill(c_WinnerListExistTweenKey + m_ListIndex);
	        }

	        if (DOTween.IsTweening(c_WinnerListTweenKey + m_ListIndex))
			{
	            DOTween.Kill(c_WinnerListTweenKey + m_ListIndex);
	        }
	    }

	    public void Init(int Index, float ExistTime)
	    {
			m_ListIndex = Index;
			m_WinnerListExistTime = ExistTime;
			m_RootGroup.alpha = 0;
			Vector3 temp_Position = m_RootGroup.transform.localPosition;
			temp_Position.y += c_WinnerListHidePosY;
			m_RootGroup.transform.localPosition = temp_Position;
	    }

	    public void SetContent(GameObject ListObj)
	    {
	        if (ListObj != null)
	        {
	            GameObject int_list;
	            int_list = GameObject.Instantiate(ListObj);
	            int_list.transform.SetParent(m_ContentRoot);
	            int_list.transform.localPosition = Vector3.zero;
	            int_list.transform.localScale = Vector3.one;
	        }
	    }

	    public bool CheckListIsHiding()
	    {
			// Counts as hidden only when alpha is exactly 0, as left by Init or by the end of the
			// hide tween.
			return m_RootGroup.alpha == 0;
	    }

	    public bool CheckTweenListNow()
	    {
	        return DOTween.IsTweening(c_WinnerListTweenKey + m_ListIndex);
	    }

	    public bool CheckAndKillExistWating()
	    {
			string existKey = c_WinnerListExistTweenKey + m_ListIndex;
			if (DOTween.IsTweening(existKey))
			{
				DOTween.Kill(existKey);
				return true;
			}

			return false;
	    }

	    public void ShowList()
		{
			DOVirtual.Float(0, 1f, 0.3f, (float value) =>
			{
				TweenWinnerList(value);
	        }).SetId(c_WinnerListTweenKey + m_ListIndex).OnComplete(()=>{
				WaitForWinnerListExist();
			});
		}
		
		public void HideList()
		{
			// The show and hide tweens share this ID, so a hide request is ignored while either
			// one is running.
			if (DOTween.IsTweening(c_WinnerListTweenKey + m_ListIndex))
			{
				return;
	        }

	        DOVirtual.Float(1f, 0, 0.3f, (float  value) =>
	        {
				TweenWinnerList(value);
	        }).SetId(c_WinnerListTweenKey + m_ListIndex).OnComplete(()=>{
				Vector3 temp_Position = m_RootGroup.transform.localPosition;
				temp_Position.y += c_WinnerListHidePosY;
				m_RootGroup.transform.localPosition = temp_Position;
			});
		}

		public void WaitForWinnerListExist()
		{
	        // A second call while the timer runs neither starts another timer nor extends the
	        // current one.
	        if (DOTween.IsTweening(c_WinnerListExistTweenKey + m_ListIndex))
			{
	            return;
			}

			DOVirtual.DelayedCall(m_WinnerListExistTime, delegate
			{
				HideList();
			}).SetId(c_WinnerListExistTweenKey + m_ListIndex);
		}

	    public void WaitForUseFinished()
		{
	        string existKey = c_WinnerListExistTweenKey + m_ListIndex;
			if (DOTween.IsTweening(existKey))
	        {
				// Restart with includeDelay true replays the delayed call from the start, giving
				// the list its full stay time again.
				DOTween.Restart(existKey, true);
	        }
	    }

		protected void TweenWinnerList(float Value)
		{
			// Value 0 puts the panel 30 units above m_TargetPosY and transparent; value 1 puts it
			// at m_TargetPosY and opaque. Example: with -15, value 0.5 gives y 0 and alpha 0.5. Z
			// is set to 0.
			float tween_y = m_TargetPosY + (1 - Value) * 30f;
			m_RootGroup.transform.localPosition = new Vector3(m_RootGroup.transform.localPosition.x, tween_y);
			m_RootGroup.alpha = Value;
		}
	}
}
