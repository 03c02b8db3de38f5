/*
 * Lays out the other players' ranking row in an NGUI UIGrid and animates the player's own rank
 * change inside that row. SetRankData stores the entries ranked ahead of and behind the player and
 * classifies the player's place from which array is empty. On the first call, or when the rank is
 * unchanged, it builds the row; otherwise it inserts a target gap where the new rank belongs. The
 * row is kept in m_CurrentRankItemGOList as item objects plus "EMPTY" placeholder blocks, and that
 * list order is copied to sibling indices before each grid reposition. MoveToTargetSpace slides
 * the grid to the gap made by that insert, MergeRank removes the placeholder at the player's old
 * index, and ClearAndUpdateOthersRank destroys everything and rebuilds from the stored arrays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Arena
{
    public class RankOthersCtrl : MonoBehaviour
    {
        /// <summary>
        /// Where the player sits among the shown entries, chosen in SetRankData from the lengths of
        /// the two arrays.
        /// </summary>
        private enum SelfRankType
        {
            /// <summary>
            /// No entries ahead; this wins even when the behind array is also empty.
            /// </summary>
            FIRST_ONE = 0,
            /// <summary>
            /// Exactly one entry ahead and none behind.
            /// </summary>
            SECOND_ONE_AND_LAST_ONE = 1,
            /// <summary>
            /// No entries behind and more than one ahead.
            /// </summary>
            LAST_ONE = 2,
            OTHERS = 3
        }

        //Type of SelfRankType
        private SelfRankType m_LastRankType = SelfRankType.OTHERS;
        /// <summary>
        /// Set by the latest SetRankData and copied to m_LastRankType at its end, so PreparePerform
        /// can still place the grid as it stood before the change.
        /// </summary>
        private SelfRankType m_CurrentRankType = SelfRankType.OTHERS;

        [Header("【Object Reference】")]
        public RankItem m_RankSelfItemPrefab;
        public UIGrid m_Grid;
        /// <summary>
        /// Alpha tween replayed over the rolling duration when a rank jump is large enough.
        /// </summary>
        public TweenAlpha m_MotionBlurTA;

        [Header("【Parameter Setting】")]
        public float m_fRankRollingDuration = 1.0f;
        /// <summary>
        /// The rank change must be strictly greater than this: with 5, a move from 20 to 14
        /// (difference 6) uses the blur, while 20 to 15 does not.
        /// </summary>
        public int m_OpenMotionBlurDeltaRank = 5;

        [Space(10)]
        [HideInInspector]
        public float m_MainTrackYPos = 0.0f;

        [HideInInspector]
        public float m_WaitingTrackYPos = 0.0f;

        [HideInInspector]
        public float m_LeftXPos = 0.0f;

        [HideInInspector]
        public float m_CenterXPos = 0.0f;

        [HideInInspector]
        public float m_RightXPos = 0.0f;

        /// <summary>
        /// Y the whole row is parked at while it is cleared and rebuilt, so the rebuild is not
        /// seen.
        /// </summary>
        public float m_HideYPos = 0.0f;

        public AudioCtrlManager m_AudioCtrlManager;

        /// <summary>
        /// Stays -1 until the first SetRankData, which forces a full build instead of an animated
        /// change.
        /// </summary>
        private int m_iLastRank;
        private bool m_bIsInitRankDataAlready = false;
        /// <summary>
        /// Both arrays are kept so a later rebuild and the slide's edge offset use the newest data.
        /// </summary>
        private RankItemData[] m_frontRank;
        private RankItemData[] m_behindRank;
        private bool m_bIsUsingMotionBlur = false;
        private float m_CellWidth = 0.0f;
        /// <summary>
        /// Placeholder at the player's current rank; the grid is offset so this block lines up with
        /// the player's own item.
        /// </summary>
        private GameObject m_SelfEmptyBlock;
        /// <summary>
        /// List index of the self placeholder; it has to move up by one whenever a block is
        /// inserted ahead of it.
        /// </summary>
        private int m_SelfEmptyIdx;
        /// <summary>
        /// Gap at the new rank, made by PreparePerform and used as the slide target by
        /// MoveToTargetSpaceAnima.
        /// </summary>
        private GameObject m_targetEmptyBlock;

        //Temp component, information dictionary
        private List<GameObject> m_CurrentRankItemGOList = new List<GameObject>();

        //-----------------------------------
        // Component Method
        //-----------------------------------
        public void InitData(float mtYPos, float wtYPos, float lXPos, float cXPos, float rXPos)
        {
            m_MainTrackYPos = mtYPos;
            m_WaitingTrackYPos = wtYPos;
            m_LeftXPos = lXPos;
            m_CenterXPos = cXPos;
            m_RightXPos = rXPos;
        }

        void Start()
        {
            // Resets the last rank so the first SetRankData builds the row; m_Grid must be
            // assigned before Start runs.
            m_iLastRank = -1;
            m_LastRankType = SelfRankType.OTHERS;
            m_CellWidth = m_Grid.cellWidth;
        }

        public void SetRankData(RankItemData[] _front, RankItemData[] _behind, int _iSelfRankNum)
        {
            m_frontRank = _front;
            m_behindRank = _behind;
            // For example, 0 ahead gives FIRST_ONE; 1 ahead and 0 behind gives
            // SECOND_ONE_AND_LAST_ONE; 4 ahead and 0 behind gives LAST_ONE; entries on both sides
            // give OTHERS.
            if (m_frontRank.Length == 0)
            {
                m_CurrentRankType = SelfRankType.FIRST_ONE;
            }
            else if (m_behindRank.Length == 0)
            {
                m_CurrentRankType = SelfRankType.LAST_ONE;

                // If frontRank length == 1 and backRank length == 0, current rank is the self user, but also the last one. 
                if (m_frontRank.Length == 1)
                {
                    m_CurrentRankType = SelfRankType.SECOND_ONE_AND_LAST_ONE;
                }
            }
            else
            {
                m_CurrentRankType = SelfRankType.OTHERS;
            }

            // Both cases build the row in place; only a real change in rank goes through the
            // gap-insertion path.
            if (m_iLastRank == -1 || _iSelfRankNum == m_iLastRank)
            {
                InitRankData();
            }
            else
            {
                // PreparePerform reads m_LastRankType, which still holds the previous call's type
                // because it is updated only after this.
                PreparePerform(_iSelfRankNum, m_iLastRank);
            }

            // Saved last so the next call compares against this rank.
            m_iLastRank = _iSelfRankNum;
            m_LastRankType = m_CurrentRankType;
        }

        public void MergeRank()
        {
            StartCoroutine(MergeRankAnima());
        }

        public void MoveToTargetSpace()
        {
            StartCoroutine(MoveToTargetSpaceAnima());
        }

        public void ClearAndUpdateOthersRank()
        {
            StartCoroutine(ClearAndUpdateOthersRankCoroutine());
        }

        /// <summary>
        /// Parks the row, destroys its children, and waits a frame so Unity's end-of-frame Destroy
        /// has taken effect before the grid is recentred and rebuilt.
        /// </summary>
        private IEnumerator ClearAndUpdateOthersRankCoroutine()
        {
            // Move the whole others rank to "Hide Position".
            transform.localPosition = new Vector3(0.0f, m_HideYPos, 0.0f);

            // Clear the whole rank.
            ClearAllRankItem();
            yield return new WaitForEndOfFrame();

            // Adjust center position and the rank will automatically move to center.
            m_Grid.pivot = UIWidget.Pivot.Center;
            m_Grid.animateSmoothly = false;
            // Clears any x offset left by earlier slides before the rebuild computes a new one.
            SetGridXPos(0.0f);
            m_Grid.Reposition();
            // A second frame lets the recentred grid settle before the row returns to view.
            yield return new WaitForEndOfFrame();

            // Move back the position.
            transform.localPosition = Vector3.zero;

            // Init data and go to animation.
            InitRankData();
        }

        /// <summary>
        /// Destroys items and EMPTY blocks alike; m_SelfEmptyBlock then refers to a destroyed
        /// object until InitRankData assigns a new one.
        /// </summary>
        private void ClearAllRankItem()
        {
            for (int i = 0; i < m_CurrentRankItemGOList.Count; i++)
            {
                GameObject go = m_CurrentRankItemGOList[i];
                GameObject.Destroy(go);
            }

            m_CurrentRankItemGOList.Clear();
        }

        private void InitRankData()
        {
            // Entries that are null or have no user ID get no item. The self block is inserted
            // right after the items in the list so far, so skipped front entries never push its
            // index past the list's end.
            for (int i = 0; i < m_frontRank.Length; i++)
            {
                RankItemData rankItemData = m_frontRank[i];

                if (rankItemData == null)
                {
                    continue;
                }

                if (rankItemData.m_strUserID == null)
                {
                    continue;
                }

                // Each valid entry gets a fresh copy of the prefab under the grid, at zero local
                // position, because Reposition places it afterwards.
                GameObject rankItemGO = Instantiate(m_RankSelfItemPrefab.gameObject);
                rankItemGO.transform.parent = m_Grid.transform;
                rankItemGO.transform.localPosition = Vector3.zero;
                rankItemGO.transform.localScale = Vector3.one;

                RankItem rankItem = rankItemGO.GetComponent<RankItem>();
                rankItem.SetData(rankItemData, false);

                //temp info
                m_CurrentRankItemGOList.Add(rankItem.gameObject);
            }

            // Create empty ranking block.
            m_SelfEmptyIdx = m_CurrentRankItemGOList.Count;
            // With three valid front entries the placeholder gets index 3, directly after them.
            m_SelfEmptyBlock = InsertSpaceForNewRankPos(m_SelfEmptyIdx);

            for (int i = 0; i < m_behindRank.Length; i++)
            {
                RankItemData rankItemData = m_behindRank[i];

                if (rankItemData == null)
                {
                    continue;
                }

                if (rankItemData.m_strUserID == null)
                {
                    continue;
                }

                GameObject rankItemGO = Instantiate(m_RankSelfItemPrefab.gameObject);
                rankItemGO.transform.parent = m_Grid.transform;
                rankItemGO.transform.localPosition = Vector3.zero;
                rankItemGO.transform.localScale = Vector3.one;

                RankItem rankItem = rankItemGO.GetComponent<RankItem>();
                rankItem.SetData(rankItemData, false);

                //temp info
                m_CurrentRankItemGOList.Add(rankItem.gameObject);
            }

            //---------------------------
            // Set position.
            //---------------------------
            m_Grid.pivot = UIWidget.Pivot.Center;
            // Items snap into place here; only MergeRankAnima turns smooth movement on.
            m_Grid.animateSmoothly = false;

            // Sibling indices are set from the list before Reposition so the grid places children
            // in list order.
            UpdateTransformIndexByList();
            m_Grid.Reposition();

            // Aligns the grid so the self placeholder sits under the player's item, using the type
            // just computed.
            MoveGridPositionToEmptySpace(m_CurrentRankType);

            m_bIsInitRankDataAlready = true;
        }

        private void PreparePerform(int _curRank, int _lastRank)
        {
            //------------------------
            // Decide Tween Alpha
            //------------------------
            if (Mathf.Abs(_curRank - _lastRank) > m_OpenMotionBlurDeltaRank)
            {
                // The blur flag is read later by MoveToTargetSpaceAnima, so it must be decided
                // here, before the slide starts.
                m_bIsUsingMotionBlur = true;
            }
            else
            {
                m_bIsUsingMotionBlur = false;
            }

            //------------------------
            // Decide Animation
            //------------------------
            if (_curRank < _lastRank)
            {
                // A smaller number is a better rank; the grid is pinned to its right edge and
                // realigned with the last type, because a pivot change shifts the placeholder's
                // local x.
                m_Grid.pivot = UIWidget.Pivot.Right;
                m_Grid.Reposition();

                MoveGridPositionToEmptySpace(m_LastRankType);

                // Try to fetch next rank.
                int nextHighestIdx = -1;
                // Scans back from the slot before the self placeholder for the nearest item ranked
                // better than the new rank. For example, ranks 10, 11 and 12 at indices 0 to 2
                // with self at 3 and a new rank of 11: index 2 and index 1 fail, index 0 (rank 10)
                // matches, so the gap goes at 1 and self moves to 4.
                for (int i = m_SelfEmptyIdx - 1; i >= 0; i--)
                {
                    RankItem item = m_CurrentRankItemGOList[i].GetComponent<RankItem>();
                    if (item != null)
                    {
                        RankItemData data = item.getData();

                        if (data.m_iRank < _curRank)
                        {
                            nextHighestIdx = i;
                            break;
                        }
                    }
                }

                // Insert empty space for new rank user.
                if (nextHighestIdx != -1)
                {
                    // Insert empty space after the next rank user.
                    m_targetEmptyBlock = InsertSpaceForNewRankPos(nextHighestIdx + 1);
                    // The gap lands ahead of the self placeholder, so its index grows by one.
                    m_SelfEmptyIdx++;
                }
                else
                {
                    // Insert empty space at first.
                    m_targetEmptyBlock = InsertSpaceForNewRankPos(0);
                    // No item ranked better than the new rank: the gap goes first, again ahead of
                    // the self placeholder.
                    m_SelfEmptyIdx++;
                }
            }
            else
            {
                // A worse rank (the equal case is handled in SetRankData); the grid is pinned to
                // its left edge and realigned before searching.
                m_Grid.pivot = UIWidget.Pivot.Left;
                m_Grid.Reposition();

                // Move grid by LastRankType.
                MoveGridPositionToEmptySpace(m_LastRankType);

                // Find the next rank user.
                int nextNearLowRank = -1;
                // Scans forward from the slot after the self placeholder for the first item ranked
                // below the new rank. For example, ranks 13, 14 and 15 at indices 4 to 6 with self
                // at 3 and a new rank of 14: index 6 (rank 15) matches and the gap goes there, so
                // self's index stays 3.
                for (int i = m_SelfEmptyIdx + 1; i < m_CurrentRankItemGOList.Count; i++)
                {
                    RankItem item = m_CurrentRankItemGOList[i].GetComponent<RankItem>();
                    if (item != null)
                    {
                        RankItemData data = item.getData();

                        if (data.m_iRank > _curRank)
                        {
                            nextNearLowRank = i;
                            break;
                        }
                    }
                }

                // Insert empty space for new rank user.
                if (nextNearLowRank != -1)
                {
                    m_targetEmptyBlock = InsertSpaceForNewRankPos(nextNearLowRank);
                }
                else
                {
                    // No lower-ranked item exists, so the gap is appended at the end.
                    m_targetEmptyBlock = InsertSpaceForNewRankPos(m_CurrentRankItemGOList.Count);
                }
            }
        }

        /// <summary>
        /// Waits a frame, drops the old self placeholder by its stored index, reorders, waits
        /// again, then repositions smoothly so the neighbours close the old gap.
        /// </summary>
        private IEnumerator MergeRankAnima()
        {
            yield return new WaitForEndOfFrame();
            // Relies on m_SelfEmptyIdx having been shifted by PreparePerform when the target gap
            // went ahead of it.
            GameObject _selfEmptyGO = m_CurrentRankItemGOList[m_SelfEmptyIdx];
            m_CurrentRankItemGOList.Remove(_selfEmptyGO);
            Destroy(_selfEmptyGO);

            UpdateTransformIndexByList();
            yield return new WaitForEndOfFrame();

            // Smooth mode lets the remaining items glide into the freed slot.
            m_Grid.animateSmoothly = true;
            m_Grid.Reposition();
        }

        /// <summary>
        /// Slides the grid linearly until the target gap's x reaches the grid origin. The left or
        /// right offset is chosen from the current arrays being empty, so SECOND_ONE_AND_LAST_ONE
        /// also gets the right offset here.
        /// </summary>
        private IEnumerator MoveToTargetSpaceAnima()
        {
            float _accTime = 0.0f;

            float _fromX = m_Grid.transform.localPosition.x;
            float _toX = -m_targetEmptyBlock.transform.localPosition.x;
            if (m_frontRank.Length == 0)//first
            {
                _toX += m_LeftXPos;
            }
            else if (m_behindRank.Length == 0)//last
            {
                _toX += m_RightXPos;
            }

            if (m_bIsUsingMotionBlur)
            {
                OpenMotionBlur();
                // The rank-exchange sound plays only together with the blur, meaning only on large
                // jumps.
                m_AudioCtrlManager.PlaySound("arena_exchangerank", true, false);
            }

            // t is elapsed time over duration: with a duration of 1 s, after 0.25 s the grid is a
            // quarter of the way there. Mathf.Lerp clamps t above 1, and the final SetGridXPos
            // call lands exactly on the target.
            while (_accTime < m_fRankRollingDuration)
            {
                _accTime += Time.deltaTime;

                float _fxPos = Mathf.Lerp(_fromX, _toX, _accTime / m_fRankRollingDuration);
                SetGridXPos(_fxPos);

                yield return new WaitForEndOfFrame();
            }

            SetGridXPos(_toX);
        }

        /// <summary>
        /// Adds a named empty child to the grid at a list index from 0 to Count, then reorders and
        /// repositions the grid. The caller is responsible for adjusting m_SelfEmptyIdx, and an
        /// index outside that range makes List.Insert throw.
        /// </summary>
        public GameObject InsertSpaceForNewRankPos(int _iIndex)
        {
            GameObject emptyBlockGO = new GameObject();
            emptyBlockGO.name = "EMPTY";
            emptyBlockGO.transform.parent = m_Grid.transform;
            emptyBlockGO.transform.localPosition = Vector3.zero;
            emptyBlockGO.transform.localScale = Vector3.one;
            m_CurrentRankItemGOList.Insert(_iIndex, emptyBlockGO);

            UpdateTransformIndexByList();
            m_Grid.Reposition();

            return emptyBlockGO;
        }

        /// <summary>
        /// Copies list order to sibling order; every list change must pass through here before
        /// Reposition to take effect.
        /// </summary>
        private void UpdateTransformIndexByList()
        {
            for (int i = 0; i < m_CurrentRankItemGOList.Count; i++)
            {
                m_CurrentRankItemGOList[i].transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Adds the left offset only for FIRST_ONE and the right offset only for LAST_ONE; other
        /// types align the placeholder with no offset. For example, a placeholder at x 240 with
        /// FIRST_ONE and a left x of -300 gives a grid x of -540.
        /// </summary>
        private void MoveGridPositionToEmptySpace(SelfRankType _rankType)
        {
            //Local Position of grid is related to Grid->Pivot setting.
            float _SELF_E_LX = -m_SelfEmptyBlock.transform.localPosition.x;

            if (_rankType == SelfRankType.FIRST_ONE)
            {
                _SELF_E_LX += m_LeftXPos;
                // Also records the type as m_LastRankType, a side effect that the end of
                // SetRankData overwrites.
                m_LastRankType = SelfRankType.FIRST_ONE;
            }
            else if (_rankType == SelfRankType.LAST_ONE)
            {
                _SELF_E_LX += m_RightXPos;
                m_LastRankType = SelfRankType.LAST_ONE;
            }

            SetGridXPos(_SELF_E_LX);
        }

        /// <summary>
        /// Changes only x; y and z of the grid stay as they are.
        /// </summary>
        private void SetGridXPos(float _fXPos)
        {
            Vector3 _npos = m_Grid.transform.localPosition;
            _npos.x = _fXPos;
            m_Grid.transform.localPosition = _npos;
        }

        /// <summary>
        /// Resets the tween before playing it, so back-to-back jumps each replay the full fade.
        /// </summary>
        private void OpenMotionBlur()
        {
            m_MotionBlurTA.duration = m_fRankRollingDuration;
            m_MotionBlurTA.ResetToBeginning(true);
            m_MotionBlurTA.PlayForward();
        }
    }
}
