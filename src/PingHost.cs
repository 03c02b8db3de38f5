/*
 * Measures response times to servers and records location fields from their JSON replies.
 * PingServer and PingCnServer each bump a shared pending-ping counter and start a coroutine that
 * fetches the URL iTryTimes times. That coroutine times each try and stores the average in
 * m_PingTimeDic and any "country" in m_CountryDic. The two coroutines have identical bodies.
 * GetAvgTime and GetCountry read those maps, returning -1 and an empty string on a miss. Awake
 * keeps the first instance as a persistent singleton and deactivates any later one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PingHost : MonoBehaviour
{
	private static PingHost s_monoRef = null;
	public static PingHost MonoRef { get { return s_monoRef; } }

	/// <summary>
	/// Shared by every running ping, so concurrent pings overwrite it; the per-server result lives
	/// in m_PingTimeDic.
	/// </summary>
	private float m_fAvgTime = 0;
	private Dictionary<string, float> m_PingTimeDic = new Dictionary<string, float>();
	private Dictionary<string, string> m_CountryDic = new Dictionary<string, string>();
	/// <summary>
	/// m_iErrorCnt and m_iPingCnt are shared by all pings, and both reset to 0 whenever any ping
	/// coroutine finishes.
	/// </summary>
	private int m_iErrorCnt = 0;
	private int m_iPingCnt = 0;

	public string m_PlayerCountry = String.Empty;
	public string m_PlayerIP = String.Empty;
	public string m_PlayerRegion = String.Empty;

	void Awake()
	{
		if (s_monoRef == null)
		{
			s_monoRef = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			// The duplicate stays in the scene but inactive, and MonoRef keeps pointing at the
			// first instance.
			gameObject.SetActive(false);
			Debug.LogError(GetType().Name + " Double SingleMono");
		}
	}

	void OnDestroy()
	{
		// Only the registered instance clears MonoRef, so destroying a duplicate leaves it intact.
		if (s_monoRef == this)
		{
			s_monoRef = null;
		}
	}

	/// <summary>
	/// Returns -1 for a server never pinged and 0 while its ping is still running, because the
	/// coroutine seeds the entry with 0.
	/// </summary>
	public float GetAvgTime(string sServer)
	{
		if (m_PingTimeDic.ContainsKey(sServer))
		{
			return m_PingTimeDic[sServer];
		}
		return -1;
	}

	public string GetCountry(string sServer)
	{
		if (m_CountryDic.ContainsKey(sServer))
		{
			return m_CountryDic[sServer];
		}

		return String.Empty;
	}

	public void PingServer(string sServer, int iTryTimes, bool bIsShowDisconnect = false)
	{
		m_iPingCnt++;
		StartCoroutine(PingUpdate(sServer, iTryTimes, bIsShowDisconnect));
	}

	/// <summary>
	/// Pings the cn server.
	/// </summary>
	/// <param name="sServer">S server.</param>
	/// <param name="iTryTimes">I try times.</param>
	/// <param name="bIsShowDisconnect">If set to <c>true</c> b is show disconnect.</param>
	public void PingCnServer(string sServer, int iTryTimes, bool bIsShowDisconnect = false)
	{
		m_iPingCnt++;
		StartCoroutine(PingCnUpdate(sServer, iTryTimes, bIsShowDisconnect));
	}

	IEnumerator PingUpdate(string sServer, int iTryTimes, bool bIsShowDisconnect)
	{
		if (m_PingTimeDic.ContainsKey(sServer))
		{
			m_PingTimeDic[sServer] = 0;
		}
		else
		{
			m_PingTimeDic.Add(sServer, 0);
		}

		m_fAvgTime = 0;
		float fTotalTime = 0;
		// Each try is measured from Reset to GetTime.
		Timer timer = new Timer();
		for (int i = 0; i < iTryTimes; i++)
		{
			timer.Reset();
			WWW pinger = new WWW(sServer);
			// Yields once per frame until the request finishes, so each measured time is rounded
			// up to frame boundaries.
			while (!pinger.isDone)
			{
				yield return null;
			}
			float fDeltaTime = timer.GetTime();
			if (string.IsNullOrEmpty(pinger.error))
			{
				JSON jRes = new JSON();
				jRes.serialized = pinger.text;
				if (jRes.fields.ContainsKey("country"))
				{
					if (m_CountryDic.ContainsKey(sServer))
					{
						m_CountryDic[sServer] = jRes.ToString("country");
					}
					else
					{
						m_CountryDic.Add(sServer, jRes.ToString("country"));
					}
					// Takes the latest country reply, even an empty one; ip and region are updated
					// only when non-empty.
					m_PlayerCountry = m_CountryDic[sServer];
				}

				if (jRes.fields.ContainsKey("ip") && !string.IsNullOrEmpty(jRes.ToString("ip")))
				{
					m_PlayerIP = jRes.ToString("ip");
				}

				if (jRes.fields.ContainsKey("region") && !string.IsNullOrEmpty(jRes.ToString("region")))
				{
					m_PlayerRegion = jRes.ToString("region");
				}
			}
			else
			{
				int iHttpStatusCode = GetHttpStatusCode(pinger);
				m_iErrorCnt++;
				// HTTP 500 forces the popup only when every ping started so far has failed. For
				// example, with two pings started and one error counted, 1 ≠ 2, so no popup
				// appears unless the caller asked for one.
				if (iHttpStatusCode == 500 && m_iErrorCnt == m_iPingCnt)
				{
					bIsShowDisconnect = true;
				}

				if (bIsShowDisconnect)
				{
					ErrorInfo errorInfo = new ErrorInfo(ErrorType.CONFIG_ERROR, 12, null, CMD.DEFAULT);
					PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errorInfo, true);
				}
				// A failed try counts as 100000000 s. Three tries with one failure at 0.2 s each
				// average to about 33333333.5, so a single failure dominates the result.
				fDeltaTime = 100000000f;
			}
			fTotalTime += fDeltaTime;
		}
		// When iTryTimes is 0, the loop is skipped and 0/0 stores NaN.
		m_fAvgTime = fTotalTime / iTryTimes;
		m_PingTimeDic[sServer] = m_fAvgTime;
		m_iErrorCnt = 0;
		m_iPingCnt = 0;
	}

	/// <summary>
	/// Follows the same steps, with the same shared counters, as PingUpdate.
	/// </summary>
	IEnumerator PingCnUpdate(string sServer, int iTryTimes, bool bIsShowDisconnect)
	{
		if (m_PingTimeDic.ContainsKey(sServer))
		{
			m_PingTimeDic[sServer] = 0;
		}
		else
		{
			m_PingTimeDic.Add(sServer, 0);
		}

		m_fAvgTime = 0;
		float fTotalTime = 0;
		Timer timer = new Timer();
		for (int i = 0; i < iTryTimes; i++)
		{
			timer.Reset();
			WWW pinger = new WWW(sServer);
			while (!pinger.isDone)
			{
				yield return null;
			}
			float fDeltaTime = timer.GetTime();
			if (string.IsNullOrEmpty(pinger.error))
			{
				JSON jRes = new JSON();
				jRes.serialized = pinger.text;
				if (jRes.fields.ContainsKey("country"))
				{
					if (m_CountryDic.ContainsKey(sServer))
					{
						m_CountryDic[sServer] = jRes.ToString("country");
					}
					else
					{
						m_CountryDic.Add(sServer, jRes.ToString("country"));
					}
					m_PlayerCountry = m_CountryDic[sServer];
				}

				if (jRes.fields.ContainsKey("ip") && !string.IsNullOrEmpty(jRes.ToString("ip")))
				{
					m_PlayerIP = jRes.ToString("ip");
				}

				if (jRes.fields.ContainsKey("region") && !string.IsNullOrEmpty(jRes.ToString("region")))
				{
					m_PlayerRegion = jRes.ToString("region");
				}
			}
			else
			{
				int iHttpStatusCode = GetHttpStatusCode(pinger);
				m_iErrorCnt++;
				if (iHttpStatusCode == 500 && m_iErrorCnt == m_iPingCnt)
				{
					bIsShowDisconnect = true;
				}

                if (bIsShowDisconnect)
				{
					ErrorInfo errorInfo = new ErrorInfo(ErrorType.CONFIG_ERROR, 12, null, CMD.DEFAULT);
					PopUpMessageCtrl.ShowErrorMessage(PopUpMessageCtrl.ErrorMessageType.ERROR_STRING_MESSAGE, errorInfo, true);
                }
				fDeltaTime = 100000000f;
			}
			fTotalTime += fDeltaTime;
		}
		m_fAvgTime = fTotalTime / iTryTimes;
		m_PingTimeDic[sServer] = m_fAvgTime;
		m_iErrorCnt = 0;
		m_iPingCnt = 0;
	}

	/// <summary>
	/// Reads the "STATUS" header, such as "HTTP/1.1 500 Internal Server Error", splits it on
	/// spaces, and returns the second token only when there are more than two tokens. For example,
	/// "HTTP/1.1 500" yields 0. A parse exception is logged and 0 returned.
	/// </summary>
	int GetHttpStatusCode(WWW www)
	{
		try
		{
			if (www.isDone && www.responseHeaders.Count > 0)
			{
				foreach (var kvp in www.responseHeaders)
				{
					if (kvp.Key == "STATUS")
					{
						char[] separator = { ' ' };
						string[] strings = kvp.Value.Split(separator);
						if (strings.Length > 2)
						{
							return Convert.ToInt32(strings[1]);
						}
					}
				}
			}
			else
			{
				return 0;
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
		}

		return 0;
	}

}
