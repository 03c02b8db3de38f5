/*
 * Runs a one-shot vertical award reel. Show spawns pooled JP icons or score labels from a value
 * array, stacks them upward at m_ItemDistance, closes the stack with a copy of the first entry,
 * and records which slot holds the answer. DoRotateProcess lifts the reel briefly, then scrolls it
 * down each fixed step at a speed that falls per symbol crossed, wrapping whenever it passes the
 * copied entry, and tweens it onto the answer slot. It then stops the loop sound, invokes the
 * stored callback and calls Hide, which despawns every item and deactivates the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using System.Collections.Generic;

namespace QUAVATO
{
    public class G103_BombAwardReelCtrl : MonoBehaviour
    {
        //Ref
        [SerializeField] private SpawnPool m_Pool;
        [SerializeField] private GameObject m_ReelGroup;
        [SerializeField] private RectTransform m_MaskRect;
        [SerializeField] private RectTransform m_FrameRect;
        [SerializeField] private RectTransform m_GroupRootTransform;
        [SerializeField] private GameObject[] m_JPObjAry;
        [SerializeField] private GameObject m_ScoreObj;

        /// <summary>
        /// Callback stored by Show and invoked after the reel settles; OnDestroy clears it.
        /// </summary>
        private System.Action Event_AllComplete;

        [Header("Properties")]
        [SerializeField] private float m_RotateUpBoundDistance = 15.0f;
        [SerializeField] private float m_RotateMaxSpeedPerFixedUpdate = 30f;
        /// <summary>
        /// Number of symbol crossings over which speed falls from the maximum to zero. It is also
        /// how many slots before the answer the slowing starts.
        /// </summary>
        [SerializeField] private int m_RotateSlowSpeedSymbolCount = 5;
        [SerializeField] private float m_RotateBoundSpeedDuration = 0.3f;

        /// <summary>
        /// 圖案轉盤裡的Reel 物件表
        /// </summary>
        private List<Transform> m_ItemList;
        /// <summary>
        /// Slot index holding the answer; when several entries match, the last match wins because
        /// later matches overwrite it.
        /// </summary>
        private int m_AnswerIndex;
        /// <summary>
        /// Vertical spacing between items in reel-group local units; SetSoftMaskRectSize replaces
        /// it.
        /// </summary>
        private float m_ItemDistance = 450;
        private float m_DecreaseSpeed;
        private WaitForSeconds m_WaitForOneSecond = new WaitForSeconds(1);
        private WaitForEndOfFrame m_WaitForEndOfFrame = new WaitForEndOfFrame();
        private WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();
        /// <summary>
        /// One tween id is shared by every reel tween, so OnDestroy can kill all of them with one
        /// call.
        /// </summary>
        private const string c_ReelTweenKey = "G103AwardReelRotTween";

        /// <summary>
        /// Handle of the looping spin sound; it is non-null only while the loop plays, which keeps
        /// a second loop from starting.
        /// </summary>
        private AudioSource m_SpinLoopAudio;

        private void Awake()
        {
            // Speed removed at each symbol crossing once slowing starts; with the defaults 30 / 5
            // = 6, so speed reaches zero after five crossings.
            m_DecreaseSpeed = m_RotateMaxSpeedPerFixedUpdate / m_RotateSlowSpeedSymbolCount;
        }

        private void OnDestroy()
        {
            DOTween.Kill(c_ReelTweenKey);
            StopAllCoroutines();
            if (m_ItemList != null)
            {
                m_ItemList.Clear();
            }
            m_ItemList = null;
            m_Pool.DespawnAll();
            Event_AllComplete = null;

            // Stopping the loop is skipped when the audio manager instance no longer exists, since
            // StopSpiningAudio calls through it.
            if (SlotAudioManager.Instance != null)
            {
                StopSpiningAudio();
            }
        }

        public void Hide()
        {


            // Stopping coroutines first ends any running DoRotateProcess before its items are
            // despawned.
            StopAllCoroutines();
            if (m_ItemList != null)
            {
                m_ItemList.Clear();
            }
            m_Pool.DespawnAll();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 調整獎勵轉盤的SIZE
        /// </summary>
        public void SetSoftMaskRectSize(Vector2 SizeValue, float ScaleValue)
        {
            m_MaskRect.sizeDelta = SizeValue;
            m_FrameRect.sizeDelta = SizeValue;
            // Scale is rewritten only when x differs; the two-argument Vector3 leaves z at 0.
            if (m_GroupRootTransform.localScale.x != ScaleValue)
            {
                m_GroupRootTransform.localScale = new Vector3(ScaleValue, ScaleValue);
            }

            // Spacing is 1.5 × the mask height, e.g. a height of 300 gives 450. Show places items
            // with this value, so it must be set before Show.
            m_ItemDistance = SizeValue.y * 1.5f;
        }

        private void CheckDataToCreateItem(int i, long value, int AnswerID, long AnswerValue)
        {
            // Values 0–3 index m_JPObjAry as JP icons; 4 and above become abbreviated score
            // labels. A score item is the answer only when AnswerID is 4 and its value equals
            // AnswerValue; a JP item is the answer when its value equals AnswerID.
            if (value >= 4)
            {
                CreateScoreItem(value);
                if (AnswerID == 4 && value == AnswerValue)
                {
                    m_AnswerIndex = i;
                }
            }
            else
            {
                CreateJPItem((int)value);
                if ((int)value == AnswerID)
                {
                    m_AnswerIndex = i;
                }
            }
        }

        /// <summary>
        /// 產生JP圖示
        /// </summary>
        private void CreateJPItem(int ItemIndex)
        {
            var item = m_Pool.Spawn(m_JPObjAry[ItemIndex].transform, m_ReelGroup.transform);
            item.transform.localScale = Vector3.one;
            // Each item sits one spacing above the previous, so item i is at y = i ×
            // m_ItemDistance.
            item.transform.localPosition = new Vector3(0, (m_ItemList.Count) * m_ItemDistance, 0);
            m_ItemList.Add(item);
        }

        /// <summary>
        /// 產生分數物件
        /// </summary>
        private void CreateScoreItem(long ScoreValue)
        {
            var item = m_Pool.Spawn(m_ScoreObj.transform, m_ReelGroup.transform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(0, (m_ItemList.Count) * m_ItemDistance, 0);
            Text ScoreText = item.GetComponent<Text>();
            ScoreText.text = SlotBaseFunc.ScoreAbbr(ScoreValue, 0);
            m_ItemList.Add(item);
        }

        public void Show(long[] DataAry, int AnswerID, long AnswerValue, System.Action CallBack)
        {
            gameObject.SetActive(true);
            // Resetting the group puts slot 0 back in line with the frame before items are placed.
            m_ReelGroup.transform.localPosition = Vector2.zero;
            Event_AllComplete = CallBack;
            if (m_ItemList == null)
            {
                m_ItemList = new List<Transform>();
            }
            m_ItemList.Clear();

            for (int i = 0, length = DataAry.Length; i < length; i++)
            {
                var symID = DataAry[i];
                CheckDataToCreateItem(i, symID, AnswerID, AnswerValue);
            }

            // Appends a copy of DataAry[0] after the last item, so when the reel wraps the copy
            // sits where item 0 reappears. DataAry must hold at least one entry. This call can
            // also set m_AnswerIndex to the copy's slot, which is mapped back to 0 after the spin.
            CheckDataToCreateItem(m_ItemList.Count, DataAry[0], AnswerID, AnswerValue);

            StartCoroutine(DoRotateProcess());
        }

        /// <summary>
        /// 執行轉獎軸流程
        /// </summary>
        private System.Collections.IEnumerator DoRotateProcess()
        {
            yield return m_WaitForOneSecond;

            int totalCount = m_ItemList.Count;
            // totalCount includes the copy, so deadLine = (totalCount - 1) × spacing is one full
            // loop of distinct entries.
            float deadLine = m_ItemList[totalCount - 1].transform.localPosition.y;
            float speed = m_RotateMaxSpeedPerFixedUpdate;
            int symIndex = 0;
            // Crossing count at which slowing begins, pushed past one full loop. Example: 10
            // entries plus the copy (totalCount 11), answer 7, slow count 5: 7 - 5 = 2, plus 11 =
            // 13. Speed drops on crossings 13 to 17, and 17 crossings with a 10-slot loop land on
            // slot 7.
            int startSlowIndex = m_AnswerIndex - m_RotateSlowSpeedSymbolCount;
            if (startSlowIndex <= 0)
            {
                startSlowIndex += totalCount - 1;
            }
            startSlowIndex += totalCount;
            int totalMoveSymCount = 0;
            // Y the group must fall below to count the next symbol crossing.
            float nextSymBlockY = -m_ItemDistance;

            // Each phase below is a tween tagged with c_ReelTweenKey and SetUpdate(true), so it
            // runs regardless of Time.timeScale.
            Tween rotTween = null;

            PlayAudioWithStart();

            //Rotate Process
            rotTween = m_ReelGroup.transform.DOLocalMoveY(m_RotateUpBoundDistance, m_RotateBoundSpeedDuration).SetUpdate(true).SetId(c_ReelTweenKey);
            // Waits for the upward move of m_RotateUpBoundDistance to finish before scrolling
            // starts.
            yield return rotTween.WaitForCompletion();

            PlayAudioWithSpining();

            while (speed > 0)
            {
                // The group moves once per fixed step, so speed is in units per FixedUpdate.
                yield return m_WaitForFixedUpdate;

                //設定目前轉盤Y
                m_ReelGroup.transform.localPosition += new Vector3(0, -speed);

                //檢查是否經過停止線
                if (m_ReelGroup.transform.localPosition.y < nextSymBlockY)
                {
                    // Falling below the anchor means one more symbol has passed the frame.
                    ++symIndex;
                    ++totalMoveSymCount;

                    // From the crossing that reaches startSlowIndex, each further crossing removes
                    // m_DecreaseSpeed.
                    if (totalMoveSymCount >= startSlowIndex)
                    {
                        speed -= m_DecreaseSpeed;
                    }
                    //設定下個圖示錨點
                    nextSymBlockY = (symIndex + 1) * -m_ItemDistance;
                }

                //檢測最後一個停止線 ，並重設成起點
                if (m_ReelGroup.transform.localPosition.y <= -deadLine)
                {
                    // Moving back up by one loop changes nothing visible, because the last item
                    // repeats item 0. symIndex and the anchor restart from slot 0.
                    m_ReelGroup.transform.localPosition += new Vector3(0, deadLine);
                    symIndex = 0;
                    nextSymBlockY = -m_ItemDistance;
                }

                // After five times the item count of crossings without stopping, a FeverGame parse
                // error is reported and the loop exits.
                if (totalMoveSymCount >= totalCount * 5)
                {
                    ErrorCode.SendErrorCodeEvent(ErrorCode.Type.ParseError, ErrorCode.Code.FeverGame);

                    break;
                }

                //如果到達一定的速度，即跳出循環
                if (speed <= 0.0001)
                {
                    break;
                }
            }

            //檢查是否為最後的中獎圖示，如果是的話將結算Y設為第一個
            if (m_AnswerIndex == (m_ItemList.Count - 1))
            {
                // The copy at the end shows the same entry as slot 0, so it is resolved to slot 0,
                // whose y is 0.
                m_AnswerIndex = 0;
            }
            // Item i sits at y = i × spacing, so the group must end at -i × spacing to centre it.
            nextSymBlockY = -m_ItemList[m_AnswerIndex].transform.localPosition.y;

            //Close Process
            rotTween = m_ReelGroup.transform.DOLocalMoveY(m_ReelGroup.transform.localPosition.y - (m_DecreaseSpeed * 5f), Time.fixedDeltaTime * 5f).SetUpdate(true).SetId(c_ReelTweenKey);
            // The reel first drifts a further m_DecreaseSpeed × 5 over five fixed steps. It then
            // moves onto the answer position in 0.25 s.
            yield return rotTween.WaitForCompletion();

            rotTween = m_ReelGroup.transform.DOLocalMoveY(nextSymBlockY, 0.25f).SetUpdate(true).SetId(c_ReelTweenKey);
            yield return rotTween.WaitForCompletion();

            StopSpiningAudio();

            if (Event_AllComplete != null)
            {
                // The callback runs while the items are still shown; Hide follows only after the
                // end of this frame.
                Event_AllComplete();   //結算滾輪完成後，啟動事件
            }

            yield return m_WaitForEndOfFrame;

            Hide();
        }

        #region - Audio -

        private void PlayAudioWithStart()
        {
            SlotAudioManager.Instance.PlayOnce("103_feature_wheel_start", null, true);
        }

        private void PlayAudioWithSpining()
        {
            if (m_SpinLoopAudio == null)
            {
                // The handle is kept so StopSpiningAudio can end this exact loop and allow a new
                // one later.
                m_SpinLoopAudio = SlotAudioManager.Instance.PlayLoop("103_feature_wheel_spin");
            }
        }

        private void StopSpiningAudio()
        {
            if (m_SpinLoopAudio != null)
            {
                SlotAudioManager.Instance.Stop(m_SpinLoopAudio);
                m_SpinLoopAudio = null;
            }
        }

        #endregion

    }
}
