/*
 * Sends a wild symbol's coins to the tree along preset paths and reports how long the flight
 * takes. Awake collects one iTweenPath set per cell and keeps the IconFlyer's base fly time.
 * PlayCoinFly picks the set for the wheel and row, lengthens the flight with distance and starts
 * the shared IconFlyer. Only the first icon to finish in each flight plays the hit sound.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections.Generic;
using DG.Tweening;

namespace QUAVATO
{
    /// <summary> Featrue Wild 幣飛行的路徑控制 </summary>
    public class G54_WildCoinFlyCtrl : MonoBehaviour
    {
        [SerializeField] IconFlyer m_IconFlyer;
        [SerializeField] GameObject[] m_PathGameObjAry; //每個格的路徑
        List<iTweenPath[]> m_PathList;
        SpawnPool m_CoinPool;
        public float OneIconFlyTime { get { return m_IconFlyer.OneFlyTime; } }

        float m_OriginFlyTime;
        bool m_IsPlayFlyInAudio = false;

        Vector3 mendPositionStart = new Vector3(0.06064111f, 0.7610121f);

        void Awake()
        {
            m_CoinPool = GetComponent<SpawnPool>();
            // Replaces the serialized reference with the IconFlyer on this same GameObject.
            m_IconFlyer = GetComponent<IconFlyer>();
            m_PathList = new List<iTweenPath[]>();
            for (int i = 0, iMax = m_PathGameObjAry.Length; i < iMax; i++)
            {
                m_PathList.Add(m_PathGameObjAry[i].GetComponentsInChildren<iTweenPath>());
            }
            // Each flight time is computed from this base, so the distance extensions don't
            // accumulate across calls.
            m_OriginFlyTime = m_IconFlyer.OneFlyTime;
            m_IconFlyer.Event_OneIconFinished += OnOneIconFinished;
        }

        void OnDestroy()
        {
            m_IconFlyer.Event_OneIconFinished -= OnOneIconFinished;
        }

        /// <summary> 大格子飛幣到樹 回傳飛完所需時間 </summary>
        public float PlayCoinFly(int WheelIndex, int SymbolIndex, Vector3 StartPoint)
        {
            m_IsPlayFlyInAudio = false;
            m_IconFlyer.WaysAry.Clear();

            // Three rows per wheel, starting at wheel 1 and row 3: wheel 2 row 4 gives 3 + 1 = 4,
            // and wheel 1 row 3 gives 0.
            int feaI = (WheelIndex - 1) * 3 + (SymbolIndex - 3);
            iTweenPath[] itPathObjAry = m_PathList[feaI];
            for (int i = 0, iMax = itPathObjAry.Length; i < iMax; i++)
            {
                m_IconFlyer.WaysAry.Add(itPathObjAry[i].nodes.ToArray());
            }

            //計算有修正過的起始位置
            float maxDistance = Vector3.Distance(mendPositionStart, StartPoint) * 0.25f;
            m_IconFlyer.OneFlyTime = m_OriginFlyTime + maxDistance;
            m_IconFlyer.Play(StartPoint, Vector3.zero, transform, m_CoinPool);
            // One flight plus the spacing for every icon; G54_Tree schedules its finish with this
            // value.
            return m_IconFlyer.OneFlyTime + m_IconFlyer.SpacingTime * m_IconFlyer.IconAmount;
        }

        void OnOneIconFinished(IconFlyer Icon)
        {
            // The flag is reset in PlayCoinFly, so each flight plays the hit sound only once.
            if (m_IsPlayFlyInAudio) { return; }
            m_IsPlayFlyInAudio = true;
            //播放撞樹木音效
            PlayCoinFlyInTreeSound();
        }

        //飛幣撞到樹
        private void PlayCoinFlyInTreeSound()
        {
            SlotAudioManager.Instance.PlayOnce("05_Feature_flyin");
        }
    }
}
