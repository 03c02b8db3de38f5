/*
 * Rotates tip text on a label. Start takes the tips from PKTourCtrl's loading tip list if it has
 * any, otherwise localises m_MultiLangTextIDList, otherwise logs and stops. It then begins at a
 * random tip and shows the next one every m_fIntervalTime seconds, wrapping around. A click
 * restarts the coroutine, so the next tip shows at once and the interval starts over.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PKTournament
{
	public class PK_CarouselTips : MonoBehaviour
	{
		public  MultLangBehaviour m_CarouselTipsMultiLang;
		public List<int> m_MultiLangTextIDList;
		public string m_strPrefix;

		[Range(1f,60f)]
		public float m_fIntervalTime = 3f;
		public bool m_isClickToNext = true;

		private int m_iIndex;
		private Coroutine m_coroutine;
		private List<string> m_CarouselTipsList;

		public void Start() {
			if (m_CarouselTipsMultiLang != null) {
				if (PKTourCtrl.Instance.GetLoadingTipList().Count > 0 ) {
					m_CarouselTipsList = PKTourCtrl.Instance.GetLoadingTipList();
				} else if (m_MultiLangTextIDList.Count > 0) {
					m_CarouselTipsList = new List<string> ();
					for(int i = 0 ; i < m_MultiLangTextIDList.Count ; i++) {
						string strTipMsg = MultLang.GetText(MultLangSet.Comm , m_MultiLangTextIDList[i]);
						m_CarouselTipsList.Add (strTipMsg);
					}
				} else {
					Debug.Log ("[Loading Tip] There is no loading tips in client and server." , Debug.PrintLevel.all);
					return ;
				}
				// The int overload of Random.Range excludes the maximum, so 3 tips give 0, 1 or 2.
				m_iIndex = Random.Range(0 , m_CarouselTipsList.Count);
				m_coroutine = StartCoroutine(CarouselPlay());
			}
		}

		IEnumerator CarouselPlay()
		{
			while(true)
			{
				m_CarouselTipsMultiLang.SetLabelString("Tip", m_CarouselTipsList[m_iIndex]);
				// The index advances after display and wraps: with 3 tips, index 2 becomes 0.
				m_iIndex = (m_iIndex + 1) % m_CarouselTipsList.Count;

				yield return new WaitForSeconds(m_fIntervalTime);
			}
		}

		public void ClickTipEvent()
		{
			if(m_isClickToNext)
			{
				if(m_coroutine != null)
					StopCoroutine(m_coroutine);

				m_coroutine = StartCoroutine(CarouselPlay());
			}
		}
	}
}
