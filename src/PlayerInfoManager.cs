/*
 * Tracks the players at a four-seat table, keyed by seat id, and mirrors them onto per-seat UI
 * panels and weapon controllers. EnterMainGameRoom parses the room, user and seat, clears the
 * records and calls UpdateAllPlayerData, which builds or refreshes records from server JSON,
 * reverses the seat lists when the local seat is 2 or 3, then runs UpdateBetIndex and
 * UpdatePlayerDataToUI to open occupied seats. The local player's credit lives in m_dCredit and is
 * kept in step by UpdatePlayerMoney. AddMyMoney queues gains that CoroutineAddMoney applies one at
 * a time with a floating "+amount" label.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using OceanKing;

public class PlayerInfoManager : MonoBehaviour 
{
	/// <summary>
	/// Seat capacity; seat ids at or above it are stored under seat 0.
	/// </summary>
	private int IPLAYER_COUNT = 4;
    private bool m_IsFeaturePlaying = false;
    private int m_FeaturePlayType;



    public int m_iRoomID;
	public int m_iUserID;
	public int m_iSeatID;
	public double m_dCredit;

    public int m_iBetIndex;
    /// <summary>
    /// Bet amounts in order; m_iBetIndex is the position of m_iPlayerBet in this table.
    /// </summary>
    [HideInInspector]
    public int[] m_nBetNumber;
    /// <summary>
    /// When not -1, replaces the server's last bet for the local player when their record is first
    /// added.
    /// </summary>
    [HideInInspector]
    public int m_iInitBet = -1;
    public List<GameObject> NGUIPlayerPosition = new List<GameObject>();
    public List<Transform> PlayerInfoPosition = new List<Transform>();

    /// <summary>
    /// Keyed by seat id, not user id; a missing key means the seat is empty.
    /// </summary>
    public Dictionary<int, PlayerInfo> m_PlayerData = new Dictionary<int, PlayerInfo>();

    public List<OceanKing_UIPlayerInfos> m_PlayerUIs;
    public List<OceanKing_WeaponController> m_WeaponControls;

	public int m_iPlayerBet;

    private bool m_IsReverseSeat = false; //Is the position of seats reversed?
    
	//----- play Effect -----
	private UILabel[] m_EffectLabels = new UILabel[5];
	/// <summary>
	/// Next slot in the five-entry m_EffectLabels ring; wraps from 4 back to 0.
	/// </summary>
	private int m_EffectLabelCount = 0;
	private Queue<double> m_AddMoneyQueue = new Queue<double>();
	private Vector3 m_EffectStartPos;
	private Vector3 m_EffectEndPos;
	/// <summary>
	/// True while CoroutineAddMoney is draining the queue, so AddMyMoney does not start a second
	/// copy.
	/// </summary>
	private bool isRunningAddMoney = false;

    private bool m_IsPlayCoinInSound = false;
	// =================instance=====================
	private static PlayerInfoManager _instance = null;

	/// <summary>
	/// Falls back to a scene lookup by path when read before Start has assigned the instance.
	/// </summary>
	public static PlayerInfoManager Instance {
		get {
			if(_instance == null) {
				_instance = GameObject.Find("/Managers/PlayerInfoManager").GetComponent<PlayerInfoManager>();
			}
			
			return _instance;
		}
	}

	public int GetPlayerCount()
	{
		return IPLAYER_COUNT;
	}

    public bool IsFeaturePlaying
    {
        get { return m_IsFeaturePlaying; }
        set { m_IsFeaturePlaying = value; }
    }

    public int FeaturePlayType
    {
        get { return m_FeaturePlayType; }
        set { m_FeaturePlayType = value; }
    }

    public bool IsReverseSeat
    {
        get { return m_IsReverseSeat; }
        set { m_IsReverseSeat = value; }
    }

	void Start () 
	{
		_instance = this;
        CloseAllSeat();
	}

	void OnDestroy()
	{
        if (NGUIPlayerPosition != null)
        {
            NGUIPlayerPosition.Clear();
            NGUIPlayerPosition = null;
        }
        _instance = null;
	}

	/// <summary>
	/// Linear scan over the seat records by user id; logs and returns null when no seat holds that
	/// user.
	/// </summary>
	public PlayerInfo GetPlayerInfo(int _iUserID)
	{

		foreach (PlayerInfo info in m_PlayerData.Values)
		{
			if (info.iUserID == _iUserID)
				return info;
		}
		Debug.Log("[PlayerInfoManager] ID:" + _iUserID + " GetPlayerInfo not found", Debug.PrintLevel.all);
		return null;
	}

	public PlayerInfo GetPlayerInfoByIndex(int index)
	{
		// The index is used as a seat key, so the key itself is checked rather than the count;
		// with seats 0 and 2 filled, index 1 returns null.
		if (m_PlayerData.ContainsKey(index))
			return m_PlayerData[index];

		Debug.LogError("[PlayerInfoManager] Player ID is exceed the upper limit : " + index);
		return null;
	}

	public void EnterMainGameRoom(string _iRoomID, string _iUserID, int _iSeatID, JSON[] _vecPlayerInfo)
	{
		// int.Parse throws on non-numeric ids; a seat id of 4 or more becomes 0, and the records
		// are cleared so seats from a previous room do not carry over.
		m_iRoomID = int.Parse(_iRoomID);
		m_iUserID = int.Parse (_iUserID);
        m_iSeatID = (_iSeatID < IPLAYER_COUNT) ? _iSeatID : 0;
        if (m_PlayerData != null) m_PlayerData.Clear();

		UpdateAllPlayerData(_vecPlayerInfo);
	}

	// 取得GUI順序 Seat ID
	public Transform GetPlayerPosition(int _iSeatID)
	{
        // Bounds come from the weapon system's PlayerTrans list, so null is returned when that
        // system is absent.
        if (OceanKing_WeaponSystem.Instance == null
            || _iSeatID < 0 || _iSeatID >= OceanKing_WeaponSystem.Instance.PlayerTrans.Count)
        {
            Debug.LogError("GetPlayerPosition");
            return null;
        }
        return OceanKing_WeaponSystem.Instance.PlayerTrans[_iSeatID];
	}

    // 取得GUI順序 Seat ID
    public Transform GetPlayerInfoPosition(int _iSeatID)
    {
        // Returns null when no weapon system instance exists or the seat is outside
        // PlayerInfoPosition.
        if (OceanKing_WeaponSystem.Instance == null
            || _iSeatID < 0 || _iSeatID >= PlayerInfoPosition.Count)
        {
            Debug.LogError("GetPlayerInfoPosition");
            return null;
        }
        return PlayerInfoPosition[_iSeatID];
    }

    // 取得NGUIPoint順序 Seat ID
    public Transform GetNGUIPlayerPosition(int _iSeatID)
    {
        if (NGUIPlayerPosition == null
            || _iSeatID < 0 || _iSeatID >= NGUIPlayerPosition.Count)
        {
            Debug.LogError("GetNGUIPlayerPosition");
            return null;
        }
        return NGUIPlayerPosition[_iSeatID].transform;
    }

    public bool IsOtherPlayersSeat(int _seatID)
    {
        return (_seatID != m_iSeatID);
    }

	public int GetPlayerSeat(int _iPlayerID)
	{
		// The local user is answered from m_iSeatID without a scan; any other user gets the seat
		// of the last matching record, or -1 if none matches.
		if (m_iUserID == _iPlayerID)
			return m_iSeatID;

		int iSeat = -1;
		foreach (PlayerInfo info in m_PlayerData.Values)
		{
			if (info.iUserID == _iPlayerID)
				iSeat = info.iSeatID;
		}
		Debug.Log("[PlayerInfoManager] ID:" + _iPlayerID + " GetPlayerSeat:" + iSeat, Debug.PrintLevel.all);
		return iSeat;

	}

	// 目前我使用的武器在哪個位置
	public Transform GetMyWeaponPosition()
	{
        if (OceanKing_WeaponSystem.Instance == null
			|| m_iSeatID >= OceanKing_WeaponSystem.Instance.PlayerTrans.Count)
            return null;
		return OceanKing_WeaponSystem.Instance.PlayerTrans[m_iSeatID];
	}

	// 輸入ID武器在哪裡
    public Transform GetWeaponPosition(int iSeatID)
    {
        if (OceanKing_WeaponSystem.Instance == null
            || iSeatID >= OceanKing_WeaponSystem.Instance.PlayerTrans.Count)
            return null;
        return OceanKing_WeaponSystem.Instance.PlayerTrans[iSeatID];
    }

    public UILabel GetBetLabel(int iSeatID)
    {
        // Null when there are no panels or the seat is past the end of the panel list.
        if (m_PlayerUIs.Count <= 0 || m_PlayerUIs.Count <= iSeatID)
            return null;

        return m_PlayerUIs[iSeatID].BetLabel;
    }


	public void UpdatePlayerDataToUI()
	{
		//update playerUI data
        
		foreach (int key in m_PlayerData.Keys)
		{
            // After ReverseSeatTransform, index i reaches the panel that was at Count-1-i before
            // reversal; seats past the panel list are skipped.
            if (key < m_PlayerUIs.Count)
            {
                    
                m_PlayerUIs[key].InitPlayer(m_PlayerData[key].iLv, m_PlayerData[key].iVip, m_PlayerData[key].sUserName, m_PlayerData[key].dFishCoin, m_PlayerData[key].sContry, m_PlayerData[key].iUserID.ToString());
                // The local seat shows the client-side bet m_iPlayerBet, other seats the server's
                // last bet.
                m_PlayerUIs[key].SetBetNumber((key == m_iSeatID) ? m_iPlayerBet : m_PlayerData[key].iBet);
                m_PlayerUIs[key].SetPlayerCoinUI((key == m_iSeatID) ? true : false);
                m_PlayerUIs[key].SetupThirdpartyInfo(m_PlayerData[key].sThirdPartyType, m_PlayerData[key].sThirdPartyID);
                OpenSeat(key);
            }
		}
        

        // The float label starts 70 units above the local Gold label and ends 120 above that, e.g.
        // Gold at (10, 20, 0) gives start (10, 90, 0) and end (10, 210, 0).
        m_EffectStartPos = m_PlayerUIs[m_iSeatID].Gold.transform.localPosition;
        if (m_iSeatID == 1 || m_iSeatID == 2)
        {
            m_EffectStartPos += new Vector3(0, 70, 0);
            m_EffectEndPos = new Vector3(m_EffectStartPos.x, m_EffectStartPos.y + 120, m_EffectStartPos.z);
        }
        else if (m_iSeatID == 0 || m_iSeatID == 3)
        {
            m_EffectStartPos += new Vector3(0, 70, 0);
            m_EffectEndPos = new Vector3(m_EffectStartPos.x, m_EffectStartPos.y + 120, m_EffectStartPos.z);
        }
	}

	/// <summary>
	/// Handles one queued amount every 0.5 s; each amount is credited as its label appears, so the
	/// balance rises in steps.
	/// </summary>
	public IEnumerator CoroutineAddMoney()
	{
		while (m_AddMoneyQueue.Count > 0)
		{
            isRunningAddMoney = true;
			double dFishCoin = m_AddMoneyQueue.Dequeue();
			// Cloning the Gold label gives the float label its font and style; when a slot is
			// reused after five labels, the earlier label object stays alive until its own tween
			// callback destroys it.
			m_EffectLabels[m_EffectLabelCount] = Instantiate(m_PlayerUIs[m_iSeatID].Gold) as UILabel;
            // Seats 1 and 2 right-align the text, the other seats left-align it.
            m_EffectLabels[m_EffectLabelCount].alignment = (m_iSeatID == 1 || m_iSeatID == 2) ? NGUIText.Alignment.Right : NGUIText.Alignment.Left;
            m_EffectLabels[m_EffectLabelCount].text = "+"+string.Format("{0:N0}", dFishCoin);
			m_EffectLabels[m_EffectLabelCount].transform.parent = m_PlayerUIs[m_iSeatID].Gold.transform.parent;
            m_EffectLabels[m_EffectLabelCount].transform.localPosition = m_EffectStartPos;
			m_EffectLabels[m_EffectLabelCount].transform.localScale = new Vector3(1, 1, 1);
			m_EffectLabels[m_EffectLabelCount].fontSize = 44;

			TweenPosition tw = TweenPosition.Begin(m_EffectLabels[m_EffectLabelCount].gameObject, 1.5f, m_EffectEndPos);
			tw.method = UITweener.Method.Linear;
			TweenAlpha ta =  TweenAlpha.Begin(m_EffectLabels[m_EffectLabelCount].gameObject, 2f, 0f);
			ta.from = 1f;
			if(tw != null)
			{
				tw.eventReceiver = this.gameObject;
				// When the 1.5 s move ends, AddHintFinished destroys the label, before the 2 s
				// fade reaches zero.
				tw.callWhenFinished = "AddHintFinished";
			}
            m_dCredit += dFishCoin;
            // UpdatePlayerMoney also writes the value back into m_dCredit and the seat record,
            // keeping all three equal.
            UpdatePlayerMoney(m_iSeatID, m_dCredit);

            m_EffectLabelCount = (m_EffectLabelCount == m_EffectLabels.Length - 1) ? 0 : m_EffectLabelCount + 1;

            yield return new WaitForSeconds(0.5f);
		}
        isRunningAddMoney = false;
	}

	/// <summary>
	/// StartCoroutine runs the coroutine up to its first wait, so isRunningAddMoney is already true
	/// when this returns and later calls only enqueue; the coin sound plays once per drain started.
	/// </summary>
	public void AddMyMoney(double dFishCoin)
	{
        m_AddMoneyQueue.Enqueue(dFishCoin);
        if (!isRunningAddMoney)
        {
            PlayCoinInSound();
            StartCoroutine(CoroutineAddMoney());
        }
	}

	private void AddHintFinished(object sender)
	{
		// sender is the finished TweenPosition; destroying its GameObject removes the float label.
		if (sender != null){
			TweenPosition tw = sender as TweenPosition;
			Destroy(tw.gameObject);
		}
	}

	public void UpdateMyMoney(double dFishCoin)
	{
		UpdatePlayerMoney(m_iSeatID, dFishCoin);
	}

	public void UpdatePlayerMoney(int iSeat, double dFishCoin)
	{
        // Seats with no record or no panel are rejected and logged, so the record and panel are
        // updated together or not at all.
        if (m_PlayerData == null || iSeat >= m_PlayerUIs.Count || !m_PlayerData.ContainsKey(iSeat))
		{
			Debug.LogError("parameter out of range, iSeat:" + iSeat);
			return;
		}

		Debug.Log("[PlayerInfoManager].UpdatePlayerMoney seat:" + iSeat.ToString() + ", dFishCoin:" + dFishCoin.ToString(), Debug.PrintLevel.all);
		m_PlayerData[iSeat].dFishCoin = dFishCoin;
		m_PlayerUIs[iSeat].UpdateMoney(dFishCoin);

        if (iSeat == m_iSeatID)
            m_dCredit = dFishCoin;
	}

    public int GetPlayerVIP(int iSeat)
	{
        // The dictionary indexer throws KeyNotFoundException for an empty seat; IsSeatClosed can
        // be checked first.
        return m_PlayerData[iSeat].iVip;
	}

    public void CloseAllSeat()
    {
        // Any reversal is undone first so CloseSeat indices address the panels in their Inspector
        // order.
        if (m_IsReverseSeat)
        {
            ReverseSeatTransform();
            m_IsReverseSeat = false;
        }

        for (int i = 0; i < m_PlayerUIs.Count; i++)
        {
            CloseSeat(i);
        }
    }

    public void OpenSeat(int iSeat)
    {
        if (iSeat < m_PlayerUIs.Count)
        {
            m_PlayerUIs[iSeat].Open();
            // Full opacity for an occupied seat; the second argument tells the controller whether
            // the seat belongs to another player.
            m_WeaponControls[iSeat].SetTransparent(1.0f, IsOtherPlayersSeat(iSeat));
        }
    }

    public void CloseSeat(int iSeat)
    {
        if (iSeat < m_PlayerUIs.Count)
        {
            m_PlayerUIs[iSeat].Close();
            // Re-initialises the controller with 0, resets the gun rotation and switches to weapon
            // 0 before dimming it to half opacity.
            m_WeaponControls[iSeat].Init(0);
            m_WeaponControls[iSeat].ResetGunRotate();
            m_WeaponControls[iSeat].ChangeWeapon(0, false);
            m_WeaponControls[iSeat].SetTransparent(0.5f, IsOtherPlayersSeat(iSeat));
        }
    }

	public void UpdateAllPlayerData(JSON[] _vecPlayerInfo)
	{
        // A list longer than four entries is rejected whole, though the reversal check and UI
        // refresh below still run.
        if (_vecPlayerInfo.Length <= IPLAYER_COUNT)
		{
			for (int i = 0; i < _vecPlayerInfo.Length; i++)
			{
                int iSeatId = _vecPlayerInfo[i].ToInt("seat_id");
                if (m_PlayerData.ContainsKey(iSeatId))
                {
                    PlayerInfo player = m_PlayerData[iSeatId];
                    player.iSeatID = iSeatId;

                    // e.g. seat_id 6 is stored under seat 0, while the ContainsKey check above
                    // used the raw value.
                    player.iSeatID = (player.iSeatID < IPLAYER_COUNT ? player.iSeatID : 0);
                    
                    player.iUserID = _vecPlayerInfo[i].ToInt("user_id");
                    // Server balance and last bet do not overwrite the local seat's record; other
                    // seats take them as sent.
                    if (iSeatId != m_iSeatID)
                    {
                        player.dFishCoin = _vecPlayerInfo[i].ToDouble("balance");
                        player.iBet = _vecPlayerInfo[i].ToInt("last_bet");
                    }
                    player.iVip = _vecPlayerInfo[i].ToInt("vip_level");
                    player.sUserName = _vecPlayerInfo[i].ToString("nickname");
                    player.bGunID = (sbyte)player.iSeatID;
                    player.iBulletType = _vecPlayerInfo[i].ToInt("bullet_type");
                    player.iLv = _vecPlayerInfo[i].ToInt("level");
                    player.sContry = _vecPlayerInfo[i].ToString("country");
                    // Only facebook and twitter set sThirdPartyID, from "id" and "pic_url"
                    // respectively; other types leave it unset.
                    if (_vecPlayerInfo[i].fields.ContainsKey("third_party_info"))
                    {
                        JSON json = _vecPlayerInfo[i].ToJSON("third_party_info");
                        player.sThirdPartyType = json.ToString("type");
                        if (player.sThirdPartyType == "facebook")
                        {
                            player.sThirdPartyID = json.ToString("id");
                        }
                        else if (player.sThirdPartyType == "twitter")
                        {
                            player.sThirdPartyID = json.ToString("pic_url");
                        }
                    }
                
                    m_PlayerData[player.iSeatID] = player;
                
                }
                else
                {
                    PlayerInfo player = new PlayerInfo();

                    player.iSeatID = iSeatId;

                    player.iSeatID = (player.iSeatID < IPLAYER_COUNT ? player.iSeatID : 0);

                    player.iUserID = _vecPlayerInfo[i].ToInt("user_id");
                    player.dFishCoin = _vecPlayerInfo[i].ToDouble("balance");
                    player.iVip = _vecPlayerInfo[i].ToInt("vip_level");
                    player.sUserName = _vecPlayerInfo[i].ToString("nickname");
                    player.bGunID = (sbyte)player.iSeatID;
                    player.iBet = _vecPlayerInfo[i].ToInt("last_bet");
                    player.iBulletType = _vecPlayerInfo[i].ToInt("bullet_type");
                    player.iLv = _vecPlayerInfo[i].ToInt("level");
                    player.sContry = _vecPlayerInfo[i].ToString("country");
                    if (_vecPlayerInfo[i].fields.ContainsKey("third_party_info"))
                    {
                        JSON json = _vecPlayerInfo[i].ToJSON("third_party_info");
                        player.sThirdPartyType = json.ToString("type");
                        if(player.sThirdPartyType == "facebook")
                        {
                            player.sThirdPartyID = json.ToString("id");
                        }
                        else if(player.sThirdPartyType == "twitter")
                        {
                            player.sThirdPartyID = json.ToString("pic_url");
                        }
                    }

                    m_PlayerData.Add(player.iSeatID, player);


                    // Only a newly added local record seeds m_dCredit and the bet; refreshing an
                    // existing record leaves them as they are.
                    if (m_iUserID == player.iUserID)
                    {
                        m_dCredit = player.dFishCoin;
                        if (m_iInitBet != -1) m_iPlayerBet = m_iInitBet;
                        else m_iPlayerBet = player.iBet;
                        // Picks the last index whose amount equals the bet; with no match
                        // m_iBetIndex keeps its old value.
                        for (int j = 0; j < m_nBetNumber.Length; j++)
                        {
                            if (m_nBetNumber[j] == m_iPlayerBet)
                            {
                                m_iBetIndex = j;
                            }
                        }
                    }
                }
			}
		}
		else
		{
            Debug.LogError("[PlayerInfoManager] The length of Player Data List is exceed the upper limit : " + _vecPlayerInfo.Length);
		}

        // With the local seat at 2 or 3, the panel and NGUI point lists are reversed once, e.g.
        // with four panels seat 3 then uses the panel first in the Inspector list;
        // m_WeaponControls and PlayerInfoPosition keep their order.
        if (!m_IsReverseSeat && m_iSeatID >= 2)
        {
            ReverseSeatTransform();
            m_IsReverseSeat = true;
        }


        UpdateBetIndex();
		UpdatePlayerDataToUI();
	}

    /// <summary>
    /// Same last-match search as in UpdateAllPlayerData, but skipped when the bet table is null or
    /// empty.
    /// </summary>
    void UpdateBetIndex()
    {
        if (m_nBetNumber != null && m_nBetNumber.Length > 0)
        {
            for (int i = 0; i < m_nBetNumber.Length; i++)
			{
				if (m_nBetNumber[i] == m_iPlayerBet)
				{
                    m_iBetIndex = i;
				}
			}
        }
    }
	public void PlayerLeave(int iSeat)
	{
		// Unknown seats are ignored, so a repeated leave does nothing.
		if (m_PlayerData.ContainsKey(iSeat))
		{
			m_PlayerData.Remove(iSeat);
            CloseSeat(iSeat);
		}
	}

    /// <summary>
    /// Reverses in place, so a second call restores the order; m_IsReverseSeat records which state
    /// is current.
    /// </summary>
    void ReverseSeatTransform()
    {
        m_PlayerUIs.Reverse();
        NGUIPlayerPosition.Reverse();
    }

	/// <summary>
	/// A seat counts as closed whenever it has no record.
	/// </summary>
	public bool IsSeatClosed(int iSeat)
	{
        if (m_PlayerData == null)
		{
			return true;
		}
        if (!m_PlayerData.ContainsKey(iSeat))
		{
			return true;
		}

		return false;
	}

    private void PlayCoinInSound()
    {
        // The flag blocks repeats until PlayCoinInSoundFinished clears it 0.1 s later.
        if (m_IsPlayCoinInSound) return;
        m_IsPlayCoinInSound = true;
        OceanKing_AudioManager.Instance.Play(OceanKing_AudioManager.Sound._coinin, 0.8f, false);
        
        //prevent play 2 time at same time.
        Invoke("PlayCoinInSoundFinished", 0.1f);

    }
    private void PlayCoinInSoundFinished()
    {
        m_IsPlayCoinInSound = false;
    }
}
