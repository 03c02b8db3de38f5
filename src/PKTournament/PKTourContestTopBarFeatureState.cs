/*
 * Shows and hides the opponent's win and free-game signs on the top bar. Each sign slides between
 * two configured local positions along a shared animation curve. Two independent slots are kept,
 * one for the current win sign and one for the free-game sign. Each slot is set when a slide-in
 * starts and cleared when a slide-out finishes. A win sign slides in, stays for its configured
 * time, and then slides out on its own. The free-game sign stays until SetFreeGameSign(false).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PKTournament
{
    /// <summary>
    /// Per-sign settings. m_fShowCountTime is runtime state that both slide coroutines reset and
    /// advance.
    /// </summary>
    [System.Serializable]
    public class FeatureSign
    {
        public FeatureSignType m_sFeatureSignType;
        public GameObject m_FeatureSignGO;

        public float m_fStayTime;
        public float m_fSlideInDuration;

        public Vector3 m_SlideInStartPos;
        public Vector3 m_SlideInEndPos;

        public float m_fShowCountTime;

    }

    public class PKTourContestTopBarFeatureState : MonoBehaviour
    {
        public FeatureSign[] m_FeatureSignAry;
        public AnimationCurve m_AnimaCurve;

        [Header("Parameter Settings")]
        private Dictionary<FeatureSignType, FeatureSign> m_FeatureSignDict;

        private FeatureSign m_CurFeatureSign;
        private FeatureSign m_CurFreeGameSign;

        private Coroutine m_FeatureSlideOutRoutine;
        private Coroutine m_FreeGameSlideOutRoutine;

        private enum Sound
        {
            OTHER_WIN = 6,
        }

        /// <summary>
        /// Builds the type-to-sign lookup and hides every sign. Two entries with the same type make
        /// Dictionary.Add throw.
        /// </summary>
        public void Start()
        {
            m_CurFeatureSign = null;
            m_FeatureSignDict = new Dictionary<FeatureSignType, FeatureSign>();

            for (int i = 0; i < m_FeatureSignAry.Length; i++)
            {
                m_FeatureSignAry[i].m_FeatureSignGO.SetActive(false);
                m_FeatureSignDict.Add(m_FeatureSignAry[i].m_sFeatureSignType, m_FeatureSignAry[i]);
            }
        }

        /// <summary>
        /// A type with no configured sign, such as NONE when none is set up, slides the current win
        /// sign out immediately. A configured type slides in only if it differs from the current
        /// one.
        /// </summary>
        public void SetFeatureSign(FeatureSignType _type)
        {
            FeatureSign _targetSign = null;
            m_FeatureSignDict.TryGetValue(_type, out _targetSign);

            SlideOutSignWithNonDefineType(_targetSign);

            if (_targetSign != null)
                SlideInSignWithDifferentType(_targetSign);
        }

        /// <summary>
        /// Acts only on an unconfigured type. This immediate slide-out is not stored in
        /// m_FeatureSlideOutRoutine, so a later sign does not cancel it.
        /// </summary>
        private void SlideOutSignWithNonDefineType(FeatureSign targetSign)
        {
            if (targetSign == null)
            {
                if (m_CurFeatureSign == null)
                    return;

                StartCoroutine(SlideOutSign(m_CurFeatureSign, 0f));
                return;
            }            
        }

        private void SlideInSignWithDifferentType(FeatureSign targetSign)
        {
            // A different sign replaces the current one by hiding the old object at once, with no
            // slide-out. The previous timed slide-out is stopped and a new one scheduled after
            // this sign's stay time. The sound plays once per change.
            if (m_CurFeatureSign == null || m_CurFeatureSign.m_sFeatureSignType != targetSign.m_sFeatureSignType)
            {
                if (m_CurFeatureSign != null)
                    m_CurFeatureSign.m_FeatureSignGO.SetActive(false);

                StartCoroutine(SlideInSign(targetSign));
                if (m_FeatureSlideOutRoutine != null)
                    StopCoroutine(m_FeatureSlideOutRoutine);
                m_FeatureSlideOutRoutine = StartCoroutine(SlideOutSign(targetSign, targetSign.m_fStayTime));

                PKTourCtrl.Instance.PlaySound(PKTourDefine.SOUND.OTHER_WIN);
            }
        }


        /// <summary>
        /// Showing while a free-game sign is already current does nothing. Showing cancels any
        /// pending free-game slide-out. Hiding clears the slot at once, so a new show can start
        /// while the old one is still sliding out.
        /// </summary>
        public void SetFreeGameSign(bool isVisible)
        {
            if (isVisible)
            {
                if (m_CurFreeGameSign != null)
                    return;

                FeatureSign _targetSign = null;
                m_FeatureSignDict.TryGetValue(FeatureSignType.FREE_GAME, out _targetSign);

                if (m_FreeGameSlideOutRoutine != null)
                {
                    StopCoroutine(m_FreeGameSlideOutRoutine);
                    m_FreeGameSlideOutRoutine = null;
                }

                m_CurFreeGameSign = _targetSign;
                StartCoroutine(SlideInSign(m_CurFreeGameSign, true));
            }
            else
            {
                if (m_CurFreeGameSign == null)
                    return;

                m_FreeGameSlideOutRoutine = StartCoroutine(SlideOutSign(m_CurFreeGameSign, 0f, true));
                m_CurFreeGameSign = null;
            }
        }

        /// <summary>
        /// The slot is assigned again here, because SetFeatureSign and SetFreeGameSign rely on it
        /// to detect what is showing.
        /// </summary>
        private IEnumerator SlideInSign(FeatureSign targetSign, bool isFreeTag = false)
        {
            targetSign.m_FeatureSignGO.SetActive(true);
            targetSign.m_fShowCountTime = 0f;

            if (isFreeTag)
                m_CurFreeGameSign = targetSign;
            else
                m_CurFeatureSign = targetSign;

            while (targetSign.m_fShowCountTime < targetSign.m_fSlideInDuration)
            {
                targetSign.m_fShowCountTime += Time.deltaTime;
                // The time fraction runs from 0 to 1, or slightly past 1 on the last frame. With a
                // 0.5-second duration, 0.25 seconds in evaluates the curve at 0.5, and the
                // position is start plus that value times the distance to the end.
                float eva = m_AnimaCurve.Evaluate(targetSign.m_fShowCountTime / targetSign.m_fSlideInDuration);

                Vector3 startPos = targetSign.m_SlideInStartPos;
                Vector3 endPos = targetSign.m_SlideInEndPos;
                targetSign.m_FeatureSignGO.transform.localPosition = startPos + eva * (endPos - startPos);
                yield return null;
            }
        }

        /// <summary>
        /// The optional delay is the sign's stay time. The slide reuses m_fSlideInDuration and the
        /// same curve.
        /// </summary>
        private IEnumerator SlideOutSign(FeatureSign targetSign, float delayTime, bool isFreeTag = false)
        {
            if (delayTime > 0)
                yield return new WaitForSeconds(delayTime);

            targetSign.m_fShowCountTime = 0f;
            while (targetSign.m_fShowCountTime < targetSign.m_fSlideInDuration)
            {
                targetSign.m_fShowCountTime += Time.deltaTime;
                // Evaluating at 1 minus the fraction replays the slide-in path backwards, from the
                // end position toward the start.
                float eva = m_AnimaCurve.Evaluate(1f - targetSign.m_fShowCountTime / targetSign.m_fSlideInDuration);

                Vector3 startPos = targetSign.m_SlideInStartPos;
                Vector3 endPos = targetSign.m_SlideInEndPos;
                targetSign.m_FeatureSignGO.transform.localPosition = startPos + eva * (endPos - startPos);
                yield return null;
            }
            // A newer sign stops the slot's tracked slide-out before it shows, so that one does
            // not reach this point to hide it or clear its slot.
            targetSign.m_FeatureSignGO.SetActive(false);

            if (isFreeTag)
                m_CurFreeGameSign = null;
            else
                m_CurFeatureSign = null;
        }
    }
}
