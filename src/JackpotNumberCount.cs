/*
 * Keeps a local copy of every jackpot pool and makes it count smoothly. A timer polls the server;
 * each reply overwrites pools by key with fresh value, rate, limits and display data. Between
 * replies, Update adds rate × frame time to every pool. The getters read this one dictionary,
 * returning 0, −1, NONE or an empty string for unknown keys. The component lives on a persistent
 * GameObject created on first access, and Clean stops polling and forgets all pools.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running jackpot numbers of every machine, the top bar (HRC layers) and the fish room. It
/// asks the server (GET_NEW_JP_STATUS) every args.sc "jp_update_time" seconds (default 10) once
/// SetRepeatGetJackPotInfo is called, and between replies counts each pool up at its rate. Each ask
/// also refreshes the machines' jackpot info and winners (LobbyMachineJackpotCtrl's GET_JP_INFO).
/// Pools are keyed "&lt;game id&gt;_&lt;JackpotType&gt;"; the top bar uses the game id "topbar", the fish
/// room "fish".
/// Reply data: {"jp_list":[{"game_id","jp_type","coin","rate" (per second),"min_bet","event",
/// "must_hit_by","life_time" (seconds),"secondary_threshold","skin","num_type"}]}.
/// </summary>
public class JackpotNumberCount : MonoBehaviour
{
    public class JackPotCoin
    {
        public string m_sGameID = string.Empty;
        public JackpotType m_Type = JackpotType.NONE;
        public double m_dNow = 0;
        public double m_dRate = 0;
        public double m_dMinBet = 0;
        public JackpotEvent m_Event = JackpotEvent.NONE;
        public double m_dMustHitBy = 0;
        public float m_fLifeTime = 0;
        /// <summary>
        /// −1 marks a reply that had no secondary_threshold, as distinct from a real 0.
        /// </summary>
        public double m_dSecondaryThreshold = -1;
        public string m_sSkin = string.Empty;
        public JACKPOT_NUM_TYPE m_NumType = JACKPOT_NUM_TYPE.NONE;
    }

    private const string TOPBAR_ID = "topbar";
    private const string FISH_ID = "fish";

    private static JackpotNumberCount s_monoRef = null;
    public static JackpotNumberCount MonoRef
    {
        get
        {
            // Created on first access and kept across scene loads. Awake below also adopts an
            // instance placed in a scene if none exists yet.
            if (s_monoRef == null)
            {
                GameObject go = new GameObject("JackpotNumberCount");
                DontDestroyOnLoad(go);
                s_monoRef = go.AddComponent<JackpotNumberCount>();
            }
            return s_monoRef;
        }
    }

    private Dictionary<string, JackPotCoin> m_CoinDic = new Dictionary<string, JackPotCoin>();
    private bool m_bIsRepeating = false;

    void Awake()
    {
        // The first instance wins; a later one is not registered, though its own Update still
        // runs.
        if (s_monoRef == null)
        {
            s_monoRef = this;
        }
    }

    void OnDestroy()
    {
        // Cleared only when this object is the registered one, so the next MonoRef access builds a
        // fresh instance.
        if (s_monoRef == this)
        {
            s_monoRef = null;
        }
    }

    void Update()
    {
        // For example, a rate of 5 per second at a 0.02 s frame adds 0.1 per frame, or 50 over a
        // 10 s poll interval. The next reply then replaces the value with the server's figure.
        float dt = Time.deltaTime;
        foreach (JackPotCoin coin in m_CoinDic.Values)
        {
            coin.m_dNow += coin.m_dRate * dt;
            // A MUST_HIT pool with a positive must_hit_by never counts past that value on the
            // client.
            if (coin.m_Event == JackpotEvent.MUST_HIT && coin.m_dMustHitBy > 0 && coin.m_dNow > coin.m_dMustHitBy)
            {
                coin.m_dNow = coin.m_dMustHitBy;
            }
            if (coin.m_fLifeTime > 0)
            {
                // Counts down and stops at 0. A pool with no time limit also reads 0.
                coin.m_fLifeTime = Mathf.Max(0, coin.m_fLifeTime - dt);
            }
        }
    }

    /// <summary>Starts (once) asking the server for the jackpot numbers.</summary>
    public void SetRepeatGetJackPotInfo()
    {
        // Every call asks the server at once; only the repeating timer is guarded to start a
        // single time.
        SendGetJackPotInfo();
        if (m_bIsRepeating)
        {
            return;
        }
        m_bIsRepeating = true;
        // A missing or non-positive jp_update_time falls back to 10 s for both the first delay and
        // the period. For example, 0 means a repeat at 10 s, then every 10 s.
        float fInterval = ArgsCtrl.Instance.GetJsonData().ToFloat("jp_update_time");
        InvokeRepeating("SendGetJackPotInfo", fInterval > 0 ? fInterval : 10f, fInterval > 0 ? fInterval : 10f);
    }

    private void SendGetJackPotInfo()
    {
        // While logged out, a tick is skipped without stopping the timer, so polling resumes by
        // itself after login.
        if (!NetCnct.Instance.IsLogin)
        {
            return;
        }
        NetCnct.Instance.SendCmd(CMD.GET_NEW_JP_STATUS, new JSON(), JackPotInfoCallback, CmdData.LEVEL.IGNORE);
        LobbyMachineJackpotCtrl.Instance.SendGetJPInfo("all");
    }

    private void JackPotInfoCallback(string sArkType, Ark.ArkClient.ResultStatus status, JSON cmdData, string sSN, Ark.ArkConnModule www, JSON extraLocalData)
    {
        // On failure nothing changes, and the old pools keep counting at their old rates.
        if (status != Ark.ArkClient.ResultStatus.Success || cmdData == null || cmdData.ToJSON("status").ToInt("id") != 0)
        {
            return;
        }
        foreach (JSON item in cmdData.ToJSON("data").ToArray<JSON>("jp_list"))
        {
            JackPotCoin coin = new JackPotCoin();
            coin.m_sGameID = item.ToString("game_id");
            // Machine pool names are tried first through the lobby parser. A name it does not know
            // but that matches a JackpotType member exactly (after upper-casing) is taken as that
            // member.
            string sType = item.ToString("jp_type").ToUpper();
            coin.m_Type = LobbyMachineJackpotCtrl.ParserJackpotTypeFromString(sType);
            if (coin.m_Type == JackpotType.NONE && Enum.IsDefined(typeof(JackpotType), sType))
            {
                coin.m_Type = (JackpotType)Enum.Parse(typeof(JackpotType), sType); // the top bar's HRC layers
            }
            coin.m_dNow = item.ToDouble("coin");
            coin.m_dRate = item.ToDouble("rate");
            coin.m_dMinBet = item.ToDouble("min_bet");
            string sEvent = item.ToString("event");
            // A missing event counts as NORMAL; the lobby parser is used only for a non-empty
            // name.
            coin.m_Event = string.IsNullOrEmpty(sEvent) ? JackpotEvent.NORMAL : LobbyMachineJackpotCtrl.ParserJackpotEventTypeFromString(sEvent);
            coin.m_dMustHitBy = item.ToDouble("must_hit_by");
            coin.m_fLifeTime = item.ToFloat("life_time");
            // The field's presence is checked so that a missing threshold becomes −1 rather than
            // the 0 a missing key would read as.
            coin.m_dSecondaryThreshold = item.fields.ContainsKey("secondary_threshold") ? item.ToDouble("secondary_threshold") : -1;
            coin.m_sSkin = item.ToString("skin");
            string sNumType = item.ToString("num_type").ToUpper();
            coin.m_NumType = Enum.IsDefined(typeof(JACKPOT_NUM_TYPE), sNumType) ? (JACKPOT_NUM_TYPE)Enum.Parse(typeof(JACKPOT_NUM_TYPE), sNumType) : JACKPOT_NUM_TYPE.NONE;
            // For example, game "fish" with a type of X is stored under "fish_X". Entries are
            // added or replaced, never removed here, so a pool missing from a reply keeps its last
            // value and rate.
            m_CoinDic[coin.m_sGameID + "_" + coin.m_Type] = coin;
        }
    }

    /// <summary>Forgets every number (log out).</summary>
    public void Clean()
    {
        m_CoinDic.Clear();
        // Cancelling by the same method name stops the timer, and resetting the flag lets
        // SetRepeatGetJackPotInfo start polling again.
        CancelInvoke("SendGetJackPotInfo");
        m_bIsRepeating = false;
    }

    private JackPotCoin Find(string sKey)
    {
        JackPotCoin coin;
        return m_CoinDic.TryGetValue(sKey, out coin) ? coin : null;
    }

    public JackPotCoin GetJackPotCoinByMachineID(string sMachineID, JackpotType type)
    {
        return Find(sMachineID + "_" + type);
    }

    public JackPotCoin GetTopbarJackPotCoin(JackpotType type)
    {
        return Find(TOPBAR_ID + "_" + type);
    }

    /// <summary>The pool of a key "&lt;game id&gt;_&lt;JackpotType&gt;" (0 when unknown).</summary>
    public double GetCoin(string sKey)
    {
        JackPotCoin coin = Find(sKey);
        return coin == null ? 0 : coin.m_dNow;
    }

    public double GetCoin(string sMachineID, JackpotType type)
    {
        return GetCoin(sMachineID + "_" + type);
    }

    public double GetTopbarCoin(JackpotType type)
    {
        return GetCoin(TOPBAR_ID, type);
    }

    /// <summary>The top bar pool named "HRC_" + its JackpotType, e.g. "HRC_HRC_LAYER_A" (0 when unknown).</summary>
    public double GetTopbarCoin(string sPoolName)
    {
        const string HRC_PREFIX = "HRC_";
        // Exactly one leading "HRC_" is removed before the key is built; names without that prefix
        // are used as they are.
        return GetCoin(TOPBAR_ID + "_" + (sPoolName.StartsWith(HRC_PREFIX) ? sPoolName.Substring(HRC_PREFIX.Length) : sPoolName));
    }

    public double GetFishJpCoin()
    {
        // Returns the first fish entry the dictionary enumerates. With several fish pools of
        // different types, which one comes first is not fixed.
        foreach (JackPotCoin coin in m_CoinDic.Values)
        {
            if (coin.m_sGameID == FISH_ID)
            {
                return coin.m_dNow;
            }
        }
        return 0;
    }

    public double GetFishSecondaryThreshold()
    {
        foreach (JackPotCoin coin in m_CoinDic.Values)
        {
            if (coin.m_sGameID == FISH_ID)
            {
                return coin.m_dSecondaryThreshold;
            }
        }
        return -1;
    }

    /// <summary>The machine's main pool kind (NONE when it has no pool).</summary>
    public JackpotType GetJackpotType(string sMachineID)
    {
        // A machine with several pool types gives whichever entry the dictionary enumerates first,
        // and that also decides the pool the one-argument GetMinBet uses.
        foreach (JackPotCoin coin in m_CoinDic.Values)
        {
            if (coin.m_sGameID == sMachineID)
            {
                return coin.m_Type;
            }
        }
        return JackpotType.NONE;
    }

    public JACKPOT_NUM_TYPE GetJackpotNumType(string sMachineID)
    {
        foreach (JackPotCoin coin in m_CoinDic.Values)
        {
            if (coin.m_sGameID == sMachineID)
            {
                return coin.m_NumType;
            }
        }
        return JACKPOT_NUM_TYPE.NONE;
    }

    public double GetMinBet(string sMachineID)
    {
        return GetMinBet(sMachineID, GetJackpotType(sMachineID));
    }

    public double GetMinBet(string sMachineID, JackpotType type)
    {
        JackPotCoin coin = GetJackPotCoinByMachineID(sMachineID, type);
        return coin == null ? 0 : coin.m_dMinBet;
    }

    public double GetTopbarMinBet(JackpotType type)
    {
        return GetMinBet(TOPBAR_ID, type);
    }

    public double GetTopbarSecondaryThreshold(JackpotType type)
    {
        JackPotCoin coin = GetTopbarJackPotCoin(type);
        // Unknown pools give −1, the same value used when the reply had no threshold.
        return coin == null ? -1 : coin.m_dSecondaryThreshold;
    }

    public string GetTopbarJpSkin(JackpotType type)
    {
        JackPotCoin coin = GetTopbarJackPotCoin(type);
        return coin == null ? string.Empty : coin.m_sSkin;
    }

    public JackpotEvent GetJPEvent(string sMachineID, JackpotType type)
    {
        JackPotCoin coin = GetJackPotCoinByMachineID(sMachineID, type);
        return coin == null ? JackpotEvent.NONE : coin.m_Event;
    }

    /// <summary>Seconds left of a time-limited pool.</summary>
    public float GetJPLifeTime(string sGameID, JackpotType type)
    {
        JackPotCoin coin = GetJackPotCoinByMachineID(sGameID, type);
        return coin == null ? 0 : coin.m_fLifeTime;
    }
}
