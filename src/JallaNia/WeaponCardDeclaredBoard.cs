using UnityEngine;

namespace JallaNia
{
    /// <summary>
    /// The declared board of a weapon card (electric cannon, drill): started at the seat's anchor
    /// with the card's tier and base award, the award growing with each use, and the final win
    /// (base score times the VIP rate) counted up at the end.
    /// </summary>
    public class WeaponCardDeclaredBoard : PlayerDeclaredBoard
    {
        public int VipLevel { get; private set; }
        public string CardLevel { get; private set; }
        public double BaseAward { get; private set; }
        public double CurrentAward { get; private set; }
        public SkillModel Owner { get; private set; }
        /// <summary>The shot's win with the VIP rate (0 until the server's result), which the board pays.</summary>
        public double FinalWin { get; private set; }
        Vector3 m_Anchor;

        public void StartDeclare(Vector3 anchor, int vipLevel, string cardLevel, double baseAward, ESkillType type)
        {
            m_Anchor = anchor;
            VipLevel = vipLevel;
            CardLevel = cardLevel;
            BaseAward = CurrentAward = baseAward;
            FinalWin = 0;
            m_DeclaredBoardType = type;
            gameObject.SetActive(true);
            SetDeclareBoardPos();
        }

        public void SetWeaponCardDeclaredBoardType(ESkillType type)
        {
            m_DeclaredBoardType = type;
        }

        public void SetObject(SkillModel owner)
        {
            Owner = owner;
        }

        /// <summary>The award after useCount uses of the card.</summary>
        public void UpdateBaseAward(int useCount)
        {
            CurrentAward = BaseAward * Mathf.Max(1, useCount);
        }

        /// <summary>Puts the board back on the seat's anchor.</summary>
        public void SetDeclareBoardPos()
        {
            transform.position = m_Anchor;
        }

        /// <summary>Counts the board up from the base score to the win before the VIP rate; the board pays the win with it.</summary>
        public void SetFinialDeclareData(float vipRate, double winCoin, double baseScore)
        {
            FinalWin = winCoin;
            SetDeclaredBoardFinalCoin(winCoin / vipRate, 0, baseScore);
        }

        /// <summary>The card's fish (their win before the VIP rate, counted up): once the server's result is in, the board still pays the win with the VIP rate.</summary>
        public override void SetDeclaredBoardFinalCoin(double WinMoney, int TotalOdds, double StartMoney = 0)
        {
            base.SetDeclaredBoardFinalCoin(WinMoney, TotalOdds, StartMoney);
            if (FinalWin > 0)
            {
                m_FinalCoin = FinalWin;
            }
        }
    }
}
