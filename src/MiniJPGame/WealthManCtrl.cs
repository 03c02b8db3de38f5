using Spine.Unity;
using UnityEngine;

namespace MiniJPGame
{
    /// <summary>
    /// The God of Wealth of the mahjong jackpot game: plays one Spine animation per action on track 0;
    /// the idle ones (waiting, listen) loop, the others return to waiting when done. While the power
    /// lock is held only the power and down actions play, so the power move is not cut off.
    /// </summary>
    public class WealthManCtrl : MonoBehaviour
    {
        [SerializeField] private SkeletonAnimation m_Skeleton;
        [SerializeField] private string m_sComeIn = "come_in";
        [SerializeField] private string m_sWaiting = "waiting";
        [SerializeField] private string m_sShuffle = "shuffle";
        [SerializeField] private string m_sThrow = "throw";
        [SerializeField] private string m_sCollect = "collect";
        [SerializeField] private string m_sListen = "listen";
        [SerializeField] private string m_sYahoo = "yahoo";
        [SerializeField] private string m_sLeave = "leave";
        [SerializeField] private string m_sPower = "power";
        [SerializeField] private string m_sDown = "down";

        private bool m_bPowerLock = false;

        public void PlayComeIn() { Play(m_sComeIn, false); }
        public void PlayWaiting() { Play(m_sWaiting, true); }
        public void PlayShuffle() { Play(m_sShuffle, false); }
        public void PlayThrow() { Play(m_sThrow, false); }
        public void PlayCollect() { Play(m_sCollect, false); }
        public void PlayListen() { Play(m_sListen, true); }
        public void PlayYahoo() { Play(m_sYahoo, false); }
        /// <summary>Leaves the table and stays gone.</summary>
        public void PlayLeave() { Play(m_sLeave, false, false); }

        public void PlayPower() { Play(m_sPower, false, true, true); }
        public void PlayDown() { Play(m_sDown, false, true, true); }

        public void GetPowerLock() { m_bPowerLock = true; }
        public void ReleasePowerLock() { m_bPowerLock = false; }

        private void Play(string _sName, bool _bLoop, bool _bBackToWaiting = true, bool _bPowerMove = false)
        {
            if (m_Skeleton == null || (m_bPowerLock && !_bPowerMove))
            {
                return;
            }
            m_Skeleton.AnimationState.SetAnimation(0, _sName, _bLoop);
            if (!_bLoop && _bBackToWaiting)
            {
                m_Skeleton.AnimationState.AddAnimation(0, m_sWaiting, true, 0f);
            }
        }
    }
}
