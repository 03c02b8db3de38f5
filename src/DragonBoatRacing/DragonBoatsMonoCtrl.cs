/*
 * Lays out the racing boats along a horizontal river band, placing each boat's x position by
 * mapping its score linearly between m_CurrentBoatAreaXMin and m_CurrentBoatAreaXMax. SetRiverArea
 * moves the band bounds as the event progresses, interpolating from the inspector From values to
 * the To values, so callers set the area before pushing scores. Bulk setters forward durations,
 * scores, player pictures and stop requests to every DragonBoat. For the result, a coroutine
 * slides a flag in just past the band's upper bound. Editor gizmos mirror the configured and
 * current bounds onto marker transforms.
 */
using UnityEngine;
using System.Collections;

namespace DragonBoatRacing
{

    public class DragonBoatsMonoCtrl : MonoBehaviour
    {
        private const int RIVER_AREA_MIN = -600;
        private const int RIVER_AREA_MAX = 550;

        public Transform m_DrawRiverAreaMinFrom;
        public Transform m_DrawRiverAreaMinTo;
        public Transform m_DrawRiverAreaMaxFrom;
        public Transform m_DrawRiverAreaMaxTo;
        public Transform m_DrawRiverAreaCurrentFrom;
        public Transform m_DrawRiverAreaCurrentTo;   

        /// <summary>
        /// The Min pair and the Max pair are the lowest-score and highest-score positions at event
        /// start (From) and at event end (To).
        /// </summary>
        public int m_InitialRiverAreaMinFrom;

        public int m_InitialRiverAreaMinTo;

        public int m_InitialRiverAreaMaxFrom;

        public int m_InitialRiverAreaMaxTo;

        /// <summary>
        /// Used as the lower bound on the first Start, before any server data arrives.
        /// </summary>
        [Header("第一次初始化時的最小值")]
        public int m_OutsideRiver;

        public DragonBoat[] m_DragonBoats;

        [Header("Parameter Setting")]
        [Tooltip("分數最低的龍船水平位置(紅色線)參考用")]
        public float m_CurrentBoatAreaXMin;

        [Tooltip("分數最高的龍船水平位置(藍色線)參考用")]
        public float m_CurrentBoatAreaXMax;

        public Transform m_FlagTf;

        private Coroutine m_FlagComing;
        public AnimationCurve m_MovingCurve;
        private float m_FlagAccTime;
        private float m_FlagAccTotalTime = 10f;





        void Start()
        {
            Init();
            SetRiverAreaMin(m_OutsideRiver);

            // Five zero scores are all equal, so every boat goes to m_CurrentBoatAreaXMin, which
            // was just set to m_OutsideRiver, without easing. This takes effect only when exactly
            // five boats are assigned, because SetScoreAndRun ignores arrays of a different
            // length.
            SetScoreAndRun(new double[5], false);
        }

        private void Init()
        {
            // Starts from the From bounds, which is the layout at 0% progress.
            m_CurrentBoatAreaXMin = m_InitialRiverAreaMinFrom;
            m_CurrentBoatAreaXMax = m_InitialRiverAreaMaxFrom;
        }

        public void StopUpdate()
        {
            for (int i = 0; i < m_DragonBoats.Length; i++)
            {
                m_DragonBoats[i].Stop();
            }
        }

        public void SetAllBoatCountingDuration(float _fInterval)
        {
            for (int i = 0; i < m_DragonBoats.Length; i++)
            {
                m_DragonBoats[i].SetCountingDurationTime(_fInterval);
            }
        }

        public void SetAllBoatMovingDuration(float _fInterval)
        {
            for (int i = 0; i < m_DragonBoats.Length; i++)
            {
                m_DragonBoats[i].SetMovingDurationTime(_fInterval);
            }
        }

        public float GetFirstBoatMovingDuration
        {
            get
            {
                return m_DragonBoats[0].m_fMovingDuration;
            }
        }

        public int GetGameObjectCount
        {
            get
            {
                if (null == m_DragonBoats)
                {
                    return 0;
                }

                return m_DragonBoats.Length;
            }
        }

        /// <summary>
        /// A score array whose length differs from the boat count is ignored entirely. Scores are
        /// handed to the boats first because UpdateBoatsPosition then reads each boat's
        /// CurrentScore.
        /// </summary>
        public void SetScoreAndRun(double[] _dScoreAry, bool isEasing = true)
        {
            if (null == m_DragonBoats)
            {
                return;
            }

            if (_dScoreAry.Length != m_DragonBoats.Length)
            {
                return;
            }

            for (int i = 0; i < m_DragonBoats.Length; i++)
            {
                if (i < _dScoreAry.Length)
                {
                    m_DragonBoats[i].SetScoreAndRun(_dScoreAry[i], isEasing);
                }
            }


            UpdateBoatsPosition(isEasing);
        }

        /// <summary>
        /// Only the picture array's length is checked. _userID is indexed in step with it, so it
        /// must be at least as long.
        /// </summary>
        public void SetPlayerPic(string[] _userID, UserFBPic.ThirdPartyPicInfo[] _thirdPartyInfo)
        {
            if (null == m_DragonBoats)
            {
                return;
            }

            if (_thirdPartyInfo.Length != m_DragonBoats.Length)
            {
                return;
            }

            for (int i = 0; i < m_DragonBoats.Length; i++)
            {
                if (i < _thirdPartyInfo.Length)
                {
                    m_DragonBoats[i].SetPlayerInfo(_userID[i], _thirdPartyInfo[i]);
                }
            }
        }

        /// <summary>
        /// Progress is clamped to 0..1, and each bound is linearly interpolated and then truncated
        /// to an int. For example, MaxFrom 300, MaxTo 550 and progress 0.5 give 425.
        /// </summary>
        public void SetRiverArea(float _fEventRunPercentage)
        {
            _fEventRunPercentage = Mathf.Clamp(_fEventRunPercentage, 0f, 1f);

            SetRiverAreaMax((int)Mathf.Lerp(m_InitialRiverAreaMaxFrom, m_InitialRiverAreaMaxTo, _fEventRunPercentage));
            SetRiverAreaMin((int)Mathf.Lerp(m_InitialRiverAreaMinFrom, m_InitialRiverAreaMinTo, _fEventRunPercentage));
        }

        private void SetRiverAreaMax(int _iValue)
        {
            m_CurrentBoatAreaXMax = _iValue;
        }

        private void SetRiverAreaMin(int _iValue)
        {
            m_CurrentBoatAreaXMin = _iValue;
        }

        /// <summary>
        /// Finds the lowest and highest scores, then maps each score linearly onto the band; for
        /// example, band -500..500 with scores 10, 20 and 30 gives x = -500, 0 and 500. When every
        /// score is equal the range is 0, so all boats go to the lower bound and the division is
        /// skipped. Only x changes, and y and z keep each boat's current local position.
        /// </summary>
        private void UpdateBoatsPosition(bool isEasing = true)
        {
            double MaxBoatNumber = double.MinValue;
            double MinBoatNumber = double.MaxValue;

            for (int i = 0; i < m_DragonBoats.Length; i++)
            {
                if (m_DragonBoats[i].CurrentScore > MaxBoatNumber)
                {
                    MaxBoatNumber = m_DragonBoats[i].CurrentScore;
                }

                if (m_DragonBoats[i].CurrentScore < MinBoatNumber)
                {
                    MinBoatNumber = m_DragonBoats[i].CurrentScore;
                }
            }

            for (int i = 0; i < m_DragonBoats.Length; i++)
            {
                if ((MaxBoatNumber - MinBoatNumber) > 0)
                {
                    double CurrentBoatNumer = m_DragonBoats[i].CurrentScore;
                    double newPosX = ((m_CurrentBoatAreaXMax - m_CurrentBoatAreaXMin) * ((double)(CurrentBoatNumer - MinBoatNumber) / (MaxBoatNumber - MinBoatNumber))) + m_CurrentBoatAreaXMin;
                    Vector3 targetPosition = m_DragonBoats[i].gameObject.transform.localPosition;
                    targetPosition.x = (float)newPosX;

                    m_DragonBoats[i].SetPositionAndRun(targetPosition, isEasing);
                }
                else
                {
                    Vector3 targetPosition = m_DragonBoats[i].gameObject.transform.localPosition;
                    targetPosition.x = m_CurrentBoatAreaXMin;

                    m_DragonBoats[i].SetPositionAndRun(targetPosition, isEasing);
                }
            }
        }

        /// <summary>
        /// m_FlagComing is never cleared, so every call after the first does nothing and the flag
        /// animation runs once per instance.
        /// </summary>
        public void StartToShowResult()
        {
            if (null != m_FlagComing)
            {
                return;
            }

            m_FlagComing = StartCoroutine(FlagComing());
        }

        private IEnumerator FlagComing()
        {
            // Each frame, m_FlagAccTime grows until it passes the 10-second total, which matches
            // the racing window's RESAULT_SHOW_TIME; it is then clamped to the total and the
            // coroutine is stopped.
            while (true)
            {
                yield return new WaitForEndOfFrame();

                if (m_FlagAccTime <= m_FlagAccTotalTime)
                {
                    m_FlagAccTime += Time.deltaTime;
                }
                else if (m_FlagAccTime > m_FlagAccTotalTime)
                {
                    m_FlagAccTime = m_FlagAccTotalTime;
                    StopCoroutine(m_FlagComing);
                }

                // Eased progress from the curve moves the flag from 330 to 80 units beyond the
                // current band maximum. With a maximum of 550, that is from x 880 to x 630.
                float t = m_MovingCurve.Evaluate(m_FlagAccTime / m_FlagAccTotalTime);
                Vector3 from = new Vector3(m_CurrentBoatAreaXMax + 80 + 250, 0);
                Vector3 to = new Vector3(m_CurrentBoatAreaXMax + 80, 0);
                m_FlagTf.localPosition = Vector3.Lerp(from, to, t);
            }
        }

        /// <summary>
        /// Moves the marker transforms to the configured and current bounds so the band can be seen
        /// in the scene view.
        /// </summary>
        void OnDrawGizmos()
        {
            m_DrawRiverAreaMinFrom.localPosition = this.transform.position + new Vector3(m_InitialRiverAreaMinFrom, 0, 0);
            m_DrawRiverAreaMinTo.localPosition = this.transform.position + new Vector3(m_InitialRiverAreaMinTo, 0, 0);


            m_DrawRiverAreaMaxFrom.localPosition = this.transform.position + new Vector3(m_InitialRiverAreaMaxFrom, 0, 0);
            m_DrawRiverAreaMaxTo.localPosition = this.transform.position + new Vector3(m_InitialRiverAreaMaxTo, 0, 0);

            m_DrawRiverAreaCurrentFrom.localPosition = this.transform.position + new Vector3(m_CurrentBoatAreaXMin, 0, 0);
            m_DrawRiverAreaCurrentTo.localPosition = this.transform.position + new Vector3(m_CurrentBoatAreaXMax, 0, 0);
        }
    }
}
