/*
 * Opens and closes named popup windows for the tournament screens and keeps a dark screen blocker
 * in step with them. A window's name is found in m_MsgNameList, and that index selects its object
 * in m_MsgPrefabList; a missing object is loaded from the bundle under m_MsgRoot on first use.
 * Windows are driven through their PKTourMsgBase, whose internal close callback hides the blocker
 * once no window is active. Instance is set in Start and cleared in OnDestroy. The remaining
 * public methods find an active TicketPay or BattleResult window and pass updates to components
 * inside it.
 */
using FishCore;
using System.Collections;
using UnityEngine;

namespace PKTournament {
	public class PKTourWindowHandler : MonoBehaviour {
		/// <summary>
		/// MsgSetOpen receives list indices cast to this type, so its values act only as positions
		/// in m_MsgPrefabList.
		/// </summary>
		public enum Msg {
			AppVersionUpdate,
			GameNotExits,
		}

		public static PKTourWindowHandler Instance;

		/// <summary>
		/// Parallel with m_MsgNameList: entry i is the window named m_MsgNameList[i], and a null
		/// entry is filled from the bundle when first opened.
		/// </summary>
		public GameObject[] m_MsgPrefabList;
		public string[] m_MsgNameList;
		public GameObject m_Dark;
		GameObject m_Loading;

		private const string c_strResultPrefabNm = "BattleResult";
		private const string c_strTicketPay = "TicketPay";

		/// <summary>
		/// Only the latest delayed close is held here, and that is the one OnDestroy stops.
		/// </summary>
		private Coroutine m_DelayCallCloseMsg = null;

		public Transform m_MsgRoot;


		/// <summary>
		/// Instance is set here rather than in Awake, so it is still null while other objects run
		/// Awake.
		/// </summary>
		void Start() {
			Instance = this;
			DarkSetActive(false);
			SetupCloseCallback();
			SetAllMsgClose();
		}

		void OnDestroy() {
			if (m_DelayCallCloseMsg != null) StopCoroutine(m_DelayCallCloseMsg);
			Instance = null;
		}

		/// <summary>
		/// Data reaches the window only when it is non-null, but the blocker is shown in either
		/// case.
		/// </summary>
		public void OpenMsg(string name, JSON data = null, MsgCallback closeCallback = null) {
			TrySetActive(name, true, data, closeCallback);
		}

		public void CloseMsg(string name, float delayTime = 0.0f) {
			// A zero delay closes at once; any other value waits that many seconds in a coroutine.
			if (delayTime == 0.0f) {
				TrySetActive(name, false);
			} else {
				m_DelayCallCloseMsg = StartCoroutine(DoCloseMsgAfterDelayTime(name, delayTime));
			}
		}

		private IEnumerator DoCloseMsgAfterDelayTime(string name, float delayTime) {
			yield return new WaitForSeconds(delayTime);
			TrySetActive(name, false);
		}

		/// <summary>
		/// Windows already in the list get the internal close callback here; windows loaded later
		/// get it in TrySetActive.
		/// </summary>
		private void SetupCloseCallback() {
			for (int i = 0; i < m_MsgPrefabList.Length; i++) {
				if (m_MsgPrefabList[i] != null && m_MsgPrefabList[i].GetComponent<PKTourMsgBase>() != null) {
					m_MsgPrefabList[i].GetComponent<PKTourMsgBase>().SetCloseInternalCallback(CloseCallback);
				}
			}
		}

		//callback for close btn
		private void CloseCallback(string name) {
			if (!HaveMsgOpen()) {
				DarkSetActive(false);
			}
		}

		private void TrySetActive(string name, bool active, JSON data = null, MsgCallback closeCallback = null) {
			int msgType = -1;
			// The search stops at the shorter of the two lists; an unknown name leaves msgType at
			// -1 and the call does nothing.
			for (int i = 0; i < m_MsgNameList.Length && i < m_MsgPrefabList.Length; i++) {
				if (m_MsgNameList[i] == name) {
					msgType = i;
					break;
				}
			}
			if (msgType != -1) {
				if (m_MsgPrefabList[msgType] == null) {
					// A window missing from the scene is created from the bundle by name and reset
					// to the root's origin and unit scale. It then gets the same internal close
					// callback that SetupCloseCallback gives scene windows.
					GameObject msgPrefab = BundleCtrl.Instance.GetResObject(name) as GameObject;
					if (msgPrefab != null) {
						m_MsgPrefabList[msgType] = GameObject.Instantiate(msgPrefab);
						m_MsgPrefabList[msgType].transform.parent = m_MsgRoot;
						m_MsgPrefabList[msgType].transform.localPosition = Vector3.zero;
						m_MsgPrefabList[msgType].transform.localScale = Vector3.one;
						if (m_MsgPrefabList[msgType].GetComponent<PKTourMsgBase>() != null) {
							m_MsgPrefabList[msgType].GetComponent<PKTourMsgBase>().SetCloseInternalCallback(CloseCallback);
						}
					}
				}
				MsgSetOpen((Msg)msgType, active, data, closeCallback);
			}
		}

		private void MsgSetOpen(Msg msg, bool active, JSON data = null, MsgCallback closeCallback = null) {
			int i = (int)msg;
			if (i < m_MsgPrefabList.Length) {
				if (closeCallback != null) {
					m_MsgPrefabList[i].GetComponent<PKTourMsgBase>().SetCloseExternalCallback(closeCallback);
				}
				// Opening resets the scale tween so each opening plays its grow animation from the
				// start.
				if (data != null) {//open
					m_MsgPrefabList[i].GetComponent<PKTourMsgBase>().SetOpen(data);
					//tween
					var tweenScale = m_MsgPrefabList[i].GetComponent<TweenScale>();
					if (tweenScale != null) {
						tweenScale.ResetToBeginning(true);
						tweenScale.PlayForward();
					}
				}
				if (active) DarkSetActive(true);
				else {//close
					// Closing goes through the window's OnClose, and the blocker stays up while
					// any other window is still active.
					m_MsgPrefabList[i].GetComponent<PKTourMsgBase>().OnClose();
					if (!HaveMsgOpen()) DarkSetActive(false);
				}
			}
		}

		private void SetAllMsgClose() {
			for (int i = 0; i < m_MsgPrefabList.Length; i++) {
				if (m_MsgPrefabList[i] != null) {
					m_MsgPrefabList[i].SetActive(false);
				}
			}
		}

		private bool HaveMsgOpen() {
			bool haveOpen = false;
			for (int i = 0; i < m_MsgPrefabList.Length; i++) {
				if (m_MsgPrefabList[i] != null && m_MsgPrefabList[i].activeSelf) {
					haveOpen = true;
					break;
				}
			}
			return haveOpen;
		}

		/// <summary>
		/// The blocker is created lazily from the bundle, and SetActive is called only when the
		/// state actually changes.
		/// </summary>
		private void DarkSetActive(bool active) {
			if (m_Dark == null) {
				GameObject darkPrefab = BundleCtrl.Instance.GetResObject("PKDarkScreenBlocker") as GameObject;
				if (darkPrefab != null) {
					m_Dark = GameObject.Instantiate(darkPrefab);
					m_Dark.transform.parent = m_MsgRoot;
					m_Dark.transform.localPosition = Vector3.zero;
					m_Dark.transform.localScale = Vector3.one;
				}
			}
			if (m_Dark != null && m_Dark.activeSelf != active) {
				m_Dark.SetActive(active);
			}
		}
		public void ShowLoadingCircle(bool active = true, bool showTips = false, string strTip = "") {
			if (m_Loading == null)
			{
				GameObject loadingPrefab = BundleCtrl.Instance.GetResObject("PKLoadingWithTip") as GameObject;
				if (loadingPrefab != null) {
					m_Loading = GameObject.Instantiate(loadingPrefab);
					m_Loading.transform.parent = m_MsgRoot;
					m_Loading.transform.localPosition = Vector3.zero;
					m_Loading.transform.localScale = Vector3.one;
				}
			}
			// The tip label is set only when the loader switches on, so a repeat call while it is
			// visible leaves the older tip in place.
			if (m_Loading != null && m_Loading.activeSelf != active) {
				m_Loading.SetActive(active);
				UILabel lab = m_Loading.GetComponentInChildren<UILabel>(true);
				if (lab != null && active) {
					// A null tip or showTips false hides the label.
					if (showTips && strTip != null) {
						lab.text = strTip;
						lab.gameObject.SetActive(true);
					} else {
						lab.gameObject.SetActive(false);
					}
				}
			}
		}

		public void ShowErrorMessageNoBtn(string context) {
			if (!string.IsNullOrEmpty(context)) {
				PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, context, null, string.Empty, false, true);
			}
		}

		public void ShowErrorMessageAndBackToPKLobby(string context) {
			if (!string.IsNullOrEmpty(context)) {
				// The popup receives this object and the name of BackToPKLobby, the method below
				// that returns to the PK lobby.
				PopUpMessageCtrl.ShowStringPopUpMessage(PopUpMessageCtrl.StringMessageType.STRING_MESSAGE, context, gameObject, "BackToPKLobby", false, true);
			}
		}

		public void BackToPKLobby() {
			if (PKTourCtrl.Instance != null) {
				PKTourCtrl.Instance.ToPKLobby();
			}
		}

		public void ShowPlayerInfo(string strUserID) {
			FriendData data = new FriendData();
			data.m_sFriendCode = strUserID;
			PopUpMessageCtrl.ShowSocialPanelMessage(PopUpMessageCtrl.SocialPanelMessageType.PROFILE_MESSAGE, data, true);
		}

		/// <summary>
		/// Opponent scores are forwarded only while the result window exists and is active, and
		/// only when the data has an opponent_score field.
		/// </summary>
		public void UpdateResult(JSON data) {
			int msgType = -1;
			for (int i = 0; i < m_MsgNameList.Length && i < m_MsgPrefabList.Length; i++) {
				if (m_MsgNameList[i] == c_strResultPrefabNm) {
					msgType = i;
					break;
				}
			}
			if (msgType != -1) {
				if (m_MsgPrefabList[msgType] != null && m_MsgPrefabList[msgType].activeSelf) {
					PKTourWindowUnfinish unfinish = m_MsgPrefabList[msgType].GetComponentInChildren<PKTourWindowUnfinish>();
					if (unfinish != null && data.fields.ContainsKey("opponent_score")) {
						unfinish.UpdateOppoScore(data.ToDouble("opponent_score"));
					}
				}
			}
		}

		/// <summary>
		/// Ticket counts go first to an active TicketPay window, then to the lose panel inside an
		/// active result window.
		/// </summary>
		public void UpdateTicketNum(int _ticketNum) {
			int msgType = -1;
			for (int i = 0; i < m_MsgNameList.Length && i < m_MsgPrefabList.Length; i++) {
				if (m_MsgNameList[i] == c_strTicketPay) {
					if (m_MsgPrefabList[i] != null && m_MsgPrefabList[i].activeSelf) {
						msgType = i;
						break;
					}
				}
			}
			if (msgType != -1) {
				if (m_MsgPrefabList[msgType] != null && m_MsgPrefabList[msgType].activeSelf) {
					PKTourMsgTicketPay ticketPay = m_MsgPrefabList[msgType].GetComponentInChildren<PKTourMsgTicketPay>();
					if (ticketPay != null) {
						ticketPay.UpdateTicketNum(_ticketNum);
					}
				}
			}

			//update not enough ticket message ticket num.(pktour match lose)
			for (int i = 0; i < m_MsgNameList.Length && i < m_MsgPrefabList.Length; i++) {
				if (m_MsgNameList[i] == c_strResultPrefabNm) {
					if (m_MsgPrefabList[i] != null && m_MsgPrefabList[i].activeSelf) {
						msgType = i;
						break;
					}
				}
			}
			if (msgType != -1) {
				if (m_MsgPrefabList[msgType] != null && m_MsgPrefabList[msgType].activeSelf) {
					PKTourWindowLose ticketPay = m_MsgPrefabList[msgType].GetComponentInChildren<PKTourWindowLose>();
					if (ticketPay != null) {
						ticketPay.UpdateTicketNum(_ticketNum);
					}
				}
			}
		}

		/// <summary>
		/// Like the three methods after it, this finds a window by name and acts only if that
		/// window exists and is active; a missing component is skipped quietly.
		/// </summary>
		public void ShowTicketAnimationInLoseResult() {
			int msgType = -1;
			for (int i = 0; i < m_MsgNameList.Length && i < m_MsgPrefabList.Length; i++) {
				if (m_MsgNameList[i] == c_strResultPrefabNm) {
					msgType = i;
					break;
				}
			}
			if (msgType != -1) {
				if (m_MsgPrefabList[msgType] != null && m_MsgPrefabList[msgType].activeSelf) {
					PKTourWindowLose lose = m_MsgPrefabList[msgType].GetComponentInChildren<PKTourWindowLose>();
					if (lose != null) {
						lose.ShowTicketAnimation();
					}
				}
			}
		}

		public void ShowTicketAnimationInTicketPay() {
			int msgType = -1;
			for (int i = 0; i < m_MsgNameList.Length && i < m_MsgPrefabList.Length; i++) {
				if (m_MsgNameList[i] == c_strTicketPay) {
					msgType = i;
					break;
				}
			}
			if (msgType != -1) {
				if (m_MsgPrefabList[msgType] != null && m_MsgPrefabList[msgType].activeSelf) {
					PKTourMsgTicketPay ticketPay = m_MsgPrefabList[msgType].GetComponentInChildren<PKTourMsgTicketPay>();
					if (ticketPay != null) {
						ticketPay.ShowTicketAnimation();
					}
				}
			}
		}

		public void ResetTicketCanPress() {
			int msgType = -1;
			for (int i = 0; i < m_MsgNameList.Length && i < m_MsgPrefabList.Length; i++) {
				if (m_MsgNameList[i] == c_strTicketPay) {
					msgType = i;
					break;
				}
			}
			if (msgType != -1) {
				if (m_MsgPrefabList[msgType] != null && m_MsgPrefabList[msgType].activeSelf) {
					PKTourMsgTicketPay ticketPay = m_MsgPrefabList[msgType].GetComponentInChildren<PKTourMsgTicketPay>();
					if (ticketPay != null) {
						ticketPay.ResetCanPress();
					}
				}
			}
		}

		public void ResetLoseResultButtonCanPress() {
			int msgType = -1;
			for (int i = 0; i < m_MsgNameList.Length && i < m_MsgPrefabList.Length; i++) {
				if (m_MsgNameList[i] == c_strResultPrefabNm) {
					msgType = i;
					break;
				}
			}
			if (msgType != -1) {
				if (m_MsgPrefabList[msgType] != null && m_MsgPrefabList[msgType].activeSelf) {
					PKTourWindowLose lose = m_MsgPrefabList[msgType].GetComponentInChildren<PKTourWindowLose>();
					if (lose != null) {
						lose.ResetCanPress();
					}
				}
			}
		}
	}
}
