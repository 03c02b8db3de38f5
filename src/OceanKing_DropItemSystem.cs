/*
 * Sprays coins from a drop point after a win and sends them to a seat's collection point, choosing
 * the coin count and the sound from the win-to-bet ratio. Coins come from the CoinPool pool and
 * are driven by OceanKing_ItemCoin, which receives each coin's launch delay and collect time from
 * here. Only the player's own spray hands the win to one coin, which credits it on arrival. Other
 * players' coins carry no win.
 */
using System.Collections.Generic;
using UnityEngine;

public class OceanKing_DropItemSystem : MonoBehaviour
{
    public float DROP_ITEM_INTERVAL; //下落間隔
    public float COLLECT_ITEM_INTERVAL; //回收間隔
    public GameObject CoinPrefabs;
    public GameObject CoinOtherPrefabs;
    public List<Transform> CoinCollectPosTran;
    bool m_IsSoundCanPlay = true;

    #region singleton
    private static OceanKing_DropItemSystem _instance = null;
    public static OceanKing_DropItemSystem Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.Find("/Managers/DropItemSystem").GetComponent<OceanKing_DropItemSystem>();
            }
            return _instance;
        }
    }
    #endregion

    void Start()
    {
        _instance = this;
        // Overrides any inspector values, so both intervals are 0.1 seconds at runtime.
        DROP_ITEM_INTERVAL = 0.1f;
        COLLECT_ITEM_INTERVAL = 0.1f;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Throttles the small-win sound: the first call starts a 0.5 second lockout, and calls during
    /// it return false. The lockout is used up even when the sound is then skipped because it is
    /// already playing.
    /// </summary>
    private bool CanPlaySound()
    {
        if (m_IsSoundCanPlay)
        {
            m_IsSoundCanPlay = false;
            Invoke("SoundInvok", 0.5f);
            return true;
        }
        return false;
    }

    void SoundInvok()
    {
        m_IsSoundCanPlay = true;
    }

    /// <summary>
    /// 噴金幣(不推玩家金額與torrent)
    /// </summary>
    /// <param name="_drop_pos">金幣掉落位置</param>
    public void DropCoins(Vector3 _drop_pos, int bet, bool isOther, int iSeatID, double win, bool isPlayAudio = true)
    {
        // iSeatID indexes CoinCollectPosTran directly, so it must be within the list's range.
        Vector3 collectPos = CoinCollectPosTran[iSeatID].position;
        // Clamping bet to at least 1 keeps the ratio from dividing by zero or a negative bet.
        if (bet <= 0) bet = 1;
        int target_coin_amount = 0;
        // Ratio tiers pick a coin count: at least 20 gives 10 to 14, at least 10 gives 5 to 8, and
        // anything else gives 3 or 4, since Random.Range excludes its integer maximum. For
        // example, a win of 250 on a bet of 10 is ratio 25, the top tier.
        if ((win / bet) >= 20)
        {
            target_coin_amount = UnityEngine.Random.Range(10, 15);
            if (isPlayAudio == true)
            {
                if (isOther)
                {
                    if (!OceanKing.OceanKing_AudioManager.Instance.FindPlaying(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_c_other))
                    {
                        OceanKing.OceanKing_AudioManager.Instance.Play(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_c_other, 1f, false);
                    }
                }
                else
                {
                    if (!OceanKing.OceanKing_AudioManager.Instance.FindPlaying(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_c))
                    {
                        OceanKing.OceanKing_AudioManager.Instance.Play(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_c, 1f, false);
                    }
                }
            }
        }
        else if ((win / bet) >= 10)
        {
            target_coin_amount = UnityEngine.Random.Range(5, 9);
            if (isPlayAudio == true)
            {
                if (isOther)
                {
                    if (!OceanKing.OceanKing_AudioManager.Instance.FindPlaying(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_b_other))
                    {
                        OceanKing.OceanKing_AudioManager.Instance.Play(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_b_other, 1f, false);
                    }
                }
                else
                {
                    if (!OceanKing.OceanKing_AudioManager.Instance.FindPlaying(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_b))
                    {
                        OceanKing.OceanKing_AudioManager.Instance.Play(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_b, 1f, false);
                    }
                }
            }
        }
        else
        {
            target_coin_amount = UnityEngine.Random.Range(3, 5);
            // Only this smallest tier is also throttled by CanPlaySound, on top of the
            // already-playing check that every tier uses.
            if (isPlayAudio == true && CanPlaySound())
            {
                if (isOther)
                {
                    if (!OceanKing.OceanKing_AudioManager.Instance.FindPlaying(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_a_other))
                    {
                        OceanKing.OceanKing_AudioManager.Instance.Play(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_a_other, 1f, false);
                    }
                }
                else
                {
                    if (!OceanKing.OceanKing_AudioManager.Instance.FindPlaying(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_a))
                    {
                        OceanKing.OceanKing_AudioManager.Instance.Play(OceanKing.OceanKing_AudioManager.Sound._34_coinjump_a, 1f, false);
                    }
                }
            }
        }

        float x = _drop_pos.x; float y = _drop_pos.y; float z = _drop_pos.z; float target_x = 1f;
        int temp = 1;

        // Counts down from the amount to 0 inclusive, so one more coin spawns than
        // target_coin_amount: 4 yields 5 coins.
        for (int i = target_coin_amount; i >= 0; i--)
        {
            GameObject temp_coin = CoinPrefabs;
            if (isOther)
                temp_coin = CoinOtherPrefabs;
            GameObject coin = PathologicalGames.PoolManager.Pools["CoinPool"].Spawn(temp_coin.transform, _drop_pos, Quaternion.identity).gameObject;
            // The coin stays inactive until OceanKing_ItemCoin.Play runs after its delay.
            coin.SetActive(false);
            //根據seatID改變生成的coin角度
            coin.transform.rotation = GetRotation(iSeatID);

            // temp flips sign for each coin, starting at -1, so coins land alternately left and
            // right.
            temp *= -1;
            // The horizontal offset is 5i to 7i, so the final coin (i = 0) has none. The launch
            // delay is (amount - i) intervals, and the collect time is (amount + i) intervals plus
            // 1.4 s, so each coin hovers 1.4 + 0.2i seconds. With amount 4, the first coin
            // launches at 0 and collects at 2.2 s, while the last launches at 0.4 s and collects
            // at 1.8 s.
            target_x = UnityEngine.Random.Range(5f * i, 7f * i);
            target_x *= temp;
            //調下落時間(影響噴出後每個coin停滯時間)
            float spawn_speed = (target_coin_amount - i) * DROP_ITEM_INTERVAL;
            //調噴完之後收回金額時間
            float target_time = (target_coin_amount) * DROP_ITEM_INTERVAL + (i) * DROP_ITEM_INTERVAL + 1.4f;
            // Rises between 0 and 90 units above the drop point.
            float target_y = UnityEngine.Random.Range(0f, 90f);
            Vector3 jump_pos = new Vector3(x + target_x, y + target_y, z);

            // Only the second coin spawned (i = amount - 1) of the player's own spray carries the
            // win, so the money is credited once, when that coin reaches the seat.
            if (isOther == false && i == target_coin_amount - 1)
            {
                coin.GetComponentInChildren<OceanKing_ItemCoin>().Trigger(_drop_pos, jump_pos, collectPos, spawn_speed, target_time, win);
            }
            else
                coin.GetComponentInChildren<OceanKing_ItemCoin>().Trigger(_drop_pos, jump_pos, collectPos, spawn_speed, target_time);
        }
    }


    Quaternion GetRotation(int iSeatID)
    {
        //看座位進行持換角色和噴數字的角度
        if (iSeatID > 1)
        {
            // Seats above 1 are turned 180 degrees about z, while seats 0 and 1 keep no rotation.
            return Quaternion.Euler(new Vector3(0, 0, 180));
        }
        else
        {
            return Quaternion.Euler(new Vector3(0, 0, 0));
        }
    }

    public void DespawnAll()
    {
        // Returns every coin in CoinPool at once, including coins still in flight.
        PathologicalGames.PoolManager.Pools["CoinPool"].DespawnAll();
    }
}
