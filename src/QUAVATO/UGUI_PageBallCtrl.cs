/*
 * Shows a row of page-indicator balls under this object and marks the current page by scaling its
 * ball up. The balls are copies of a hidden template. Create builds them once, either from Awake
 * when ForcePageAmt is preset or from the first Init, and Refresh later grows or shrinks the row.
 * Both keep the row centred by shifting this object by half a gap. ChangePage then fades the new
 * page's ball in and the previous one out.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace QUAVATO
{
	public class UGUI_PageBallCtrl : MonoBehaviour {

		public UGUI_PageBallItem m_BallBase;

		List<UGUI_PageBallItem> m_BallObj;

		public int MaxPageAmount = 8;
		public int MinPageAmount = 2;
		public int ForcePageAmt = 0;

		public float GapBetweenBall = 20f;

		public int GameAmtPerPage = 3;

		int m_iBallAmount;

		int m_iLastPage;
		int m_iNowPage;
		public int iNowPage{ get{ return m_iNowPage; } }

		#region Property
		public float ScaleDuration = 0.5f;
		public float ErrorConceal = 5f;

		bool m_bFinishCreate = false;
		public bool IsFishCreate{ get{ return m_bFinishCreate; } }
		#endregion

		public enum AnimType
		{
			NORMAL = 0,
			FADEIN = 1,
			FADEOUT = 2,
		}

		void Awake()
		{
			m_BallBase.gameObject.SetActive(false);
			m_iNowPage = 0;

			//預設直接產生小球
			if (ForcePageAmt > 0) {
				if (m_BallObj == null) {
					m_iBallAmount = ForcePageAmt;
					Create ();
				}
			}
		}

		//初始化小球數量
		public void Init(int Amount)
		{
			// After the first call the balls already exist, so the count is adjusted in place
			// rather than rebuilt.
			if (m_BallObj != null) {
				Refresh (Amount);
				return;
			}
			ForcePageAmt = Amount;
			m_iBallAmount = ForcePageAmt;
			Create ();
		}

		//變換成這頁的符號
		public void ChangePage(int lastPage,int nowPage)
		{
			if (m_BallObj == null) { 
				return;
			}

			m_iLastPage = lastPage;
			m_iNowPage = nowPage;

			//有指定頁碼的話，顯示
			if (nowPage >= 0 && m_BallObj.Count > nowPage) {
				m_BallObj [nowPage].ShowUp (AnimType.FADEIN);
			}

			//將前一頁關閉
			if (lastPage >= 0 && m_BallObj.Count > lastPage )
			if (m_BallObj.Count > nowPage) {
				m_BallObj [lastPage].Hide (AnimType.FADEOUT);
			}
		}

		//========================================
		#region CreateComponent

		/// <summary>
		/// 創建小球
		/// </summary>
		public void Create()
		{
			// Create runs only once; a second call is ignored while the list exists (a later
			// Init refreshes the balls instead).
			if (m_BallObj != null) {
				return;
			}

			m_BallObj = new List<UGUI_PageBallItem> ();
			m_BallObj.Clear ();

            // Indices run from -Mid to count-Mid-1 around x = 0: 5 balls at gap 20 sit at -40..40,
            // but 4 balls sit at -40..20.
            int Mid = m_iBallAmount / 2;
			for (int i=-Mid ; i< m_iBallAmount - Mid ; i++)
			{
				UGUI_PageBallItem Obj = Instantiate (m_BallBase, transform.position, Quaternion.identity);
				Obj.gameObject.transform.SetParent (gameObject.transform);
				Obj.gameObject.transform.localPosition = new Vector3 (GapBetweenBall*i, m_BallBase.gameObject.transform.localPosition.y, 0f);
				Obj.gameObject.transform.localScale = Vector3.one;
				Obj.gameObject.SetActive (true);
				Obj.m_Duration = ScaleDuration;
				m_BallObj.Add (Obj);
				Obj.Init ();
			}
				
			//有偶數時，將物件移動修正
			if (m_iBallAmount % 2 == 0) {
				gameObject.transform.localPosition = new Vector2 (gameObject.transform.localPosition.x + GapBetweenBall / 2f, gameObject.transform.localPosition.y);
			}

			if (m_BallObj.Count > 0) {
				m_BallObj [0].ShowUp (AnimType.NORMAL);
			}

			m_bFinishCreate = true;

            
		}


		/// <summary>
		/// 刷新小球
		/// </summary>
		public void Refresh(int newAmount)
		{
			//新的比較大的話，就開始添加球
			if (newAmount > m_iBallAmount) {
				//先找右邊最外貨的位置
				float LastPosX = float.MinValue;
				if (m_BallObj != null) {
					foreach(var obj in m_BallObj)
					{
						if (obj.gameObject.transform.localPosition.x > LastPosX)
							LastPosX = obj.gameObject.transform.localPosition.x;
					}
				} else {
					m_BallObj = new List<UGUI_PageBallItem> ();
					LastPosX = 0f;
				}

				//添加new amount - Active amount
				for (int i = 0; i < newAmount - m_iBallAmount; i++) {
					UGUI_PageBallItem Obj = Instantiate (m_BallBase, transform.position, Quaternion.identity);
					Obj.gameObject.transform.parent = this.gameObject.transform;
					Obj.gameObject.transform.localPosition = new Vector3 (LastPosX + GapBetweenBall * (i + 1), m_BallBase.gameObject.transform.localPosition.y, 0f);
					Obj.gameObject.transform.localScale = Vector3.one;
					Obj.gameObject.SetActive (true);
					Obj.m_Duration = ScaleDuration;
					m_BallObj.Add (Obj);
					Obj.Init ();

					//個數變動後，父物件也必須修正置中位子
					gameObject.transform.localPosition = new Vector2 (gameObject.transform.localPosition.x - GapBetweenBall / 2f, gameObject.transform.localPosition.y);
				}

				//若新產生的数量大於0，重新打開
				if (newAmount > 0) {
					this.gameObject.SetActive (true);
				}

			} else if (newAmount < m_iBallAmount) {
				//如果 New < Active 時，拿掉多餘的小球
				for (int i = 0; i < m_iBallAmount - newAmount; i++) {
					// Removed balls are only deactivated and dropped from the list, not destroyed.
					m_BallObj [m_BallObj.Count - 1].gameObject.SetActive (false);
					m_BallObj.RemoveAt (m_BallObj.Count - 1);

					gameObject.transform.localPosition = new Vector2 (gameObject.transform.localPosition.x + GapBetweenBall / 2f, gameObject.transform.localPosition.y);
				}
			} 

			this.ForcePageAmt = newAmount;
			m_iBallAmount = newAmount;
			if (m_BallObj == null) {
				return;
			}
			// Every ball is reset to zero scale, and the whole row is hidden when there are fewer
			// than two pages.
			foreach ( var obj in m_BallObj )
			{
				obj.Init ();
				obj.gameObject.SetActive (m_BallObj.Count > 1);
			}

			// The current page keeps its mark after a resize only if it is still within the new
			// count.
			if (m_iNowPage < m_BallObj.Count) {
				m_BallObj [m_iNowPage].ShowUp (AnimType.NORMAL);
			}
		}

		#endregion

	}
}
