/*
 * Drives the 18-tile opening sequence on a grid of locally placed tiles. InitMahjongPosition has
 * to run first. It stores the audio manager, activates the object and instantiates the tiles at
 * scale 0 with symbols assigned in suit blocks. The Perform methods then start coroutines that
 * move or flip those same tiles. They move each tile from the door to its preview slot, turn the
 * tiles over, gather them at the collect point in shuffled order, and deal them to the final grid.
 * PerformEnd destroys the tiles and hides the object. Editor gizmos draw every configured position
 * using the same layout helpers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace MiniJPGame
{
    public class MahjongPreViewPerform : MonoBehaviour
    {
        public Mahjong m_mahjong;
        private GameObject m_mahjongPrefab;

        [Header("門的位置")]
        public Vector3 m_vecDoorPos = Vector3.zero;

        [Header("預覽牌面排版")]
        public float m_fPreviewWidthSpacing = 0;
        public float m_fPreviewHeightSpacing = 0;
        /// <summary>
        /// Must be above zero, because the preview layout divides by it with integer arithmetic;
        /// the same holds for m_iFinalCountInRow.
        /// </summary>
        public int m_iPreviewCountInRow = 0;
        public Vector3 m_vecPreviewBiasPos = Vector3.zero;

        [Header("回收洗牌位置")]
        public Vector3 m_vecTargetCollectPos = Vector3.zero;

        [Header("最終選牌牌面排版")]
        public float m_fFinalWidthSpacing = 0;
        public float m_fFinalHeightSpacing = 0;
        public int m_iFinalCountInRow = 0;
        public Vector3 m_vecFinalBiasPos = Vector3.zero;


        /// <summary>
        /// Set only by InitMahjongPosition, which must therefore run before PerformPreviewFromDoor
        /// plays its sound.
        /// </summary>
        private AudioCtrlManager m_audioMgr;
        [Header("從門出現到定位間隔時間")]
        public float m_fPreviewFromDoorInterval = 0.1f;
        [Header("預覽牌面翻牌間隔時間")]
        public float m_fPreviewInterval = 0.05f;
        /// <summary>
        /// Every Perform method reads entries 0..17, so the list must hold the tiles created by
        /// InitMahjongPosition.
        /// </summary>
        private List<GameObject> m_mahjongGOList = new List<GameObject>();


        private const int MAHJONG_COUNT = 18;
        /// <summary>
        /// Used only as the cube size for gizmos.
        /// </summary>
        private Vector3 MAHJONG_SIZE = new Vector3(0.217f, 0.29f, 0.05f);
        private int[] SUIT_COUNT = new int[] { 3, 3, 3, 4, 5 };
        /// <summary>
        /// Running totals of SUIT_COUNT, filled by InitAccSuitCount and read by SetInitSymbol.
        /// </summary>
        private int[] SUIT_ACC_COUNT = new int[5];


        [Header("Gizmo 顯示")]
        public bool isShowDoorPosGizmo = true;
        public bool isShowPreviewGizmo = true;
        public bool isShowFinalGizmo = true;
        public bool isShowCollectPosGizmo = true;



        void Start()
        {
            m_mahjongPrefab = m_mahjong.gameObject;
        }

        /// <summary>
        /// 設定琥珀牌初始值 (Scale : 0)
        /// </summary>
        public void InitMahjongPosition(AudioCtrlManager _audioMgr)
        {
            m_audioMgr = _audioMgr;
            m_mahjongGOList.Clear();
            this.gameObject.SetActive(true);
            // The totals must be ready before SetInitSymbol runs inside the loop below.
            InitAccSuitCount();
            for (int len = 0; len < MAHJONG_COUNT; len++)
            {
                GameObject _obj = Instantiate(m_mahjongPrefab);
                _obj.transform.parent = this.transform;
                _obj.transform.localPosition = InitPreviewLocalPosition(len);
                // Scale 0 keeps the tiles invisible until the door animation moves them in.
                _obj.transform.localScale = Vector3.one * 0;
                Mahjong _mj = _obj.GetComponent<Mahjong>();
                SetInitSymbol(_mj, len);
                _mj.SetFace(Mahjong.MahjongState.FaceUp);

                m_mahjongGOList.Add(_obj);
            }
        }

        private void InitAccSuitCount()
        {
            for (int len = 0; len < SUIT_COUNT.Length; len++)
            {
                if (len == 0)
                {
                    SUIT_ACC_COUNT[len] = SUIT_COUNT[len];
                }
                else
                {
                    // Prefix sums: {3,3,3,4,5} gives {3,6,9,13,18}.
                    SUIT_ACC_COUNT[len] = SUIT_ACC_COUNT[len - 1] + SUIT_COUNT[len];
                }
            }
        }

        private void SetInitSymbol(Mahjong _mj, int _idx)
        {
            // The loop picks the first running total above the index. Index 10 fails 3, 6 and 9
            // and passes 13, giving suit 3. Index 17 passes only 18, giving suit 4.
            int targetSuitType = 4;
            for (int len = 0; len < SUIT_ACC_COUNT.Length; len++)
            {
                if (_idx < SUIT_ACC_COUNT[len])
                {
                    targetSuitType = len;
                    break;
                }
            }

            _mj.SetSymbol(targetSuitType);
        }

        /// <summary>
        /// 初始預覽所需的位置，繪製用
        /// </summary>
        /// <param name="_idx"></param>
        /// <returns></returns>
        public Vector3 InitPreviewLocalPosition(int _idx)
        {
            Vector3 result = Vector3.zero;
            // Column is index modulo row count and row is index divided by it. With 6 per row,
            // index 13 gives column 1 and row 2.
            result.x += m_fPreviewWidthSpacing * (_idx % m_iPreviewCountInRow) + m_vecPreviewBiasPos.x;
            result.y += m_fPreviewHeightSpacing * Mathf.Floor(_idx / m_iPreviewCountInRow) + m_vecPreviewBiasPos.y;
            return result;
        }

        public Vector3 FinalLocalPosition(int _idx)
        {
            Vector3 result = Vector3.zero;
            result.x += m_fFinalWidthSpacing * (_idx % m_iFinalCountInRow) + m_vecFinalBiasPos.x;
            result.y += m_fFinalHeightSpacing * Mathf.Floor(_idx / m_iFinalCountInRow) + m_vecFinalBiasPos.y;
            return result;
        }





        public void PerformPreview(bool _isPerformTogether = false)
        {
            StartCoroutine(PerformPreviewAnima(_isPerformTogether));
        }

        /// <summary>
        /// 產生牌面時的動畫
        /// </summary>
        /// <param name="_isPerformTogether"></param>
        /// <returns></returns>
        public IEnumerator PerformPreviewAnima(bool _isPerformTogether)
        {
            for (int len = 0; len < MAHJONG_COUNT; len++)
            {
                GameObject _obj = m_mahjongGOList[len];
                Mahjong _mj = _obj.GetComponent<Mahjong>();
                _mj.TurnOver(false);
                // With the together flag, the zero wait still yields once per tile instead of
                // flipping all of them in one pass.
                if (_isPerformTogether)
                    yield return new WaitForSeconds(0);
                else
                    yield return new WaitForSeconds(m_fPreviewInterval);
            }
        }






        public void PerformPreviewFromDoor()
        {
            StartCoroutine(PerformPreviewFromDoorAnima());
        }

        /// <summary>
        /// 從門出來的動畫
        /// </summary>
        /// <returns></returns>
        public IEnumerator PerformPreviewFromDoorAnima()
        {
            for (int len = 0; len < MAHJONG_COUNT; len++)
            {
                GameObject _obj = m_mahjongGOList[len];
                Mahjong _mj = _obj.GetComponent<Mahjong>();
                // The start and end points are converted from local layout positions to world
                // space with TransformPoint before being passed.
                _mj.MovingAction(
                    (int)MovingTrack.SHOW_FROM_DOOR,
                    this.transform.TransformPoint(InitDoorLocalPosition()),
                    this.transform.TransformPoint(InitPreviewLocalPosition(len)),
                    0);
                m_audioMgr.PlaySound("MJShow", true, false);
                yield return new WaitForSeconds(m_fPreviewFromDoorInterval);
            }
        }


        public void PerformCollect()
        {
            StartCoroutine(PerformCollectAnima());
        }

        public IEnumerator PerformCollectAnima()
        {
            List<int> shufffleIdxList = new List<int>();
            for (int len = 0; len < MAHJONG_COUNT; len++)
            {
                shufffleIdxList.Add(len);
            }

            shufffleIdxList = BaseFunc.ShuffleList(shufffleIdxList);

            for (int len = 0; len < MAHJONG_COUNT; len++)
            {
                int index = shufffleIdxList[len];
                GameObject _obj = m_mahjongGOList[index];
                Mahjong _mj = _obj.GetComponent<Mahjong>();
                // The shuffle changes only the order of these calls. Every tile is launched in the
                // same frame because the loop never yields, and each gets its own random value
                // between 0.2 and 0.6.
                _mj.MovingAction(
                    (int)MovingTrack.COLLECT,
                    this.transform.TransformPoint(InitPreviewLocalPosition(index)),
                    this.transform.TransformPoint(InitPreviewCollectLocalPosition()),
                    Random.Range(0.2f, 0.6f));
            }
            // The coroutine finishes after one frame and does not wait for the moves to complete.
            yield return new WaitForEndOfFrame();
        }

        public void PerformFinal()
        {
            StartCoroutine(PerformFinalAnima());
        }

        public IEnumerator PerformFinalAnima()
        {
            for (int len = 0; len < MAHJONG_COUNT; len++)
            {
                GameObject _obj = m_mahjongGOList[len];
                Mahjong _mj = _obj.GetComponent<Mahjong>();
                // Tile i goes to final slot i, so the final layout follows list order, not the
                // collect shuffle.
                _mj.MovingAction(
                    (int)MovingTrack.DEAL,
                    this.transform.TransformPoint(InitPreviewCollectLocalPosition()),
                    this.transform.TransformPoint(FinalLocalPosition(len)),
                    Random.Range(0.2f, 0.6f));
            }
            yield return new WaitForEndOfFrame();
        }


        /// <summary>
        /// Assumes the list still holds the 18 tiles; it then empties the list and hides the
        /// object, ready for another InitMahjongPosition.
        /// </summary>
        public void PerformEnd()
        {
            for (int len = 0; len < MAHJONG_COUNT; len++)
            {
                GameObject _obj = m_mahjongGOList[len];
                Destroy(_obj);
            }
            m_mahjongGOList.Clear();
            this.gameObject.SetActive(false);
        }
























        /// <summary>
        /// Adds scaled layout offsets to the world position without applying the transform's
        /// rotation or scale, while the runtime moves use TransformPoint.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (isShowDoorPosGizmo)
            {
                Gizmos.color = new Color(1, 1, 0, 0.6f);
                Gizmos.DrawCube(this.transform.position + NGUIToUnityPosition(InitDoorLocalPosition()), MAHJONG_SIZE);
            }

            if (isShowPreviewGizmo)
            {
                for (int len = 0; len < MAHJONG_COUNT; len++)
                {
                    Gizmos.color = new Color(0, 1, 0, 0.3f);
                    Gizmos.DrawCube(this.transform.position + NGUIToUnityPosition(InitPreviewLocalPosition(len)), MAHJONG_SIZE);
                }
            }

            if (isShowCollectPosGizmo)
            {
                Gizmos.color = new Color(1, 0, 0, 0.6f);
                Gizmos.DrawCube(this.transform.position + NGUIToUnityPosition(InitPreviewCollectLocalPosition()), MAHJONG_SIZE);
            }

            if (isShowFinalGizmo)
            {
                for (int len = 0; len < MAHJONG_COUNT; len++)
                {
                    Gizmos.color = new Color(0, 0, 1, 0.3f);
                    Gizmos.DrawCube(this.transform.position + NGUIToUnityPosition(FinalLocalPosition(len)), MAHJONG_SIZE);
                    Gizmos.color = new Color(0, 0, 1, 1f);
                    Gizmos.DrawWireCube(this.transform.position + NGUIToUnityPosition(FinalLocalPosition(len)), MAHJONG_SIZE);
                }
            }
        }

        public Vector3 InitPreviewCollectLocalPosition()
        {
            return m_vecTargetCollectPos;
        }

        public Vector3 InitDoorLocalPosition()
        {
            return m_vecDoorPos;
        }











        private Vector3 NGUIToUnityPosition(Vector3 _nguiPos)
        {
            // Multiplies a layout position by a fixed factor to convert it into world units for
            // the gizmos.
            return _nguiPos * 0.0018518518f;
        }

        /// <summary>
        /// Cast to int and passed to Mahjong.MovingAction to choose the motion kind.
        /// </summary>
        enum MovingTrack
        {
            SHOW_FROM_DOOR,
            COLLECT,
            DEAL
        }
    }
}
