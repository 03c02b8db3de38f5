/*
 * Fills the {0} placeholder in a label's own text with the scatter odds from the info board, the
 * first time the page is shown and odds are available. Awake subscribes only when both the label
 * and the page are assigned. After a successful fill the handler unsubscribes.
 */
using UnityEngine;

namespace QUAVATO{
    public class G54_InfoScatterOdds : MonoBehaviour{
        [SerializeField] private GameInfoBoard m_InfoBoard;
        [SerializeField] private GameInfoPage m_InfoPage;
        [SerializeField] private UILabel      m_ScatterDecLabel;

        #region Unity function
        private void Awake(){
            if(m_ScatterDecLabel != null && m_InfoPage != null){
                m_InfoPage.Event_ShowPage += OnShowPage;
            }
        }
        private void OnDestroy(){
            if(m_InfoPage != null){
                m_InfoPage.Event_ShowPage -= OnShowPage;
            }
        }
        #endregion

        private void OnShowPage(){
            string tScatterString = string.Empty;
            var tOdds = m_InfoBoard.GetTargetOdds(InfoBoardTarget.SCATTER);
            // If no odds come back, the label is left as is and the handler stays subscribed, so
            // the next showing tries again.
            if(tOdds != null){
                // Example: odds {0, 5, 20} give "3. 20 / 2. 5 / ", with entries of zero or less
                // skipped.
                for(int i=tOdds.Length-1 ; i>=0 ; --i){
                    if(tOdds[i]>0){
                        tScatterString += string.Format("{0}. {1} / ", i+1 , tOdds[i]);
                    }
                }
                // Strips the trailing " / "; if no entry qualified the string stays empty.
                if(tScatterString.Length >= 3){
                    tScatterString = tScatterString.Substring(0,tScatterString.Length-3);
                }
                // This replaces the placeholder in the text, so running it again would find
                // nothing to fill.
                m_ScatterDecLabel.text = string.Format(m_ScatterDecLabel.text,tScatterString);
                if(m_InfoPage != null){
                    m_InfoPage.Event_ShowPage -= OnShowPage;
                }
            }
        }
    }
}
