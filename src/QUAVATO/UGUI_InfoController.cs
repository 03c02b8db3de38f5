/*
 * Controls how the info board opens and closes. SetOddsDic subscribes to the board's close event
 * and initializes it with an int odds table. Show drops the board in from 2000 units above its
 * rest position, and Hide slides it back up before deactivating it. m_IsShowing blocks repeated
 * Show calls until the hide tween completes, and one shared tween ID lets OnDestroy kill it.
 */
using System.Collections.Generic;
using QUAVATO;
using DG.Tweening;
using UnityEngine;

namespace QUAVATO
{
	public class UGUI_InfoController : GameInfoControllerBase
	{
		[SerializeField]
		private UGUI_GameInfoBoard m_InfoBoard;
		
		private bool m_IsShowing;
		private bool m_IsPrepareClosing;
		private Vector3 m_StartPosition;
		private Vector3 m_EndPosition;

		private const float c_AppearTime = 0.2f;
		private const string c_BoardTweenKey = "InfoBoardTween";

		private void OnDestroy()
		{
	        if (DG.Tweening.DOTween.IsTweening(c_BoardTweenKey))
	        {
	            DG.Tweening.DOTween.Kill(c_BoardTweenKey);
	        }

	        if (m_InfoBoard == null) 
			{
				return;
			}

			m_InfoBoard.Event_CloseClick -= OnInfoCloseClicked;
		}

	    public override void Init()
		{
	        if (m_InfoBoard == null)
			{
				return;
			}

			m_IsShowing = false;
			// Both positions start at the origin; Show recomputes m_StartPosition each time.
			m_StartPosition = new Vector3(0, 0);
	        m_EndPosition = new Vector3(0, 0);

	        m_InfoBoard.gameObject.SetActive(false);
		}

	    public override void SetOddsDic(Dictionary<int, int[]> OddsDic)
		{
			if (m_InfoBoard == null)
			{
				return;
			}

			// Subscribes on each call. If SetOddsDic runs twice, a close click reaches
			// OnInfoCloseClicked twice, and the m_IsPrepareClosing check stops the second Hide.
			m_InfoBoard.Event_CloseClick += OnInfoCloseClicked;
			m_InfoBoard.Init(OddsDic);
	    }

	    public override void Show()
		{
			if (m_IsShowing)
			{
				return;
			}

			m_IsShowing = true;
			m_IsPrepareClosing = false;

			m_StartPosition = new Vector3(m_EndPosition.x, m_EndPosition.y + 2000, m_EndPosition.z);

	        m_InfoBoard.transform.localPosition = m_StartPosition;
			m_InfoBoard.Show();
			m_InfoBoard.transform.DOLocalMove(m_EndPosition, c_AppearTime).SetEase(Ease.OutCirc).SetId(c_BoardTweenKey);
	    }

	    public override void Hide()
		{
			// 快速點擊開關時，會前一次的動畫會影響關閉造成未關閉的情況
			// 因此先用布林變數判斷是否重複點擊進行關閉動畫
			m_IsPrepareClosing = true;

	        if (SlotGDK.Instance.Event_InfoPageClosed != null)
	        {
	            SlotGDK.Instance.Event_InfoPageClosed();
	        }

	        SlotAudioManager.Instance.PlayOnce("close_ui", null, true);
			// Returns to the start position saved by Show. The flags are cleared and the board
			// deactivated only when this tween completes.
			m_InfoBoard.transform.DOLocalMove(m_StartPosition, c_AppearTime).SetEase(Ease.OutCirc)
			.OnComplete(delegate{
				
				m_IsShowing = false;
				m_IsPrepareClosing = false;
				m_InfoBoard.gameObject.SetActive(false);
			}).SetId(c_BoardTweenKey);
		}

	    private void OnInfoCloseClicked()
		{
			if (m_IsPrepareClosing)
			{
				return;
			}

		    Hide();
		}
	}
}
