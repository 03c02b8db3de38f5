/*
 * Tracks each seat's electric skill card through two server events, registered on the skill system
 * in the constructor. Switch requests and replies open, reuse or close a card; hit requests and
 * replies carry fish kills and wins. Switch replies fill or clear the EquipElectricList
 * dictionary, keyed by seat, and both reply handlers and ClosePlayerShoot read that shared
 * dictionary. A new card is created through AddSkill's callback, so the seat gets its entry only
 * once that callback runs. Hit replies update the player's credit and bet display and, when the
 * seat has a card, pass the dead fish and win amounts into it.
 */
using System.Collections.Generic;
using UnityEngine;
using ValriZo;
using DG.Tweening;

namespace JallaNia
{
    /// <summary>
    /// Skc是SkillCard的縮寫 ,平時SkillSystem是負責管理物件封包 給導過來的的
    /// 我們這樣弄的優點是 如果有新的干擾WeaponCard 只需要用到這隻Script 他的客端端root就不會被干擾到。
    /// 
    /// 平時再跑的是 這隻要去看server json檔案格式去做變化
    /// 再透過 sendJson去發送或是接收的時候去做判斷到剛建置好的SetJSON function做客端修正 按他遊戲機制做改編,例如 多一個數字做顯示動畫 或是換個物件等。
    /// 
    /// </summary>
    public class Skc_SkillElectricObject
    {
        //-----------------------------------------------------//
        // Private Fields
        private GameSystem m_GameSystem = null;
        private SkillSystem m_SkillSystem = null;

        //-----------------------------------------------------//
        // Public Fields
        public Dictionary<int, Skc_SkillElectric> EquipElectricList = null;

        /// <summary>
        /// The dictionary is created before SetRegister, so it already exists when either
        /// registered handler first reads it.
        /// </summary>
        public Skc_SkillElectricObject(SkillSystem SkillSys, GameClient m_Client)
        {
            m_SkillSystem = SkillSys;

            m_GameSystem = m_Client.getGameSystem();

            EquipElectricList = new Dictionary<int, Skc_SkillElectric>();

            SetRegister();
        }

        /// <summary>
        /// The event names match the names used by SendSwitchWeapon and SendFishesHit, so each
        /// request's reply comes back to its own handler.
        /// </summary>
        private void SetRegister()
        {
            //device send: "skc_electric_switch", sys receive: "skc_electric_switch" -> OnSwitchReceive -> 啟動卡片server端
            m_SkillSystem.Register("skc_electric_switch", OnSwitchReceive);
            //device send: "skc_electric_hit", sys receive: "skc_electric_hit" -> OnHitReceive
            m_SkillSystem.Register("skc_electric_hit", OnHitReceive);
        }

        //開啟卡片
        public void SendSwitchWeapon(string Skc_Leavel, int Switch = 0, int Use = 0)
        {
            // Switch and Use default to 0, so a call with only a level sends switch 0, which the
            // reply handler treats as a close.
            JSON JsonData = new JSON();
            JsonData["level"] = Skc_Leavel;
            JsonData["switch"] = Switch;
            JsonData["use"] = Use;
            m_SkillSystem.Send("skc_electric_switch", JsonData);
        }
        //收到要開啟卡片
        public void OnSwitchReceive(JSON data)
        {
            // A null reply is logged and ignored, leaving every seat's card as it was.
            if (data == null)
            {
                Debug.LogError("[SkillCard][Boardcast : OnElectricReceive] Data is NULL.");
                return;
            }
            int _Status = data.ToInt("status");
            int _seat = data.ToInt("seat");
            // A nonzero status is an error. The seat's card is closed if one is stored. Only when
            // no entry exists is the UI told directly: the main player's countdown is ended first,
            // then bIsErrorClose is set true on the reply, which is forwarded as the CloseUI data.
            if (_Status != 0)
            {
                Debug.LogError("[Skc] Error Status : " + _Status);
                if (!ClosePlayerShoot(_seat))
                {
                    PlayerUICtrl PlayerUI = PlayerUIManager.Instance.GetPlayerUICtrl(_seat);
                    if (PlayerUI != null)
                    {
                        if (_seat == m_GameSystem.getMainPlayerSeat())
                        {
                            PlayerUI.SendWeaponCardUICommand(ESkillType.Ts_skc_electric, WeaponCardUIAction.CountDownEnd);
                        }
                        data["bIsErrorClose"] = true;
                        PlayerUI.SendWeaponCardUICommand(ESkillType.Ts_skc_electric, WeaponCardUIAction.CloseUI, data);
                    }
                }
                return;
            }

            int Switch = data.ToInt("switch");
            string Level = data.ToString("level");
            int Use = data.ToInt("use");
            double Base_Score = data.ToDouble("base_score");
            float Wait_Time = data.ToFloat("wait_time");
            if (Switch != 0)    //開卡取得卡片物件
            {
                Skc_SkillElectric m_SkcElectric = null;
                // There are three cases. An existing object is reused in place. A key holding null
                // gets a new object that overwrites the entry. A missing key gets a new object
                // added.
                if (EquipElectricList.ContainsKey(_seat))
                {
                    m_SkcElectric = EquipElectricList[_seat];
                    if (m_SkcElectric == null)
                    {
                        Debug.LogError("m_SkcElectric is null, create new object.");
                        // The new object is linked back to this class with SetObject before
                        // UseSkill starts it, and only then is it stored for the seat.
                        m_SkillSystem.AddSkill(ESkillType.Ts_skc_electric, _seat, 0.0f, 1, (Skill) =>
                        {
                            m_SkcElectric = Skill as Skc_SkillElectric;
                            m_SkcElectric.SetObject(this);
                            m_SkcElectric.UseSkill(_seat, Level, Base_Score, Wait_Time, Use);
                            // The indexer is used here because the key already exists, where Add
                            // would throw.
                            EquipElectricList[_seat] = m_SkcElectric;
                            m_SkillSystem.ReuseSkillCard(ESkillType.Ts_skc_electric, _seat, Level, Use);
                        });
                    }
                    else
                    {
                        m_SkcElectric.ReuseSkill(_seat, Level, Base_Score, Wait_Time, Use);
                        m_SkillSystem.ReuseSkillCard(ESkillType.Ts_skc_electric, _seat, Level, Use);
                    }
                }
                else
                {
                    m_SkillSystem.AddSkill(ESkillType.Ts_skc_electric, _seat, 0.0f, 1, (Skill) =>
                    {
                        m_SkcElectric = Skill as Skc_SkillElectric;
                        m_SkcElectric.SetObject(this);
                        m_SkcElectric.UseSkill(_seat, Level, Base_Score, Wait_Time, Use);
                        // In this branch the entry is stored only when AddSkill invokes the
                        // callback; until then ClosePlayerShoot and OnHitReceive find no card for
                        // the seat.
                        EquipElectricList.Add(_seat, m_SkcElectric);
                    });
                }
            }
            else    //關閉對應玩家射擊能力
            {
                ClosePlayerShoot(_seat);
            }
        }
        /// <summary>
        /// Tells the seat's card to stop shooting, then removes the entry and returns true. With no
        /// entry it logs and returns false, which OnSwitchReceive uses to decide whether to close
        /// the UI itself.
        /// </summary>
        public bool ClosePlayerShoot(int _seat)
        {
            if (EquipElectricList.ContainsKey(_seat))
            {
                EquipElectricList[_seat].ClosePlayerShoot(_seat);
                EquipElectricList.Remove(_seat);
                return true;
            }
            else
            {
                Debug.LogError("[SkillCard][Boardcast : OnElectricReceive] Unable to remove Electric card ! ElectricList can not find it.");
                return false;
            }

        }

        //按鈕
        public void SendFishesHit(string level, int[] Hitfish, float x, float y, int use)
        {
            // The request carries the card level, the ids of the fish hit, the hit position and
            // the use count.
            JSON jsonData = new JSON();

            jsonData["level"] = level;
            jsonData["fish"] = Hitfish;
            jsonData["x"] = x;
            jsonData["y"] = y;
            jsonData["use"] = use;

            m_SkillSystem.Send("skc_electric_hit", jsonData);
        }
        //按鈕到Server之後，server回來傳的東西。
        private void OnHitReceive(JSON JsonData)
        {
            // A failed hit closes the seat's card and returns before any other field is read.
            int Status = JsonData.ToInt("status");
            int _seat = JsonData.ToInt("seat");
            if (Status != 0)
            {
                ClosePlayerShoot(_seat);
                Debug.LogError("[Skill Card Electric]Not corrent status: " + Status);
                return;
            }

            int Qty = JsonData.ToInt("qty");                //死亡魚隻數量
            string Level = JsonData.ToString("level");      //卡片等級
            double Credit = JsonData.ToDouble("credits");    // 該玩家剩餘分數
            double Bet = JsonData.ToDouble("bet");          //使用Bet
            int Use = JsonData.ToInt("use");                //使用次數
            // A use count of 0 is treated as 1, so Bet * Use below never zeroes the bet; with bet
            // 10 and use 0, the card is sent 10.
            if (Use == 0)
            {
                Use = 1;
            }
            double fTotalWin = JsonData.ToDouble("total_win");//事件贏分
            float vip_rate = JsonData.ToFloat("vip_rate");  //vip倍率
            int Fish_Odds = JsonData.ToInt("fish_odds");    //魚隻倍率
            int Base_Odds = JsonData.ToInt("base_odds");    // 卡片最初倍率
            int[] Odds = JsonData.ToArray<int>("odds");     //所有魚的倍率列表
            int[] Fishes = JsonData.ToArray<int>("fish");   //死亡魚id列表
            float X = JsonData.ToFloat("x");                //卡片位置x
            float Y = JsonData.ToFloat("y");                //卡片位置y

            // For example, with base_odds 5, bet 10 and use 2, the base win is 100. With fish_odds
            // 20 the death odds are 25, and a total_win of 300 at vip_rate 1.5 gives 200 for the
            // animation.
            double init_base_win = Base_Odds * Bet * Use;   //計算 卡片本體造成的得分
            int death_fishodds = Fish_Odds + Base_Odds;     //算出這次"死亡魚"的最終倍率
            double send_total_win = fTotalWin / vip_rate;    //要給動畫的事件贏分 ， 動畫淨基礎比例

            Skc_SkillElectric m_Electric = null;
            // TryGetValue leaves m_Electric null when the seat has no card, which selects the
            // branches below.
            EquipElectricList.TryGetValue(_seat, out m_Electric);

            Player m_player = m_GameSystem.getPlayer(_seat);
            if (m_player != null)
            {
                // Credit is stored for any seat that has a player. The main player also gets the
                // coin display and UseSkillCard with the kill count. Other seats with a card get
                // the shot position, marked as a shot only when at least one fish died.
                m_player.credit = Credit;
                if (_seat == m_GameSystem.getMainPlayerSeat())                  // 取得該玩家信用分，分辨是不是 主玩家，通知主玩家持有分數 
                {
                    if (PopWindow_Global.Instance != null)
                    {
                        PopWindow_Global.Instance.UISignalPanel.SetServerCoin(Credit, 0.0f);
                    }
                    m_SkillSystem.UseSkillCard(Qty);
                }
                else if (m_Electric != null)                                // 非主玩家且有開卡之玩家，設定 view 射擊資訊
                {
                    bool _isShoot = false;
                    if (Qty > 0)
                    {
                        _isShoot = true;
                    }
                    m_Electric.SetOtherShoot(X, Y, _isShoot);
                }
                //更新右下角 BET 值
                PlayerUICtrl PlayerUI = PlayerUIManager.Instance.GetPlayerUICtrl(_seat);
                if (PlayerUI != null)
                {
                    // The bet panel receives the bet and the use count after the 0 to 1
                    // adjustment.
                    JSON jsonDataUpdateBet = new JSON();
                    jsonDataUpdateBet["dBet"] = Bet;
                    jsonDataUpdateBet["iUse"] = Use;
                    PlayerUI.SendWeaponCardUICommand(ESkillType.Ts_skc_electric, WeaponCardUIAction.SetData, jsonDataUpdateBet);
                }
            }

            // 假如有正確取得卡片之玩家物件，把取得的資料送入 卡片物件之魚被打死的資訊
            // Base_Odds獨自送入是因為，fish_odds是scene上死亡魚大家共用的倍率。base_odds是卡片本身的倍率
            if (m_Electric != null)
            {
                // The card's own odds are added into death_fishodds. SetFishesDead gets the win
                // with the vip rate removed and the total stake Bet * Use. SetFinallyMoney gets
                // the card's base win and the raw total win together with the rate.
                m_Electric.SetFishesDead(Fishes, send_total_win, death_fishodds, Odds, Bet * Use);
                m_Electric.SetFinallyMoney(init_base_win, fTotalWin, vip_rate);
            }
            else
            {
                Debug.LogError("Skc_SkillElectric at seat " + _seat + " is missing!");
            }
        }
    }
}
