/*
 * Shows and hides a jackpot winner panel with an alpha tween, filling its boxes from JSON winner
 * records. SetWinnerInfoList parses the records, and the first call opens the panel on its own.
 * ClickJackpotEvent toggles the panel, and a spin event from either host closes it. While the
 * panel is shown, Update closes it after five seconds on the hide timer, but pressing a winner box
 * pauses that until release. Hiding fades the panel out, and only when the fade ends is it moved
 * to a fixed far position at x 1500 instead of being deactivated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ALLAVEX;
using System.Linq;


namespace ALLAVEX
{
	public class InGameJackpotWinnerListCtrl : MonoBehaviour
	{
		/// <summary>
		/// Raised only once, on the first call that asks to hide, whether or not the panel was
		/// showing; ClickJackpotEvent's instant hide can be that call.
		/// </summary>
		public System.Action Event_FirstShowWinnnerList;

		[HeaderAttribute("Parameter")]
		[SerializeField]
		private int m_iShowSoundIndex = -1;

		[SerializeField]
		private GameObject m_WinnerListObj = null;

		[SerializeField]
		private GameObject m_WinnerBoxPrefab = null;

		[SerializeField]
		private InGameJackpotWinnerBoxCtrl m_FirstWinnerBox = null;

		[SerializeField]
		private GameObject m_WinnerListRoot = null;

		[SerializeField]
		private MainGameHostPlus_Grid m_MainGameHost_Grid = null;

		[SerializeField]
		private MainGameHostVer2 m_MainGameHostVer2 = null;

		[SerializeField]
		private AudioManager m_AudioManager = null;

		[SerializeField]
		private GameObject m_CloseMask = null;

		/// <summary>
		/// Latest parsed winners, replaced as a whole by SetWinnerInfoList; entry 0 goes to
		/// m_FirstWinnerBox and the rest go to child boxes.
		/// </summary>
		private List<InGameJackpotWinnerBoxCtrl.JPWinnerInfo> m_WinnerInfoList = null;
		/// <summary>
		/// Controllers for entries 1 and later, cleared and rebuilt on every SetWinnerList.
		/// </summary>
		private List<InGameJackpotWinnerBoxCtrl> m_WinnerBoxList = null;

		private TweenAlpha m_JpListTween = null;
		private Timer m_HideTimer = null;

		private bool m_bIsShow = false;

		/// <summary>
		/// Layout position read in Start and restored every time the panel is shown.
		/// </summary>
		private Vector3 m_ListObjPos = Vector3.zero;
		
		private bool m_bFirstSetData = true;

		private bool m_bFirstShowWinnerList = true;

		private bool m_bCanAutoHide = true;


		private void Start()
		{
			// Start requires m_WinnerListObj to carry a TweenAlpha, and it creates both lists, so
			// showing or setting data before Start has run has no lists to use.
			m_JpListTween = m_WinnerListObj.GetComponent<TweenAlpha>();

			m_WinnerBoxList = new List<InGameJackpotWinnerBoxCtrl>();

			m_WinnerInfoList = new List<InGameJackpotWinnerBoxCtrl.JPWinnerInfo>();

			if (m_MainGameHost_Grid != null)
			{
				m_MainGameHost_Grid.Event_SpinRequest += SpinEvent;
			}

			if (m_MainGameHostVer2 != null)
			{
				m_MainGameHostVer2.OnReadyToSpinEvent += SpinEvent;
			}

			m_HideTimer = new Timer();

			m_ListObjPos = m_WinnerListObj.transform.localPosition;

			// Starts hidden at the same far position that InactiveWinnerList uses.
			m_WinnerListObj.transform.localPosition = new Vector3(1500f, 0f);

			if (m_CloseMask.GetComponent<UIEventTrigger>() == null)
			{
				m_CloseMask.AddComponent<UIEventTrigger>();
			}

			// The mask's UIButton click handlers are reused for press, so the close action fires
			// as soon as the mask is pressed; the mask must have a UIButton.
			m_CloseMask.GetComponent<UIEventTrigger>().onPress = m_CloseMask.GetComponent<UIButton>().onClick;
		}

		private void Update()
		{
			// The timer is reset on show and on release, so this hides after more than 5 seconds
			// of visibility with no box held down.
			if (m_HideTimer.IsAbove(5f) && m_bCanAutoHide && m_bIsShow)
			{
				ShowJPWinnerList(!m_bIsShow);
			}
		}

		private void OnDestroy()
		{
			if (m_MainGameHost_Grid != null)
			{
				m_MainGameHost_Grid.Event_SpinRequest -= SpinEvent;
			}

			if (m_MainGameHostVer2 != null)
			{
				m_MainGameHostVer2.OnReadyToSpinEvent -= SpinEvent;
			}
		}

		/// <summary>
		/// Builds a new list from every record and swaps it in. A panel that is already open is not
		/// refilled until the next show, because SetWinnerList only runs inside
		/// ShowJPWinnerList(true).
		/// </summary>
		public void SetWinnerInfoList(JSON[] _data)
		{
			List<InGameJackpotWinnerBoxCtrl.JPWinnerInfo> _tempList = new List<InGameJackpotWinnerBoxCtrl.JPWinnerInfo>();

			for (int i = 0; i < _data.Length; i++)
			{
				_tempList.Add(InGameJackpotWinnerBoxCtrl.AnalyzeWinnerDataJson(_data[i]));
			}

			m_WinnerInfoList = _tempList;

			if (m_bFirstSetData)
			{
				m_bFirstSetData = false;
				ShowJPWinnerList(true);
			}
		}

		/// <summary>
		/// When the panel is hidden, an instant hide with duration 0 first resets the mask and
		/// tween and sets m_bIsShow to false, so the second call passes true and fades in from a
		/// clean state.
		/// </summary>
		public void ClickJackpotEvent()
		{
			if (m_bIsShow)
			{
				ShowJPWinnerList(!m_bIsShow);
			}
			else
			{
				ShowJPWinnerList(false, 0f);
				ShowJPWinnerList(!m_bIsShow);
			}
		}

		/// <summary>
		/// Each call restarts the tween from its start value and replaces its finish callbacks.
		/// Showing refills the boxes, plays the optional sound, fades from 0.01 to 1 and restores
		/// the layout position. Hiding fades from 1 to 0.01, and only moves the panel away once the
		/// fade finishes.
		/// </summary>
		private void ShowJPWinnerList(bool _active, float _time = 0.5f)
		{
			StopAllCoroutines();

			if (m_CloseMask != null)
			{
				m_CloseMask.SetActive(_active);
			}

			if (_active)
			{
				SetWinnerList();

				if (m_AudioManager != null && m_iShowSoundIndex != -1)
				{
					m_AudioManager.PlaySound(m_iShowSoundIndex);
				}

				m_JpListTween.enabled = false;
				m_JpListTween.ResetToBeginning();
				// Clearing drops any pending InactiveWinnerList left by an interrupted hide, which
				// would otherwise move the panel away just after it reopens.
				m_JpListTween.onFinished.Clear();
				m_JpListTween.from = 0.01f;
				m_JpListTween.to = 1f;
				m_JpListTween.duration = _time;
				m_JpListTween.enabled = true;

				m_WinnerListObj.SetActive(true);
				m_WinnerListObj.transform.localPosition = m_ListObjPos;

				m_HideTimer.Reset();
			}
			else
			{
				m_JpListTween.enabled = false;
				m_JpListTween.ResetToBeginning();
				m_JpListTween.onFinished.Clear();
				m_JpListTween.from = 1f;
				m_JpListTween.to = 0.01f;
				m_JpListTween.duration = _time;
				m_JpListTween.AddOnFinished(new EventDelegate.Callback(InactiveWinnerList));
				m_JpListTween.enabled = true;

				if (m_bFirstShowWinnerList)
				{
					m_bFirstShowWinnerList = false;

					if (Event_FirstShowWinnnerList != null)
					{
						Event_FirstShowWinnnerList();
					}
				}
			}

			m_bIsShow = _active;
		}

		/// <summary>
		/// Added to each newly created winner box's press list, so the panel stays open while a box
		/// is held.
		/// </summary>
		public void OnPressEvent()
		{
			m_bCanAutoHide = false;
		}

		public void OnReleaseEvent()
		{
			m_bCanAutoHide = true;
			// The five-second countdown starts again from the moment of release.
			m_HideTimer.Reset();
		}

		private void InactiveWinnerList()
		{
			m_WinnerListObj.transform.localPosition = new Vector3(1500f, 0f);
		}

		/// <summary>
		/// Subscribed to both hosts in Start; only closes the panel, never opens it.
		/// </summary>
		private void SpinEvent()
		{
			if (m_bIsShow)
			{
				ShowJPWinnerList(!m_bIsShow);
			}
		}

		/// <summary>
		/// Entry 0 fills the fixed first box, and entry i (i ≥ 1) fills child i-1 of
		/// m_WinnerListRoot. A child is instantiated from the prefab only when it does not exist
		/// yet, so boxes are reused across calls. With no entries the method returns and earlier
		/// boxes stay as they were.
		/// </summary>
		private void SetWinnerList()
		{
			int _count = m_WinnerInfoList.Count;

			if (_count == 0)
			{
				return;
			}

			m_WinnerBoxList.Clear();

			m_FirstWinnerBox.gameObject.SetActive(true);

			m_FirstWinnerBox.SetWinnerData(m_WinnerInfoList[0]);

            for (int i = 1; i < _count; i++)
            {
                InGameJackpotWinnerBoxCtrl.JPWinnerInfo _winnerInfo = m_WinnerInfoList[i];

                GameObject _newBox;
                // Example: with 3 children and 5 entries, i=1..3 reuse children 0..2 and i=4 adds
                // a fourth child. Press and release hooks are added only at creation, so reused
                // boxes are not bound twice.
                if (m_WinnerListRoot.transform.childCount <= i - 1)
                {
                    _newBox = NGUITools.AddChild(m_WinnerListRoot, m_WinnerBoxPrefab);
                    EventDelegate.Add(_newBox.GetComponent<UIEventTrigger>().onPress, OnPressEvent);
                    EventDelegate.Add(_newBox.GetComponent<UIEventTrigger>().onRelease, OnReleaseEvent);
                }
                else
                {
                    _newBox = m_WinnerListRoot.transform.GetChild(i - 1).gameObject;
                }

                // Children beyond the current count are turned off after this loop.
                _newBox.SetActive(true);

                InGameJackpotWinnerBoxCtrl _boxCtrl = _newBox.GetComponent<InGameJackpotWinnerBoxCtrl>();
                _boxCtrl.SetWinnerData(_winnerInfo);

                m_WinnerBoxList.Add(_boxCtrl);

                if (m_WinnerListRoot != null)
                {
                    UIScrollView _scrollView = m_WinnerListRoot.GetComponent<UIScrollView>();
                    UIDragScrollView _dragScrollView = _newBox.GetComponent<UIDragScrollView>();
                    if (_dragScrollView == null)
                    {
                        _dragScrollView = _newBox.AddComponent<UIDragScrollView>();
                    }
                    _dragScrollView.scrollView = _scrollView;

                    // With 4 or fewer winners the scroll view is disabled; with more it is enabled.
                    _scrollView.enabled = _count > 4;
                }
            }

            if (m_WinnerListRoot != null)
            {
                // Entries use _count-1 children. For example, 3 entries with 5 children hide
                // children 2, 3 and 4.
                for (int j = _count - 1; j < m_WinnerListRoot.transform.childCount; j++)
                {
                    m_WinnerListRoot.transform.GetChild(j).gameObject.SetActive(false);
                }

                // Repositioning after the active set has changed lays the grid out again.
                UIGrid _uiGrid = m_WinnerListRoot.GetComponent<UIGrid>();

                if (_uiGrid != null)
                {
                    _uiGrid.Reposition();
                }
            }
        }

		/// <summary>
		/// Builds seven sample records with identical values, except that the last one has a long
		/// nickname and a different third field.
		/// </summary>
		private List<InGameJackpotWinnerBoxCtrl.JPWinnerInfo> SetFakeData()
		{
			List<InGameJackpotWinnerBoxCtrl.JPWinnerInfo> _tempList = new List<InGameJackpotWinnerBoxCtrl.JPWinnerInfo>();

			for (int i = 0; i < 6; i++)
			{
				_tempList.Add(new InGameJackpotWinnerBoxCtrl.JPWinnerInfo("Test Player", 878787878787, "JP", "3", "100000000000001", "10000001", string.Empty, string.Empty));
			}

			_tempList.Add(new InGameJackpotWinnerBoxCtrl.JPWinnerInfo("Test Player With A Very Long Sample Nickname", 878787878787, "JP", "5", "100000000000001", "10000001", string.Empty, string.Empty));

			return _tempList;
		}
	}
}
