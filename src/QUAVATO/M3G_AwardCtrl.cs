/*
 * Drives the main-game elimination award. SetAwardData stores the elimination list and
 * special-game symbol positions. ShowEliminateAward then runs every elimination on the wheel and
 * animates each win onto the down bar, and Event_EliminationEnd fires once the longest animation
 * time has passed. Recovery instead sets the saved total win directly and reapplies the saved
 * eliminations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QUAVATO.GenericGameDataSet;

namespace QUAVATO
{
    public class M3G_AwardCtrl : GG_AwardControllerBase
    {
        public System.Action Event_EliminationEnd;
        [Header("AwardCtrl Object")]
        [SerializeField]
        protected M3G_WheelBlockCtrl m_WheelBlockCtrl;
        [SerializeField]
        protected GG_DownBarInputCtrl m_InputCtrl;
        public bool m_bOnMGShowStartBtn;

        [Header("AwardCtrl Parameter")]
        [SerializeField]
        protected float m_fEliminateAwardTime = 2f;
        [SerializeField]
        protected float m_fAutoEnterSGTime = 5f;
        public float AutoEnterSGTime { get { return m_fAutoEnterSGTime; } }

        protected short[][] m_SGSymbolPos;
        protected List<M3G_ShowAwardArgs.EliminationInfo> m_EliminationInfoList;

        public override void ResetAwardData()
        {
            base.ResetAwardData();
            m_EliminationInfoList = null;
            m_SGSymbolPos = null;
        }

        /// <summary>
        /// Throws InvalidCastException unless the args are M3G_ShowAwardArgs; this must run before
        /// ShowEliminateAward, which reads the stored list.
        /// </summary>
        public override void SetAwardData(ShowAwardArgs _args)
        {
            base.SetAwardData(_args);
            M3G_ShowAwardArgs args = (M3G_ShowAwardArgs)_args;
            m_EliminationInfoList = args.EliminateList;
            m_SGSymbolPos = args.SpecialGameSymbolPos;
        }

        public virtual void ShowEliminateAward()
        {
            m_WheelBlockCtrl.ResetEliminateData();
            StartCoroutine(EliminateAwardProcess());
        }

        public virtual void Recovery(M3G_MGRecoveryArgs _args)
        {
            ResetAwardData();
            // The total is written straight to the down bar rather than animated, so the bar shows
            // the saved win at once.
            m_dTotalWin = _args.TotalWin;
            DownBarOuputUIArgs args = new DownBarOuputUIArgs();
            args.OutputType = OutputType.DownBar_SetWinNumber;
            args.WinNumAnimeTarget = m_dTotalWin;
            m_InputCtrl.UIOutput(args);
            m_SGSymbolPos = _args.SpecialGameSymbolPos;
            m_WheelBlockCtrl.ResetEliminateData();
            // Null or empty elimination data leaves the wheel with only its reset state.
            if(_args.EliminationAry != null && _args.EliminationAry.Length != 0)
            {
                m_WheelBlockCtrl.Eliminate(_args.EliminationAry, true);
            }
        }

        protected virtual IEnumerator EliminateAwardProcess()
        {
            float _waitTime = 0f;
            // All eliminations start in the same frame, so the wait is the longest returned time,
            // not the sum: three entries at the default 2 s wait 2 s.
            for (int i = 0; i < m_EliminationInfoList.Count; i++)
            {
                float time = EliminateAward(i, m_EliminationInfoList[i]);
                _waitTime = time > _waitTime ? time : _waitTime;
            }
            yield return new WaitForSeconds(_waitTime);
            if (Event_EliminationEnd != null)
            {
                Event_EliminationEnd();
            }
        }

        protected virtual float EliminateAward(int _index, M3G_ShowAwardArgs.EliminationInfo _info)
        {
            m_WheelBlockCtrl.Eliminate(_info.PosAry, false);
            DownBarOuputUIArgs args = new DownBarOuputUIArgs();
            args.OutputType = OutputType.DownBar_PlayWinAnime_Add;
            args.WinNumAnimeTarget = _info.WinNumber;
            args.WinAnimeTime = m_fEliminateAwardTime;
            m_InputCtrl.UIOutput(args);
            // The returned duration lets overrides report longer animations to the wait in
            // EliminateAwardProcess.
            return m_fEliminateAwardTime;
        }

        public virtual bool CheckHaveElimination()
        {
            bool _bool = false;
            // Null and empty lists both count as no elimination.
            if(m_EliminationInfoList != null && m_EliminationInfoList.Count > 0)
            {
                _bool = true;
            }
            return _bool;
        }

        public virtual bool CheckAndAnnounceSG()
        {
            // This base version never announces a special game; overrides may.
            return false;
        }
    }
}
