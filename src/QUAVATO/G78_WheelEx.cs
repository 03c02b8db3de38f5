/*
 * Extends the reel so that symbol ID 5 is drawn by a pooled Animator overlay instead of the slot's
 * own image. m_SpecialWildPosDic maps each slot index to the overlay covering it, or to null. The
 * paths that change a slot's symbol keep that map, the pool and the slot's SetEnable state in
 * step: the result setter and ShowOriginalWheel return overlays, PassTheSymbol moves overlays
 * along with their symbols while spinning, and ExtraWild drops a new overlay onto a slot. Spin and
 * BreakAndBound send Appear and Stop triggers to all overlays.
 */
using DG.Tweening;
using QUAVATO.SlotGameEx;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QUAVATO
{
    public class G78_WheelEx : UGUI_WheelEx
    {
        private enum SpecialWildAnimaName
        {
            Appear,
            Loop,
            Stop,
        }

        [SerializeField] private G78_SpecialWildPool m_SpecialWildPool;

        private readonly int m_iSpecialWildSymbolId = 5;

        /// <summary>
        /// Keys 0 to slot count minus 1 are added in Awake, so the indexer reads elsewhere find
        /// every slot; a value is the overlay currently parented to that slot.
        /// </summary>
        private Dictionary<int, Animator> m_SpecialWildPosDic = new Dictionary<int, Animator>();

        /// <summary>
        /// The start height of a dropped overlay is 118 × 3 = 354 units above its slot.
        /// </summary>
        private readonly float m_fSymbolGap = 118f;

        private readonly float m_fFeatureSpecialWildHight = 3f;

        private void Awake()
        {
            for (int i = 0; i < this.m_SymbolAryUGUI.Length; i++)
            {
                m_SpecialWildPosDic.Add(i, null);
            }
        }

        /// <summary>
        /// Only visible slots are checked; each overlay found goes back to the pool and the slot's
        /// own image is shown again, while overlays on hidden top or bottom slots stay.
        /// </summary>
        public void ShowOriginalWheel()
        {
            for (int i = OutOfTopSymbolAmount; i < OutOfTopSymbolAmount + VisibleSymbolAmount; i++)
            {
                if(m_SpecialWildPosDic[i] != null)
                {
                    m_SpecialWildPool.Receive(m_SpecialWildPosDic[i]);
                    m_SpecialWildPosDic[i] = null;
                    m_SymbolAryUGUI[i].SetEnable(true);
                }
            }
        }

        public void ExtraWild(int _iIndex, float _fDuration)
        {
            // Each extra-wild drop runs in its own coroutine, so two drops on one reel both land
            // and keep their animators.
            StartCoroutine(ExtraWild_Sub(_iIndex, _fDuration));
        }

        /// <summary>
        /// The overlay falls from 354 units above to the slot centre over _fDuration. Only after
        /// the wait does it get the Stop trigger, the slot image get hidden, the map entry get set
        /// and the symbol change to 5, so the reel data shows the new symbol when the drop lands.
        /// </summary>
        private IEnumerator ExtraWild_Sub(int _iIndex, float _fDuration)
        {
            SlotAudioManager.Instance.PlayOnce("special_wild_appear", null, true);
            Animator _SpeicalWildAnimator = m_SpecialWildPool.Use();

            _SpeicalWildAnimator.transform.SetParent(m_SymbolAryUGUI[_iIndex].transform);
            _SpeicalWildAnimator.transform.localScale = Vector3.one;
            _SpeicalWildAnimator.transform.localPosition = new Vector3(0f, m_fSymbolGap * m_fFeatureSpecialWildHight, 0f);
            _SpeicalWildAnimator.SetTrigger("Loop");
            _SpeicalWildAnimator.transform.DOLocalMove(Vector3.zero, _fDuration);

            yield return new WaitForSeconds(_fDuration);

            _SpeicalWildAnimator.SetTrigger("Stop");
            m_SymbolAryUGUI[_iIndex].SetEnable(false);

            m_SpecialWildPosDic[_iIndex] = _SpeicalWildAnimator;

            SymbolInfomation _SymbolExInfo = MainGameHostEx.MonoRef.GetSymbolSetting.CreateSymbolInfo(m_iSpecialWildSymbolId, 0);
            m_SymbolAryUGUI[_iIndex].ChangeSymbol(_SymbolExInfo);
        }

        /// <summary>
        /// Keys are 0 to n-1 from Awake, so the loop index doubles as the key; the trigger name is
        /// the enum member's name.
        /// </summary>
        private void ChangeSpecialWildAnim(SpecialWildAnimaName _SpecialWildAnimaName)
        {
            List<int> _Keys = new List<int>(m_SpecialWildPosDic.Keys);
            for (int i = 0; i < _Keys.Count; i++)
            {
                if(m_SpecialWildPosDic[i] != null)
                {
                    m_SpecialWildPosDic[i].SetTrigger(_SpecialWildAnimaName.ToString());
                }
            }
        }

        public override void Spin(WheelRotateInfo _info, UGUI_WheelFakeRotControllerEx _fakeCtrl)
        {
            // A spin request while the wheel is rotating or bouncing is ignored.
            if (this.m_Status != Status.Wait && this.m_Status != Status.Stop) { return; }

            ChangeSpecialWildAnim(SpecialWildAnimaName.Appear);

            this.SetRotateInfo(_info);
            IsHaveWholeWheelFeature = false;

            this.m_Status = Status.Rotating;
            this.m_FakeRotCtrl = _fakeCtrl;
            if (this.m_FakeRotCtrl != null)
            {
                StartCoroutine(FakeRotation());
            }
            else
            {
                StartCoroutine(Rotation());
            }
        }

        /// <summary>
        /// Each slot's previous overlay is returned before its new symbol is checked, so a slot
        /// that stays at 5 gets a fresh overlay with the Wait trigger rather than keeping the old
        /// one.
        /// </summary>
        public override void SetResultWheelSymbolAry(SlotGameEx.SymbolInfomation[] _infoAry)
        {
            Animator _SpeicalWildAnimator = null;
            for (int i = 0; i < m_SymbolAryUGUI.Length; i++)
            {
                m_SymbolAryUGUI[i].ChangeSymbol(_infoAry[i]);

                if (m_SpecialWildPosDic[i] != null)
                {
                    m_SpecialWildPool.Receive(m_SpecialWildPosDic[i]);
                    m_SpecialWildPosDic[i] = null;
                }

                if(m_SymbolAryUGUI[i].m_SymbolInfo.SymbolID == m_iSpecialWildSymbolId)
                {
                    m_SymbolAryUGUI[i].SetEnable(false);

                    _SpeicalWildAnimator = m_SpecialWildPool.Use();
                    _SpeicalWildAnimator.transform.SetParent(m_SymbolAryUGUI[i].transform);
                    _SpeicalWildAnimator.transform.localScale = Vector3.one;
                    _SpeicalWildAnimator.transform.localPosition = Vector3.zero;
                    _SpeicalWildAnimator.SetTrigger("Wait");

                    m_SpecialWildPosDic[i] = _SpeicalWildAnimator;
                }
                else
                {
                    m_SymbolAryUGUI[i].SetEnable(true);
                }
                _SpeicalWildAnimator = null;
            }
        }

        /// <summary>
        /// One scrolling step: the wheel is moved back by one symbol distance and every symbol
        /// shifts one slot toward the higher index, with the incoming symbol entering slot 0.
        /// </summary>
        protected override void PassTheSymbol(SymbolInfomation _info = null)
        {
            m_ThisLocalPosition -= m_RotationDistance;
            m_ThisTransform.localPosition = m_ThisLocalPosition;

            SymbolInfomation _CpSymbol = null;
            Animator _SpeicalWildAnimator = null;

            // Only Down and Right shift symbols; for other directions just the position moves and
            // the event still fires.
            switch (m_Direction)
            {
                case RotateDirection.Down:
                case RotateDirection.Right:
                    // Going from the last slot down lets slot i copy slot i-1 before slot i-1 is
                    // overwritten, and lets an overlay move out of slot i-1 before that slot is
                    // handled; with A,B,C and incoming D the result is D,A,B.
                    for (int i = m_SymbolAryUGUI.Length - 1; i >= 0; i--)
                    {
                        if(i != 0)
                        {
                            _CpSymbol = m_SymbolAryUGUI[i - 1].m_SymbolInfo;
                        }
                        else
                        {
                            if (_info == null)
                            {
                                _CpSymbol = GetNextFakeSymbol();
                            }
                            else
                            {
                                _CpSymbol = _info;
                            }
                        }
                        m_SymbolAryUGUI[i].ChangeSymbol(_CpSymbol);

                        // A 5 entering slot 0 gets a new overlay with Loop; a 5 moved into a
                        // higher slot takes over the overlay of slot i-1 after the slot's own one
                        // is returned, so one overlay travels with its symbol.
                        if (m_SymbolAryUGUI[i].m_SymbolInfo.SymbolID == m_iSpecialWildSymbolId)
                        {
                            m_SymbolAryUGUI[i].SetEnable(false);

                            if(i == 0)
                            {
                                _SpeicalWildAnimator = m_SpecialWildPool.Use();
                                _SpeicalWildAnimator.transform.SetParent(m_SymbolAryUGUI[i].transform);
                                _SpeicalWildAnimator.transform.localScale = Vector3.one;
                                _SpeicalWildAnimator.transform.localPosition = Vector3.zero;
                                _SpeicalWildAnimator.SetTrigger("Loop");

                                m_SpecialWildPosDic[i] = _SpeicalWildAnimator;
                            }
                            else
                            {
                                if(m_SpecialWildPosDic[i] != null)
                                {
                                    m_SpecialWildPool.Receive(m_SpecialWildPosDic[i]);
                                    m_SpecialWildPosDic[i] = null;
                                }

                                _SpeicalWildAnimator = m_SpecialWildPosDic[i - 1];
                                if(_SpeicalWildAnimator != null)
                                {
                                    _SpeicalWildAnimator.transform.SetParent(m_SymbolAryUGUI[i].transform);
                                    _SpeicalWildAnimator.transform.localPosition = Vector3.zero;
                                    m_SpecialWildPosDic[i] = _SpeicalWildAnimator;
                                    m_SpecialWildPosDic[i - 1] = null;
                                }
                            }
                        }
                        else
                        {
                            // Any other symbol frees the slot's overlay and shows the slot's own
                            // image.
                            if(m_SpecialWildPosDic[i] != null)
                            {
                                m_SpecialWildPool.Receive(m_SpecialWildPosDic[i]);
                                m_SpecialWildPosDic[i] = null;
                            }
                            m_SymbolAryUGUI[i].SetEnable(true);
                        }
                        _SpeicalWildAnimator = null;
                        _CpSymbol = null;
                    }
                    break;
            }

            if (Event_SymbolChanged != null)
            {
                Event_SymbolChanged(this.WheelIndex, this.m_SymbolAryUGUI);
            }
        }

        /// <summary>
        /// Stops every overlay, runs UGUI_BreakSneakingTime more fixed-step moves, then tweens the
        /// remaining offset back to the origin with OutQuart. The value runs from 1 to 0, so a y
        /// offset of -60 becomes -30 at 0.5, and Stopped runs when the tween completes.
        /// </summary>
        protected override IEnumerator BreakAndBound()
        {
            ChangeSpecialWildAnim(SpecialWildAnimaName.Stop);

            m_Status = Status.BreakToBound;

            Vector3 _Distance;

            for (int i = 0; i < NowRotateInfo.UGUI_BreakSneakingTime; i++)
            {
                RotationMove();
                yield return new WaitForFixedUpdate();
            }

            PlaySpeicialShow();

            _Distance = m_ThisLocalPosition - this.m_OriginWheelPos;
            // The tween ID includes the wheel index, so each wheel's bounce can be found or killed
            // on its own.
            DOVirtual.Float(1, 0, NowRotateInfo.BreakAndBoundTime, value =>
            {
                m_ThisLocalPosition.x = this.m_OriginWheelPos.x + _Distance.x * value;
                m_ThisLocalPosition.y = this.m_OriginWheelPos.y + _Distance.y * value;
                m_ThisTransform.localPosition = m_ThisLocalPosition;
            }).SetEase(Ease.OutQuart).OnComplete(Stopped).SetId(c_BreakAndBoundTweenKey + this.WheelIndex);

            // Fires as soon as the bounce starts, before Stopped.
            if (Event_WheelBreakAndBound != null)
            {
                Event_WheelBreakAndBound(this.m_iWheelIndex, this.m_SymbolAryUGUI);
            }
        }
    }
}
