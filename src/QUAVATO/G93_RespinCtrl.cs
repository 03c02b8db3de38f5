/*
 * Drives the respin visuals on a nine-wheel board. SetData stores the wheel indices to lock.
 * ShowRespinBoard places daruma objects over Green_Fu symbols, plays audio and shows the board.
 * OnRespinBoardAnimComplete hides the board, shows lock frames after 0.25s and fires the stored
 * callback after 0.8s. WheelSpin spins only the unlocked wheels and registers the locked ones with
 * the symbol show controller. The next SlotGDK spin after a non-empty SetData clears all of this
 * through OnSpin.
 */
using System.Collections;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace QUAVATO {
    public class G93_RespinCtrl : MonoBehaviour {
        private System.Action Event_RespinBoardShowFinished;
        private System.Action Event_WheelAllStopped;
        [SerializeField]
        private GameObject m_RespinBoard;
        [SerializeField]
        private Animator[] m_LockFrameAnimAry;
        [Header("Daruma")]
        [SerializeField]
        private GameObject m_GreenDarumaPrefabs;
        [SerializeField]
        private SpawnPool m_DarumaPool;
        [SerializeField]
        private GameObject[] m_WheelMaskRootAry;
        /// <summary>
        /// Wheel indices 0 to 8, used directly to index m_LockFrameAnimAry and m_WheelLockedAry. A
        /// value outside that range throws IndexOutOfRangeException.
        /// </summary>
        private short[] m_PosAry;
        private int m_PosCount = 0;
        /// <summary>
        /// Armed by SetData and consumed once by OnSpin, so the clear happens on the first spin
        /// after new lock data.
        /// </summary>
        private bool m_IsPrepareClear = false;
        /// <summary>
        /// The first lock frame shown since the last ClearAll; its animation phase is the one later
        /// frames start from.
        /// </summary>
        private Animator m_FirstLockFrameAnim;
        /// <summary>
        /// One flag per wheel; WheelSpin skips spinning any wheel whose flag is true.
        /// </summary>
        private bool[] m_WheelLockedAry = new bool[9];
        /// <summary>
        /// One WaitForSeconds instance, reused for both 1.5s pauses in the board coroutine.
        /// </summary>
        private readonly WaitForSeconds m_WaitForSymPlaying=new WaitForSeconds(1.5f);
        private void Awake() {
            // Hides every lock frame at start. The null check inside ClearAll lets it run before a
            // game manager instance exists.
            ClearAll();
            SlotGDK.Instance.Event_Spin+=OnSpin;
        }
        private void OnDestroy() {
            SlotGDK.Instance.Event_Spin-=OnSpin;
            StopAllCoroutines();
            m_DarumaPool.DespawnAll();
            m_PosAry=null;
            Event_RespinBoardShowFinished=null;
        }
        /// <summary>
        /// An empty array sets the count to 0 but leaves m_IsPrepareClear as it was, so an earlier
        /// pending clear still fires.
        /// </summary>
        public void SetData(short[] PosAry) {
            m_PosAry=PosAry;
            m_PosCount=m_PosAry.Length;
            if(m_PosCount>0) {
                m_IsPrepareClear=true;
            }
        }
        public void ShowRespinBoard(System.Action OnCallBack) {
            Event_RespinBoardShowFinished=OnCallBack;
            StartCoroutine(DoShowRespinStartBoard());
        }
        /// <summary>
        /// Green_Fu symbols are hidden while their daruma objects are shown. They are shown again
        /// three seconds later. The coroutine never invokes the callback itself; that happens
        /// through OnRespinBoardAnimComplete.
        /// </summary>
        private IEnumerator DoShowRespinStartBoard() {
            for(var i = 0;i<m_PosCount;i++) {
                var symbol = G93_GameManager.Instance.WheelCtrl.GetSymbolByIndex(m_PosAry[i],(int)WheelBlockZoneStatus.CURRENT);
                if(symbol.m_SymbolInfo.SymbolID==(int)G93SymbolID.Green_Fu) {
                    symbol.Hide();
                    CreateDarumaPrefabs(m_PosAry[i],symbol.transform.position);
                }
            }
            PlayAudioWithGreenDarumaTrigger();
            yield return m_WaitForSymPlaying;
            PlayAudioWithRespinBoard();
            m_RespinBoard.gameObject.SetActive(true);
            yield return m_WaitForSymPlaying;
            G93_GameManager.Instance.SymbolShowCtrl.ClearGreenFrames();
            for(var i = 0;i<m_PosCount;i++) {
                var symbol = G93_GameManager.Instance.WheelCtrl.GetSymbolByIndex(m_PosAry[i],(int)WheelBlockZoneStatus.CURRENT);
                if(symbol.m_SymbolInfo.SymbolID==(int)G93SymbolID.Green_Fu) {
                    symbol.Show();
                }
            }
        }
        /// <summary>
        /// Places the same daruma objects as the board coroutine's first pass, but leaves the
        /// symbols and the board alone.
        /// </summary>
        public void ShowGreenDaruma() {
            for(var i = 0;i<m_PosCount;i++) {
                var symbol = G93_GameManager.Instance.WheelCtrl.GetSymbolByIndex(m_PosAry[i],(int)WheelBlockZoneStatus.CURRENT);
                if(symbol.m_SymbolInfo.SymbolID==(int)G93SymbolID.Green_Fu) {
                    CreateDarumaPrefabs(m_PosAry[i],symbol.transform.position);
                }
            }
            PlayAudioWithGreenDarumaTrigger();
        }
        public void ShowLocked() {
            for(var i = 0;i<m_PosCount;i++) {
                m_LockFrameAnimAry[m_PosAry[i]].gameObject.SetActive(true);
                // Starts at the first frame's fractional phase so all lock loops run in step. When
                // no first frame is recorded yet, the phase is 0.
                m_LockFrameAnimAry[m_PosAry[i]].Play(0,-1,GetFirstLockLoopTime());
                m_WheelLockedAry[m_PosAry[i]]=true;
                if(m_FirstLockFrameAnim==null)
                    m_FirstLockFrameAnim=m_LockFrameAnimAry[m_PosAry[i]];
            }
            PlayAudioWithLock();
        }
        public void ClearAll() {
            var REEL_COUNT=9;
            for(var i = 0;i<REEL_COUNT;i++) {
                m_LockFrameAnimAry[i].gameObject.SetActive(false);
                m_WheelLockedAry[i]=false;
                if(G93_GameManager.Instance!=null)
                    G93_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[i]=i;
            }
            m_FirstLockFrameAnim=null;
            m_DarumaPool.DespawnAll();
        }
        public float GetFirstLockLoopTime() {
            if(m_FirstLockFrameAnim!=null) {
                var t = m_FirstLockFrameAnim.GetCurrentAnimatorStateInfo(0);
                // Keeps only the fraction of the looping time. For example, 2.75 becomes 0.75.
                var d = t.normalizedTime-(float)System.Math.Truncate(t.normalizedTime);
                return d;
            }
            return 0f;
        }
        public void WheelSpin() {
            var REEL_COUNT=9;
            G93_GameManager.Instance.WheelCtrl.PrepareSpin();
            for(var i = 0;i<REEL_COUNT;i++) {
                if(!m_WheelLockedAry[i]) {
                    G93_GameManager.Instance.WheelCtrl.SpinSingle(i,SlotGameEx.GamePlayMode.Normal);
                }
                else {
                    // A locked wheel gets -1 instead of a stop slot. It is reported as locked and
                    // holding a daruma, and a Scatter on it adds to the scatter amount.
                    G93_GameManager.Instance.WheelCtrl.StopWheelSequenceAry[i]=-1;
                    G93_GameManager.Instance.SymbolShowCtrl.SetRuleLocked(i);
                    G93_GameManager.Instance.SymbolShowCtrl.SetHaveLockedDaruma(1);
                    if(G93_GameManager.Instance.WheelCtrl.GetSymbolByIndex(i,(int)WheelBlockZoneStatus.CURRENT).m_SymbolInfo.Type==SlotGameEx.SymbolType.Scatter) {
                        G93_GameManager.Instance.SymbolShowCtrl.SetRuleAddScatterAmount();
                    }
                }
            }
            // Sorting runs after every wheel has either started or been given -1.
            G93_GameManager.Instance.WheelCtrl.SortWheelStop();
        }
        private void CreateDarumaPrefabs(int WheelIndex,Vector3 Pos) {
            // Spawned under the wheel's mask root, then moved to the symbol's world position. The
            // AutoDespawnObj gets the pool so it can return itself.
            var t = m_DarumaPool.Spawn(m_GreenDarumaPrefabs.transform,m_WheelMaskRootAry[WheelIndex].transform);
            t.transform.position=Pos;
            t.GetComponent<AutoDespawnObj>().SetPool(m_DarumaPool);
        }
        private void CallRespinBoardFinishEvent() {
            Event_RespinBoardShowFinished?.Invoke();
        }
        private void OnSpin() {
            // Clears only when SetData supplied positions. The flag is reset afterwards so later
            // spins leave the board alone.
            if(m_IsPrepareClear) {
                ClearAll();
                G93_GameManager.Instance.WheelCtrl.SortWheelStop();
                m_IsPrepareClear=false;
            }
        }
        public void OnRespinBoardAnimComplete() {
            m_RespinBoard.SetActive(false);
            // Lock frames appear at 0.25s and the finish callback fires at 0.8s, so the locks are
            // in place before the game goes on.
            DOVirtual.DelayedCall(0.8f,CallRespinBoardFinishEvent).SetId("G93ProcessTween");
            DOVirtual.DelayedCall(0.25f,ShowLocked).SetId("G93ProcessTween");
        }
        private void PlayAudioWithGreenDarumaTrigger() {
            SlotAudioManager.Instance.PlayOnce("93_respin_trigger",null,true);
        }
        private void PlayAudioWithRespinBoard() {
            SlotAudioManager.Instance.PlayOnce("93_respin",null,true);
        }
        private void PlayAudioWithLock() {
            SlotAudioManager.Instance.PlayOnce("93_respin_lock",null,true);
        }
    }
}
