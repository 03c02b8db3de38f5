/*
 * Displays an in-game grand jackpot read from the lobby's shared jackpot dictionary, keyed by this
 * game's ID. While the dictionary is null, m_IntervalTime is set to 0.2 seconds. The first
 * available reading is shown slightly below the real value, and later readings use the live value
 * with a 10-second interval.
 */
using UnityEngine;
using ALLAVEX;
using DG.Tweening;
using System;
using UnityEngine.UI;

namespace ALLAVEX
{
    public class G51_InGameJpHandler : JackpotBase
    {
        public int m_GameID;

        bool isFirstData = true;

        /// <summary> 
        /// Listen Setup valuse or datas
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();

            if(GameManager.Instance.Status == GameManager.State.HighRoller)
            {
                // In high-roller status the lookup key shifts by 10000, so an ID of 51 becomes
                // 10051.
                m_GameID += 10000;
            }
        }

        protected override void SendGetJpCmd()
        {

            //沒資料
            if (JackpotInLobby.Instance.m_JackpotInGameDataList == null)
            {
                m_IntervalTime = 0.2f;
                return;
            }            

            //有資料
            if (JackpotInLobby.Instance.m_JackpotInGameDataList != null)
            {
                //包含
                if (JackpotInLobby.Instance.m_JackpotInGameDataList.ContainsKey(m_GameID))
                {
                    if (isFirstData)
                    {
                        m_IntervalTime = 0.2f;

                        // Random.Range with ints excludes the upper bound, so a 5000 jackpot
                        // displays between 4001 and 4900 on the first reading.
                        double jp = JackpotInLobby.Instance.m_JackpotInGameDataList[m_GameID].GameJackpotList[0] - UnityEngine.Random.Range(100, 1000);
                        if (jp <= 0 || jp <= JackpotInLobby.Instance.m_JackpotInGameDataList[m_GameID].JackpotBasic)
                        {
                            // Falls back to the real value if the offset result is zero or below,
                            // or does not exceed JackpotBasic.
                            jp = JackpotInLobby.Instance.m_JackpotInGameDataList[m_GameID].GameJackpotList[0];
                        }

                        SetGrandJpNumberAnim(jp, false);
                        isFirstData = false;
                    }
                    else
                    {
                        //隔10秒之後再取值
                        m_IntervalTime = 10f;
                        SetGrandJpNumberAnim(JackpotInLobby.Instance.m_JackpotInGameDataList[m_GameID].GameJackpotList[0], true);
                    }
                }
                else
                {
                    // A missing key leaves m_IntervalTime unchanged.
                    Debug.LogError("Dont Find" + m_GameID);
                }
            }
        }
       
        
    }
}
