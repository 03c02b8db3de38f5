/*
 * Runs the achievement-sale entry button: when sale info arrives it plays an intro animation,
 * flies a star from a start point to an end point, then makes the button clickable and counts down
 * the sale's remaining time. Control passes through animator parameters and animation events:
 * DisplayAchievementAnimation sets ToStart, the animation's key event calls OnDisplayEnd, which
 * starts the Fly coroutine, and Fly ends by calling ShowButton, which starts CountDown. The
 * remaining time lives in the shared BuyCtrl.s_FHAchievementSaleInfo.left_time, which gates the
 * animation and is written back every second. HideButton and ShowButton only toggle clickability,
 * the red dot and the countdown.
 */
using DG.Tweening;
using ALLAVEX;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace JallaNia
{
    /// <summary>
    /// 成就特賣開啟按鈕
    /// </summary>
    public class FishHunterAchievementSaleButton : MonoBehaviour
    {
        #region 參數設定

        [SerializeField]
        private Animator m_Animator;//動畫

        [SerializeField]
        private AnimationEvents m_AnimationEvents;//動畫監聽

        [SerializeField]
        private Transform m_StarTrans;//星星

        [SerializeField]
        private Transform m_FlyStartPos;//飛行起點

        [SerializeField]
        private Transform m_FlyEndPos;//飛行終點

        [SerializeField]
        private GameObject m_TrailParticle;//拖曳粒子

        [SerializeField]
        private Image m_BtnImg;//按鈕

        /// <summary>
        /// Set when fresh sale info arrives and cleared on click; ShowButton uses it to decide
        /// whether the red dot is shown.
        /// </summary>
        private bool m_bIsNew = false;//是否New

        [SerializeField]
        private Image m_RedDotImg;//紅點

        [SerializeField]
        private GameObject m_CountDownRoot;//倒數物件

        [SerializeField]
        private Text m_CountDownText;//倒數文字

        /// <summary>
        /// Float copy of left_time that CountDown decrements by one each second and writes back to
        /// the shared sale info.
        /// </summary>
        private float m_fLeftTime = 0;//剩餘時間

        /// <summary>
        /// Both fly points are sampled once in Start, so moving the marker transforms later does
        /// not change the flight; if a marker is unassigned its point stays at the world origin.
        /// </summary>
        private Vector3 m_StartPos = Vector3.zero;//起始座標
        private Vector3 m_EndPos = Vector3.zero;//結束座標
        /// <summary>
        /// Cached in Start from m_StarTrans, which Start reads without a null check, so that field
        /// must be assigned.
        /// </summary>
        private GameObject m_StarObj;//星星物件
        /// <summary>
        /// Handles are kept so a new flight or countdown can stop the running one first, and so
        /// OnDestroy can stop both.
        /// </summary>
        private Coroutine m_FlyCoroutine;//飛翔協程
        private Coroutine m_CountDownCoroutine;//倒數協程

        //位置曲線
        [SerializeField]
        private AnimationCurve m_MovementCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

        //飛翔時間
        [SerializeField]
        private float m_fFlyTime = 1.5f;

        //尺寸曲線
        [SerializeField]
        private AnimationCurve m_ScaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

        //尺寸變化
        [SerializeField]
        private float m_fScaleChange = 1.5f;
        #endregion

        #region mono
        private void Start()
        {
            //開始座標
            if (m_FlyStartPos != null)
            {
                m_StartPos = m_FlyStartPos.position;
            }

            //結束座標
            if (m_FlyEndPos != null)
            {
                m_EndPos = m_FlyEndPos.position;
            }

            //星星物件
            m_StarObj = m_StarTrans.gameObject;
            // The star starts inactive and is activated only when an intro animation is played.
            m_StarObj.SetActive(false);

            //動畫播放完畢事件
            if (m_AnimationEvents != null)
            {
                // The key event ends the intro and starts the flight; the end event hides the star
                // and resets the animator flags.
                m_AnimationEvents.AddKeyEvent(OnDisplayEnd);    //星星飛行
                m_AnimationEvents.AnimationEnd.AddListener(OnEnd);//結束
            }

            //隱藏按鈕
            HideButton();

            //按購買再次顯示
            FishHunterAchievementSalePage.s_FinishCallback += DisplayAchievementAnimation;
            //收到資訊
            BuyCtrl.OnGetFHAchievementSaleInfo += OnGetAchievementSaleInfo;
            //關閉InfoPage繼續檢查
            PlayerUIManager.Instance.OnInfoPageClose += CheckAchievementSale;
        }

        private void OnDestroy()
        {
            // Unsubscribes the static events added in Start and the purchase-end handler that a
            // re-show request may have added.
            FishHunterAchievementSalePage.s_FinishCallback -= DisplayAchievementAnimation;
            BuyCtrl.OnGetFHAchievementSaleInfo -= OnGetAchievementSaleInfo;
            PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;

            //停止協程
            if (m_FlyCoroutine != null)
            {
                StopCoroutine(m_FlyCoroutine);
            }

            //停止協程
            if (m_CountDownCoroutine != null)
            {
                StopCoroutine(m_CountDownCoroutine);
            }

            //移除監聽
            if (m_AnimationEvents != null)
            {
                // Clears every listener on each AnimationCenter entry and on AnimationEnd,
                // including any that other code added.
                for (int i = 0; i < m_AnimationEvents.AnimationCenter.Count; i++)
                {
                    m_AnimationEvents.AnimationCenter[i].RemoveAllListeners();//過場動畫
                }

                m_AnimationEvents.AnimationEnd.RemoveAllListeners();//Animation播完
            }
        }
        #endregion

        #region public
        /// <summary>
        /// 按鈕按下
        /// </summary>
        public void OnButtonClick()
        {
            // Ignored while a popup message is on screen, so a click cannot open the sale view
            // over it.
            if (PlayerUIManager.Instance != null && !PopUpMessageCtrl.IsNowShowMessage())
            {
                //顯示
                PlayerUIManager.Instance.OnOpenAchievementSaleView();

                //隱藏按鈕
                if (m_Animator != null)
                {
                    // ToEnd drives the button's outro; HideButton then stops clicks and the
                    // countdown, and clearing m_bIsNew keeps the red dot off on the next show.
                    m_Animator.SetBool("ToEnd", true);
                }

                HideButton();

                m_bIsNew = false;
            }
        }
        #endregion

        #region 檢查成就特賣
        /// <summary>
        /// 檢查成就特賣
        /// </summary>
        private void CheckAchievementSale()
        {
            // Waits two seconds after the info page closes, then requests sale data; the reply
            // arrives through OnGetFHAchievementSaleInfo and plays the animation. The handler
            // removes itself inside the delayed call, so once that request fires, later page
            // closes no longer trigger one.
            DOVirtual.DelayedCall(2f, () =>
            {
                //要自動顯示 取得成就的資料
                BuyCtrl.Instance.GetFishHunterAchievementSaleData();

                /// 移除事件 資料無變化不顯示
                PlayerUIManager.Instance.OnInfoPageClose -= CheckAchievementSale;
            });
        }
        #endregion

        #region 創造成就(特賣)的動畫

        /// <summary>
        /// 收到伺服器資訊
        /// </summary>
        private void OnGetAchievementSaleInfo()
        {
            // New info always marks the button as new, so the red dot appears once the star lands.
            m_bIsNew = true;

            DisplayAchievementAnimation();
        }

        /// <summary>
        /// 顯示成就動畫
        /// </summary>
        /// <param name="bShowAgain">是準備重新顯示</param>
        private void DisplayAchievementAnimation(bool bShowAgain = false)
        {
            //等購買結束
            if (bShowAgain)
            {
                // A re-show waits for the purchase to end; OnPurchaseEnd then unsubscribes and
                // replays the whole sequence as if new info had arrived.
                PurchaseManager.PurchaseEndEvent += OnPurchaseEnd;
            }
            //有存在
            else if (BuyCtrl.s_FHAchievementSaleInfo.left_time > 0)
            {
                //隱藏按鈕
                HideButton();

                //關閉拖曳粒子
                if (m_TrailParticle != null)
                {
                    // The trail is off while the star sits at the start and is turned on again
                    // when the flight begins.
                    m_TrailParticle.SetActive(false);
                }

                //星星位置 = 開始位置
                if (m_StarTrans != null)
                {
                    // Resets the star to the start point so every replay begins from the same
                    // place.
                    m_StarTrans.position = m_StartPos;
                }

                //啟動物件
                if (m_StarObj != null)
                {
                    m_StarObj.SetActive(true);
                }

                //播放動畫
                if (m_Animator != null)
                {
                    // ToStart plays the intro; ToEnd is cleared so an outro left set by a click or
                    // an expired countdown does not take over.
                    m_Animator.SetBool("ToStart", true);
                    m_Animator.SetBool("ToEnd", false);
                }

                //播放音效
                AudioManager.Instance.PlayOneShot("Achievement_Show", 1.0f);
            }
            else
            {
                //隱藏按鈕
                HideButton();
            }
        }

        /// <summary>
        /// 顯示結束
        /// </summary>
        private void OnDisplayEnd()
        {
            //播放動畫
            if (m_Animator != null)
            {
                m_Animator.SetBool("ToStart", false);
            }

            //停止協程
            if (m_FlyCoroutine != null)
            {
                // Stops a flight still running from an earlier intro so two coroutines never move
                // the star at once.
                StopCoroutine(m_FlyCoroutine);
            }

            //開始飛行動畫
            if (m_TrailParticle != null)
            {
                m_TrailParticle.SetActive(true);
            }

            m_FlyCoroutine = StartCoroutine(Fly());
        }

        /// <summary>
        /// 飛行動畫
        /// </summary>
        private IEnumerator Fly()
        {
            //播放音效
            AudioManager.Instance.PlayOneShot("Achievement_Fly", 1.0f);

            //開始飛行動畫
            if (m_TrailParticle != null)
            {
                m_TrailParticle.SetActive(true);
            }

            if (m_StarTrans != null)
            {
                // Three tweens of equal length run in parallel for scale, x and y. Only the y
                // tween's update writes the transform, combining its y with the latest x and scale
                // captured by the closures.
                float scale = 1;

                // Scale rises from 1 to m_fScaleChange along m_ScaleCurve; with the defaults it
                // reaches 1.5 after 1.5 seconds.
                DOTween.To((_s) =>
                {
                    //scale
                    scale = _s;
                }, 1f, m_fScaleChange, m_fFlyTime).SetEase(m_ScaleCurve);

                float x = m_StartPos.x;

                DOTween.To((_x) =>
                {
                    x = _x;
                }, m_StartPos.x, m_EndPos.x, m_fFlyTime).SetEase(m_MovementCurve);

                // Waits on the y tween only; since all three share m_fFlyTime they finish
                // together. The position's z is forced to 0 whatever the markers' z was.
                yield return DOTween.To((_y) =>
                {
                    /// Movement
                    m_StarTrans.position = new Vector3(x, _y, 0f);

                    /// Scale
                    m_StarTrans.localScale = Vector3.one * scale;
                }, m_StartPos.y, m_EndPos.y, m_fFlyTime).SetEase(m_MovementCurve).WaitForCompletion();

                // Restores normal size after landing, since the scale tween ends at
                // m_fScaleChange.
                m_StarTrans.localScale = Vector3.one;
            }

            //顯示按鈕
            ShowButton();
        }
        #endregion

        #region 按鈕
        /// <summary>
        /// 隱藏按鈕
        /// </summary>
        private void HideButton()
        {
            // Hiding only stops clicks, turns off the red dot and ends the countdown; the
            // GameObject stays active and any visual hiding is left to the animator.
            if (m_BtnImg != null)
            {
                m_BtnImg.raycastTarget = false;
            }

            if (m_RedDotImg != null)
            {
                m_RedDotImg.enabled = false;
            }

            StopCountDown();
        }

        /// <summary>
        /// 顯示按鈕
        /// </summary>
        private void ShowButton()
        {
            //開啟按鈕
            if (m_BtnImg != null)
            {
                m_BtnImg.raycastTarget = true;
            }

            //是NEW
            if (m_RedDotImg != null)
            {
                // The red dot shows only if the info was new and has not been clicked since.
                m_RedDotImg.enabled = m_bIsNew;
            }

            //停止協程
            if (m_CountDownCoroutine != null)
            {
                StopCoroutine(m_CountDownCoroutine);
            }

            // Restarts the countdown from the current shared left_time.
            m_CountDownCoroutine = StartCoroutine(CountDown());
        }
        #endregion

        #region [動畫結束]
        /// <summary>
        /// 結束
        /// </summary>
        private void OnEnd()
        {
            //關閉物件
            if (m_StarObj != null)
            {
                // Runs when the animation finishes: the star is hidden and both flags are cleared
                // so the next DisplayAchievementAnimation starts from a neutral animator state.
                m_StarObj.SetActive(false);
            }

            //動畫
            if (m_Animator != null)
            {
                m_Animator.SetBool("ToStart", false);
                m_Animator.SetBool("ToEnd", false);
            }
        }
        #endregion

        #region 倒數
        /// <summary>
        /// 著手倒數
        /// </summary>
        private IEnumerator CountDown()
        {
            // Starts from the shared left_time, so a restart resumes where earlier ticks left off.
            m_fLeftTime = BuyCtrl.s_FHAchievementSaleInfo.left_time;

            //設定文字
            if (m_CountDownText != null)
            {
                m_CountDownText.text = ParseSeconds2HrMinSecFormat((int)m_fLeftTime);
            }

            //啟動物件
            if (m_CountDownRoot != null)
            {
                m_CountDownRoot.SetActive(true);
            }

            // One second per loop; with left_time 2.5 the text shows 00:00:02, then 00:00:01 and
            // 00:00:00 by int truncation, and the loop ends after the third tick, when -0.5 is
            // clamped to 0. If left_time is already 0 or less, the loop is skipped and the button
            // hides at once.
            while (m_fLeftTime > 0)
            {
                yield return new WaitForSeconds(1);

                //倒數
                m_fLeftTime--;

                //負數
                if (m_fLeftTime < 0)
                {
                    m_fLeftTime = 0;
                }

                //設定文字
                if (m_CountDownText != null)
                {
                    m_CountDownText.text = ParseSeconds2HrMinSecFormat((int)m_fLeftTime);
                }

                //更新
                BuyCtrl.s_FHAchievementSaleInfo.left_time = m_fLeftTime;
            }

            //倒數結束 隱藏按鈕 播放動畫
            if (m_Animator != null)
            {
                // When time runs out the outro plays and the button stops taking clicks.
                m_Animator.SetBool("ToEnd", true);
            }

            HideButton();
        }

        /// <summary>
        /// 停止倒數
        /// </summary>
        private void StopCountDown()
        {
            //停止協程
            if (m_CountDownCoroutine != null)
            {
                // Stopping also blanks the text and hides the countdown root, so a hidden button
                // shows no leftover time.
                StopCoroutine(m_CountDownCoroutine);
            }

            //停止文字
            if (m_CountDownText != null)
            {
                m_CountDownText.text = string.Empty;
            }

            //隱藏物件
            if (m_CountDownRoot != null)
            {
                m_CountDownRoot.SetActive(false);
            }
        }

        /// <summary>
        /// 購買結束
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void OnPurchaseEnd(object o, System.EventArgs e)
        {
            // Unsubscribes before replaying so each re-show request is answered by one purchase
            // end only.
            PurchaseManager.PurchaseEndEvent -= OnPurchaseEnd;
            OnGetAchievementSaleInfo();
        }

        /// <summary>
        /// 剩餘時間轉換
        /// </summary>
        /// <param name="sec"></param>
        /// <returns></returns>
        private string ParseSeconds2HrMinSecFormat(int sec)
        {
            if (sec < 0)
            {
                sec = 0;
            }

            // Splits seconds into fields, with hours not wrapped at 24. Example: 3725 gives 1 h, 2
            // min, 5 s, formatted 01:02:05; negatives are first clamped to 0 and give 00:00:00.
            int ss = sec % 60;
            int mm = (sec / 60) % 60;
            int hh = sec / 3600;

            return string.Format("{0:00}:{1:00}:{2:00}", hh, mm, ss);
        }
        #endregion
    }
}
