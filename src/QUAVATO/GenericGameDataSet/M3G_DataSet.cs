/*
 * Holds the data shapes that pass between the protocol parser and the M3G game controllers. It
 * also holds a singleton for bet settings and an inspector-editable falling setup. Parsed server
 * JSON fills the Args classes. Start-game args carry odds and recovery state, and game-process
 * args carry the symbol grids before and after a fall plus an award payload. Send args add the
 * total bet to an outgoing command. M3G_GameData.Instance stays null until NewInstance runs, and
 * is null again after DestroyInstance.
 */
namespace QUAVATO.GenericGameDataSet
{
    using UnityEngine;
    using System.Collections.Generic;
    using System;

    //----------------------------------------
    //StartGameArgs
    //----------------------------------------
    public class M3G_StartGameArgs : StartGameArgs
    {
        /// <summary>
        /// Keyed by consecutive indexes from 0, as the protocol processor builds it; in each array,
        /// position i is shown on the info page as x(i+1).
        /// </summary>
        public Dictionary<int, float[]> OddsDic;
        public M3G_RecoveyType RecoveryType;
        public M3G_MGRecoveryArgs MGRecoveryData;
        public M3G_SpecialGameArgs SGRecoveryData;
    }

    //----------------------------------------
    //SendGPCmdArgs
    //----------------------------------------
    public class M3G_SendGPCmdArgs : SendGPCmdArgs
    {
        public double TotalBet;
    }

    //----------------------------------------
    //MGRecoveryArgs
    //----------------------------------------    
    public class M3G_MGRecoveryArgs : EventArgs
    {
        /// <summary>
        /// Symbol grids are jagged short arrays read from the server's nested arrays;
        /// EliminationAry, when non-empty, is replayed on the wheel by the award controller during
        /// recovery.
        /// </summary>
        public short[][] PreFallSymbols;
        public short[][] ResultSymbols;
        public short[][] EliminationAry;
        public short[][] SpecialGameSymbolPos;
        public double TotalWin;
    }

    //----------------------------------------
    //GameProcessArgs
    //----------------------------------------
    public class M3G_GameProcessArgs : GameProcessArgs
    {
        public short[][] PreFallSymbols;
        public short[][] FallSymbols;
        public short[][] ResultSymbols;
        public M3G_ShowAwardArgs ShowAwardArgs;
    }

    //----------------------------------------
    //ShowAwardArgs
    //----------------------------------------
    public class M3G_ShowAwardArgs : ShowAwardArgs
    {
        public List<EliminationInfo> EliminateList;
        public short[][] SpecialGameSymbolPos;

        public class EliminationInfo
        {
            /// <summary>
            /// Stays -1 until the parser fills it from symbol_id.
            /// </summary>
            public short SymbolID = -1;
            public short[][] PosAry;
            public double WinNumber;
        }
    }

    //----------------------------------------
    //SpecialGameArgs
    //----------------------------------------
    public class M3G_SpecialGameArgs : GameProcessArgs
    {
        /// <summary>
        /// Stays -1 unless set; the parser in this document returns these args without changing it.
        /// </summary>
        public int Status = -1;
    }

    //----------------------------------------
    //SlotData
    //----------------------------------------
    public class M3G_GameData
    {
        private static M3G_GameData m_Instance = null;
        public static M3G_GameData Instance { get { return m_Instance; } }

        public static void NewInstance()
        {
            m_Instance = new M3G_GameData();
        }

        public static void DestroyInstance()
        {
            m_Instance = null;
        }

		public double TotalBet;
		public double LineBet;
        public int AutoPlayTime;
	}

    //----------------------------------------
    //掉落設定
    //----------------------------------------
    [System.Serializable]
    public class M3G_FallingParam
    {
        public enum FallType
        {
            SpinFall,
            EliminateFall,
        }
        public enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }

        public FallType m_FallType;
        [SerializeField]
        public string m_FallingName = string.Empty;
        public Direction m_Direction = Direction.Down;
        public float m_fBeginSpeed = 0f;
        public float m_fGravity = 0f;
        public float m_fTargetSpeed = 0f;
        public float m_fBrakeForce = 0f;
        public float m_fReboundTime = 0f;

        /// <summary>
        /// Maps the configured direction to a Unity unit vector; the default branch leaves the zero
        /// vector.
        /// </summary>
        public Vector3 GetDirectVec3()
        {
            Vector3 _vector;
            _vector = new Vector3();
            switch (m_Direction)
            {
                case Direction.Up:
                    _vector = Vector3.up;
                    break;
                case Direction.Down:
                    _vector = Vector3.down;
                    break;
                case Direction.Left:
                    _vector = Vector3.left;
                    break;
                case Direction.Right:
                    _vector = Vector3.right;
                    break;
                default:
                    break;
            }
            return _vector;
        }

        /// <summary>
        /// Reports whether a moving position has passed the target along the configured direction,
        /// comparing one axis only. For Down with target y -200, a position at y -201 returns true
        /// and -199 returns false; z is ignored.
        /// </summary>
        public bool CheckOverTarget(Vector3 _nowPos, Vector2 _target)
        {
            bool _bool = false;
            switch (m_Direction)
            {
                case Direction.Up:
                    _bool = (_nowPos.y > _target.y);
                    break;
                case Direction.Down:
                    _bool = (_nowPos.y < _target.y);
                    break;
                case Direction.Left:
                    _bool = (_nowPos.x < _target.x);
                    break;
                case Direction.Right:
                    _bool = (_nowPos.x > _target.x);
                    break;
                default:
                    break;
            }
            return _bool;
        }
    }
}
