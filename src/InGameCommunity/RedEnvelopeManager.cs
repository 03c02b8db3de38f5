/*
 * Shows a clickable envelope icon beside a seat for a set number of seconds, along with a floating
 * coin-gain label. Show places the icon and mirrors its background to match the seat side. It then
 * plays the display tween forward and starts a coroutine that writes a one-second countdown into
 * the time label; at zero the tween plays in reverse. A click while the icon is shown reports the
 * stored user id to the room system, stops the countdown and hides the icon. ShowFreeCoin builds
 * its label from a copy of the time label on first use and replays that label's fade and rise
 * tweens on later calls.
 */
using System.Collections;
using UnityEngine;

namespace InGameCommunity {
    public class RedEnvelopeManager : MonoBehaviour {
        /// <summary>
        /// Seconds the countdown starts from. DelayToCloseWindow lowers it by one per second, so 20
        /// gives twenty one-second waits before the icon closes.
        /// </summary>
        [SerializeField]
        private float m_fShowTime = 20.0f;
        /// <summary>
        /// Played forward to show the icon and in reverse by CloseWindow to hide it. Show and
        /// CloseWindow use it without a null check, so it must be assigned.
        /// </summary>
        [SerializeField]
        private TweenScale m_DisplayTween;
        /// <summary>
        /// Local positions of this icon for each seat side. The left and right defaults differ only
        /// in the sign of x.
        /// </summary>
        [SerializeField]
        private Vector3 m_LeftPos = new Vector3(100.0f, 0.0f, 0.0f);
        [SerializeField]
        private Vector3 m_RightPos = new Vector3(-100.0f, 0.0f, 0.0f);
        [SerializeField]
        private Vector3 m_TopPos = new Vector3(0.0f, -100.0f, 0.0f);
        /// <summary>
        /// Local positions of m_BgTrans for each side, applied together with the matching scale
        /// below.
        /// </summary>
        [SerializeField]
        private Vector3 m_BgLeftPos = new Vector3(0.0f, 0.0f, 0.0f);
        [SerializeField]
        private Vector3 m_BgRightPos = new Vector3(5.0f, 0.0f, 0.0f);
        [SerializeField]
        private Vector3 m_BgTopPos = new Vector3(0.0f, 0.0f, 0.0f);
        /// <summary>
        /// Scales for m_BgTrans. A -1 on x mirrors the background for the right side, and a -1 on y
        /// flips it for the top.
        /// </summary>
        private Vector3 m_LeftScale = new Vector3(1.0f, 1.0f, 1.0f);
        private Vector3 m_RightScale = new Vector3(-1.0f, 1.0f, 1.0f);
        private Vector3 m_TopScale = new Vector3(1.0f, -1.0f, 1.0f);

        [SerializeField]
        private Transform m_BgTrans;

        /// <summary>
        /// Handle of the running countdown, kept so a repeated Show or a click can stop it before a
        /// second countdown overlaps it.
        /// </summary>
        private Coroutine m_ShowCoroutine;
        /// <summary>
        /// Set by Show and cleared only by OnClickRedEnvelope, so at most one click is reported per
        /// Show.
        /// </summary>
        private bool m_bIsShow;
        private string m_sUserID;

        [SerializeField]
        private Transform m_TimeTrans;

        /// <summary>
        /// Created on the first ShowFreeCoin call and reused afterwards. It stays null while there
        /// is no time label to copy.
        /// </summary>
        private UILabel m_FreeCoinLabel;

        /// <summary>
        /// The side picks the icon position and background mirroring. Any other side, such as
        /// BOTTOM, uses the TOP layout.
        /// </summary>
        public void Show(Side _seat, string sUserID) {
            m_sUserID = sUserID;
            m_bIsShow = true;
            switch (_seat) {
                case Side.LEFT: {
                        transform.localPosition = m_LeftPos;
                        m_BgTrans.localScale = m_LeftScale;
                        m_BgTrans.localPosition = m_BgLeftPos;
                    }
                    break;
                case Side.RIGHT: {
                        transform.localPosition = m_RightPos;
                        m_BgTrans.localScale = m_RightScale;
                        m_BgTrans.localPosition = m_BgRightPos;
                    }
                    break;
                case Side.TOP: {
                        transform.localPosition = m_TopPos;
                        m_BgTrans.localScale = m_TopScale;
                        m_BgTrans.localPosition = m_BgTopPos;
                    }
                    break;
                default:
                    transform.localPosition = m_TopPos;
                    m_BgTrans.localScale = m_TopScale;
                    m_BgTrans.localPosition = m_BgTopPos;
                    break;
            }

            // Blanks the countdown text so a value left from an earlier show isn't visible before
            // the first tick one second later.
            if (m_TimeTrans != null && m_TimeTrans.GetComponent<UILabel>() != null) {
                m_TimeTrans.GetComponent<UILabel>().text = string.Empty;
            }

            m_DisplayTween.PlayForward();

            // A repeated Show restarts the countdown, giving the full m_fShowTime again instead of
            // letting the older coroutine close the icon early.
            if (m_ShowCoroutine != null) {
                StopCoroutine(m_ShowCoroutine);
            }

            m_ShowCoroutine = StartCoroutine(DelayToCloseWindow());
        }

        public void ShowFreeCoin(double dValue) {
            if (m_FreeCoinLabel == null) {
                if (m_TimeTrans != null && m_TimeTrans.GetComponent<UILabel>() != null) {
                    UILabel cloneLabel = m_TimeTrans.GetComponent<UILabel>();
                    // The clone copies the time label's settings; its colour and outline are then
                    // set to yellow with an outline. It is parented to this object's parent at the
                    // same local position, so it overlays the icon as a sibling.
                    m_FreeCoinLabel = Instantiate(cloneLabel);
                    m_FreeCoinLabel.transform.SetParent(transform.parent);
                    m_FreeCoinLabel.transform.localPosition = transform.localPosition;
                    m_FreeCoinLabel.transform.localScale = Vector3.one;
                    m_FreeCoinLabel.color = Color.yellow;
                    m_FreeCoinLabel.effectStyle = UILabel.Effect.Outline;
                    // Both tweens wait 2 seconds and then, over 1 second, fade the label from
                    // opaque to transparent and lift it 20 units. The value stays readable for two
                    // seconds before it drifts away.
                    TweenAlpha tweenAlpha = m_FreeCoinLabel.gameObject.AddComponent<TweenAlpha>();
                    if (tweenAlpha != null) {
                        tweenAlpha.from = 1.0f;
                        tweenAlpha.to = 0.0f;
                        tweenAlpha.duration = 1.0f;
                        tweenAlpha.delay = 2.0f;
                        tweenAlpha.Play();
                    }

                    TweenPosition tweenPosition = m_FreeCoinLabel.gameObject.AddComponent<TweenPosition>();
                    if (tweenPosition != null) {
                        tweenPosition.from = transform.localPosition;
                        tweenPosition.to = transform.localPosition + new Vector3(0, 20, 0);
                        tweenPosition.duration = 1.0f;
                        tweenPosition.delay = 2.0f;
                        tweenPosition.Play();
                    }
                }
            } else {
                // Later calls reuse the label and rewind its tweens, so the full hold, fade and
                // rise plays again for the new value.
                TweenAlpha tweenAlpha = m_FreeCoinLabel.gameObject.GetComponent<TweenAlpha>();
                if (tweenAlpha != null) {
                    tweenAlpha.ResetToBeginning(true);
                    tweenAlpha.Play();
                }

                TweenPosition tweenPosition = m_FreeCoinLabel.gameObject.GetComponent<TweenPosition>();
                if (tweenPosition != null) {
                    tweenPosition.ResetToBeginning(true);
                    tweenPosition.Play();
                }
            }

            // Skipped when no time label existed to clone. N0 rounds and groups the value, so
            // 1234.6 shows as +1,235 in a culture that uses commas.
            if (m_FreeCoinLabel != null) {
                m_FreeCoinLabel.text = "+" + dValue.ToString("N0");
            }
        }

        /// <summary>
        /// Counts down from m_fShowTime in one-second waits and shows the whole seconds left. With
        /// 20, the label reads 19 after the first second and 0 after the twentieth, and then the
        /// icon closes. With 2.5, the third tick goes below zero and is shown as 0.
        /// </summary>
        private IEnumerator DelayToCloseWindow() {
            float fCountTime = m_fShowTime;
            UILabel lbTime = null;
            if (m_TimeTrans != null) {
                lbTime = m_TimeTrans.GetComponent<UILabel>();
            }

            while (fCountTime > 0) {
                yield return new WaitForSeconds(1);
                fCountTime--;
                if (lbTime != null) {
                    fCountTime = fCountTime < 0 ? 0 : fCountTime;
                    lbTime.text = fCountTime.ToString("N0");
                }
            }

            CloseWindow();
        }

        /// <summary>
        /// Ignored unless a Show is active. The countdown is stopped first so it cannot call
        /// CloseWindow a second time.
        /// </summary>
        public void OnClickRedEnvelope() {
            if (m_bIsShow) {
                InGameRoomSystem.Instance.OnRedEnvelopeIconClick(m_sUserID);
                m_bIsShow = false;
                if (m_ShowCoroutine != null) {
                    StopCoroutine(m_ShowCoroutine);
                    m_ShowCoroutine = null;
                }
                CloseWindow();
            }
        }

        private void CloseWindow() {
            m_DisplayTween.PlayReverse();
        }
    } // end class RedEnvelopeManager
} // end namespace
