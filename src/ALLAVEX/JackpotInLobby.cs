/*
 * Polls in-game jackpot values for the lobby and keeps them keyed by game id. OnInit publishes the
 * instance in a static field before the base setup runs, and each poll's callback rebuilds
 * m_JackpotInGameDataList from the response's data array. Failures are logged and not rescheduled,
 * so the next timer poll is the retry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ALLAVEX;

namespace ALLAVEX
{
	public class JackpotInLobby : JackpotBase
	{
		public Dictionary<int, JackpotInGameData> m_JackpotInGameDataList;


        public static JackpotInLobby Instance = null;

		public class JackpotInGameData
		{
			public int GameID;
			public double JackpotBasic;
			public double[] GameJackpotList;
		}

        protected override void OnInit()
        {
            // Set before base.OnInit, so Instance is already available when Awake sends the first
            // requests.
            Instance = this;
            base.OnInit();
        }

		protected override void SendGetJpCmd()
		{
			JSON jData = new JSON();
			NetworkConnt.Instance.sendCmd(CMD.GET_IN_GAME_JP_IN_LOBBY, jData, CmdData.LEVEL.IGNORE_BUT_RETRY, GetInGameJackpotCallback);
		}


		private void GetInGameJackpotCallback(
			 string sArkType, 
			 Ark.ArkClient.ResultStatus status, 
			 JSON cmdData, 
			 string sSN, 
			 Ark.ArkConnModule www,
			 JSON extraLocalData)
		{
			if (status != Ark.ArkClient.ResultStatus.SUCCESS) 
			{
				Debug.LogError("GetGrandJpCallback: arkType=" +  sArkType + " arkStatus=" + status.ToString() + " error=" + www.error);
				return;
			}
			else if (cmdData == null) 
			{
				Debug.LogError( "[ GetGrandJpCallback ] sArkType=" + sArkType + " arkStatus=" + status.ToString() + " arkData=null" + "  sn=" + sSN);
				return;
			}

			try
			{
				JSON[] jsonDataArray =  cmdData.ToArray<JSON>("data");
				
				if (jsonDataArray == null)
				{
					Debug.LogError("The Json Data is NULL !!!!!");
					return;
				}

                if (m_JackpotInGameDataList == null)
                {
                    m_JackpotInGameDataList = new Dictionary<int, JackpotInGameData>();
                }
                else
                {
                    // The dictionary is emptied before refilling, so games missing from the latest
                    // response disappear.
                    m_JackpotInGameDataList.Clear();
                }
				
				foreach (JSON jsonCheckData in jsonDataArray)
				{
					JackpotInGameData jackpotInGameData = SetInGameJackpotData(jsonCheckData);
					// Add throws on a duplicate game_id. The catch then logs it, and the entries
					// added before it remain.
					m_JackpotInGameDataList.Add(jackpotInGameData.GameID, jackpotInGameData);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}

		/// <summary>
		/// Maps game_id, jp_basic and the jp_value array into one record.
		/// </summary>
		private JackpotInGameData SetInGameJackpotData(JSON _JsonData)
	    {
		    return new JackpotInGameData 
		    {
		       GameID			= _JsonData.ToInt("game_id"),
				JackpotBasic	= _JsonData.ToDouble("jp_basic"),
				GameJackpotList = _JsonData.ToArray<double>("jp_value")
		    };
	    }
	}
}
