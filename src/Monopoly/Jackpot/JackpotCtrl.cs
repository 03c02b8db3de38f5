/*
 * Manages one jackpot panel for the Monopoly page: it instantiates the panel from a bundle
 * resource once, then forwards depth, value and winner-list updates to it. Each update method
 * returns early until CreateJackpotItem has produced the panel. SetJackpotData is the main entry,
 * turning a JSON payload into a value update and, when the top winner changes, a winner-list
 * refresh. PopJackpotWin shows a separate win popup.
 */
using System;
using UnityEngine;

namespace Monopoly.Jackpot
{
    public class JackpotCtrl : MonoBehaviour
    {
        [SerializeField]
        private Transform m_JackpotCreateRootTf;

        /// <summary>
        /// Last value passed to SetValueInTime; -1 until the first call.
        /// </summary>
        private double m_dJacpkotValue = -1;
        private PurchaseJackpotValueWindow m_JackpotWindow;
        /// <summary>
        /// First entry of the last winner list applied, used to skip refreshes when the top winner
        /// has not changed.
        /// </summary>
        private JSON m_LastTimeWinnerDataTemp;

        
        public void SetPanelDepth(int _iPanelDepth)
        {
            if (m_JackpotWindow != null)
                m_JackpotWindow.SetPanelDepth(_iPanelDepth);
        }

        /// <summary>
        /// Returns true at once if a panel already exists, so repeated calls create only one.
        /// Otherwise the PurchaseGameJackpot resource is instantiated under the root with unit
        /// scale and zero position and rotation, then given the depth and the NONE decoration;
        /// false means the resource was not found.
        /// </summary>
        public bool CreateJackpotItem(int _iPanelDepth)
        {
            if (m_JackpotWindow != null)
                return true;

            GameObject purchaseGameJackpotPanel = BundleCtrl.Instance.GetResObject("PurchaseGameJackpot") as GameObject;
            if (purchaseGameJackpotPanel != null)
            {
                GameObject newPurchaseGameJackpotPanel = UnityEngine.Object.Instantiate(purchaseGameJackpotPanel, m_JackpotCreateRootTf);
                newPurchaseGameJackpotPanel.transform.localScale = Vector3.one;
                newPurchaseGameJackpotPanel.transform.localPosition = Vector3.zero;
                newPurchaseGameJackpotPanel.transform.localRotation = Quaternion.Euler(Vector3.zero);

                m_JackpotWindow = newPurchaseGameJackpotPanel.GetComponent<PurchaseJackpotValueWindow>();

                m_JackpotWindow.SetPanelDepth(_iPanelDepth);
                m_JackpotWindow.SetDecorate("NONE");
                return true;
            }

            return false;
        }

        public void SetJackpotData(JSON _JsData)
        {
            if (m_JackpotWindow == null)
                return;

            double jackpotValue = _JsData.ToDouble("jackpot_value");
            bool bJackpotEnable = _JsData.ToBoolean("jackpot_enable");
            JSON[] winnerList = _JsData.ToArray<JSON>("jackpot_winner_list");

            // A value of zero or less leaves the displayed value untouched; the winner check below
            // still runs.
            if (jackpotValue > 0)
                SetValueInTime(jackpotValue, 30f);

            if (winnerList != null)
            {
                if (winnerList.Length > 0)
                {
                    // The top winner counts as unchanged when both win_coin and user_id match the
                    // cached entry, and then the list is not rebuilt. Example: cached user A
                    // winning 500 against a new first entry of user A winning 500 returns here,
                    // while user A winning 600 refreshes.
                    if (m_LastTimeWinnerDataTemp != null)
                    {
                        if (m_LastTimeWinnerDataTemp.ToDouble("win_coin").Equals(winnerList[0].ToDouble("win_coin")) &&
                                                        m_LastTimeWinnerDataTemp.ToString("user_id").Equals(winnerList[0].ToString("user_id")))
                            return;
                    }
                    m_LastTimeWinnerDataTemp = null;
                    m_LastTimeWinnerDataTemp = winnerList[0];

                    SetWinnerList(_JsData);
                }
            }
            return;
        }

        public void SetValueInTime(double _dValue, float _fTime = 30f)
        {
            if (m_JackpotWindow == null)
                return;

            m_dJacpkotValue = _dValue;
            // The window gets 97% of the value as the start and the full value as the end, with
            // _fTime; for 1000 that is 970 to 1000 over 30.
            m_JackpotWindow.SetValueInTime(m_dJacpkotValue * 0.97, m_dJacpkotValue, _fTime);
        }

        private void SetLimit(int _iVipLimit)
        {
            if (UserData.Instance.m_iVIPLv >= _iVipLimit)
            {
            }
        }

        /// <summary>
        /// Clears the window's current entries before setting the new list from the same payload.
        /// </summary>
        private void SetWinnerList(JSON _JsData)
        {
            if (m_JackpotWindow == null)
                return;

            m_JackpotWindow.WinnerListClean();
            m_JackpotWindow.SetWinnerList(_JsData);
        }

        /// <summary>
        /// Zero or negative values show nothing, and the callback is not handed on in that case.
        /// </summary>
        public void PopJackpotWin(double _dValue, Action _Callback)
        {
            if (_dValue > 0)
            {
                GameObject winMsg = PopUpMessageCtrl.ShowPopupMessageFromBundle(PopUpMessageCtrl.ToolPanelType.PURCHASE_GAME_JACKPOT_WIN_MESSAGE);
                if (winMsg != null)
                    winMsg.GetComponent<PurchaseJackpotWinMessage>().SetJackpotWinValue(_dValue, _Callback);
            }
        }

        public void ForceAndLockWinnerList(bool _isOpenWinnerList)
        {
            if (m_JackpotWindow != null)
                m_JackpotWindow.ForceAndLockWinnerList(_isOpenWinnerList);
        }

        public void ReleaseLockWinnerList()
        {
            if (m_JackpotWindow != null)
                m_JackpotWindow.ReleaseLockWinnerList();
        }
    }
}
