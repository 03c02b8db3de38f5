using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    /// <summary>Speed of the main player's gun (the speed-up icon's state: 0 idle, 1 speeding).</summary>
    public enum GunSpeedType
    {
        Normal = 0,
        Fast = 1,
    }

    /// <summary>One reward item of a ranking: item name, level, amount and the bet it is worth.</summary>
    public class ItemCardData
    {
        public string m_strItemName;
        public string m_strItemLevel;
        public int m_iItemNum;
        public double m_dItemBet;

        public ItemCardData(string name, string level, int amount, double bet)
        {
            m_strItemName = name;
            m_strItemLevel = level;
            m_iItemNum = amount;
            m_dItemBet = bet;
        }
    }

    /// <summary>Shows one reward item: its picture, level and amount.</summary>
    public class ItemCardManager : MonoBehaviour
    {
        [SerializeField] Image m_Icon;
        [SerializeField] Text m_LevelText;
        [SerializeField] Text m_NumText;

        public void SetItemIcon(string name, string level, int amount, double bet)
        {
            if (m_Icon != null && DropItemManager.Instance != null)
            {
                Sprite sprite = DropItemManager.Instance.GetItemSprite(name);
                if (sprite != null)
                {
                    m_Icon.sprite = sprite;
                }
            }
            if (m_LevelText != null)
            {
                m_LevelText.text = level;
            }
            if (m_NumText != null)
            {
                m_NumText.text = "x" + amount;
            }
        }
    }

    /// <summary>A fish of the info page: image id and odds range.</summary>
    public class InfoFishOddsData
    {
        public string ImageID;
        public int MinOdds;
        public int MaxOdds;

        public InfoFishOddsData(string imageID, int minOdds, int maxOdds)
        {
            ImageID = imageID;
            MinOdds = minOdds;
            MaxOdds = maxOdds;
        }
    }

    /// <summary>A level-up of the player: levels, top bets before and after, reward and bonus.</summary>
    public class PlayerUpData
    {
        public int OriginalLevel;
        public int CurrentLevel;
        public int OriginalBet;
        public int CurrentBet;
        public double Reward;
        public int SpecialBonus;
    }

    /// <summary>
    /// The wheel crab's spin from the server: the odds on its three rings, the ring (Level) and odds
    /// (Prize) it stopped at, the growing top odds shown (Maxs up to MaxIndex) and the total win.
    /// </summary>
    public class WheelCrabData
    {
        public int[] First;
        public int[] Second;
        public int[] Third;
        public int Level;
        public int Prize;
        public int MaxOdds;
        public int[] Maxs;
        public int MaxIndex;
        public double TotalWin;

        public WheelCrabData(JSON data, int totalWin)
        {
            First = data.ToArray<int>("first");
            Second = data.ToArray<int>("second");
            Third = data.ToArray<int>("third");
            Level = data.ToInt("level");
            Prize = data.ToInt("prize");
            MaxOdds = data.ToInt("max_odds");
            Maxs = data.ToArray<int>("maxs");
            MaxIndex = data.ToInt("max_index");
            TotalWin = totalWin;
        }
    }

    /// <summary>A weapon card the player holds: its item id, tier ("SS" ... "B"), ammunition and bet.</summary>
    public class WeaponCardData
    {
        public int SkillCardType;
        public string level;
        public int NormalQuantity;
        public double bet;

        public WeaponCardData(JSON data)
        {
            SkillCardType = data.ToInt("item_id");
            level = data.ToString("level");
            NormalQuantity = data.ToInt("qty");
            bet = data.ToDouble("bet");
        }
    }
}
