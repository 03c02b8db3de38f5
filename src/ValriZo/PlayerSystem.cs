using System;
using System.Collections.Generic;

namespace ValriZo
{
    /// <summary>Bet index sent by sendUpdateBetRequest; the default is the lowest bet of the table.</summary>
    public enum CaptainType
    {
        MinBet = 0,
    }

    /// <summary>
    /// The "player" socket system: the seated players by seat, their bets, gun skins and coin refreshes.
    /// Players arrive with init_player (all seats, reply to sendInitPlayerRequest), join_player (one seat)
    /// and update_table (all seats again).
    /// </summary>
    public class PlayerSystem : BaseSystem
    {
        public enum WeaponType
        {
            standard = 0,
        }

        /// <summary>Why the coins are refreshed; sent as "type".</summary>
        public enum ReflashType
        {
            Buy,
            PlayerLvUp,
            DailyRank,
            TournamentRank,
        }

        Dictionary<int, object> m_Players = new Dictionary<int, object>();

        public bool bInitPlayer;
        public Action OnInitPlayerAction;
        public Action OnUpdateTableAction;
        /// <summary>Raised with the main player's new bet amount.</summary>
        public Action<int> OnUpdateBetAction;
        /// <summary>Gun id -> count owned.</summary>
        public Action<Dictionary<int, int>> OnGetWeaponSkinEvent;
        /// <summary>Status of a skin change (0: equipped).</summary>
        public Action<int> OnGetWeaponSkinsEquipEvent;
        /// <summary>coin, gem, vip level after a refresh.</summary>
        public Action<double, double, int> OnReFlashEvent;

        public PlayerSystem(GameClient gameClient) : base(gameClient, "player")
        {
        }

        public override void Init()
        {
            Register("init_player", onInitPlayer);
            Register("join_player", onJoinPlayer);
            Register("update_table", onUpdateTable);
            Register("update_bet", onUpdateBet);
            Register("get_weapon_skins", onGetWeaponSkins);
            Register("change_weapon_skin", onChangeWeaponSkin);
            Register("reflash_coin", onReflashCoin);
        }

        public override void OnDestroy()
        {
            OnInitPlayerAction = null;
            OnUpdateTableAction = null;
            OnUpdateBetAction = null;
            OnGetWeaponSkinEvent = null;
            OnGetWeaponSkinsEquipEvent = null;
            OnReFlashEvent = null;
        }

        public Player createPlayer(int seat)
        {
            Player player = getPlayer(seat);
            if (player == null)
            {
                player = new Player { seat = seat };
                m_Players[seat] = player;
            }
            return player;
        }

        public Player getPlayer(int seat)
        {
            object player;
            return m_Players.TryGetValue(seat, out player) ? (Player)player : null;
        }

        public Player getMainPlayer()
        {
            return getPlayer(m_GameClient.getGameSystem().getMainPlayerSeat());
        }

        public Dictionary<int, object> getAllPlayer()
        {
            return m_Players;
        }

        public void removePlayer(int seat)
        {
            m_Players.Remove(seat);
        }

        public void removeAllPlayer()
        {
            m_Players.Clear();
        }

        public void sendInitPlayerRequest()
        {
            bInitPlayer = false;
            Send("init_player", new JSON());
        }

        /// <summary>Asks the server for the bet at index betType of the table's bet list.</summary>
        public void sendUpdateBetRequest(int betType)
        {
            JSON req = new JSON();
            req["bet_type"] = betType;
            Send("update_bet", req);
        }

        public void sendUpdateBetRequest(CaptainType betType)
        {
            sendUpdateBetRequest((int)betType);
        }

        public void GetWeaponSkins()
        {
            Send("get_weapon_skins", new JSON());
        }

        public void ChangeWeaponSkin(int gunID)
        {
            JSON req = new JSON();
            req["weapon"] = gunID;
            Send("change_weapon_skin", req);
        }

        /// <summary>Asks for the current coins after a reward or purchase worth coin/gem.</summary>
        public void ReflashCoin(ReflashType type, double coin = 0, double gem = 0, string msg = "", double ticket = 0)
        {
            JSON req = new JSON();
            req["type"] = type.ToString();
            req["coin"] = coin;
            req["gem"] = gem;
            req["msg"] = msg;
            req["ticket"] = ticket;
            Send("reflash_coin", req);
        }

        public void SendFishBoatReward()
        {
            Send("fish_boat_reward", new JSON());
        }

        public void SetPlayerOnlineTimeLog()
        {
            Send("online_time_log", new JSON());
        }

        void onInitPlayer(JSON data)
        {
            SetBetList(data);
            SetPlayers(data);
            bInitPlayer = true;
            if (OnInitPlayerAction != null)
            {
                OnInitPlayerAction();
            }
        }

        void onJoinPlayer(JSON data)
        {
            Join(data);
        }

        void onUpdateTable(JSON data)
        {
            SetPlayers(data);
            if (OnUpdateTableAction != null)
            {
                OnUpdateTableAction();
            }
        }

        void SetPlayers(JSON data)
        {
            foreach (JSON each in data.ToArray<JSON>("players"))
            {
                Join(each);
            }
        }

        /// <summary>
        /// The bets the bet buttons step through ("bet_list": those the main player's level and VIP reach) and the
        /// next one's amount and requirements ("next_bet", "next_lv", "next_vip"; 0 when none is left), when the reply
        /// has them: init_player, and reflash_coin after a level-up or purchase.
        /// </summary>
        void SetBetList(JSON data)
        {
            if (!data.fields.ContainsKey("bet_list"))
            {
                return;
            }
            Game game = m_GameClient.getGameSystem().GameInfo();
            game.BetList = data.ToList<int>("bet_list");
            game.NextBet = data.ToInt("next_bet");
            game.NextLv = data.ToInt("next_lv");
            game.NextVIP = data.ToInt("next_vip");
        }

        /// <summary>Stores the seat's player and seats it in the UI and the weapons, with its gun (weapon 0: the table's normal gun).</summary>
        void Join(JSON data)
        {
            Player player = createPlayer(data.ToInt("seat"));
            player.id = data.ToInt("id");
            player.name = data.ToString("name");
            player.coin = data.ToDouble("coin");
            player.gem = data.ToInt("gem");
            player.vip_lv = data.ToInt("vip_lv");
            player.level = data.ToInt("level");
            player.weapon = data.ToInt("weapon");
            player.country = data.ToString("country");
            player.FBID = data.ToString("fb_id");
            if (data.fields.ContainsKey("bet_value"))
            {
                player.bet_value = data.ToInt("bet_value");
            }
            JallaNia.PlayerUIManager.Instance.PlayerJoin(player);
            JallaNia.WeaponManager.Instance.PlayerJoin(player.seat);
            JallaNia.WeaponManager.Instance.ChangeWeaponUI(player.seat, player.weapon);
        }

        void onUpdateBet(JSON data)
        {
            Player player = getPlayer(data.ToInt("seat"));
            if (player == null)
            {
                return;
            }
            player.bet_value = data.ToInt("bet");
            JallaNia.PlayerUIManager.Instance.UpdateUIBet(player.seat, player.bet_value);
            if (player.seat == m_GameClient.getGameSystem().getMainPlayerSeat() && OnUpdateBetAction != null)
            {
                OnUpdateBetAction(player.bet_value);
            }
        }

        void onGetWeaponSkins(JSON data)
        {
            Dictionary<int, int> skins = new Dictionary<int, int>();
            JSON skinsJS = data.ToJSON("skins");
            if (skinsJS != null)
            {
                foreach (string key in skinsJS.fields.Keys)
                {
                    skins[int.Parse(key)] = skinsJS.ToInt(key);
                }
            }
            if (OnGetWeaponSkinEvent != null)
            {
                OnGetWeaponSkinEvent(skins);
            }
        }

        void onChangeWeaponSkin(JSON data)
        {
            int status = data.ToInt("status");
            Player player = getMainPlayer();
            if (status == 0 && player != null)
            {
                player.weapon = data.ToInt("weapon");
                // The seat's gun on the table becomes the equipped skin.
                if (JallaNia.WeaponManager.Instance != null)
                {
                    JallaNia.WeaponManager.Instance.ChangeWeapon(player.seat, player.weapon);
                }
            }
            if (OnGetWeaponSkinsEquipEvent != null)
            {
                OnGetWeaponSkinsEquipEvent(status);
            }
        }

        /// <summary>The server's coins, gems and VIP level after a refresh go to the listeners, not to the main player: each
        /// listener credits its own amount (AddMoneyToList: FishSale, the rank and level-up awards) and FishSale compares
        /// the seat's coins plus the purchase with the server's and takes a new VIP level.</summary>
        void onReflashCoin(JSON data)
        {
            double coin = data.ToDouble("coin");
            double gem = data.ToDouble("gem");
            int vip = data.ToInt("vip_lv");
            SetBetList(data);
            if (OnReFlashEvent != null)
            {
                OnReFlashEvent(coin, gem, vip);
            }
        }
    }
}
