/*
 * Holds shared game settings and records for single shots and single kills. Ocean width and height
 * are read from BoundCalculater on first access and then cached. Fixed video dimensions, the
 * language and the sound flag are kept as static fields. DieFishData describes one caught fish's
 * payout, rewards and timing, with item rewards kept as id and count pairs.
 */
using System.Collections.Generic;
using UnityEngine;
using JallaNia;

namespace ValriZo
{
    public class OceanKingGameData
    {
        private static int _conOceanWidth = 0;
        private static int _conOceanHeight = 0;
        public static int conOceanWidth
        {
            get
            {
                // Zero marks the value as not yet read, so a bound of zero would be fetched again
                // on every access.
                if (_conOceanWidth == 0)
                {
                    _conOceanWidth = BoundCalculater.Width;
                }
                return _conOceanWidth;
            }
        }
        public static int conOceanHeight
        {
            get
            {
                if (_conOceanHeight == 0)
                {
                    _conOceanHeight = BoundCalculater.Height;
                }
                return _conOceanHeight;
            }
        }
        public static int conVideoWidth = 1280;
        public static int conVideoHeight = 640;
        public static OC_MultLang MultLang;
        public static bool IsSoundOn;
        public int PlayerID;
        public int BetID;
        public int WeaponType;
        public int BulletType;
    }
    public class DieFishData
    {
        public int Type;
        public int Odds;
        public double Wins;
        public int Sid;
        public int SubType;
        public Vector3 Pos;
        public int WinType; // 0:普通連線 1:一條龍 2:過年
        public int Gem;     //增加kufu鑽石數量
        public int Ticket;  //增加kufu禮券數量
        public List<item> Item;
        public string FeatureID;    //featureid
        public int Kind; //天天轉指定遊戲
        public float ShowAwardsTime;//顯示倍數跟螢幕特效時間
        public float DelayAwardsTime;//顯示倍數跟螢幕特效總時間
        public int CrabID;//使用遊戲內的ID作辨認的魚ID   
        public int PlayerID;
        /// <summary>
        /// Uses -1 for an unknown type, odds, wins, sid and kind. CrabID and PlayerID stay at zero.
        /// </summary>
        public DieFishData()
        {
            Type = -1;
            Odds = -1;
            Wins = -1;
            Sid = -1;
            SubType = 0;
            Pos = Vector3.zero;
            WinType = 0;
            Gem = 0;
            Ticket = 0;
            Item = new List<item>();
            FeatureID = string.Empty;
            Kind = -1;
            ShowAwardsTime = 0.0f;
            DelayAwardsTime = 0.0f;
        }
        /// <summary>
        /// Item is not created here and stays null, so AddItem needs a list assigned first. Kind
        /// stays 0 rather than -1.
        /// </summary>
        public DieFishData(int type, int odds, int wins, int sid, int subType, string featureID = "", int crabID = -1, int playerID = 0)
        {
            Type = type;
            Odds = odds;
            Wins = wins;
            Sid = sid;
            SubType = subType;
            FeatureID = featureID;
            ShowAwardsTime = 0.0f;
            DelayAwardsTime = 0.0f;
            CrabID = crabID;
            PlayerID = playerID;
        }

        public void AddItem(int ID, int Count)
        {
            // Each call appends a new entry, so passing the same ID twice gives two entries.
            item tempitem = new item();
            tempitem.id = ID;
            tempitem.count = Count;
            Item.Add(tempitem);
        }

        public struct item
        {
            public int id;
            public int count;
        }
    }
}
