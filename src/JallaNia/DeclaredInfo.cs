using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// An object shown beside a seat's declared board (a win text, a dragon ball): the board list
    /// moves it to pos when boards are rearranged, unless canMove is off.
    /// </summary>
    public class DeclaredInfo
    {
        public GameObject obj;
        public int seatID;
        public Vector3 pos;
        public bool canMove = true;
        public bool IsDragonBall;

        public DeclaredInfo()
        {
        }

        public DeclaredInfo(GameObject obj, int seatID)
        {
            this.obj = obj;
            this.seatID = seatID;
            pos = obj != null ? obj.transform.position : Vector3.zero;
        }

        public DeclaredInfo(GameObject obj, int seatID, Vector3 pos)
        {
            this.obj = obj;
            this.seatID = seatID;
            this.pos = pos;
        }
    }

    /// <summary>What a special declared board (a big win of a skill or special fish) shows.</summary>
    public class SpecialDeclareEventArgs : System.EventArgs
    {
        public int Seat;
        public bool IsMainPlayer;
        /// <summary>Text id of the board's title.</summary>
        public int LangID;
        public string EffectType;
        public string AudioName;
        public int SkillType;
        public int ExtraType;
        public bool IsShowMoney;
        public bool IsFeatureKill;
        public bool IsReward;
        public double TotalWin;
        public int TotalOdds;
        public double PlayerCredits;
        public float NarrowDelay;
        public float ScrollingDelay;
    }
}
