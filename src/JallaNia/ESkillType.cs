namespace JallaNia
{
    /// <summary>
    /// Skills and weapon cards by the item id the server sends (a die fish's WinType, an icon's
    /// item_id). The names are the server commands without "sk_" (SkillSystem parses them back).
    /// </summary>
    public enum ESkillType
    {
        None = 0,
        Lock = 30001,
        Violent = 30002,
        Freeze = 30003,
        Summon = 30004,
        Thunder = 30005,
        ThunderTwo = 30006,
        // Skills of the special fish (crabs and the like); the electric crab's rail gun is 10007,
        // and the drills share the dragon-ball award with it.
        Bomb = 10001,
        Wind = 10002,
        Flash = 10003,
        Laser = 10004,
        FireStorm = 10005,
        MultiBomb = 10006,
        Electric = 10007,
        Drill = 10008,
        SerialDrill = 10009,
        Wheel = 10010,
        LuckyCat = 10011,
        // Weapon cards: electric cannon and air-strike drill cannon.
        Ts_skc_electric = 31001,
        Ts_skc_drill = 31002,
    }

    /// <summary>State of the main player's weapon card.</summary>
    public enum SkcStatus
    {
        None,
    }

    /// <summary>One payout event: the fish a seat caught with one bullet or skill.</summary>
    public class FishDieEventArgs : System.EventArgs
    {
        public int PlaySeat;
        public int PlayerID;
        public string BulletID;
        public double FishCredits;
        public ValriZo.CreditType creditType;
        public bool IsReward;
        /// <summary>False skips the per-kind award presentation.</summary>
        public bool ShowUI = true;
        public float MoveDelayTime;
        public bool IsQuickJump;
        public System.Collections.Generic.List<ValriZo.DieFishData> DieFishDataList = new System.Collections.Generic.List<ValriZo.DieFishData>();
    }

    /// <summary>The fish of one multi-hit award, with their wins, odds, kinds and stay times by index.</summary>
    public class MultiHItFishArgs
    {
        public System.Collections.Generic.List<UnityEngine.GameObject> fishObj = new System.Collections.Generic.List<UnityEngine.GameObject>();
        public System.Collections.Generic.List<double> Wins = new System.Collections.Generic.List<double>();
        public System.Collections.Generic.List<int> Odds = new System.Collections.Generic.List<int>();
        public System.Collections.Generic.List<int> Kinds = new System.Collections.Generic.List<int>();
        public System.Collections.Generic.List<float> StayTimeList = new System.Collections.Generic.List<float>();
    }

    /// <summary>Bullet serial numbers: each read of ID gives the next number, 1..MaxNumber, then 1 again.</summary>
    public class SerialNumber
    {
        public int MaxNumber = int.MaxValue;
        int m_Last;

        public int ID
        {
            get
            {
                m_Last = m_Last >= MaxNumber ? 1 : m_Last + 1;
                return m_Last;
            }
        }
    }
}
