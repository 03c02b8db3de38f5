/*
 * Builds the final face-up display of all 18 tiles after the player's draw, laying them out on a
 * grid. Before calling Create, a caller records one slot index per hand tile through RecordIndex.
 * CreatePostviewOrder then takes each hand tile out of the fixed 18-tile suit pool and shuffles
 * what is left. It places each hand tile at its recorded slot and fills every other slot from the
 * shuffled remainder, marking those as ghost tiles. CreateMahjong turns the two parallel lists
 * into instantiated tiles. Ghost tiles are tinted grey and hand tiles stay white.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MiniJPGame
{
    public class MahjongPostViewPerform : MonoBehaviour
    {
        [HideInInspector]
        public string m_strPlayerHands;
        public Mahjong m_mahjong;
        /// <summary>
        /// Copied from m_mahjong in Start, so Start must have run before Create instantiates from
        /// it.
        /// </summary>
        private GameObject m_mahjongPrefab;

        /// <summary>
        /// Kept in step with m_IsGhostViewList: entry i of each describes slot i.
        /// </summary>
        public List<Mahjong.Suit> m_PostviewMahjongList;
        public List<bool> m_IsGhostViewList;
        [Header("顯示所有牌面排版")]
        public float m_fPostviewWidthSpacing = 0;
        public float m_fPostviewHeightSpacing = 0;
        /// <summary>
        /// Must be above zero, because InitPreviewLocalPosition divides the slot index by it using
        /// integer arithmetic.
        /// </summary>
        public int m_iPostviewCountInRow = 0;
        public Vector3 m_vecPostviewBiasPos = Vector3.zero;

        private const int MAHJONG_COUNT = 18;
        /// <summary>
        /// Pool size per suit, in the order GREEN, RED, WHITE, INGOT, FU, adding up to
        /// MAHJONG_COUNT. CreatePostviewOrder decrements these counts in place.
        /// </summary>
        private int[] SUIT_COUNT = new int[] { 3, 3, 3, 4, 5 };

        /// <summary>
        /// Order matters: the k-th entry is paired with the k-th character of m_strPlayerHands.
        /// </summary>
        private List<int> m_iHandsTargetIdx = new List<int>();




        void Start()
        {
            m_PostviewMahjongList = new List<Mahjong.Suit>();
            m_IsGhostViewList = new List<bool>();
            m_mahjongPrefab = m_mahjong.gameObject;
            m_iHandsTargetIdx.Clear();
        }


        /// <summary>
        /// 根據玩家抽的牌，產生牌面
        /// </summary>
        public void Create()
        {
            // The order lists must exist before CreateMahjong, which reads them by slot.
            CreatePostviewOrder();
            CreateMahjong();
        }

        /// <summary>
        /// 指定要哪個牌面當作目標
        /// </summary>
        /// <param name="_idx"></param>
        public void RecordIndex(int _idx)
        {
            m_iHandsTargetIdx.Add(_idx);
        }

        /// <summary>
        /// 產生牌面List
        /// </summary>
        private void CreatePostviewOrder()
        {
            m_PostviewMahjongList.Clear();
            m_IsGhostViewList.Clear();

            // Removes the hand tiles from the pool. For example, hands "GRF" turns {3,3,3,4,5}
            // into {2,2,3,4,4}, leaving 15 tiles.
            for (int len = 0; len < m_strPlayerHands.Length; len++)
            {
                char _char = m_strPlayerHands[len];
                int _suitIdx = GetIndexBySuitChar(_char);
                // An unrecognised character gives -1, and indexing the array with it throws.
                SUIT_COUNT[_suitIdx]--;
            }

            List<Mahjong.Suit> result = new List<Mahjong.Suit>();
            for (int suitcount = 0; suitcount < SUIT_COUNT.Length; suitcount++)
            {
                for (int len = 0; len < SUIT_COUNT[suitcount]; len++)
                {
                    Mahjong.Suit _areSuit = GetSuitByIdx(suitcount);
                    result.Add(_areSuit);
                }
            }

            // Shuffling here is what randomises the ghost tiles; hand tiles keep their recorded
            // slots.
            result = BaseFunc.ShuffleList(result);

            int randomCount = 0;
            for (int len = 0; len < MAHJONG_COUNT; len++)
            {
                bool _isTargetSuit = false;
                Mahjong.Suit _targetSuit = Mahjong.Suit.FU;
                // When an index is recorded twice, the first match wins because of the break.
                for (int len2 = 0; len2 < m_iHandsTargetIdx.Count; len2++)
                {
                    if (len == m_iHandsTargetIdx[len2])
                    {
                        _isTargetSuit = true;
                        _targetSuit = GetSuitByChar(m_strPlayerHands[len2]);
                        break;
                    }
                }

                if (_isTargetSuit)
                {
                    m_PostviewMahjongList.Add(_targetSuit);
                    m_IsGhostViewList.Add(false);
                }
                else
                {
                    // The remainder holds 18 minus the hand length tiles, so the count of distinct
                    // recorded indices within 0..17 must equal the hand length. Otherwise result
                    // runs out or is left unused. With "GRF" and three target slots, the 15 other
                    // slots use exactly the 15 remaining tiles.
                    m_PostviewMahjongList.Add(result[randomCount]);
                    randomCount++;
                    m_IsGhostViewList.Add(true);
                }
            }
        }











        /// <summary>
        /// 取得字母對應的花色編號
        /// </summary>
        /// <param name="_suitChar"></param>
        /// <returns></returns>
        private int GetIndexBySuitChar(char _suitChar)
        {
            // This order must match GetSuitByIdx and the SUIT_COUNT layout.
            switch (_suitChar)
            {
                case 'G':
                    return 0;
                case 'R':
                    return 1;
                case 'W':
                    return 2;
                case 'I':
                    return 3;
                case 'F':
                    return 4;
                default:
                    Debug.LogError("[GetIndexBySuitChar] The _suitChar is undefined. Char : " + _suitChar);
                    return -1;
            }
        }

        /// <summary>
        /// 取得花色編號
        /// </summary>
        /// <param name="_idx"></param>
        /// <returns></returns>
        private Mahjong.Suit GetSuitByIdx(int _idx)
        {
            // Out-of-range indices are logged and fall back to FU rather than throwing.
            switch (_idx)
            {
                case 0:
                    return Mahjong.Suit.GREEN;
                case 1:
                    return Mahjong.Suit.RED;
                case 2:
                    return Mahjong.Suit.WHITE;
                case 3:
                    return Mahjong.Suit.INGOT;
                case 4:
                    return Mahjong.Suit.FU;
                default:
                    Debug.LogError("[GetSuitByIdx] The _idx is Out of Range. IDX : " + _idx);
                    return Mahjong.Suit.FU;
            }
        }

        /// <summary>
        /// 取得牌面編號
        /// </summary>
        /// <param name="_suitChar"></param>
        /// <returns></returns>
        private Mahjong.Suit GetSuitByChar(char _suitChar)
        {
            int _idx = GetIndexBySuitChar(_suitChar);
            return GetSuitByIdx(_idx);
        }

        private void CreateMahjong()
        {
            for (int len = 0; len < m_PostviewMahjongList.Count; len++)
            {
                // Builds one tile object per list entry, placed on the grid under this transform.
                GameObject _obj = Instantiate(m_mahjongPrefab);
                _obj.transform.parent = this.transform;
                _obj.transform.localPosition = InitPreviewLocalPosition(len);
                _obj.transform.localScale = Vector3.one;

                Mahjong _mj = _obj.GetComponent<Mahjong>();
                _mj.SetFace(Mahjong.MahjongState.FaceUp);
                // The suit enum value is used directly as the symbol number.
                _mj.SetSymbol((int)m_PostviewMahjongList[len]);

                bool _ghost = m_IsGhostViewList[len];
                // Both colours start at alpha 0, so the tiles stay hidden until ShowFinalFadeIn
                // runs. Ghost tiles keep half brightness.
                if (_ghost)
                    _mj.GetComponent<UISprite>().color = new Color(0.5f, 0.5f, 0.5f, 0);
                else
                    _mj.GetComponent<UISprite>().color = new Color(1, 1, 1, 0);
                _mj.ShowFinalFadeIn();
            }
        }


        private Vector3 InitPreviewLocalPosition(int _idx)
        {
            Vector3 result = Vector3.zero;
            // The column is the index modulo the row count and the row is the index divided by it.
            // With 6 per row, index 8 gives column 2 and row 1, so x = 2 × width + bias.x and y =
            // 1 × height + bias.y.
            result.x += m_fPostviewWidthSpacing * (_idx % m_iPostviewCountInRow) + m_vecPostviewBiasPos.x;
            result.y += m_fPostviewHeightSpacing * Mathf.Floor(_idx / m_iPostviewCountInRow) + m_vecPostviewBiasPos.y;
            return result;
        }
    }
}
