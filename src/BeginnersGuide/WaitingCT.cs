/*
 * A tutorial step that, when m_bIsBlocking is set, covers the UI with an invisible block for
 * m_fBlockingTime seconds, then removes it and moves the guide on; without blocking, DoAction only
 * returns NONE.
 */
using UnityEngine;
using System.Collections;

namespace BeginnersGuide
{
    [CreateAssetMenu(menuName = "Beginner's Guide/Step/[ET] Waiting")]
    public class WaitingCT : IBGuideStepConditionTransit
    {
        public bool m_bIsBlocking = false;
        public float m_fBlockingTime = 1.0f;

        private Transform m_BlackBlockTrans = null;
        private Coroutine m_WaitingRoutine = null;

        protected override ActionReturnCode DoAction()
        {
            if (m_bIsBlocking)
            {
                // The routine handle is kept so that DoFinish can stop it if the step ends early.
                m_WaitingRoutine = Ark.ArkUtility.StartAsyncAndReturn(StartBlocking());
            }

            return ActionReturnCode.NONE;
        }

        protected override void DoFinish()
        {
            if (m_BlackBlockTrans != null)
            {
                GameObject.Destroy(m_BlackBlockTrans.gameObject);
            }

            if (m_WaitingRoutine != null)
            {
                Ark.ArkUtility.StopAsyncByCoroutine(m_WaitingRoutine);
            }
        }


        /// <summary>
        /// DoFinish runs before Transit so that the block is removed before the next step starts.
        /// </summary>
        private IEnumerator StartBlocking()
        {
            StartTransparentBlock();
            yield return new WaitForSeconds(m_fBlockingTime);
            DoFinish();
            m_CollectionController.Transit();
            yield break;
        }

        private void StartTransparentBlock()
        {
            if (m_BlackBlockTrans != null)
            {
                m_BlackBlockTrans.gameObject.SetActive(true);
            }
            else
            {
                var tempBlackBlockPrefab = Resources.Load("BlackScreenBlock");
                GameObject go_Nitification = GameObject.FindWithTag("MessageRoot");

                if (tempBlackBlockPrefab != null && go_Nitification != null)
                {
                    m_BlackBlockTrans = (GameObject.Instantiate(tempBlackBlockPrefab, go_Nitification.transform) as GameObject).transform;

                    m_BlackBlockTrans.localPosition = Vector3.zero;
                    m_BlackBlockTrans.localScale = Vector3.one;

                    // 確保導新手引導遮罩一定擋在最外層
                    m_BlackBlockTrans.GetComponent<UIPanel>().depth = 4000;

                    // Alpha 0 keeps the block invisible while it still covers the UI at depth
                    // 4000.
                    m_BlackBlockTrans.GetComponentInChildren<UISprite>().color = new Color(1f, 1f, 1f, 0f);
                }
            }
        }
    }
}
