/*
 * Spawns floating win-amount labels from the CoinNumPool pool and returns them to it afterwards.
 * Normal labels are fully set up here and despawn through an NGUI submit callback. Large labels
 * are configured by OceanKing_StageCountingScore, and FinishedLargeCountingScore despawns whatever
 * object it is given. Both paths choose a prefab the same way: another player's win takes
 * precedence, then feature kind NON selects the plain prefab and any other kind selects the
 * feature prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OceanKing
{
    public class OceanKing_CoinNumHandler : MonoBehaviour
    {
        public Camera m_WorldCam;
        public Camera m_UiCam;
        public Transform m_Layer;
        public GameObject m_NumberPrefab;
        public GameObject m_NumberOtherPrefab;
        public GameObject m_FeatureNumberPrefab;

        public GameObject m_BigNumberPrefab;
        public GameObject m_BigNumberOtherPrefab;
        public GameObject m_BigFeatureNumberPrefab;

        private int m_Number;
        private Vector3 m_pos;
        private Vector3 m_player_pos;
        private int m_nBet;
        private bool m_isOtherPlayer;

        public List<GameObject> PlayerSeat = new List<GameObject>();

        #region singleton
        private static OceanKing_CoinNumHandler _instance = null;
        public static OceanKing_CoinNumHandler Instance 
        {
            get 
            { 
                // Falls back to a lookup by scene path when accessed before Start has run.
                // GameObject.Find returns null if that path is absent, and the GetComponent call
                // on it then throws.
                if (_instance == null)
                {
                    _instance = GameObject.Find("/Managers/OceanKing_CoinNumHandler").GetComponent<OceanKing_CoinNumHandler>();
                }
                return _instance; 
            }
        }
        #endregion

        void Start()
        {
            _instance = this;
        }

        void OnDestroy()
        {
            _instance = null;
        }

        /// <summary>
        /// 顯示一般噴分數
        /// </summary>
        /// <param name="number">數字</param>
        /// <param name="pos">生成座標</param>
        /// <param name="player_pos">玩家座標</param>
        public void ShowNormalCountingScore(int number, Vector3 pos, Vector3 player_pos, bool isOtherPlayer, OceanKing_FeatureKind KillByFeatureType)
        {
            GameObject Target;
            // An other-player win uses the other-player prefab regardless of the feature kind.
            if (isOtherPlayer == true)
            {
                Target = PathologicalGames.PoolManager.Pools["CoinNumPool"].Spawn(m_NumberOtherPrefab.transform).gameObject;
            }
            else if (KillByFeatureType == OceanKing_FeatureKind.NON)
            {
                Target = PathologicalGames.PoolManager.Pools["CoinNumPool"].Spawn(m_NumberPrefab.transform).gameObject;
            }
            else
            {
                Target = PathologicalGames.PoolManager.Pools["CoinNumPool"].Spawn(m_FeatureNumberPrefab.transform).gameObject;
            }
            // N0 formats with group separators and no decimals, so 1234567 becomes 1,234,567 under
            // an English culture.
            Target.GetComponentInChildren<UILabel>().text = string.Format("{0:N0}", number);
            // The listener reports its own GameObject on submit. FinishedNormalCountingScore
            // despawns that object's parent, so the listener must sit on a direct child of the
            // spawned root.
            Target.GetComponentInChildren<UIEventListener>().onSubmit = FinishedNormalCountingScore;
            // Restarts the first layer's current state from time zero, so a reused pooled label
            // replays from the start instead of resuming.
            Target.GetComponentInChildren<Animator>().Play(0, 0, 0);
            // Maps the world position as seen by m_WorldCam onto the UI camera. It then flattens
            // local z to 0 and resets any scale left over from earlier use.
            NGUIMath.OverlayPosition(Target.transform, pos, m_WorldCam, m_UiCam);
            Target.transform.localPosition = new Vector3(Target.transform.localPosition.x, Target.transform.localPosition.y, 0f);
            Target.transform.localScale = new Vector3(1, 1);
            // Records this call's values in the fields.
            m_Number = number;
            m_pos = pos;
            m_player_pos = player_pos;
            m_isOtherPlayer = isOtherPlayer;
        }

        /// <summary>
        ///  顯示大型噴分數
        /// </summary>
        /// <param name="target_num">數字</param>
        /// <param name="iBet">倍率</param>
        public GameObject ShowLargeCountingScore(int target_num, int iBet, bool isOtherPlayer, OceanKing_FeatureKind KillByFeatureType = OceanKing_FeatureKind.NON)
        {
            GameObject Target;
            if (isOtherPlayer == true)
            {
                Target = PathologicalGames.PoolManager.Pools["CoinNumPool"].Spawn(m_BigNumberOtherPrefab.transform).gameObject;
            }
            else if (KillByFeatureType == OceanKing_FeatureKind.NON)
            {
                Target = PathologicalGames.PoolManager.Pools["CoinNumPool"].Spawn(m_BigNumberPrefab.transform).gameObject;
            }
            else
            {
                Target = PathologicalGames.PoolManager.Pools["CoinNumPool"].Spawn(m_BigFeatureNumberPrefab.transform).gameObject;
            }
            // The spawned root is passed to Create along with the amount, bet and kind, and the
            // same root is returned to the caller.
            Target.GetComponentInChildren<OceanKing_StageCountingScore>().Create(Target, target_num, iBet, isOtherPlayer, KillByFeatureType);
            return Target;
        }


        /// <summary>
        /// 顯示一般播放完成後，此function會呼叫
        /// </summary>
        /// <param name="go"></param>
        void FinishedNormalCountingScore(GameObject go)
        {
            // Despawns the parent of the reported object, matching the child layout used by
            // ShowNormalCountingScore.
            PathologicalGames.PoolManager.Pools["CoinNumPool"].Despawn(go.transform.parent);
        }

        /// <summary>
        ///  顯示大型播放完成後，此function會呼叫
        /// </summary>
        /// <param name="go"></param>
        public void FinishedLargeCountingScore(GameObject go)
        {
            // Despawns the given transform itself, so callers must pass the spawned root, not a
            // child.
            PathologicalGames.PoolManager.Pools["CoinNumPool"].Despawn(go.transform);
        }

        public void DespawnAllCountingScore()
        {
            // Returns every label in CoinNumPool at once, normal and large alike.
            PathologicalGames.PoolManager.Pools["CoinNumPool"].DespawnAll();
        }
    }
}
