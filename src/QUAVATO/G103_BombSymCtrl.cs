/*
 * Drives one bomb symbol's visuals through three animators. Show resets and reveals the bomb,
 * ShowPrewin and ShowExplosion fire triggers, and animation events then call
 * CallAnimWithExplosion, CallAnimWithShowAward and CallAnimWithApeearComplete. The callback given
 * to ShowExplosion is held until CallAnimWithShowAward runs. The reel-award flag set in
 * ShowExplosion decides whether the award animator advances at once or waits for the manager to
 * call ShowAwardNextAnim. Kill fades the root out and returns how long the caller should wait
 * before despawning, and Hide resets everything when the object is disabled.
 */
using System;
using DOVirtual = DG.Tweening.DOVirtual;
using ShortcutExtensions = DG.Tweening.ShortcutExtensions;
using ShortcutExtensions46 = DG.Tweening.ShortcutExtensions46;
using TweenExtensions = DG.Tweening.TweenExtensions;
using TweenSettingsExtensions = DG.Tweening.TweenSettingsExtensions;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace QUAVATO
{
    public class G103_BombSymCtrl : MonoBehaviour
    {
        [SerializeField]
        protected GameObject m_Root;

        [SerializeField]
        protected Animator m_MainAnimator; //控制爆炸流程

        [SerializeField]
        protected Animator m_ChangeAnimator; //圈叉叉

        [SerializeField]
        protected Animator m_AwardAnimator; //獎金出現

        [SerializeField]
        protected CanvasGroup m_RootCanvasGroup; //用來淡出使用

        [SerializeField]
        protected GameObject m_ExplosionParticle; // Bomb 爆炸粒子特效

        [Header("Properties")]
        [Tooltip("獎金與JP物件的縮小比例")]
        [SerializeField]
        protected float m_AwardObjScaleValue = 1f;

        [HideInInspector]
        public int SizeIndex;  //紀錄SizeIndex

        protected Action Event_Explosion; //爆炸後要呼叫的事件用
        protected bool m_IsReelAward;

        /// <summary>
        /// Read once in Awake from the RectTransform's sizeDelta; the manager passes it to the
        /// award reel as its mask size.
        /// </summary>
        private Vector2 m_RectSize;

        /// <summary>
        /// Stays -1 until Show; handed back to the manager in CallAnimWithApeearComplete, where -1
        /// is never recorded as the Wait-phase reference.
        /// </summary>
        protected short m_BombID = -1; //紀錄BombID，用於WaitAnim時間再次確認用

        public float AwardObjScaleValue
        {
            get
            {
                return m_AwardObjScaleValue;
            }
        }

        public Vector2 RectSize
        {
            get
            {
                return m_RectSize;
            }
        }

        private void Awake()
        {
            m_RectSize = GetComponent<RectTransform>().sizeDelta;
        }

        private void OnDisable()
        {
            // A pool despawn deactivates the object, so a reused bomb comes back hidden, with its
            // particle off and its change animator disabled until the next Show.
            Hide();
        }

        private void OnDestroy()
        {
            DOTween.Kill("bombTween");
            Event_Explosion = null;
        }

        /// <summary>
        /// 設定Bomb的Depth
        /// </summary>
        /// <param name="depth"></param>
        public virtual void SetDepth(int depth)
        {

        }

        public virtual void Show(short BombID)
        {
            m_BombID = BombID;
            m_IsReelAward = false;
            if (m_RootCanvasGroup != null)
            {
                // Undoes a fade left by an earlier Kill, since pooled instances are reused.
                m_RootCanvasGroup.alpha = 1;
            }

            m_Root.SetActive(true);
            if (m_ExplosionParticle != null)
            {
                m_ExplosionParticle.SetActive(false);
            }
            if (m_ChangeAnimator != null)
            {
                m_ChangeAnimator.enabled = true;
            }
        }

        /// <summary>
        /// 隱藏不需使用的時後
        /// </summary>
        public void Hide()
        {
            m_IsReelAward = false;
            m_Root.SetActive(false);
            if (m_ExplosionParticle != null)
            {
                m_ExplosionParticle.SetActive(false);
            }
            if (m_ChangeAnimator != null)
            {
                m_ChangeAnimator.enabled = false;
            }
        }

        /// <summary>
        /// 使用此方法視覺上遮住
        /// </summary>
        /// <returns>動畫時間(Second)</returns>
        public float Kill()
        {
            // As first sibling it is drawn beneath the other bombs under the same parent while it
            // fades.
            transform.SetAsFirstSibling();
            if (m_RootCanvasGroup != null)
            {
                m_RootCanvasGroup.DOFade(0, 0.4f)
                    .SetUpdate(false)
                    .SetId("bombTween");
                // The returned 0.5 is longer than the 0.4 second fade, so a caller that delays the
                // despawn by this value lets the fade finish first.
                return 0.5f;
            }

            // Without a CanvasGroup nothing fades and the caller can remove the bomb at once.
            return 0f;
        }

        public virtual void ShowWait(float NormalizeTime)
        {
            m_MainAnimator.Play("Wait", 0, NormalizeTime);
        }

        public virtual float GetWaitNormalizeTime()
        {
            if (m_MainAnimator != null)
            {
                AnimatorStateInfo stateInfo = m_MainAnimator.GetCurrentAnimatorStateInfo(0);
                AnimatorClipInfo[] clipInfo = m_MainAnimator.GetCurrentAnimatorClipInfo(0);
                // Keeps only the fractional part of the looping state's progress: a normalizedTime
                // of 2.3 gives 0.3.
                float normalizeTime = stateInfo.normalizedTime - (float)Math.Truncate(stateInfo.normalizedTime);
                return normalizeTime;
            }

            return 0f;
        }

        public virtual void ShowPrewin()
        {
            m_MainAnimator.SetTrigger("Prewin");
            ShowFrameLoop();
        }

        public virtual void ShowExplosion(bool IsReelAward, Action OnCallBack)
        {
            m_IsReelAward = IsReelAward;
            // Not invoked here; CallAnimWithShowAward fires it when the explosion animation
            // reaches its award event.
            Event_Explosion = OnCallBack;
            m_MainAnimator.SetTrigger("Explosion");
            ShowFrameLoop();
        }

        public void ShowFrameLoop()
        {
            if (m_ChangeAnimator != null)
            {
                m_ChangeAnimator.Play("FrameLoop", 0, 0f);
            }
        }

        public virtual void StopFrameLoop()
        {
            if (m_ChangeAnimator != null)
            {
                m_ChangeAnimator.SetTrigger("FrameStop");
            }
        }

        public virtual void ShowAwardNextAnim()
        {
            if (m_AwardAnimator != null)
            {
                m_AwardAnimator.SetTrigger("Next");
            }
        }

        protected virtual void ShowReelAwardAnim()
        {
            //只有在CG2Award會呼叫，改在呼叫Event後，才播放下一個Award，而不是動畫結束事件通知後馬上呼叫下一次Award
            if (m_AwardAnimator != null)
            {
                m_AwardAnimator.SetBool("ReelAward", m_IsReelAward);
                // For a reel award, Next is not triggered here; the manager calls
                // ShowAwardNextAnim once the award reel completes.
                if (!m_IsReelAward)
                {
                    ShowAwardNextAnim();
                }
            }
        }

        /// <summary>
        /// Unity Event : 爆炸特效，避免繼承方法中需要重載
        /// </summary>
        public void CallAnimWithExplosion()
        {
            if (m_ExplosionParticle != null)
            {
                // Switching the particle off and on again restarts it, even if it is still playing
                // from before.
                m_ExplosionParticle.gameObject.SetActive(false);
                m_ExplosionParticle.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Unity Event : 爆炸後，出現獎金，避免繼承方法中需要重載
        /// 調用時機 : ExplosionEnd
        /// </summary>
        public void CallAnimWithShowAward()
        {
            ShowReelAwardAnim();
            if (Event_Explosion != null)
            {
                Event_Explosion();
            }
        }

        public virtual void CallAnimWithApeearComplete()
        {
            // The manager returns the current Wait phase of its reference bomb, so this bomb joins
            // the loop in step, and it makes this bomb the new reference unless m_BombID is -1.
            ShowWait(G103_GameManager.Instance.BombsManager.GetBombWaitAnimTime(m_BombID, SizeIndex));
        }

    }
}
