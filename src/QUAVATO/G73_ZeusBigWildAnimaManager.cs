/*
 * Keeps at most one pooled Zeus wild per wheel in a five-slot array and shifts the wilds column by
 * column. Spawn and Despawn fill or empty one slot, and each logs an error and returns if the slot
 * is already in the wanted state. DespawnAllZeusBigWild empties every slot and the pool.
 * MoveAllZeusWild shifts every wild one slot left; the wild in slot 0 plays its disappear
 * animation and goes back to the pool after that clip's length. Query methods report which slots
 * are filled, and getters expose clip lengths so callers can time their own steps.
 */
using UnityEngine;
using PathologicalGames;

namespace QUAVATO
{
    public class G73_ZeusBigWildAnimaManager : MonoBehaviour
    {
        [SerializeField]
        private SpawnPool m_SpawnPool = default; //生成池
        [SerializeField]
        private Transform m_ZeusBigWildTform = default; //要生成的大天神的Tform

        [SerializeField]
        private AnimationClip m_ZeusAppearAnimaClip = default;

        [SerializeField]
        private AnimationClip m_ZeusBingoAnimaClip = default;

        [SerializeField]
        private AnimationClip m_ZeusMoveAnimaClip = default;

        [SerializeField]
        private AnimationClip m_ZeusDisAppearAnimaClip = default;

        /// <summary>
        /// Indexed by wheel; null means that wheel has no wild.
        /// </summary>
        private G73_ZeusBigWildAnima[] m_ZeusBigWildAnimaAry; //生成與埋藏時要使用的Wild物件

        private float m_fLeftBorder; //左邊界
        private readonly int m_iWheelAmount = 5;
        private readonly float m_fWheelGap = 155;

        /// <summary>
        /// Wild taken out of slot 0 by MoveAllZeusWild, waiting for its delayed despawn.
        /// </summary>
        private G73_ZeusBigWildAnima m_TempDespawnZeusBigWildAnima;

        private void Awake()
        {
            // Mathf.Round(2.5) returns the even integer 2, so the border is -2 × 155 = -310, and
            // wheels 0 to 4 sit at x -310, -155, 0, 155 and 310.
            m_fLeftBorder = -(Mathf.Round(m_iWheelAmount / 2f) * m_fWheelGap);
            m_ZeusBigWildAnimaAry = new G73_ZeusBigWildAnima[m_iWheelAmount];
        }

        /// <summary>
        /// 生成天神BigWild
        /// </summary>
        public void SpawnZeusBigWild(int _iWheelIndex)
        {
            if (m_ZeusBigWildAnimaAry[_iWheelIndex] != null)
            {
                Debug.LogError("SpawnZeusBigWild ZeusWild Already Exist WheelIndex : " + _iWheelIndex);
                return;
            }

            Transform _ZeusBigWildTform;
            // Spawned under this transform, so the x offset is in this object's local space.
            _ZeusBigWildTform = m_SpawnPool.Spawn(m_ZeusBigWildTform, transform);
            _ZeusBigWildTform.localPosition = new Vector3(m_fLeftBorder + _iWheelIndex * m_fWheelGap, 0, 0);
            _ZeusBigWildTform.localScale = Vector3.one;
            m_ZeusBigWildAnimaAry[_iWheelIndex] = _ZeusBigWildTform.GetComponent<G73_ZeusBigWildAnima>();
        }

        /// <summary>
        /// 回收天神BigWild
        /// </summary>
        public void DespawnZeusBigWild(int _iWheelIndex)
        {
            if (m_ZeusBigWildAnimaAry[_iWheelIndex] == null)
            {
                Debug.LogError("DeSpawnZeusBigWild ZeusWild Already Exist WheelIndex : " + _iWheelIndex);
                return;
            }
            m_SpawnPool.Despawn(m_ZeusBigWildAnimaAry[_iWheelIndex].transform);
            m_ZeusBigWildAnimaAry[_iWheelIndex] = null;
        }

        /// <summary>
        /// 回收全部天神BigWild
        /// </summary> 
        public void DespawnAllZeusBigWild()
        {
            // The slots are cleared and then the whole pool is despawned at once, instead of one
            // slot at a time.
            for (int i = 0; i < m_ZeusBigWildAnimaAry.Length; i++)
            {
                m_ZeusBigWildAnimaAry[i] = null;
            }
            m_SpawnPool.DespawnAll();
        }

        /// <summary>
        /// 使天神Wild撥放小獎動畫
        /// </summary>
        public void PlayBingoAnima(int _iWheelIndex)
        {
            // Expects the slot to hold a wild; the callers in this code check
            // CheckWheelExistZeusWild first.
            m_ZeusBigWildAnimaAry[_iWheelIndex].Bingo();
        }

        /// <summary>
        /// 停止天神Wild撥放小獎動畫
        /// </summary>
        public void StopBingoAnima(int _iWheelIndex)
        {
            m_ZeusBigWildAnimaAry[_iWheelIndex].StopBingo();
        }

        /// <summary>
        /// 撥放天神Wild往前移動
        /// </summary>
        public void MoveAllZeusWild()
        {
            if (m_ZeusBigWildAnimaAry[0] != null)
            {
                m_ZeusBigWildAnimaAry[0].Disappear();
                // Only one wild waits for despawn; another call before the delay ends despawns
                // the earlier one at once and restarts the delay for the new one.
                if (m_TempDespawnZeusBigWildAnima != null)
                {
                    CancelInvoke("DespawnFirstZeusBigWild");
                    DespawnFirstZeusBigWild();
                }
                m_TempDespawnZeusBigWildAnima = m_ZeusBigWildAnimaAry[0];
                m_ZeusBigWildAnimaAry[0] = null;
                // Invoke and CancelInvoke find the method by its name string, so renaming
                // DespawnFirstZeusBigWild means changing both strings as well.
                Invoke("DespawnFirstZeusBigWild", m_ZeusDisAppearAnimaClip.length);
            }
            bool bPlayMoveSound = false;
            // Walks up from slot 1 and moves each filled slot into the one before it. Example:
            // with wilds in slots 0, 2 and 4, the slot 0 wild disappears and the others end up in
            // slots 1 and 3.
            for (int i = 1; i < m_ZeusBigWildAnimaAry.Length; i++)
            {
                if (m_ZeusBigWildAnimaAry[i] != null)
                {
                    bPlayMoveSound = true;
                    m_ZeusBigWildAnimaAry[i].Move();
                    m_ZeusBigWildAnimaAry[i - 1] = m_ZeusBigWildAnimaAry[i];
                    m_ZeusBigWildAnimaAry[i] = null;
                }
            }
            // The move sound plays once per call, and only when at least one wild moved.
            if (bPlayMoveSound)
            {
                SlotAudioManager.Instance.PlayOnce("big_wild_move", null, true);
            }
        }

        /// <summary>
        /// 回收最前面的ZeusBigWild
        /// </summary>
        private void DespawnFirstZeusBigWild()
        {
            m_SpawnPool.Despawn(m_TempDespawnZeusBigWildAnima.transform);
            m_TempDespawnZeusBigWildAnima = null;
        }

        /// <summary>
        /// 當前轉輪是否已經生成ZeusBigWild
        /// </summary>
        public bool CheckWheelExistZeusWild(int _iWheelIndex)
        {
            if (m_ZeusBigWildAnimaAry[_iWheelIndex] == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 是否所有轉輪都已經生成ZeusBigWild了
        /// </summary>
        public bool CheckAllWheelExistZeusWild()
        {
            // Returns true as soon as any slot holds a wild, and false only when all five slots
            // are empty.
            for (int i = 0; i < m_ZeusBigWildAnimaAry.Length; i++)
            {
                if (m_ZeusBigWildAnimaAry[i] != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 是否只有第一個轉輪才生成ZeusBigWild
        /// </summary>
        public bool CheckOnlyFirstWheelExistZeusWild()
        {
            // Unity's object-to-bool conversion makes a destroyed or missing wild count as absent.
            // The result is true only when slot 0 holds a wild and slots 1 to 4 are empty.
            bool bResult = m_ZeusBigWildAnimaAry[0] ? true : false;
            for (int i = 1; i < m_ZeusBigWildAnimaAry.Length; i++)
            {
                if (m_ZeusBigWildAnimaAry[i] != null)
                {
                    bResult = false;
                }
            }
            return bResult;
        }

        /// <summary>
        /// 取得天神動畫Clip秒數
        /// </summary>
        public float GetAppearAnimaClipLength()
        {
            return m_ZeusAppearAnimaClip.length;
        }

        /// <summary>
        /// 取得Bingo動畫Clip秒數
        /// </summary>
        public float GetBingoAnimaClipLength()
        {
            return m_ZeusBingoAnimaClip.length;
        }

        /// <summary>
        /// 取得往前走動畫Clip秒數
        /// </summary>
        public float GetMoveAnimaClipLength()
        {
            return m_ZeusMoveAnimaClip.length;
        }

        /// <summary>
        /// 取得消失動畫Clip秒數
        /// </summary>
        public float GetDisAppearAnimaClipLength()
        {
            return m_ZeusDisAppearAnimaClip.length;
        }
    }
}
