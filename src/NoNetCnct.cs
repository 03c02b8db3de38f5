/*
 * Serves canned server replies without a network. FakeNetCallback starts a coroutine that waits
 * half a second, picks a hard-coded JSON reply by command name, and hands it to the caller's
 * ArkCallback with status Ok. The reply depends only on the command name, and the command serial
 * number is echoed back as a string. The static MonoRef is set in Start and cleared in OnDestroy,
 * so it is null before Start runs and after the component is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ark;

public class NoNetCnct : MonoBehaviour
{
	public Dictionary<string, AstData> m_AstDic = new Dictionary<string, AstData>();

	private static NoNetCnct s_monoRef = null;
	public static NoNetCnct MonoRef { get { return s_monoRef; } }

    // Use this for initialization
    void Start()
	{
		s_monoRef = this;
	}

	void OnDestroy()
	{
		s_monoRef = null;
    }

	/// <summary>
	/// Shares FakeNetCallback's parameter list so that both can be invoked the same way as a real
	/// send.
	/// </summary>
	private IEnumerator FakeNetCallbackRountine(uint uiCmdSn, string sCmdId, string sCmdName, JSON cmdData, ArkClient.ArkCallback callback, float fTimeout = 5.0f, JSON extraLocalData = null)
	{
		// Because of this wait, the callback never runs in the same frame as the request; it fires
		// about 0.5 s later.
		yield return new WaitForSeconds(0.5f);
		JSON backcmdData = new JSON();
		switch (sCmdName)
		{
			// Every reply carries status msg "OK" and id 0. LOGIN returns null data.
			case "LOGIN":
				{
					backcmdData.serialized =
					"{" +
					"\"status\":{\"msg\":\"OK\",\"id\":0}" +
					" ,\"data\":null" +
					"}";
				}
				break;

			// One level-1 user with 100000 coins and a list of three games, each with four bet
			// entries; one entry has unlock_level -1.
			case "ENTER_MAIN_LOBBY":
				{
					backcmdData.serialized =
					"{" +
					"\"status\":{\"msg\":\"OK\",\"id\":0}" +
					",\"data\":{" +
					"\"user_info\":{\"game_level\":1,\"custom_country\":\"\",\"exp\":0,\"vip_level\":1,\"coin\":100000,\"nickname\":\"\"}" +
					",\"max_bet_id\":0" +
					",\"game_list\":[" +
					"{\"spec_bet_list\":[{\"bet_id\":0,\"total_bet\":125,\"unlock_level\":1},{\"bet_id\":1,\"total_bet\":250,\"unlock_level\":2},{\"bet_id\":2,\"total_bet\":625,\"unlock_level\":3},{\"bet_id\":3,\"total_bet\":1250,\"unlock_level\":5}],\"sort_id\":1,\"max_lines\":25,\"game_name_en\":\"Double Happiness\",\"game_name_cht\":\"囍\",\"game_name\":\"DoubleHappiness\",\"game_id\":\"Normal_DoubleHappiness\"}" +
					",{\"spec_bet_list\":[{\"bet_id\":4,\"total_bet\":5000,\"unlock_level\":1},{\"bet_id\":5,\"total_bet\":25000,\"unlock_level\":8},{\"bet_id\":6,\"total_bet\":50000,\"unlock_level\":10},{\"bet_id\":10,\"total_bet\":500000,\"unlock_level\":-1}],\"sort_id\":3,\"max_lines\":50,\"game_name_en\":\"50 Dragons\",\"game_name_cht\":\"運財龍神\",\"game_name\":\"50Dragons\",\"game_id\":\"Normal_50Dragons\"}" +
					",{\"spec_bet_list\":[{\"bet_id\":2,\"total_bet\":1250,\"unlock_level\":1},{\"bet_id\":3,\"total_bet\":2500,\"unlock_level\":5},{\"bet_id\":4,\"total_bet\":5000,\"unlock_level\":6},{\"bet_id\":5,\"total_bet\":25000,\"unlock_level\":8}],\"sort_id\":6,\"max_lines\":50,\"game_name_en\":\"Moon Festival\",\"game_name_cht\":\"中秋佳節\",\"game_name\":\"MoonFestival\",\"game_id\":\"Normal_MoonFestival\"}" +
					"]" +
					",\"level_info\":{\"max_bet_id\":0,\"game_level\":1,\"special_bonus\":400,\"next_exp\":50000,\"level_reward\":{},\"need_exp\":0}" +
					"}" +
					"}";
				}
				break;

			// Two friend entries, with "total" matching the list length of 2.
			case "GET_FRIENDS":
				{
					backcmdData.serialized =
					"{" +
					"\"status\":{\"msg\":\"OK\",\"id\":0}" +
					",\"data\":{" +
						"\"friend_list\":" +
						"[" +
						"{" +
							"\"status\":1" +
							",\"source\":" +
							"0" +
							",\"third_party_id\":" +
							"\"\"" +
							",\"third_party_type\":\"\"" +
							",\"friend_id\":\"10000004\"" +
							",\"game_level\":1" +
							",\"nickname\":\"YO豪\"" +
						"}" +
						",{" +
							"\"status\":1" +
							",\"source\":0" +
							",\"third_party_id\":\"\"" +
							",\"third_party_type\":\"\"" +
							",\"friend_id\":\"10000005\"" +
							",\"game_level\":1" +
							",\"nickname\":\"OH~YA\"" +
						"}" +
						"]" +
						",\"total\":2" +
						"}" +
					"}";
				}
				break;

			// Display info for a single user, with zero spin and win totals.
			case "GET_USER_DISPLAY_INFO":
				{
					backcmdData.serialized =
					"{" +
						"\"status\":{\"msg\":\"OK\",\"id\":0}" +
						",\"data\":{" +
						"\"user_id\":\"10000005\"" +
						",\"total_exp_amount\":0" +
						",\"vip_level\":1" +
						",\"total_win_amount\":0" +
						",\"third_party_nickname\":\"\"" +
						",\"max_win_amount\":0" +
						",\"third_party_id\":\"\"" +
						",\"total_spin_times\":0" +
						",\"game_level\":1" +
						",\"third_party_type\":\"\"" +
						",\"coin\":100000" +
						",\"nickname\":\"OH~YA\"" +
						",\"custom_country\":\"BR\"" +
						"}" +
						"}";
				}
				break;

			// Six coin products. In each, total coin equals base coin times free_rate coin over
			// 100, for example 50000 × 105 / 100 = 52500; coin05 has a null free_rate coin.
			case "GET_PRODUCT_LIST":
				{
					backcmdData.serialized =
					"{" +
					"\"status\":{\"msg\":\"OK\",\"id\":0}" +
					" ,\"data\":{" +
						"\"user_info\":{\"vip_level\":1,\"game_level\":1,\"user_id\":\"10000041\",\"coin\":100000,\"vip_point\":0}" +
						" ,\"product_list\":[" +
						"{\"pay_type\":\"GooglePlay\",\"total_item\":{\"coin\":52500,\"vip_point\":4}" +
						" ,\"product_id\":\"coin01\",\"free_rate\":{\"coin\":105,\"vip_point\":100}" +
						" ,\"currency_id\":\"USD\",\"base_item\":{\"coin\":50000,\"vip_point\":4}" +
						" ,\"pay_id\":\"dragon.coin01\",\"price\":0.99}" +
						" ,{\"pay_type\":\"GooglePlay\",\"total_item\":{\"coin\":330000,\"vip_point\":10}" +
						" ,\"product_id\":\"coin02\",\"free_rate\":{\"coin\":110,\"vip_point\":100}" +
						" ,\"currency_id\":\"USD\",\"base_item\":{\"coin\":300000,\"vip_point\":10}" +
						" ,\"pay_id\":\"dragon.coin02\",\"price\":5.99}" +
						" ,{\"pay_type\":\"GooglePlay\",\"total_item\":{\"coin\":600000,\"vip_point\":40}" +
						" ,\"product_id\":\"coin03\",\"free_rate\":{\"coin\":120,\"vip_point\":100}" +
						" ,\"currency_id\":\"USD\",\"base_item\":{\"coin\":500000,\"vip_point\":40}" +
						" ,\"pay_id\":\"dragon.coin03\",\"price\":9.99}" +
						" ,{\"pay_type\":\"GooglePlay\",\"total_item\":{\"coin\":1500000,\"vip_point\":100}" +
						" ,\"product_id\":\"coin04\",\"free_rate\":{\"coin\":150,\"vip_point\":100}" +
						" ,\"currency_id\":\"USD\",\"base_item\":{\"coin\":1000000,\"vip_point\":100}" +
						" ,\"pay_id\":\"dragon.coin04\",\"price\":19.99}" +
						" ,{\"pay_type\":\"GooglePlay\",\"total_item\":{\"coin\":8888888,\"vip_point\":300}" +
						" ,\"product_id\":\"coin05\",\"free_rate\":{\"coin\":null,\"vip_point\":100}" +
						" ,\"currency_id\":\"USD\",\"base_item\":{\"coin\":3000000,\"vip_point\":300}" +
						" ,\"pay_id\":\"dragon.coin05\",\"price\":59.99}" +
						" ,{\"pay_type\":\"GooglePlay\",\"total_item\":{\"coin\":12000000,\"vip_point\":800}" +
						" ,\"product_id\":\"coin06\",\"free_rate\":{\"coin\":200,\"vip_point\":100}" +
						" ,\"currency_id\":\"USD\",\"base_item\":{\"coin\":6000000,\"vip_point\":800}" +
						" ,\"pay_id\":\"dragon.coin06\",\"price\":99.99}" +
						" ],\"vip_level_info\":{\"need_vip_point\":0,\"name\":\"A\",\"next_vip_point\":550,\"vip_level\":1}" +
						"}" +
					"}";
				}
				break;

			// An unknown name logs an error but still reaches the callback, which receives an
			// empty JSON and status Ok.
			default:
				Debug.LogError("NO NET sCmdName: " + sCmdName);
				break;
		}
		// Passes the type "command", Ok, the reply, the serial number as a string, and null for
		// both the connection and the extra data.
		callback(
			"command",
			ArkClient.ResultStatus.Ok,
			backcmdData,
			uiCmdSn.ToString(),
			null,
			null);
	}

	/// <summary>
	/// StartCoroutine needs this component's GameObject to be active, so the call should target an
	/// active instance such as MonoRef.
	/// </summary>
	public void FakeNetCallback(uint uiCmdSn, string sCmdId, string sCmdName, JSON cmdData, ArkClient.ArkCallback callback, float fTimeout = 5.0f, JSON extraLocalData = null)
	{
		StartCoroutine(FakeNetCallbackRountine(uiCmdSn, sCmdId, sCmdName, cmdData, callback, fTimeout, extraLocalData));
	}
}
