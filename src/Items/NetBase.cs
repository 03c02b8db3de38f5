/*
 * Sends item commands to the server through NetCnct's SendCmd, or, through FakeSend, replies with
 * JSON read from local files after a random delay. FakeSend loads a file only for GET_BAG_ITEMS
 * and passes it to the callback from a coroutine started by ArkUtility.StartAsync.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Ark;

namespace Items
{
	/// <summary>
	/// 與端互動的主類別
	/// </summary>
	public class NetBase
	{
		public delegate void PlatformSendCmd(CMD cmdName, JSON cmdData, ArkClient.ArkCallback callback, CmdData.LEVEL lvl = CmdData.LEVEL.NOMRAL, float fDelayTime = 0);

		/// <summary>
		/// Bound to the NetCnct singleton when NetBase is constructed.
		/// </summary>
		PlatformSendCmd SendCmd = NetCnct.Instance.SendCmd;

		public void Send(CMD Cmd, JSON jsonData, CmdData.LEVEL lvl, ArkClient.ArkCallback callBackFun = null, float fDelayTime = 0, JSON extraJson = null)
		{
			// Reorders the arguments to fit the delegate, with the callback placed before the
			// level.
			SendCmd(Cmd, jsonData, callBackFun, lvl, fDelayTime);
		}

		static string FAKE_DATA_PATH = @"Assets\Script\Item\FakeData\";
		public void FakeSend(CMD cmd, JSON jsonData, ArkClient.ArkCallback callBackFun, float _delayMinTime = 0, float _delayMaxTime = 0)
		{
			JSON retData = new JSON();
			switch (cmd)
			{
				case CMD.GET_BAG_ITEMS:
					// The file name is the command name, so the file read is
					// FakeData\GET_BAG_ITEMS.json.
					retData = LoadJsonFile(cmd.ToString());
					break;
				default:
					Debug.Log("[FakeSend] Can not dealing with this protocal : " + cmd.ToString());
					break;
			}

			// The delay is drawn between the two bounds; with both left at 0 the reply comes after
			// a zero-second wait.
			ArkUtility.StartAsync(CallbackDelay(retData, callBackFun, UnityEngine.Random.Range(_delayMinTime, _delayMaxTime)));
		}

		private IEnumerator CallbackDelay(JSON retData, ArkClient.ArkCallback callBackFun, float _delayTime)
		{
			yield return new WaitForSeconds(_delayTime);
			// Every fake reply reports an Ok status, even when the data is empty or null.
			callBackFun.Invoke(string.Empty, ArkClient.ResultStatus.Ok, retData, string.Empty, null, null);
		}

		private JSON LoadJsonFile(string sFileName)
		{
			try
			{
				string _Path = string.Format("{0}{1}.json", FAKE_DATA_PATH, sFileName);
				string _FileString = File.ReadAllText(_Path);
				// 換行\n \r \t
				_FileString = _FileString.Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty);
				return new JSON()
				{
					serialized = _FileString
				};
			}
			catch
			{
				Debug.LogError("Can not found fake data. You need to create a JSON file under the " + FAKE_DATA_PATH);
				return null;
			}
		}

	}
}
