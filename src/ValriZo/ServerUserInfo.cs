/*
 * Holds user data parsed from a server JSON payload and turns it into the Player record. Set picks
 * the "user_info" object and passes it to SetUserData, which copies id, nickname and country and
 * overwrites level, VIP level, coin and gem only when their keys exist, keeping the defaults
 * otherwise. It then reads the third-party info, stores its id in the matching Twitter, WeChat or
 * Facebook field and uses its name when the nickname is empty. ToPlayer copies the fields into a
 * new Player, parsing UserID as an integer.
 */
using System;

namespace ValriZo
{
    public class Player
    {
        public string name;
        public int seat;
        public int weapon;
        public int vip_lv;
        public double coin;
        public double credit;
        public int gem; //梭哈用的木頭幣
        public string country;
        public int id;
        public int level;
        public string FBID;
        public string Twitter;
        public string WeChat;
        public int ticket; //姜餅人 不想動JSON
        /// <summary>
        /// ToPlayer never sets this, so players built from ServerUserInfo keep 200.
        /// </summary>
        public int bet_value = 200; //豬撲滿初始押注
    }

    /// <summary>
    /// 遊戲中的使用者資訊(相較於正常的玩家資訊，我只須保留Server端要的欄位)
    /// </summary>
    public class ServerUserInfo
    {
        public string UserID = string.Empty;             //UserID
        public string Name = string.Empty;               //玩家名稱
        public string FBID = string.Empty;               //Facebook編號
        public string Twitter = string.Empty;            //Twitter編號
        public string WeChat = string.Empty;             //WeChat編號
        public int Level = 1;                            //等級
        public int VIPLv = 0;
        public double Coin = 0;
        public int Gem = 0;
        public string CountryID = string.Empty;          //玩家國籍

        #region data conversion
        /// <summary>
        /// Virtual so subclasses can read more of the payload; this version uses only the
        /// "user_info" object.
        /// </summary>
        public virtual void Set(JSON Data)
        {
            JSON UserInfo = Data.ToJSON("user_info");

            SetUserData(UserInfo);
        }
        #endregion data conversion

        protected void SetUserData(JSON UserData)
        {
            UserID = UserData.ToString("user_id");
            Name = UserData.ToString("nickname");
            CountryID = UserData.ToString("country");

            // Level, VIP level, coin and gem are optional keys; when one is missing the field
            // keeps its current value (Level 1, the others 0 on a new object).
            if (UserData.fields.ContainsKey("vip_lv"))
            {
                VIPLv = UserData.ToInt("vip_lv");
            }
            if (UserData.fields.ContainsKey("level"))
            {
                Level = UserData.ToInt("level");
            }
            if (UserData.fields.ContainsKey("coin"))
            {
                Coin = UserData.ToDouble("coin");
            }
            if (UserData.fields.ContainsKey("ticket"))
            {
                // The "ticket" key fills Gem, which ToPlayer copies to Player.gem, not
                // Player.ticket.
                Gem = UserData.ToInt("ticket");
            }

            JSON ThirdParty = UserData.ToJSON("third_party_info");
            string ThirdpartyType = ThirdParty.ToString("type");
            // Substring matching, tested in order twitter, wechat, facebook, so at most one id
            // field is set; a type matching none leaves all three unchanged.
            if (ThirdpartyType.Contains("twitter"))
            {
                Twitter = ThirdParty.ToString("id");
                // The third-party name is a fallback used only when the nickname came back empty.
                if (Name.Length == 0)
                {
                    Name = ThirdParty.ToString("name");
                }
            }
            else if (ThirdpartyType.Contains("wechat"))
            {
                WeChat = ThirdParty.ToString("id");
                if (Name.Length == 0)
                {
                    Name = ThirdParty.ToString("name");
                }
            }
            else if (ThirdpartyType.Contains("facebook"))
            {
                FBID = ThirdParty.ToString("id");
                if (Name.Length == 0)
                {
                    Name = ThirdParty.ToString("name");
                }
            }
        }

        public Player ToPlayer()
        {
            // UserID must hold an integer string, so this should run after Set; otherwise
            // int.Parse throws FormatException. Seat, weapon, credit, ticket and bet_value are not
            // copied.
            Player player = new Player
            {
                id = int.Parse(UserID),
                name = Name,
                vip_lv = VIPLv,
                FBID = FBID,
                Twitter = Twitter,
                WeChat = WeChat,
                coin = Coin,
                level = Level,
                gem = Gem,
                country = CountryID
            };
            return player;
        }
    }
}
