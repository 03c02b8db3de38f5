/*
 * Keeps one row object per battle ID under a grid and syncs the rows with each match-state array.
 * UpdateData updates rows whose IDs are still present, creates rows for new IDs and destroys rows
 * whose IDs are gone, then toggles the empty text and scrolling and repositions the grid at frame
 * end. Button clicks from any row arrive through static events on the row type, which Start
 * subscribes and OnDestroy unsubscribes. Start must run before UpdateData, since it fetches the
 * grid that the repositioning uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament
{
    public class FHPKTourMatchesStateCtrl : MonoBehaviour
    {
        public GameObject m_MatchStatePrefab;
        public GameObject m_GridObj;
        public GameObject m_EmptyTextGO;
        public UIScrollView m_ScrollView;

        /// <summary>
        /// Maps each battle ID to its row object; OnDestroy destroys the rows and sets this to
        /// null.
        /// </summary>
        private Dictionary<string, GameObject> m_MatchStateItemData = new Dictionary<string, GameObject>();
        private UIGrid m_Grid;

        /// <summary>
        /// The events are static, so they outlive this controller; without the matching removal in
        /// OnDestroy the handlers would stay attached to a destroyed object.
        /// </summary>
        private void RegisterDelegateEvent()
        {
            FHPKTourMatchStateItem.OnClickResultBtnEvent += new FHPKTourMatchStateItem.ClickResultBtnAction(ClickResultBtn);
            FHPKTourMatchStateItem.OnClickRetryBtnEvent += new FHPKTourMatchStateItem.ClickRetryBtnAction(ClickRetryBtn);
            FHPKTourMatchStateItem.OnClickResumeBtnEvent += new FHPKTourMatchStateItem.ClickResumeBtnAction(ClickResumeBtn);
        }

        private void UnRegisterStaticDelegateEvent()
        {
            // Removing with a fresh delegate instance works because delegates compare equal by
            // target and method.
            FHPKTourMatchStateItem.OnClickResultBtnEvent -= new FHPKTourMatchStateItem.ClickResultBtnAction(ClickResultBtn);
            FHPKTourMatchStateItem.OnClickRetryBtnEvent -= new FHPKTourMatchStateItem.ClickRetryBtnAction(ClickRetryBtn);
            FHPKTourMatchStateItem.OnClickResumeBtnEvent -= new FHPKTourMatchStateItem.ClickResumeBtnAction(ClickResumeBtn);
        }

        public void Start()
        {
            RegisterDelegateEvent();
            m_EmptyTextGO.SetActive(false);
            m_Grid = m_GridObj.GetComponent<UIGrid>();
        }

        public void OnDestroy()
        {
            UnRegisterStaticDelegateEvent();

            if (m_MatchStateItemData != null)
            {
                foreach (string strKey in m_MatchStateItemData.Keys)
                {
                    if (m_MatchStateItemData[strKey] != null)
                    {
                        GameObject.Destroy(m_MatchStateItemData[strKey]);
                    }
                }

                m_MatchStateItemData.Clear();
                m_MatchStateItemData = null;
            }
        }

        public void UpdateData(MatchStateData[] _matchesData)
        {
            if (_matchesData == null)
            {
                Debug.LogError("[FHPKTourMatchesStateCtrl] Init Error :  _matchesData is null");
                return;
            }

            // Starts as every known ID; each ID found in the new data is removed, so what remains
            // are rows to destroy. E.g. rows {A,B,C} and data [B,D]: B moves to position 0, D is
            // created at 1, and A and C are destroyed.
            List<string> toDeleteIDArray = new List<string>();
            foreach (string strKey in m_MatchStateItemData.Keys)
            {
                toDeleteIDArray.Add(strKey);
            }

            for (int i = 0; i < _matchesData.Length; i++)
            {
                string strID = _matchesData[i].m_strBattleID;
                GameObject matchGo = null;
                bool isNewCreate = false;

                if (m_MatchStateItemData.ContainsKey(strID))
                {
                    // update
                    matchGo = m_MatchStateItemData[strID];
                    // The sibling index follows the data position, so child order matches data
                    // order. A repeated ID within one array reuses the same row, which ends up at
                    // the later position.
                    matchGo.transform.SetSiblingIndex(i);
                    toDeleteIDArray.Remove(strID);
                }
                else
                {
                    // instantiate
                    matchGo = GameObject.Instantiate(m_MatchStatePrefab);
                    matchGo.transform.parent = m_GridObj.transform;
                    matchGo.transform.localPosition = Vector3.zero;
                    matchGo.transform.localScale = Vector3.one;
                    matchGo.transform.SetSiblingIndex(i);
                    isNewCreate = true;

                    m_MatchStateItemData.Add(strID, matchGo);
                }

                FHPKTourMatchStateItem item = matchGo.GetComponent<FHPKTourMatchStateItem>();
                // isNewCreate tells the row whether it was instantiated during this call.
                item.UpdateMatchDisplay(_matchesData[i], isNewCreate);
            }

            // delete match
            foreach (string strID in toDeleteIDArray)
            {
                // The destroyed rows' keys are removed from the dictionary, so a later update with
                // the same ID creates a new row.
                GameObject child = m_MatchStateItemData[strID];
                GameObject.Destroy(child);
                m_MatchStateItemData.Remove(strID);
            }

            if (_matchesData.Length == 0)
            {
                m_EmptyTextGO.SetActive(true);
            }
            else
            {
                m_EmptyTextGO.SetActive(false);
            }

            // Scrolling is enabled only when there are more than four matches.
            if (_matchesData.Length <= 4)
            {
                m_ScrollView.enabled = false;
            }
            else
            {
                m_ScrollView.enabled = true;
            }

            StartCoroutine(GridReposition());
        }

        /// <summary>
        /// Destroy takes effect only after the current update, so waiting until the end of the
        /// frame lets Reposition lay out the grid without the rows destroyed above.
        /// </summary>
        private IEnumerator GridReposition()
        {
            yield return new WaitForEndOfFrame();
            m_Grid.Reposition();
        }
        #region [ - Delegate Event - ]

        /// <summary>
        /// Both the result and the retry click open the battle result for the given ID through the
        /// lobby.
        /// </summary>
        public void ClickResultBtn(string _strBattleID)
        {
            FHPKTourLobby.Instance.ShowBattleResultCmd(_strBattleID);
        }

        public void ClickRetryBtn(string _strBattleID)
        {
            FHPKTourLobby.Instance.ShowBattleResultCmd(_strBattleID);
        }

        public void ClickResumeBtn(string _strBattleID, string _strResumeGameID, string _strResumeGameName)
        {
            // Resume passes the battle ID and the game ID and name to the controller.
            FHPKTourCtrl.Instance.ResumeRound(_strBattleID, _strResumeGameID, _strResumeGameName);
        }

        #endregion [ - Delegate Event - ]
    }
}
