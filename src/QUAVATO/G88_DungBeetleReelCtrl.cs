/*
 * Animates one slot reel column whose symbols are UI Text labels showing "x" plus a number. Spin
 * fills the column from a cyclic fake table and starts Rotation, which moves m_ReelRoot each fixed
 * step. Each time the root passes one symbol spacing, it snaps back to rest and PassTheSymbol
 * shifts every label one slot, putting a new value in at the edge. Stop supplies a result queue
 * that provides those new values until it is empty; then BreakAndBound overshoots, eases back and
 * flashes the middle symbol. FGSpinToNextSymbol moves exactly one symbol, using values queued by
 * SetFGReelSet. SetFakeSymbolAry must run before Spin, and Start must capture the rest position
 * before any movement.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace QUAVATO {
    public class G88_DungBeetleReelCtrl : MonoBehaviour {
        private enum RotationStatus {
            Stop,
            Rotating,
            Stopping,
            BreakToBound,
        }
		/// <summary>
		/// Index of the middle slot, the one the glow, animator and scale effects act on, so
		/// m_SymbolAry needs at least three labels.
		/// </summary>
		private static int MidSymbolIndex = 2;

        public System.Action	Event_ShowSpinNextSymbolEnd; //幫第三輪開始前轉一格的Event
        /// <summary>
        /// Raised by RotationOneSymbol as soon as the single move lands;
        /// Event_ShowSpinNextSymbolEnd follows after the m_fShowSpinNextSymbolTime wait.
        /// </summary>
        public System.Action	Event_SpinNextSymbolStopped;
        public static     G88_DungBeetleReelCtrl    Instance;

        [SerializeField] private Text[] m_SymbolAry;
        [SerializeField] private Text m_MidSymbolLight;
        [SerializeField] private Animator m_MidSymbolAnim;
        [SerializeField] private Transform m_ReelRoot;
        [SerializeField] private ParticleSystem m_SpinSmoke;
        [SerializeField] private SlotGameEx.RotateDirection m_Direction = SlotGameEx.RotateDirection.Down;
        /// <summary>
        /// Units per second; RotationMove multiplies it by the fixed timestep, e.g. 1000 × 0.02 =
        /// 20 units per step.
        /// </summary>
        [SerializeField] private int m_RotationSpeed = 1000;
        [SerializeField] private int m_RotationNextSymbolSpeed = 500;
        /// <summary>
        /// Number of extra fixed steps the reel keeps moving after the last result is placed,
        /// before it eases back.
        /// </summary>
        [SerializeField] private int m_iBreakSneakingTime = 2;
        [SerializeField] private float m_fBreakAndBoundTime = 1.0f;
        [SerializeField] private float m_fDelayStopEffectTime = 0.5f;
        [SerializeField] private float m_fStopShinyFadeTime = 0.3f;
        [SerializeField] private float m_fShowSpinNextSymbolTime = 1.5f;
        [SerializeField] private float m_fMidSymbolScaleTime = 0.5f;        //中圖符號緩大、小總時長
        [SerializeField] private float m_fMidSymbolScaleValue = 0.3f;       //中圖符號縮放大小值
        private          Vector3 m_OriginalMidScale = Vector3.one;          //中圖符號原始大小

        private RotationStatus	m_Status;
        /// <summary>
        /// Filled by Stop and consumed one value per symbol pass; the bounce starts once it is
        /// empty.
        /// </summary>
        private Queue<int> m_ResultQueue;
        private Queue<int> m_FGReelQueue;
        private Vector3 m_ThisLocalPosition;
        /// <summary>
        /// Offset from the first label to the second, used as the threshold for one symbol pass.
        /// </summary>
        private Vector3 m_SymbolChangingPos;
        private Vector3 m_DirectVector;
        /// <summary>
        /// Rest position captured in Start; every pass and the final bounce return the root here.
        /// </summary>
        private Vector3 m_OriginWheelPos;
        private int[] m_iFakeSymbolAry = null;
        private int m_iFakeSymbolCurrentIndex = 0;
        private bool m_bPlayMidAnim = false;
        private Coroutine m_MidAnimCoroutine;       //用來緩大、小的停止用的

        public bool IsPlayingAnim
        {
            get
            {
                return m_bPlayMidAnim;
            }
        }

		/// <summary>
		/// Relabels every slot with fake values and hides the glow; the reel spins until Stop is
		/// called.
		/// </summary>
		public void Spin() {
			this.m_Status = RotationStatus.Rotating;
			for (int i = 0; i < this.m_SymbolAry.Length; ++i) {
                ChangeSymbolText(i, "x" +  GetNextFakeSymbol().ToString());
            }
            //設定中間符號上閃光為起始動作
            m_MidSymbolAnim.Play("Idle");
            m_MidSymbolLight.color = new Color(1, 1, 1, 0);

            SlotAudioManager.Instance.PlayOnce("reel_spin");
			StartCoroutine(Rotation());
		}

        // _reult 是 _ReelSet 的順序。
        public void Stop(int[] _result) {
            // Rotation notices the Stopping status after its current fixed step and then places
            // these values first to last; in the Down direction the last one ends up in slot 0.
            this.m_ResultQueue = new Queue<int>(_result);
            this.m_Status = RotationStatus.Stopping;
        }

        public void FGSpinToNextSymbol()    //三盤前要轉一格用的
        {
            SlotAudioManager.Instance.PlayOnce("god_move");
            StartCoroutine(RotationOneSymbol());
        }

        public void SetFGReelSet(int[] _show,int[] _reelSet)
        {
            // Each FGSpinToNextSymbol dequeues one value, and Dequeue throws on an empty queue.
            m_FGReelQueue = new Queue<int>(_reelSet);

            // Relabels slots from index 0 without moving the reel, so _show must not be longer
            // than m_SymbolAry.
            for (int i = 0; i < _show.Length; i++)
            {
                ChangeSymbolText(i, "x" + _show[i].ToString());
            }
            
            m_MidSymbolLight.text = m_SymbolAry[MidSymbolIndex].text;
        }

        /// <summary>
        /// 中露神假符號表
        /// </summary>
        /// <param name="_ary"></param>
        public void SetFakeSymbolAry(int[] _ary)   
        {
            this.m_iFakeSymbolAry = _ary;
            // Integer Random.Range excludes its upper bound, so with five entries the start is 0
            // to 3. Because GetNextFakeSymbol increments before it reads, the first value shown
            // comes from entry 1 to 4.
            this.m_iFakeSymbolCurrentIndex = Random.Range(0, _ary.Length - 1); //起始點不是從第一個開始，是從隨機開始
        }

        /// <summary>
        /// 強制將中間滾軸符號吧注入光效關閉
        /// </summary>
        public void StopSymbolShiny()
        {
            m_MidSymbolAnim.Play("Idle");
            m_MidSymbolLight.color = new Color(1, 1, 1, 0);
        }

        /// <summary>
        /// 中圖符號在Idle之外的動作
        /// </summary>
        public void PlayMidSymbolAnim()
        {
            m_MidSymbolAnim.Play("LoopShiny");
            m_bPlayMidAnim = true;
            m_OriginalMidScale = m_SymbolAry[MidSymbolIndex].transform.localScale;
            m_MidAnimCoroutine = StartCoroutine(TweenMidScale());
        }

        /// <summary>
        /// 中圖符號在停止前播放的中圖動作（大小
        /// </summary>
        public void StopMidSymbolAnim()
        {
            m_MidSymbolAnim.Play("Idle");
            m_bPlayMidAnim = false;
            StopCoroutine(m_MidAnimCoroutine);
            // Stopping the coroutine can leave the label in mid-pulse, so the scale saved in
            // PlayMidSymbolAnim is written back.
            m_SymbolAry[MidSymbolIndex].transform.localScale = m_OriginalMidScale;
        }

        /// <summary>
        /// 中露神綠盤符號隨中露神率中一起放大縮小用的coroutine
        /// </summary>
        /// <returns></returns>
        IEnumerator TweenMidScale()
        {
            // Steps per half pulse. With 0.5 s and a 0.02 s fixed step this is 25, and each step
            // changes the scale by 0.3 / 25 = 0.012. The label therefore grows by 0.3 over 0.5 s
            // and shrinks back over another 0.5 s.
            int _updateTime = (int)(m_fMidSymbolScaleTime / Time.fixedDeltaTime);
            float _updateValue = m_fMidSymbolScaleValue / _updateTime;
            while (m_bPlayMidAnim)
            {
                for (int i = 0; i < _updateTime; i++)
                {
                    Vector3 _scale = m_SymbolAry[MidSymbolIndex].transform.localScale;
                    _scale.x += _updateValue;
                    _scale.y += _updateValue;
                    m_SymbolAry[MidSymbolIndex].transform.localScale = _scale;
                    yield return new WaitForFixedUpdate();
                }
                for (int i = 0; i < _updateTime; i++)
                {
                    Vector3 _scale = m_SymbolAry[MidSymbolIndex].transform.localScale;
                    _scale.x -= _updateValue;
                    _scale.y -= _updateValue;
                    m_SymbolAry[MidSymbolIndex].transform.localScale = _scale;
                    yield return new WaitForFixedUpdate();
                }
            }
        }

        #region Internal

        private IEnumerator Rotation() {
			while (this.m_Status == RotationStatus.Rotating) {
				this.RotationMove();
				if (this.CheckOverSymbolChangingPos()) {
					this.PassTheSymbol();
				}
				yield return new WaitForFixedUpdate();

				if (this.m_Status == RotationStatus.Stopping) {
					break;
				}
			}

            while (this.m_Status == RotationStatus.Stopping) {
				// Checked before moving, so after the last result is placed the root is back at
				// rest when the bounce begins. An empty result array goes straight to the bounce.
				if (this.m_ResultQueue.Count == 0) {
					break;
				}
                
				this.RotationMove();
				if (this.CheckOverSymbolChangingPos()) {
					this.PassTheSymbol(this.m_ResultQueue.Dequeue());
				}
				yield return new WaitForFixedUpdate();
			}

            StartCoroutine(BreakAndBound());
		}

        /// <summary>
        /// Moves at the slower m_RotationNextSymbolSpeed until one spacing is crossed, then places
        /// one queued value. There is no overshoot, and m_Status is left as it is.
        /// </summary>
        private IEnumerator RotationOneSymbol()
        {
            bool _bIsOver = false;
            m_SpinSmoke.Play();
            while (!_bIsOver)
            {
                RotationMove(m_RotationNextSymbolSpeed);
                _bIsOver = CheckOverSymbolChangingPos();
                if (_bIsOver)
                {
                    PassTheSymbol(m_FGReelQueue.Dequeue());
                }
                yield return new WaitForFixedUpdate();
            }
            SlotAudioManager.Instance.PlayOnce("reel_stop");
            if(Event_SpinNextSymbolStopped != null)
            {
                Event_SpinNextSymbolStopped();
            }
            m_MidSymbolLight.text = m_SymbolAry[MidSymbolIndex].text;
            m_MidSymbolAnim.Play("LoopShiny");

            yield return new WaitForSeconds(m_fShowSpinNextSymbolTime);

            if(Event_ShowSpinNextSymbolEnd != null)
            {
                Event_ShowSpinNextSymbolEnd();
            }
        }

		/// <summary>
		/// A speed of 0 selects m_RotationSpeed. With 1000, a 0.02 fixed step and the down vector,
		/// y drops by 20 on each call.
		/// </summary>
		private void RotationMove(int _speed = 0) {
            if (_speed == 0) { _speed = m_RotationSpeed; }
			this.m_ThisLocalPosition.x += this.m_DirectVector.x * _speed * Time.fixedDeltaTime;
			this.m_ThisLocalPosition.y += this.m_DirectVector.y * _speed * Time.fixedDeltaTime;
			this.m_ReelRoot.localPosition = m_ThisLocalPosition;
		}

		// if _result == -1, symbol will fake.
		private void PassTheSymbol(int _result = -1) {
			// The root jumps back one spacing while every label moves one slot, so the column
			// keeps its visible layout. Any distance moved past the threshold is dropped.
			this.m_ThisLocalPosition = this.m_OriginWheelPos;
			this.m_ReelRoot.localPosition = this.m_ThisLocalPosition;

			switch (this.m_Direction) {
			case SlotGameEx.RotateDirection.Down:
				// Walks backwards so each slot copies its neighbour before that neighbour is
				// overwritten; slot 0 gets the new value.
				for (int i = this.m_SymbolAry.Length - 1; i >= 0; --i) {
					if (i != 0) {
						ChangeSymbolText(i, this.m_SymbolAry[i - 1].text);
					} else {
						if (_result == -1) {
                            ChangeSymbolText(i, "x" + GetNextFakeSymbol().ToString());
						} else {
                            ChangeSymbolText(i, "x" + _result.ToString());
						}
					}
				}
				break;
			case SlotGameEx.RotateDirection.Up:
				for (int i = 0; i < this.m_SymbolAry.Length; ++i) {
					if (i != this.m_SymbolAry.Length - 1) {
                        ChangeSymbolText(i, this.m_SymbolAry[i + 1].text);
					} else {
						if (_result == -1) {
                            ChangeSymbolText(i, "x" + GetNextFakeSymbol().ToString());
						} else {
                            ChangeSymbolText(i, "x" + _result.ToString());
						}
					}
				}
				break;
			// Other directions only reset the position and leave every label unchanged.
			default:
				break;
			}
		}

		/// <summary>
		/// Compares the root position directly with the offset from Start. For example, with Down,
		/// rest y 0, offset y -100 and 20-unit steps, the sixth step reaches -120 and passes; the
		/// fifth, at exactly -100, does not.
		/// </summary>
		private bool CheckOverSymbolChangingPos() {
			switch (this.m_Direction) {
                case SlotGameEx.RotateDirection.Down: return this.m_ThisLocalPosition.y < this.m_SymbolChangingPos.y;
                case SlotGameEx.RotateDirection.Right: return this.m_ThisLocalPosition.x > this.m_SymbolChangingPos.x;
                case SlotGameEx.RotateDirection.Up: return this.m_ThisLocalPosition.y > this.m_SymbolChangingPos.y;
                case SlotGameEx.RotateDirection.Left: return this.m_ThisLocalPosition.x > this.m_SymbolChangingPos.x;
				default: return false;
			}
		}

        /// <summary>
        /// 最終停下來前，先多走幾格，再回彈停下
        /// </summary>
        /// <returns></returns>
        private IEnumerator BreakAndBound() {
            this.m_Status = RotationStatus.BreakToBound;

            for (int i = 0; i < m_iBreakSneakingTime; ++i)
            {
                this.RotationMove();
                yield return new WaitForFixedUpdate();
            }

            // 符號回歸正常時，音效為停止聲
            SlotAudioManager.Instance.PlayOnce("reel_stop");

            // The overshoot is measured from rest, and the tween scales it from 1 to 0. For
            // example, two 20-unit steps give a 40-unit offset, which is eased back with OutQuart.
            Vector3 _Distance = m_ThisLocalPosition - this.m_OriginWheelPos;
            DOVirtual.Float(1, 0, m_fBreakAndBoundTime, (value) => { 
                this.m_ThisLocalPosition.x = this.m_OriginWheelPos.x + _Distance.x * value;
                this.m_ThisLocalPosition.y = this.m_OriginWheelPos.y + _Distance.y * value;
                this.m_ReelRoot.localPosition = m_ThisLocalPosition;
            }).SetEase(Ease.OutQuart).OnComplete(()=>{
                // The reel reports Stop only after the full bounce time.
                this.m_Status = RotationStatus.Stop;
            });
            // 延遲停止產生光芒
            DOVirtual.DelayedCall(m_fDelayStopEffectTime, () =>
            {
                // Read when the glow starts, so it already includes any 0.75 narrowing from
                // ChangeSymbolText; the label grows to 1.3 times this scale and returns to it.
                Vector3 _originalScale = m_SymbolAry[MidSymbolIndex].transform.localScale;
                float _deltaX = _originalScale.x * 0.3f;
                float _deltaY = _originalScale.y * 0.3f;

                m_MidSymbolLight.text = m_SymbolAry[MidSymbolIndex].text;
                //光芒先大後小
                DOVirtual.Float(0, 1, m_fStopShinyFadeTime, (value) =>
                {
                    m_MidSymbolLight.color = new Color(1, 1, 1, value);
                    m_SymbolAry[MidSymbolIndex].transform.localScale = new Vector3(_originalScale.x + value * _deltaX, _originalScale.y + value * _deltaY);
                }).OnComplete(() =>
                {
                    // The fade-out takes half the fade-in time, e.g. 0.15 s against 0.3 s, before
                    // the shine loops.
                    DOVirtual.Float(1, 0, m_fStopShinyFadeTime / 2, (value) =>
                    {
                        m_MidSymbolLight.color = new Color(1, 1, 1, value);
                        m_SymbolAry[MidSymbolIndex].transform.localScale = new Vector3(_originalScale.x + value * _deltaX, _originalScale.y + value * _deltaY);
                    }).OnComplete(() =>
                    {
                        m_MidSymbolAnim.Play("LoopShiny");
                    });
                });
            },false);
        }

        private void ChangeSymbolText(int _index,string _value)
        {
            // Labels longer than two characters, such as "x10", are narrowed to 0.75 width, while
            // "x5" stays at full size. Every change resets the scale, including labels copied
            // during a pass.
            if (_value.Length > 2)
            {
                m_SymbolAry[_index].transform.localScale = new Vector3(0.75f, 1);
            }
            else
            {
                m_SymbolAry[_index].transform.localScale = Vector3.one;
            }
            m_SymbolAry[_index].text = _value;
        }

        /// <summary>
        /// 中露神用的，取得下一個作為假符號用的倍率
        /// </summary>
        /// <returns></returns>
        private int GetNextFakeSymbol()
        {
            // The index only grows by one, so the modulo wraps it to 0: with four entries, 3
            // becomes 4 and then 0.
            m_iFakeSymbolCurrentIndex += 1;
            if(m_iFakeSymbolCurrentIndex >= m_iFakeSymbolAry.Length)
            {
                m_iFakeSymbolCurrentIndex %= m_iFakeSymbolAry.Length;
            }
            return m_iFakeSymbolAry[m_iFakeSymbolCurrentIndex];
        }

        #endregion

        private void Start()
        {
            Instance = this;
            m_ThisLocalPosition = m_ReelRoot.transform.localPosition;
            m_OriginWheelPos = m_ThisLocalPosition;
            // Both branches set the same threshold and the down vector; m_Direction only changes
            // the threshold test and the direction labels shift.
            if (this.m_Direction == SlotGameEx.RotateDirection.Down)
            {
                this.m_SymbolChangingPos = (this.m_SymbolAry[1].transform.localPosition - this.m_SymbolAry[0].transform.localPosition);
                this.m_DirectVector = Vector3.down;
            }
            else
            {
                m_SymbolChangingPos = (this.m_SymbolAry[1].transform.localPosition - this.m_SymbolAry[0].transform.localPosition);
                this.m_DirectVector = Vector3.down;
            }
        }

        private void OnDisable() //關閉預告重置光
        {
            // Returns the shine to idle and hides the glow, so a re-enabled reel shows no leftover
            // highlight.
            m_MidSymbolAnim.Play("Idle");
            m_MidSymbolLight.color = new Color(1, 1, 1, 0);
        }
    }
}
