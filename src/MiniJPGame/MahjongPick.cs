/*
 * Lays out 18 face-down tiles in a grid and reveals the player's hand in order as tiles are
 * picked. Each accepted pick takes the next suit from the hand string, except at the change index,
 * where the change-tile suit is shown first and ChangeTile later swaps in the real one. The picker
 * subscribes to Mahjong's static click event for its lifetime and forwards each reveal through its
 * own static OnClickTile event with suit, world position and tile index. Call InitPickingData
 * before InitMahjongPosition, because the latter parses the hand string. RandomAutoPick chooses a
 * random face-down tile for automatic play.
 */
namespace MiniJPGame
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class MahjongPick : MonoBehaviour
    {
        public delegate void ClickTileAction(Mahjong.Suit _suit, Vector3 _pos, int _index);

        /// <summary>
        /// 讓挑牌的 Class 可以接收 Mahjong 的 onClickTile 事件。
        /// </summary>
        public static event ClickTileAction OnClickTile;

        public Mahjong m_mahjong;
        /// <summary>
        /// The scene's m_mahjong object serves as the template copied for each tile.
        /// </summary>
        private GameObject m_mahjongPrefab;

        //----------------[選牌牌面排版]
        [Header("選牌牌面排版")]
        public float m_fWidthSpacing;
        public float m_fHeightSpacing;
        public int m_iCountInRow;
        public Vector3 m_vecBiasPos;
        /// <summary>
        /// Fixed tile count used by the layout, the auto-pick and the gizmos.
        /// </summary>
        private const int MAHJONG_COUNT = 18;
        private List<GameObject> m_mahjongGOList = new List<GameObject>();

        //----------------[選牌操作規則]
        private string m_strPlayerHands;
        private int m_iChangeIdx;
        private string m_strChangeTile;
        private int m_iCurrentPickIdx;
        private List<Mahjong.Suit> m_PlayerHandSuit = new List<Mahjong.Suit>();
        private Mahjong m_changeTile;


        //----------------[防止誤觸]
        public GameObject m_BlockObj;

        //----------------[提示閃燈]
        [Header("閃爍提示")]
        public bool m_bIsHintToClick = true;
        public float m_fHintRandomTilesInterval = 1f;
        public GameObject m_ClickFingerHintObj;

        //----------------[Scene 上的編輯輔助線]
        [Header("Gizmo 顯示")]
        public bool isShowGizmo = true;
        /// <summary>
        /// Gizmo box size in Unity units.
        /// </summary>
        Vector3 MAHJONG_SIZE = new Vector3(0.217f, 0.29f, 0.05f);

        void Awake()
        {
            m_mahjongPrefab = m_mahjong.gameObject;
            SetBlock(false);
            RegisterDelegateFunction();
        }

        void OnDestroy()
        {
            UnregisterDelegateFunction();
        }

        void RegisterDelegateFunction()
        {
            // Subscribed in Awake and removed in OnDestroy, so a destroyed picker stops receiving
            // tile clicks.
            Mahjong.OnClickTile += OnClickTileAction;
        }

        void UnregisterDelegateFunction()
        {
            Mahjong.OnClickTile -= OnClickTileAction;
        }

        public Vector3 LocalPosition(int _idx)
        {
            Vector3 position = Vector3.zero;
            // Column is the index mod m_iCountInRow and row is the integer quotient, so
            // m_iCountInRow must be nonzero. Example with 6 per row: index 8 is column 2, row 1,
            // so x = 2 × width and y = 1 × height before the bias is added.
            position.x += m_fWidthSpacing * (_idx % m_iCountInRow);
            position.y += m_fHeightSpacing * Mathf.Floor(_idx / m_iCountInRow);

            position.x += m_vecBiasPos.x;
            position.y += m_vecBiasPos.y;

            return position;
        }

        public void InitPickingData(string _playerHands, int changeIdx, string changeTile)
        {
            m_strPlayerHands = _playerHands;
            m_iChangeIdx = changeIdx;
            m_strChangeTile = changeTile;
        }

        public void InitMahjongPosition()
        {
            foreach (GameObject oldGO in m_mahjongGOList)
            {
                if (oldGO != null)
                    Destroy(oldGO);
            }
            m_mahjongGOList.Clear();
            gameObject.SetActive(true);
            // Put mahjong on the desk.
            for (int i = 0; i < MAHJONG_COUNT; i++)
            {
                // Every call adds a new set of tiles after the earlier ones have been destroyed.
                GameObject mahjongGO = Instantiate(m_mahjongPrefab);
                // Parenting first makes LocalPosition apply in the picker's space, and the scale
                // is reset after parenting.
                mahjongGO.transform.parent = transform;
                mahjongGO.transform.localPosition = LocalPosition(i);
                mahjongGO.transform.localScale = Vector3.one;

                Mahjong mahjong = mahjongGO.GetComponent<Mahjong>();
                mahjong.SetFace(Mahjong.MahjongState.FaceDown);
                // Mahjong.Awake disables the collider, so each new tile must be enabled here to
                // take clicks.
                mahjong.SetTileEnableToClick();
                mahjong.m_iIndex = i;

                m_mahjongGOList.Add(mahjongGO);
            }
            // Resets the pick counter so a new round starts at the first hand character.
            m_iCurrentPickIdx = 0;

            PlayerHandsAnalysis();
            StartCoroutine(HintFinger());
        }

        void PlayerHandsAnalysis()
        {
            m_PlayerHandSuit.Clear();
            // One suit per character, in order; the hand length sets how many picks are accepted.
            for (int i = 0; i < m_strPlayerHands.Length; i++)
            {
                char ch = m_strPlayerHands[i];
                m_PlayerHandSuit.Add(MiniJPGameController.ConvertCharToMJSuit(ch));
            }
        }

        public IEnumerator HintLight()
        {
            while (true)
            {
                if (m_bIsHintToClick)
                {
                    int randidx = Random.Range(0, 17);
                    Mahjong mj = m_mahjongGOList[randidx].GetComponent<Mahjong>();
                    mj.Light();

                    yield return new WaitForSeconds(m_fHintRandomTilesInterval);
                }
                else
                    break;
            }
        }

        /// <summary>
        /// Shows the finger and checks each frame until a click clears m_bIsHintToClick.
        /// </summary>
        public IEnumerator HintFinger()
        {
            m_ClickFingerHintObj.SetActive(true);
            while (true)
            {
                if (m_bIsHintToClick == false)
                {
                    m_ClickFingerHintObj.SetActive(false);
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// 收到 Mahjong 的 onClickTile 事件。
        /// </summary>
        /// <param name="mj"></param>
        public bool OnClickTileAction(Mahjong mj)
        {
            // Any click ends the hints, even one that is refused because all picks are used.
            m_bIsHintToClick = false;

            if (m_iCurrentPickIdx < m_PlayerHandSuit.Count)
            {
                Mahjong.Suit suit;
                // Example: with a three-character hand and change index 1, the first and third
                // picks show hand suits, and the second shows the first character of the change
                // string and is remembered for ChangeTile.
                if (m_iCurrentPickIdx == m_iChangeIdx)
                {
                    suit = MiniJPGameController.ConvertCharToMJSuit(m_strChangeTile[0]);
                    m_changeTile = mj;
                }
                else
                {
                    suit = m_PlayerHandSuit[m_iCurrentPickIdx];
                }
                mj.SetSymbol((int)suit);
                m_iCurrentPickIdx++;

                // Fires after the suit is set and the counter advanced; returning true below makes
                // the tile flip.
                OnClickTile(suit, mj.transform.position, mj.m_iIndex);

                return true;
            }

            // Returning false leaves the tile face down and clickable.
            return false;
        }

        /// <summary>
        /// 替換牌的時候採用的動畫。
        /// </summary>
        public void ChangeTile()
        {
            // Requires an earlier pick at m_iChangeIdx; the tile is face up by then, so RepaintObj
            // shows the hand's real suit at once.
            m_changeTile.SetSymbol((int)m_PlayerHandSuit[m_iChangeIdx]);
        }

        public bool IsPickingFinish()
        {
            // True once every hand character has been revealed.
            return m_iCurrentPickIdx >= m_PlayerHandSuit.Count;
        }

        public bool RandomAutoPick()
        {
            // Shuffles all 18 indices so that the first face-down tile found is a random one.
            List<int> randomPool = new List<int>();
            for (int i = 0; i < MAHJONG_COUNT; i++)
            {
                randomPool.Add(i);
            }
            randomPool = BaseFunc.ShuffleList(randomPool);

            Mahjong _trypick = null;
            for (int i = 0; i < MAHJONG_COUNT; i++)
            {
                int idx = randomPool[i];  // 隨機 idx
                GameObject randomObj = m_mahjongGOList[idx];
                Mahjong mahjong = randomObj.GetComponent<Mahjong>();
                Mahjong.MahjongState state = mahjong.GetFace();

                if (state == Mahjong.MahjongState.FaceDown)
                {
                    _trypick = mahjong;
                    break;
                }
            }

            // Goes through the same click event as a player click, so hand order and the change
            // tile apply the same way.
            var _IsPick = _trypick.OnAutoClickTileAction();
            return _IsPick;
        }

        //---------------------------------------------
        // 輔助 Method.
        //---------------------------------------------

        private void OnDrawGizmos()
        {
            if (isShowGizmo)
            {
                for (int i = 0; i < MAHJONG_COUNT; i++)
                {
                    Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.6f);
                    // Each slot is drawn as a translucent box plus a wire outline, converted from
                    // layout units to world units.
                    Gizmos.DrawCube(transform.position + NGUIToUnityPosition(LocalPosition(i)), MAHJONG_SIZE);
                    Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    Gizmos.DrawWireCube(transform.position + NGUIToUnityPosition(LocalPosition(i)), MAHJONG_SIZE);
                }
            }
        }

        public void SetBlock(bool _isSetBlock)
        {
            m_BlockObj.SetActive(_isSetBlock);
        }

        private Vector3 NGUIToUnityPosition(Vector3 _nguiPos)
        {
            // Example: a layout offset of 108 becomes 0.2 world units.
            return _nguiPos * (1f / 540f);
        }
    }
}
