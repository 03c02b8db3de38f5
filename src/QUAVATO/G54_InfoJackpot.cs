/*
 * Keeps the jackpot pool items on an info page in step with a shared jackpot controller while the
 * page is shown. On show it copies the controller's counter time into every item and starts a
 * coroutine that waits one frame, subscribes to the controller's pool-value event, and then copies
 * the controller's cached array into the items every frame. The first event sets a flag that ends
 * that loop, and from then on values come from the event's JSON. Hiding the page unsubscribes from
 * the event, and destruction also stops the coroutine.
 */
using System.Collections;
using UnityEngine;

namespace QUAVATO{
    public class G54_InfoJackpot : MonoBehaviour{
        [SerializeField] private InGameJackpotPoolsCtrl m_InGameJPCtrl;
        [SerializeField] private InGameJackpotPoolItem[] m_JackpotPoolAry;

        /// <summary>
        /// Both the controller's array and the event JSON must supply at least this many entries.
        /// </summary>
        private int m_PoolLength;
        /// <summary>
        /// Stops the per-frame polling once event data has arrived.
        /// </summary>
        private bool m_IsGetServerJackpot;
        private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();
        private Coroutine m_WaitForCounterInit;

        #region Unity function
        private void Awake(){
            GetComponent<GameInfoPage>().Event_ShowPage += OnShowPage; 
            GetComponent<GameInfoPage>().Event_HidePage += OnHidePage;

            m_PoolLength = m_JackpotPoolAry.Length;
        }
        private void OnDestroy(){
            if(m_WaitForCounterInit != null){
                StopCoroutine(m_WaitForCounterInit);
                m_WaitForCounterInit = null;
            }

            m_InGameJPCtrl.Event_GetJackpotPoolValue -= OnGetJackpotPool;
            GetComponent<GameInfoPage>().Event_ShowPage -= OnShowPage;
            GetComponent<GameInfoPage>().Event_HidePage -= OnHidePage;
        }
        #endregion
        
        // Page Event =========================================================
        private void OnShowPage(){
            // Cleared on each showing so polling runs again until fresh event data comes in.
            m_IsGetServerJackpot = false;
            for(int i=0 ; i<m_PoolLength ; ++i){
                m_JackpotPoolAry[i].SetCounterTime( m_InGameJPCtrl.NowCounterTotalTime );
            }
            // Handle kept so OnDestroy can stop the coroutine.
            m_WaitForCounterInit = StartCoroutine(WaitForCounterInit());
        }
        private void OnHidePage(){
            m_InGameJPCtrl.Event_GetJackpotPoolValue -= OnGetJackpotPool;
        }
        // --------------------------------------------------------------------
        private void OnGetJackpotPool(JSON JsonData){
            m_IsGetServerJackpot = true;
            for(int i=0 ; i<m_PoolLength ; ++i){
                // Keys are the item index as a string: "0" for the first item, "1" for the next.
                double tAward = JsonData.ToDouble( i+"" );
                m_JackpotPoolAry[i].SetAward(tAward,true);
            }
        }
        private IEnumerator WaitForCounterInit(){
            yield return m_WaitForEndOfFrame;
            // Subscribing only after one frame means events raised during that frame are not
            // received; the polling below covers that gap.
            m_InGameJPCtrl.Event_GetJackpotPoolValue += OnGetJackpotPool;
            while(!m_IsGetServerJackpot){              
                var cAry = m_InGameJPCtrl.GetJackpotPoolValueAry();
                for(int i=0 ; i<m_PoolLength ; ++i){
                    m_JackpotPoolAry[i].SetAward(cAry[i],false);
                }
                yield return m_WaitForEndOfFrame;
            }
        }
    }
}
