/*
 * Shows a counter from 0 to 3, with one digit slot per value, and animates each change. CountUp
 * and CountDown update m_iCountNumber at once, store the slots involved in m_iFormerIndex and
 * m_iLatterIndex, and start tweens. The finish callbacks of those tweens (CountUpMove, CountUpEnd,
 * CountUpShowLight, CountDownEnd) read the stored slots later to complete the change. Slot k shows
 * the digit for value k+1, and all the per-slot arrays are indexed that way. SetCountNumber must
 * set a value first, because the initial -1 blocks both counting methods.
 */
using UnityEngine;
using System.Collections;

namespace ALLAVEX
{
    public class G53_ReSpinCtrl : MonoBehaviour
    {

        [SerializeField]
        private Animator[] m_EffectAnimator;
        [SerializeField]
        private GameObject[] m_NumberObj;
        [SerializeField]
        private UISprite[] m_NumberSprite;
        [SerializeField]
        private GameObject[] m_NumberLight;
        [SerializeField]
        private GameObject[] m_ShowEffect;

        /// <summary>
        /// Sprite names by slot. A slot that is moving out is also switched to the next slot's name
        /// from this array.
        /// </summary>
        [SerializeField]
        private string[] m_NumSpriteName;

        /// <summary>
        /// m_ReadyVector is the short first offset a leaving digit moves to, and m_MoveVector is
        /// the end of its exit. CountDown uses the negated m_MoveVector so the digit exits the
        /// other way.
        /// </summary>
        [SerializeField]
        private Vector3 m_MoveVector;
        [SerializeField]
        private Vector3 m_ReadyVector;

        [SerializeField]
        private bool m_bTestCountUp;
        [SerializeField]
        private bool m_bTestSetCount;
        [SerializeField]
        private bool m_bTestCountDown;

        [SerializeField]
        private float m_fMoveTime = 0.5f;
        [SerializeField]
        private float m_fReadyTime = 0.05f;
        [SerializeField]
        private float m_fBiggerTime = 0.3f;

        /// <summary>
        /// The slot moved out and the slot brought in by the latest change. Tween callbacks read
        /// these when they fire, so a second change before the first finishes redirects the
        /// callbacks of the first.
        /// </summary>
        private int m_iFormerIndex = -1;
        private int m_iLatterIndex = -1;
        private int m_iCountNumber = -1;


        /// <summary>
        /// Returns -1 until SetCountNumber is first called.
        /// </summary>
        public int CountNubmer
        {
            get
            {
                return m_iCountNumber;
            }
        }

        /// <summary>
        /// _num must be from 1 to the array length, since slot _num - 1 is indexed directly. With
        /// _init true, every slot is first hidden and its scale and position restored. With _init
        /// false, the other slots keep their current state.
        /// </summary>
        public void SetCountNumber(int _num, bool _init = true)
        {
            if (_init)
            {
                for (int i = 0; i < m_NumberSprite.Length; i++)
                {
                    m_NumberSprite[i].alpha = 0.01f;
                    m_NumberObj[i].transform.localScale = Vector3.one;
                    m_NumberObj[i].transform.localPosition = Vector3.zero;
                }
            }

            m_iCountNumber = _num;
            m_NumberSprite[_num - 1].spriteName = m_NumSpriteName[_num - 1];
            m_NumberSprite[_num - 1].alpha = 1.0f;
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Inspector toggles that run one count step each and clear themselves.
            if (m_bTestCountUp)
            {
                CountUp();
                m_bTestCountUp = false;
            }

            if (m_bTestCountDown)
            {
                m_bTestCountDown = false;
                CountDown();
            }
        }

        public void CountUp()
        {
            // Accepts only a next value from 1 to 3, so a call at 3 or at -1 does nothing.
            if (m_iCountNumber + 1 > 3 || m_iCountNumber + 1 <= 0)
            {
                return;
            }

            m_iCountNumber += 1;

            // Example: going from 1 to 2 sets former slot 0 and latter slot 1. Slot 0 stays
            // visible and slides out, while slot 1 stays hidden until CountUpEnd.
            if (m_iCountNumber > 1)
            {
                // 將目前的數值移走
                m_iFormerIndex = m_iCountNumber - 2;
                m_iLatterIndex = m_iCountNumber - 1;
                m_NumberSprite[m_iFormerIndex].spriteName = m_NumSpriteName[m_iFormerIndex];
                m_NumberSprite[m_iFormerIndex].alpha = 1.0f;
                m_NumberSprite[m_iLatterIndex].alpha = 0.01f;

                TweenPosition posTween = m_NumberObj[m_iFormerIndex].GetComponent<TweenPosition>();
                if (posTween == null)
                {
                    posTween = m_NumberObj[m_iFormerIndex].AddComponent<TweenPosition>();
                }

                posTween.enabled = false;
                // Disabling, resetting and re-enabling restarts the tween from its beginning with
                // the new from and to values.
                posTween.Reset();
                posTween.from = Vector3.zero;
                posTween.to = m_ReadyVector;
                posTween.duration = m_fReadyTime;
                // The exit happens in two steps: this short move to m_ReadyVector over
                // m_fReadyTime, then CountUpMove carries on to m_MoveVector over m_fMoveTime. With
                // the defaults that is 0.05 s plus 0.5 s. The coroutine started next also counts
                // m_fMoveTime from now, so the moving slot takes the new digit's sprite at 0.5 s,
                // shortly before the move ends at 0.55 s.
                posTween.AddOnFinished(CountUpMove);
                posTween.enabled = true;

                // 亮起後方的數值
                StartCoroutine(DelayChangeSprite(m_NumberSprite[m_iFormerIndex], m_iLatterIndex, m_fMoveTime));
            }
            else
            {
                // Going from 0 to 1, nothing has to leave. Slot 0 grows from 0.75 scale and fades
                // in over m_fBiggerTime, then CountUpShowLight starts its effect.
                m_iLatterIndex = m_iCountNumber - 1;

                // 更新數值
                m_NumberObj[m_iLatterIndex].transform.localScale = new Vector3(0.75f, 0.75f);
                m_NumberSprite[m_iLatterIndex].spriteName = m_NumSpriteName[m_iLatterIndex];
                m_NumberSprite[m_iLatterIndex].alpha = 0.01f;

                TweenAlpha alphaTween = m_NumberObj[m_iLatterIndex].GetComponent<TweenAlpha>();
                if (alphaTween == null)
                {
                    alphaTween = m_NumberObj[m_iLatterIndex].AddComponent<TweenAlpha>();
                }
                alphaTween.enabled = false;
                alphaTween.Reset();
                alphaTween.from = 0.01f;
                alphaTween.to = 1.0f;
                alphaTween.method = UITweener.Method.EaseInExpo;
                alphaTween.duration = m_fBiggerTime;
                alphaTween.AddOnFinished(CountUpShowLight);
                alphaTween.enabled = true;

                TweenScale scaleTween = m_NumberObj[m_iLatterIndex].GetComponent<TweenScale>();
                if (scaleTween == null)
                {
                    scaleTween = m_NumberObj[m_iLatterIndex].AddComponent<TweenScale>();
                }
                scaleTween.enabled = false;
                scaleTween.Reset();
                scaleTween.from = new Vector3(0.75f, 0.75f);
                scaleTween.to = Vector3.one;
                scaleTween.duration = m_fBiggerTime;
                scaleTween.enabled = true;
            }
        }

        /// <summary>
        /// Runs when the first digit's fade-in ends. It unhooks itself, shows the slot's effect
        /// object 0.02 s later, and restarts its animator from the default state through Rebind.
        /// </summary>
        private void CountUpShowLight()
        {
            TweenAlpha alphaTween = m_NumberObj[m_iLatterIndex].GetComponent<TweenAlpha>();
            alphaTween.RemoveOnFinished(new EventDelegate(CountUpShowLight));

            StartCoroutine(this.DelayActiveObj(m_ShowEffect[m_iLatterIndex], true, 0.02f));
            m_EffectAnimator[m_iLatterIndex].Rebind();
            m_EffectAnimator[m_iLatterIndex].enabled = true;
        }

        /// <summary>
        /// Second exit step, chained from the first. It swaps its own finish callback for
        /// CountUpEnd on the same tween.
        /// </summary>
        private void CountUpMove()
        {
            TweenPosition posTween = m_NumberObj[m_iFormerIndex].GetComponent<TweenPosition>();
            if (posTween == null)
            {
                posTween = m_NumberObj[m_iFormerIndex].AddComponent<TweenPosition>();
            }
            posTween.enabled = false;
            posTween.Reset();
            posTween.from = m_ReadyVector;
            posTween.to = m_MoveVector;
            posTween.duration = m_fMoveTime;
            posTween.RemoveOnFinished(new EventDelegate(CountUpMove));
            posTween.AddOnFinished(CountUpEnd);
            posTween.enabled = true;
        }

        /// <summary>
        /// Final step of a count up. It hides and recentres the slot that moved out, shows the new
        /// slot's digit, and restarts that slot's effect animator and effect object.
        /// </summary>
        private void CountUpEnd()
        {
            TweenPosition posTween = m_NumberObj[m_iFormerIndex].GetComponent<TweenPosition>();
            posTween.RemoveOnFinished(new EventDelegate(CountUpEnd));
            m_NumberSprite[m_iFormerIndex].alpha = 0.01f;
            m_NumberObj[m_iFormerIndex].transform.localPosition = Vector3.zero;

            m_NumberSprite[m_iLatterIndex].spriteName = m_NumSpriteName[m_iLatterIndex];
            m_NumberSprite[m_iLatterIndex].alpha = 1.0f;

            m_EffectAnimator[m_iLatterIndex].Rebind();
            m_EffectAnimator[m_iLatterIndex].enabled = true;
            m_ShowEffect[m_iLatterIndex].SetActive(true);
        }

        public void CountDown()
        {
            // Accepts only a next value from 0 to 2, so a call at 0, at -1 or above 3 does
            // nothing.
            if (m_iCountNumber - 1 >= 3 || m_iCountNumber - 1 < 0)
            {
                return;
            }

            m_iCountNumber -= 1;

            // Example: going from 3 to 2 sets former slot 2 and latter slot 1. Slot 2 slides to
            // -m_MoveVector in one step over m_fMoveTime, then CountDownEnd shows slot 1.
            if (m_iCountNumber > 0)
            {
                // 將目前的數值移走
                m_iFormerIndex = m_iCountNumber;
                m_iLatterIndex = m_iCountNumber - 1;
                m_NumberSprite[m_iFormerIndex].spriteName = m_NumSpriteName[m_iFormerIndex];
                m_NumberSprite[m_iFormerIndex].alpha = 1.0f;
                m_NumberSprite[m_iLatterIndex].alpha = 0.01f;

                TweenPosition posTween = m_NumberObj[m_iFormerIndex].GetComponent<TweenPosition>();
                if (posTween == null)
                {
                    posTween = m_NumberObj[m_iFormerIndex].AddComponent<TweenPosition>();
                }
                posTween.enabled = false;
                posTween.Reset();
                posTween.from = Vector3.zero;
                posTween.to = -m_MoveVector;
                posTween.duration = m_fMoveTime;
                posTween.AddOnFinished(CountDownEnd);
                posTween.enabled = true;
            }
            else
            {
                // 將目前的數值移走
                m_iFormerIndex = m_iCountNumber;
                // Going from 1 to 0 leaves no digit showing. Slot 0 fades out and shrinks to 0.75
                // scale over m_fMoveTime, with no finish callback attached.
                m_NumberObj[m_iFormerIndex].transform.localScale = Vector3.one;
                m_NumberSprite[m_iFormerIndex].spriteName = m_NumSpriteName[m_iFormerIndex];
                m_NumberSprite[m_iFormerIndex].alpha = 1.0f;

                TweenAlpha alphaTween = m_NumberObj[m_iFormerIndex].GetComponent<TweenAlpha>();
                if (alphaTween == null)
                {
                    alphaTween = m_NumberObj[m_iFormerIndex].AddComponent<TweenAlpha>();
                }
                alphaTween.enabled = false;
                alphaTween.Reset();
                alphaTween.from = 1.0f;
                alphaTween.to = 0.01f;
                alphaTween.method = UITweener.Method.Linear;
                alphaTween.duration = m_fMoveTime;
                alphaTween.enabled = true;

                TweenScale scaleTween = m_NumberObj[m_iFormerIndex].GetComponent<TweenScale>();
                if (scaleTween == null)
                {
                    scaleTween = m_NumberObj[m_iFormerIndex].AddComponent<TweenScale>();
                }
                scaleTween.enabled = false;
                scaleTween.Reset();
                scaleTween.to = new Vector3(0.75f, 0.75f);
                scaleTween.from = Vector3.one;
                scaleTween.duration = m_fMoveTime;
                scaleTween.enabled = true;
            }
        }

        /// <summary>
        /// Mirrors CountUpMove in the opposite direction, moving from -m_ReadyVector to
        /// -m_MoveVector and then chaining CountDownEnd.
        /// </summary>
        private void CountDownMove()
        {
            TweenPosition posTween = m_NumberObj[m_iFormerIndex].GetComponent<TweenPosition>();
            if (posTween == null)
            {
                posTween = m_NumberObj[m_iFormerIndex].AddComponent<TweenPosition>();
            }
            posTween.enabled = false;
            posTween.Reset();
            posTween.from = -m_ReadyVector;
            posTween.to = -m_MoveVector;
            posTween.duration = m_fMoveTime;
            posTween.RemoveOnFinished(new EventDelegate(CountDownMove));
            posTween.AddOnFinished(CountDownEnd);
            posTween.enabled = true;
        }

        /// <summary>
        /// Final step of a count down. It hides and recentres the slot that moved out, shows the
        /// lower digit, and turns on that slot's light object.
        /// </summary>
        private void CountDownEnd()
        {
            TweenPosition posTween = m_NumberObj[m_iFormerIndex].GetComponent<TweenPosition>();
            posTween.RemoveOnFinished(new EventDelegate(CountDownEnd));
            m_NumberSprite[m_iFormerIndex].alpha = 0.01f;
            m_NumberObj[m_iFormerIndex].transform.localPosition = Vector3.zero;

            m_NumberSprite[m_iLatterIndex].spriteName = m_NumSpriteName[m_iLatterIndex];
            m_NumberSprite[m_iLatterIndex].alpha = 1.0f;

            m_NumberLight[m_iLatterIndex].SetActive(true);
        }

        IEnumerator DelayActiveObj(GameObject _obj, bool _active, float _time)
        {
            yield return new WaitForSeconds(_time);
            _obj.SetActive(_active);
        }

        /// <summary>
        /// Reads the name array only when the wait ends, giving the sprite the name stored for slot
        /// _index at that time.
        /// </summary>
        IEnumerator DelayChangeSprite(UISprite _sprite, int _index, float _time)
        {
            yield return new WaitForSeconds(_time);
            _sprite.spriteName = m_NumSpriteName[_index];
        }
    }
}
