using System.Collections.Generic;
using UnityEngine;
using ValriZo;

namespace JallaNia
{
    /// <summary>
    /// Drops of a catch or reward: coins, gems, tickets and items appear where they were won and fly
    /// to the seat's money counter (or, for fire-storm pick-ups, to the skill's counter).
    /// </summary>
    public class DropItemManager : MonoBehaviour
    {
        public static DropItemManager Instance { get; private set; }

        public SkillUIManager m_SkillUIManager;
        [SerializeField] ShowDropCoin m_CoinPrefab;
        [SerializeField] DropItemObj m_ItemPrefab;
        [SerializeField] DropTicket m_TicketPrefab;
        /// <summary>Item pictures, named by item id or name ("Gem", "Time", "Multi" ...).</summary>
        [SerializeField] Sprite[] m_ItemSprites;
        public float m_FlyTime = 0.8f;
        public float m_StayTime = 0.6f;
        /// <summary>At most this many coins fly for one drop.</summary>
        public int m_MaxCoins = 10;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {
            if (ShowAwardsManager.Instance != null)
            {
                ShowAwardsManager.Instance.DropItemEvent += OnDropItem;
            }
        }

        void OnDestroy()
        {
            if (ShowAwardsManager.Instance != null)
            {
                ShowAwardsManager.Instance.DropItemEvent -= OnDropItem;
            }
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// A catch's drop (ShowAwardsManager.DropItemEvent, after delay seconds): each fish's coins fly to the seat. A catch
        /// shown by itself (ShowUI) counts its win into the seat's money as they land; a feature's kills are paid by its board.
        /// </summary>
        void OnDropItem(FishDieEventArgs arg, float delay)
        {
            foreach (DieFishData fish in arg.DieFishDataList)
            {
                if (arg.ShowUI && PlayerUIManager.Instance != null)
                {
                    PlayerUIManager.Instance.DoDelayHUDCoin(fish.Wins, arg.PlaySeat, delay + m_StayTime + m_FlyTime);
                }
                FlyCoins(fish.Odds, arg.PlaySeat, fish.Pos, delay);
            }
        }

        public Sprite GetItemSprite(string name)
        {
            if (m_ItemSprites != null)
            {
                foreach (Sprite sprite in m_ItemSprites)
                {
                    if (sprite != null && sprite.name == name)
                    {
                        return sprite;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Coins for a win of odds times the bet at pos, flying to seat: one coin per 10 odds, at
        /// least one and at most m_MaxCoins, after delay seconds. A reward's win (type 0: a board's,
        /// a level-up's, a jackpot's) counts into the seat's money as they land; a skill's drops
        /// (its type) are paid by its own board.
        /// </summary>
        public void DropCoins(int odds, double win, int winType, int seat, Vector3 pos = default(Vector3), int gem = -1, int ticket = -1, int itemID = 0, float delay = 0f, int crabID = -1)
        {
            if (m_CoinPrefab == null || PlayerUIManager.Instance == null)
            {
                return;
            }
            if (winType == 0 && win > 0)
            {
                PlayerUIManager.Instance.DoDelayHUDCoin(win, seat, delay + m_StayTime + m_FlyTime);
            }
            FlyCoins(odds, seat, pos, delay);
            Vector3 collect = PlayerUIManager.Instance.GetMoneyTextPos(seat);
            if (gem > 0)
            {
                DropGem(pos, seat, gem);
            }
            if (ticket > 0 && m_TicketPrefab != null)
            {
                Instantiate(m_TicketPrefab, transform).Trigger(pos, collect, ticket, IsSelf(seat));
            }
        }

        void FlyCoins(int odds, int seat, Vector3 pos, float delay)
        {
            if (m_CoinPrefab == null || PlayerUIManager.Instance == null)
            {
                return;
            }
            Vector3 collect = PlayerUIManager.Instance.GetMoneyTextPos(seat);
            int count = Mathf.Clamp(odds / 10, 1, m_MaxCoins);
            for (int i = 0; i < count; i++)
            {
                ShowDropCoin coin = Instantiate(m_CoinPrefab, transform);
                Vector3 spread = new Vector3((i % 5 - 2) * 30f, (i / 5) * 30f, 0f);
                coin.Trigger(pos + spread, Quaternion.identity, collect, delay + i * 0.05f, m_StayTime, m_FlyTime, 0f, i == 0);
            }
        }

        public void DropGem(Vector3 pos, int seat, int count)
        {
            Drop(GetItemSprite("Gem"), 0, pos, seat, count);
        }

        /// <summary>The gems, tickets and items a caught fish gave.</summary>
        public void DropItem(DieFishData fish, int seat)
        {
            if (fish.Gem > 0)
            {
                DropGem(fish.Pos, seat, fish.Gem);
            }
            if (fish.Ticket > 0 && m_TicketPrefab != null && PlayerUIManager.Instance != null)
            {
                Instantiate(m_TicketPrefab, transform).Trigger(fish.Pos, PlayerUIManager.Instance.GetMoneyTextPos(seat), fish.Ticket, IsSelf(seat));
            }
            if (fish.Item != null)
            {
                foreach (DieFishData.item each in fish.Item)
                {
                    Drop(GetItemSprite(each.id.ToString()), each.id, fish.Pos, seat, each.count);
                }
            }
        }

        /// <summary>Bought or rewarded items (item id -> amount) drop from the middle of the screen.</summary>
        public void BuyItemDrop(Dictionary<int, int> items, int seat)
        {
            foreach (KeyValuePair<int, int> each in items)
            {
                Drop(GetItemSprite(each.Key.ToString()), each.Key, Vector3.zero, seat, each.Value);
            }
        }

        /// <summary>Rewarded items by name -> amount.</summary>
        public void BuyItemDrop(Dictionary<string, int> items, int seat)
        {
            foreach (KeyValuePair<string, int> each in items)
            {
                int id;
                int.TryParse(each.Key, out id);
                Drop(GetItemSprite(each.Key), id, Vector3.zero, seat, each.Value);
            }
        }

        /// <summary>A fire-storm pick-up: seconds (time) or a multiplier (multi) flying to target.</summary>
        public void GetItem(float time, int multi, Vector3 pos, int seat, Vector3 target)
        {
            if (m_ItemPrefab == null)
            {
                return;
            }
            bool isTime = time > 0;
            Instantiate(m_ItemPrefab, transform).Trigger(GetItemSprite(isTime ? "Time" : "Multi"), 0, pos, target, isTime ? Mathf.RoundToInt(time) : multi, IsSelf(seat), m_FlyTime);
        }

        void Drop(Sprite icon, int id, Vector3 pos, int seat, int value)
        {
            if (m_ItemPrefab == null || PlayerUIManager.Instance == null)
            {
                return;
            }
            Instantiate(m_ItemPrefab, transform).Trigger(icon, id, pos, PlayerUIManager.Instance.GetMoneyTextPos(seat), value, IsSelf(seat), m_FlyTime);
        }

        static bool IsSelf(int seat)
        {
            return GameClient.Instance != null && GameClient.Instance.getGameSystem().getMainPlayerSeat() == seat;
        }
    }
}
