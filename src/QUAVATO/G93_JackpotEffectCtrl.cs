/*
 * Plays the jackpot collection effect. Each symbol at the given positions is hidden and covered by
 * a pooled daruma chosen by symbol id. After 0.25 s, each position spawns a start burst and then
 * an effect flying along a bezier curve to the target for that jackpot index, spaced by m_FlyGap.
 * The finished callback fires once every flight is launched, not landed. After 0.75 s more the
 * symbols reappear and all darumas are despawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace QUAVATO
{
    public class G93_JackpotEffectCtrl : MonoBehaviour
    {
        Action Event_Finished;

        //單個Spawn物件
        [SerializeField]
        private GameObject m_MoveEffectPrefabs;
        [SerializeField]
        private GameObject m_StartEffectPrefabs;

        [SerializeField]
        private GameObject m_MoveEffectRoot;

        [SerializeField]
        private GameObject m_StartEffectRoot;

        //Spawn池
        [SerializeField]
        private SpawnPool m_EffectPool;

        //每一座JP的Counter目標座標
        [SerializeField]
        private GameObject[] m_JpTargetAry;

        //Daruma
        [Header("Daruma Prefabs")]
        [SerializeField]
        private SpawnPool m_DarumaPool;
        [SerializeField]
        private GameObject m_DarumaRoot;
        [SerializeField]
        private GameObject m_NormalPrefabs;
        [SerializeField]
        private GameObject m_YellowPrefabs;
        [SerializeField]
        private GameObject m_GreenPrefabs;


        [Header("Properties")]
        [SerializeField]
        private float m_FlyGap = 0.1F;

        [SerializeField]
        private float[] m_FlyDurationAry;

        readonly Vector3 m_VecOne = new Vector3(1, 1, 1);

        readonly WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();
        WaitForSeconds m_WaitForSymPlayStart = new WaitForSeconds(0.25F);
        WaitForSeconds m_WaitForOneEffectFly;
        WaitForSeconds m_WaitForSymPlayEnd = new WaitForSeconds(0.75F);

        private const string c_TweenJPEffectKey = "G93TweenJPEffect";

        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// 得到任何一座JP的特效控制
        /// </summary>
        public void ShowEffect(short[] PosAry, int JPIndex, Action OnCallBack)
        {
            // Each call overwrites the callback, so a second call before the first finishes
            // replaces it.
            Event_Finished = OnCallBack;
            G93_GameManager.Instance.SymbolShowCtrl.ClearGreenFrames();
            // Cached on first use, so later changes to m_FlyGap do not change the spacing.
            if (m_WaitForOneEffectFly == null)
            {
                m_WaitForOneEffectFly = new WaitForSeconds(m_FlyGap);
            }
            StartCoroutine(DoPlayShowEffect(PosAry, JPIndex));
        }

        private IEnumerator DoPlayShowEffect(short[] PosAry, int JPIndex)
        {
            // The target position is read once per run and shared by all flights.
            Vector3 jpTargetPos = m_JpTargetAry[JPIndex].transform.position;

            int targetAmount = PosAry.Length;
            for (int i = 0; i < targetAmount; i++)
            {
                //得到要跳躲的Symbol，所以Column是表格狀態，Row是1
                UGUI_SymbolEx nowSym = G93_GameManager.Instance.WheelCtrl.GetSymbolByIndex(PosAry[i], 1);
                nowSym.Hide();
                CreateDarumaPrefabs(nowSym.m_SymbolInfo.SymbolID, nowSym.transform.position);
            }

            yield return m_WaitForSymPlayStart;
            PlayAudioWithDarumaFly(JPIndex);

            for (int i = 0; i < targetAmount; i++)
            {
                UGUI_SymbolEx nowSym = G93_GameManager.Instance.WheelCtrl.GetSymbolByIndex(PosAry[i], 1);
                CreateStartEffect(nowSym.transform.position);
                // One fixed-update wait separates each burst from its flight, then m_FlyGap
                // separates positions.
                yield return m_WaitForFixedUpdate;
                CreateMoveEffect(nowSym.transform.position, jpTargetPos, m_FlyDurationAry[JPIndex]);
                yield return m_WaitForOneEffectFly;
            }
            // Runs after the last flight is launched: with 5 positions and a 0.1 gap, about 0.25 s
            // plus five rounds of fixed step and 0.1 s after the start.
            if (Event_Finished != null)
            {
                Event_Finished();
            }
            PlayAudioWithDarumaFlyEnd();
            yield return m_WaitForSymPlayEnd;
            for (int i = 0; i < targetAmount; i++)
            {
                UGUI_SymbolEx nowSym = G93_GameManager.Instance.WheelCtrl.GetSymbolByIndex(PosAry[i], 1);
                nowSym.Show();
            }

            // Clears every daruma spawned in this pool, including any from an overlapping run.
            m_DarumaPool.DespawnAll();
        }

        /// <summary>
        /// 創建起始物件的特效
        /// </summary>
        private void CreateStartEffect(Vector3 Pos)
        {
            Transform nowObj = m_EffectPool.Spawn(m_StartEffectPrefabs.transform, m_StartEffectRoot.transform);
            nowObj.transform.localScale = m_VecOne;
            nowObj.transform.position = Pos;
            // The burst is given its pool so AutoDespawnObj can return it.
            nowObj.GetComponent<AutoDespawnObj>().SetPool(m_EffectPool);
        }

        /// <summary>
        /// 移動特效
        /// </summary>
        /// <param name="StartPos">起始座標</param>
        /// <param name="EndPos">結束座標</param>
        /// <param name="Duration">秒數</param>
        private void CreateMoveEffect(Vector3 StartPos, Vector3 EndPos, float Duration)
        {
            Vector3 nowPos;
            Transform child = m_EffectPool.Spawn(m_MoveEffectPrefabs.transform, m_MoveEffectRoot.transform);
            child.transform.localScale = m_VecOne;
            child.transform.position = StartPos;
            // Control point x lies 40% of the way from end toward start, y at 80% of the end's y:
            // from (0,0) to (10,5) it is (6,4).
            Vector3 midPos = new Vector3((StartPos.x - EndPos.x) * 0.4F + EndPos.x, EndPos.y * 0.8F, 0);
            // t runs 0 to 1 over the duration for the quadratic bezier position.
            DOVirtual.Float(0, 1, Duration, (float t) =>
            {
                nowPos = SlotBaseFunc.SquareBezier(t, StartPos, midPos, EndPos);
                child.transform.position = nowPos;
            }).SetId(c_TweenJPEffectKey);
            // The flying effect returns to the pool 2 s after its flight ends.
            DOVirtual.DelayedCall(Duration + 2, () => { m_EffectPool.Despawn(child); }).SetId(c_TweenJPEffectKey);
        }

        private void CreateDarumaPrefabs(int SymbolID, Vector3 Pos)
        {
            Transform child = null;
            // Symbol id 2 uses the yellow prefab, 4 the green one, and any other id the normal
            // one.
            if (SymbolID == 2)
            {
                child = m_DarumaPool.Spawn(m_YellowPrefabs.transform, m_DarumaRoot.transform);
            }
            else if (SymbolID == 4)
            {
                child = m_DarumaPool.Spawn(m_GreenPrefabs.transform, m_DarumaRoot.transform);
            }
            else
            {
                child = m_DarumaPool.Spawn(m_NormalPrefabs.transform, m_DarumaRoot.transform);
            }
            child.transform.localScale = m_VecOne;
            child.transform.position = Pos;
        }



        private void PlayAudioWithDarumaFly(int JPIndex)
        {
            // The clip name includes the index: index 3 plays "93_3jp_fly".
            SlotAudioManager.Instance.PlayOnce("93_" + JPIndex + "jp_fly");
        }

        private void PlayAudioWithDarumaFlyEnd()
        {
            SlotAudioManager.Instance.PlayOnce("93_daruma_count");
        }
    }
}
