/*
 * Drives a five-slot feature bar for a slot game. It lays out pooled feature items, slides a new
 * item in from the right while the leftmost one fades out and is despawned, and plays the award
 * sequence for whatever feature a spin lands. Callers queue one pending feature with
 * AddNextFeature. The first PlayPrepareTriggerFeature after RsetFeature starts a polling coroutine
 * that hands that feature to the jackpot, multiplier, wild or free-spin sequence and then clears
 * it. Each sequence ends by passing the wheel indices to the caller's callback. Init must run
 * before the other methods, since it creates the item array they index.
 */
using PathologicalGames;
using System;
using System.Collections;
using DG.Tweening;
using QUAVATO.SlotGameEx;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// Subscribes to the fast-spin event in Awake and unsubscribes in OnDestroy, so m_fMoveDuration
    /// follows the current fast-spin setting while this component exists.
    /// </summary>
    public class G78_FeatureBar : MonoBehaviour
    {

        public GameObject m_gShakeEffect;
        /// <summary>
        /// Running total of jackpot and multiplier amounts in the current round. Each award adds to
        /// it before it is passed to the win count event, and RsetFeature sets it back to zero.
        /// </summary>
        public double m_dCurrentCountNumber;

        [SerializeField] private Transform m_FeatureItemRootTform;
        [SerializeField] private SpawnPool m_SpawnPool;
        [SerializeField] private Transform m_FeatureItemPrefabTform;
        [SerializeField] private G78_AnimationClipRef m_AnimationClipRef;
        [SerializeField] private G78_SymbolShowCtrl m_SymbolShowCtrl;
        [SerializeField] private G78_InGameJackpotCtrl m_InGameJackpotCtrl;
        [SerializeField] private Transform[] m_ShakeTformAry;

        [SerializeField] private GameObject[] m_JPTextObj;
        [SerializeField] private Animator m_JackpotTitleAnimator;
        [SerializeField] private Animator m_GrandJPBoardAnimator;
        [SerializeField] private Animator m_MajorJPBoardAnimator;
        [SerializeField] private Animator m_MinorJPBoardAnimator;
        [SerializeField] private GameObject[] m_JPCollectBtnGobjAry;
        [SerializeField] private Text[] m_JPAwardTextAry;

        [SerializeField] private Animator m_MultiplierAnimator;
        [SerializeField] private Text m_MultiplierAwardText;

        [SerializeField] private Animator[] m_WheelWildAnimatorAry;

        [SerializeField] private Animator m_AddFreeSpinAnimator;
        [SerializeField] private Text m_AddFreeSpinText;
        [SerializeField] private GameObject m_AddFreeSpinObj;
        [SerializeField] private GameObject m_AddFreeSpinEffectObj;
        [SerializeField] private GameObject m_AddFreeTimesObj;
        [SerializeField] private GameObject m_AddFreeTitleObj;

        [SerializeField] private G78_SingleWheelFeatureBar[] m_SingleWheelFeatureBarAry;

        private readonly int m_iVisibleItemCount = 5;
        /// <summary>
        /// Horizontal distance between neighbouring slots, in local units of the item root.
        /// </summary>
        private readonly float m_fItemGap = 118f;
        /// <summary>
        /// Slide time used by AddItems. CheckFastSpin overwrites it with 0.2 or 0.5 seconds.
        /// </summary>
        public float m_fMoveDuration = 0.2f;
        private readonly Vector3 m_MoveDirectionV3 = Vector3.left;
        /// <summary>
        /// Local positions of the leftmost and rightmost slots, computed once on the first Init.
        /// </summary>
        private Vector3 m_FirstNodePosV3 = Vector3.zero;
        private Vector3 m_LastNodePosV3 = Vector3.zero;

        /// <summary>
        /// Seconds each jackpot board counts its award before the collect buttons appear. The win
        /// count itself is given one second less.
        /// </summary>
        private readonly float m_fGrandJPShowCollectTime = 10f;
        private readonly float m_fMajorJPShowCollectTime = 7f;
        private readonly float m_fMinorJPShowCollectTime = 5f;

        private readonly float m_fMultiplierCountTime = 2f;
        /// <summary>
        /// Shake amplitude in local units, and oscillations per second, used by ShakeWheel_Sub.
        /// </summary>
        private float m_fShakeValue = 4.5f;
        private float m_fOneSecShakeAmount = 10f;
        public readonly float m_fShakeDuration = 2f;

        /// <summary>
        /// Set by the first PlayPrepareTriggerFeature so that later calls do not restart the
        /// PlayFeature loop. RsetFeature clears it.
        /// </summary>
        private bool m_bPlayScatterLoopAnima;
        /// <summary>
        /// Set by OnClickJPCollectBtn to end the wait at the close of PlayGetJPFeature.
        /// </summary>
        private bool m_bIsClickJPCollectBtn;
        /// <summary>
        /// Light state per slot position, not per item. After a slide, each slot's new occupant
        /// gets that slot's light.
        /// </summary>
        private bool[] m_bLightAry;
        /// <summary>
        /// DOTween id of the auto-collect delayed call, so a later jackpot can kill one that is
        /// still pending.
        /// </summary>
        private string m_sAutoCloseJpBoardTweenKey = "AutoCloseJpBoard";
        /// <summary>
        /// The single pending feature. A second AddNextFeature before PlayFeature consumes it
        /// replaces the first.
        /// </summary>
        private NextFeatureInfo m_NextFeatureInfo;
        /// <summary>
        /// Visible items ordered from the leftmost slot (index 0) to the rightmost.
        /// </summary>
        private G78_FeatureItem[] m_FeatureItemAry;
        private Coroutine m_AddItemsCoroutine;
        private Coroutine m_ShakeWheelCoroutine;
        private Coroutine m_PlayItemLoopAnimaCoroutine;

        /// <summary>
        /// Raised at the end of every Init call, repeat calls included.
        /// </summary>
        public Action m_EventInitFinish;
        private AudioSource m_ChangeItemSound;
        private AudioSource m_JpAudioSource;

        /// <summary>
        /// Bundles one queued feature: wheel indices, numeric arguments (the award amount is read
        /// from element 0, while free spins sum them all), the kind, and the completion callback.
        /// </summary>
        private class NextFeatureInfo
        {
            public int[] m_iWheelIndexAry;
            public double[] m_dArgAry;
            public G78_FeatureItemKind m_FeatureItemKind = G78_FeatureItemKind.None;
            public Action<int[]> m_Callback;

            public NextFeatureInfo(int[] _iWheelIndexAry, double[] _dArgAry, G78_FeatureItemKind _FeatureItemKind, Action<int[]> _Callback)
            {
                m_iWheelIndexAry = _iWheelIndexAry;
                m_dArgAry = _dArgAry;
                m_FeatureItemKind = _FeatureItemKind;
                m_Callback = _Callback;
            }
        }

        private void Awake()
        {
            SlotGDK.Instance.Event_CheckFastSpin += CheckFastSpin;
        }

        private void OnDestroy()
        {
            SlotGDK.Instance.Event_CheckFastSpin -= CheckFastSpin;
        }

        /// <summary>
        /// Takes effect on the next slide only, because AddItems_Sub reads m_fMoveDuration when it
        /// starts.
        /// </summary>
        private void CheckFastSpin(bool isFastSpin)
        {
            if (isFastSpin)
            {
                m_fMoveDuration = 0.2f;
            }
            else
            {
                m_fMoveDuration = 0.5f;
            }
        }

        public void Init(G78_FeatureItemInfo[] _FeatureItemInfoAry)
        {
            // Stops the sound from an earlier Init that may still be playing, so repeated calls
            // don't stack the same clip.
            if (m_ChangeItemSound != null)
            {
                SlotAudioManager.Instance.Stop(m_ChangeItemSound);
                m_ChangeItemSound = null;
            }
            m_ChangeItemSound = SlotAudioManager.Instance.PlayOnce("change_item", null,false);
            // Items are spawned only on the first call. Later calls reuse the same five items and
            // just change their content.
            if (m_FeatureItemAry == null)
            {
                m_FeatureItemAry = new G78_FeatureItem[m_iVisibleItemCount];
                // With 5 items and a gap of 118 this gives 118 * 2 = 236, so the first node is at
                // x = -236 (direction is left) and the last node is at x = 236.
                var _TempDistanceFloat = m_fItemGap * ((m_iVisibleItemCount - 1) * 0.5f);

                m_FirstNodePosV3 = m_MoveDirectionV3 * _TempDistanceFloat;
                m_LastNodePosV3 = -(m_MoveDirectionV3 * _TempDistanceFloat);

                for (int i = 0; i < m_iVisibleItemCount; i++)
                {
                    var _TempFeatureItemTform = m_SpawnPool.Spawn(m_FeatureItemPrefabTform, m_FeatureItemRootTform.transform);
                    _TempFeatureItemTform.localScale = Vector3.one;
                    // Slot i lands at x = -236 + 118 * i, giving -236, -118, 0, 118 and 236.
                    _TempFeatureItemTform.localPosition = m_FirstNodePosV3 - m_MoveDirectionV3 * m_fItemGap * i;

                    m_FeatureItemAry[i] = _TempFeatureItemTform.GetComponent<G78_FeatureItem>();
                }
            }

            // Expects _FeatureItemInfoAry to have at least five entries, one per slot in
            // left-to-right order.
            for (int i = 0; i < m_FeatureItemAry.Length; i++)
            {
                m_FeatureItemAry[i].ChangeItemInfo(_FeatureItemInfoAry[i], true);

                // Lights are applied only after SetLightAry has supplied them.
                if (m_bLightAry != null)
                {
                    m_FeatureItemAry[i].SetLight(m_bLightAry[i]);
                }
            }
            //InitFinish
            if (m_EventInitFinish != null)
                m_EventInitFinish();
        }

        /// <summary>
        /// Indexes _bLightAry and m_FeatureItemAry with the same index as
        /// m_SingleWheelFeatureBarAry, so both need at least that many entries, and Init must have
        /// run first.
        /// </summary>
        public void SetLightAry(bool[] _bLightAry)
        {
            m_bLightAry = _bLightAry;

            for (int i = 0; i < m_SingleWheelFeatureBarAry.Length; i++)
            {
                m_SingleWheelFeatureBarAry[i].OpenLight(_bLightAry[i]);
                m_FeatureItemAry[i].SetLight(_bLightAry[i]);
            }
        }

        /// <summary>
        /// A new call stops any slide coroutine still running and starts over with the new item.
        /// </summary>
        public void AddItems(G78_FeatureItemInfo _FeatureItemInfo)
        {
            if (m_AddItemsCoroutine != null)
            {
                StopCoroutine(m_AddItemsCoroutine);
            }

            m_AddItemsCoroutine = StartCoroutine(AddItems_Sub(_FeatureItemInfo));
        }

        /// <summary>
        /// Expects SetLightAry to have been called, since m_bLightAry is read per slot here.
        /// </summary>
        private IEnumerator AddItems_Sub(G78_FeatureItemInfo _FeatureItemInfo)
        {
            var _fMoveDurationHalf = m_fMoveDuration * 0.5f;
            var _TempFeatureItemTform = m_SpawnPool.Spawn(m_FeatureItemPrefabTform, m_FeatureItemRootTform.transform);
            _TempFeatureItemTform.localScale = Vector3.one;
            // Spawns one gap beyond the right end: x = 236 + 118 = 354.
            _TempFeatureItemTform.localPosition = m_LastNodePosV3 - m_MoveDirectionV3 * m_fItemGap;

            var _NewFeatureItem = _TempFeatureItemTform.GetComponent<G78_FeatureItem>();
            _NewFeatureItem.ChangeItemInfo(_FeatureItemInfo, false);
            _NewFeatureItem.SetLight(m_bLightAry[0]);
            // The new item starts invisible and fades in over the first half of the slide.
            _NewFeatureItem.SetAlpha(0);

            var _FirstFeatureItem = m_FeatureItemAry[0];

            // The new item slides into the rightmost slot.
            _NewFeatureItem.TweenPosition(m_LastNodePosV3, m_fMoveDuration);
            _NewFeatureItem.TweenAlpha(0, 1, _fMoveDurationHalf);

            for (int i = 0; i < m_FeatureItemAry.Length; i++)
            {
                // Item i moves to x = 236 - 118 * (5 - i). Item 0 goes to -354, just past the left
                // end, and item 4 goes to 118, so every item shifts one slot left.
                m_FeatureItemAry[i].TweenPosition(m_LastNodePosV3 + m_MoveDirectionV3 * m_fItemGap * (m_FeatureItemAry.Length - i), m_fMoveDuration);
            }
            // The outgoing leftmost item fades out over the first half of the slide, while it is
            // still moving.
            _FirstFeatureItem.TweenAlpha(1, 0, _fMoveDurationHalf);

            // The array is reordered at once, not after the tween, so calls made during the slide
            // already see the new slot order.
            G78_FeatureItem[] _TempFeatureItemAry = new G78_FeatureItem[m_iVisibleItemCount];
            Array.Copy(m_FeatureItemAry, 1, _TempFeatureItemAry, 0, m_FeatureItemAry.Length - 1);
            _TempFeatureItemAry[m_iVisibleItemCount - 1] = _NewFeatureItem;

            m_FeatureItemAry = _TempFeatureItemAry;
            for (int i = 0; i < m_FeatureItemAry.Length; i++)
            {
                // Lights are reapplied by slot, so each light stays in place while items move
                // under it.
                m_FeatureItemAry[i].SetLight(m_bLightAry[i]);
            }

            yield return new WaitForSeconds(m_fMoveDuration);

            // The old leftmost item returns to the pool only after the full slide time, once it
            // has moved off screen.
            m_SpawnPool.Despawn(_FirstFeatureItem.transform);
        }

        public void ShakeWheel()
        {
            // Restarting clears the effect object before the new run switches it on again.
            if (m_ShakeWheelCoroutine != null)
            {
                StopCoroutine(m_ShakeWheelCoroutine);
                m_gShakeEffect.SetActive(false);
            }

            m_ShakeWheelCoroutine = StartCoroutine(ShakeWheel_Sub());
            m_gShakeEffect.SetActive(true);

        }

        private IEnumerator ShakeWheel_Sub()
        {
            Vector3 _ShakePosV3 = Vector3.zero;
            var _fElapsedTime = 0f;
            SlotAudioManager.Instance.PlayOnce("shake", null,true);
            while (_fElapsedTime < m_fShakeDuration)
            {
                yield return new WaitForEndOfFrame();

                // y = sin(pi * t * 20) * 4.5, a 10 Hz oscillation of height 4.5. At t = 0.025 s
                // the sine is 1, so y = 4.5. The elapsed time is advanced after y is computed.
                _ShakePosV3.y = Mathf.Sin(Mathf.PI * _fElapsedTime * (m_fOneSecShakeAmount * 2)) * m_fShakeValue;
                _fElapsedTime += Time.deltaTime;

                for (int i = 0; i < m_ShakeTformAry.Length; i++)
                {
                    m_ShakeTformAry[i].localPosition = _ShakePosV3;
                }
            }

            // Returns every shaken transform to its rest position once the 2-second shake ends.
            for (int i = 0; i < m_ShakeTformAry.Length; i++)
            {
                m_ShakeTformAry[i].localPosition = Vector3.zero;
            }

            m_gShakeEffect.SetActive(false);
        }

        /// <summary>
        /// Only queues the feature. PlayFeature runs it on its next poll.
        /// </summary>
        public void AddNextFeature(int[] _iWheelIndexAry, double[] _dArgAry, G78_FeatureItemKind _FeatureItemKind, Action<int[]> _FinishCallback)
        {
            m_NextFeatureInfo = new NextFeatureInfo(_iWheelIndexAry, _dArgAry, _FeatureItemKind, _FinishCallback);
        }

        /// <summary>
        /// For jackpot kinds with an amount above 0.0001, reports the award to the jackpot
        /// controller along with a value of 10.
        /// </summary>
        private void CheckKeepJP()
        {
            if (m_NextFeatureInfo.m_dArgAry[0] > 0.0001f)
            {
                switch (m_NextFeatureInfo.m_FeatureItemKind)
                {
                    case G78_FeatureItemKind.GrandJP:
                    case G78_FeatureItemKind.MajorJP:
                    case G78_FeatureItemKind.MinorJP:
                        m_InGameJackpotCtrl.PlayerGetJackpotAwardButNeedKeepCount((int)m_NextFeatureInfo.m_FeatureItemKind, m_NextFeatureInfo.m_dArgAry[0], 10f);
                        break;
                }
            }
        }

        /// <summary>
        /// Plays the prepare animation for one slot every time it is called, but starts the polling
        /// loop only once per round.
        /// </summary>
        public void PlayPrepareTriggerFeature(int _iWheelIndex)
        {
            SlotAudioManager.Instance.PlayOnce("feature_prepare_trigger", null,true);
            m_FeatureItemAry[_iWheelIndex].PlayPrepareTriggerAnima();

            if (!m_bPlayScatterLoopAnima)
            {
                m_bPlayScatterLoopAnima = true;
                if (m_PlayItemLoopAnimaCoroutine != null)
                {
                    StopCoroutine(m_PlayItemLoopAnimaCoroutine);
                }
                m_PlayItemLoopAnimaCoroutine = StartCoroutine(PlayFeature());
            }
        }

        /// <summary>
        /// Waits out the prepare clip, then polls once per loop-clip length for a queued feature.
        /// It runs until RsetFeature stops it.
        /// </summary>
        private IEnumerator PlayFeature()
        {
            yield return new WaitForSeconds(m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.FeatureItemPrepareTrigger).length);

            while (true)
            {
                if (m_NextFeatureInfo != null)
                {
                    // Each involved slot switches to its loop animation before the feature
                    // sequence starts.
                    for (int i = 0; i < m_NextFeatureInfo.m_iWheelIndexAry.Length; i++)
                    {
                        m_FeatureItemAry[m_NextFeatureInfo.m_iWheelIndexAry[i]].SetLoopTrigger();
                    }

                    switch (m_NextFeatureInfo.m_FeatureItemKind)
                    {
                        case G78_FeatureItemKind.GrandJP:
                        case G78_FeatureItemKind.MajorJP:
                        case G78_FeatureItemKind.MinorJP:
                            var _TempNextFeatureInfo = m_NextFeatureInfo;
                            m_InGameJackpotCtrl.PlayerGetJackpotAward((int)_TempNextFeatureInfo.m_FeatureItemKind, _TempNextFeatureInfo.m_dArgAry[0]);
                            // StartJPShow keeps the info object in its closures, so clearing the
                            // field below does not affect the delayed steps.
                            StartJPShow(m_NextFeatureInfo);
                            break;
                        case G78_FeatureItemKind.Multiplier:
                            // Arguments are read now, before the pending info is cleared at the
                            // end of this pass.
                            StartCoroutine(PlayMultiplierFeature(m_NextFeatureInfo.m_iWheelIndexAry, m_NextFeatureInfo.m_dArgAry[0], m_NextFeatureInfo.m_Callback));
                            break;
                        case G78_FeatureItemKind.Wild:
                            StartCoroutine(PlayWildFeature(m_NextFeatureInfo.m_iWheelIndexAry, m_NextFeatureInfo.m_Callback));
                            break;
                        case G78_FeatureItemKind.FreeSpin:
                            StartCoroutine(PlayFreeSpinFeature(m_NextFeatureInfo.m_iWheelIndexAry, m_NextFeatureInfo.m_dArgAry, m_NextFeatureInfo.m_Callback));
                            break;

                        // These kinds have no presentation here, so the callback runs immediately.
                        case G78_FeatureItemKind.FreeGame:
                        case G78_FeatureItemKind.None:
                            if (m_NextFeatureInfo.m_Callback != null)
                            {
                                m_NextFeatureInfo.m_Callback(m_NextFeatureInfo.m_iWheelIndexAry);
                            }
                            break;
                    }
                    // Cleared so the next poll does not run the same feature again.
                    m_NextFeatureInfo = null;
                }
                yield return new WaitForSeconds(m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.FeatureItemLoop).length);
            }
        }

        /// <summary>
        /// In normal play it pauses the main BGM. In other modes it raises the bingo start event if
        /// anything is subscribed. OnClickJPCollectBtn resumes the BGM later.
        /// </summary>
        private void StartJPShow(NextFeatureInfo _NextFeatureInfo)
        {
            if (MainGameHostEx.MonoRef.GetNowPlayMode() == SlotGameEx.GamePlayMode.Normal)
            {
                MainGameHostEx.MonoRef.SetMainGameBGMPause(0.5f);
            }
            else
            {
                if (AwardControllerEx.s_StartShowBingoEvent != null)
                {
                    AwardControllerEx.s_StartShowBingoEvent();
                }
            }
            // After a 0.5 s delay the alarm clip starts. The lambda passed to PlayOnce launches
            // the fireballs and starts the award coroutine. The true argument makes these delayed
            // calls ignore time scale.
            DOVirtual.DelayedCall(0.5f, () =>
            {
                SlotAudioManager.Instance.PlayOnce("bingo_alarm", () =>
                {
                    for (int i = 0; i < _NextFeatureInfo.m_iWheelIndexAry.Length; i++)
                    {
                        m_FeatureItemAry[_NextFeatureInfo.m_iWheelIndexAry[i]].SetFlyTrigger();
                        // m_JPTextObj is indexed by the integer value of the kind, so its element
                        // order must follow the enum.
                        m_FeatureItemAry[_NextFeatureInfo.m_iWheelIndexAry[i]].FlyFireBallToJPText(m_JPTextObj[(int)_NextFeatureInfo.m_FeatureItemKind].transform.position);
                        // Scheduled once per wheel index, so with several wheels the title trigger
                        // and its two sounds repeat for each one. The trigger name is the enum
                        // name.
                        DOVirtual.DelayedCall(1.5f, () =>
                        {
                            m_JackpotTitleAnimator.SetTrigger(_NextFeatureInfo.m_FeatureItemKind.ToString());
                            SlotAudioManager.Instance.PlayOnce("feature_prepare_trigger",null,true);
                            DOVirtual.DelayedCall(0.25f, () =>
                            {
                                SlotAudioManager.Instance.PlayOnce("special_wild_stop", null, true);
                            },true);
                        },true);
                    }

                    // The coroutine starts together with the fireballs, and its opening 4-second
                    // wait covers their flight.
                    StartCoroutine(PlayGetJPFeature(_NextFeatureInfo.m_iWheelIndexAry, _NextFeatureInfo.m_dArgAry[0], _NextFeatureInfo.m_FeatureItemKind, _NextFeatureInfo.m_Callback));
                },true);
            },true);
        }

        /// <summary>
        /// Only jackpot kinds are handled. Any other kind leaves _TargetAnimator null.
        /// </summary>
        private IEnumerator PlayGetJPFeature(int[] _iWheelIndexAry, double _Arg, G78_FeatureItemKind _FeatureItemKind, Action<int[]> _FinishCallback)
        {
            yield return new WaitForSeconds(4f);
            Animator _TargetAnimator = null;
            var _fShowCollectTime = 0f;
            var _Trigger = string.Empty;

            for (int i = 0; i < m_JPCollectBtnGobjAry.Length; i++)
            {
                m_JPCollectBtnGobjAry[i].SetActive(false);
            }
            for (int i = 0; i < m_JPAwardTextAry.Length; i++)
            {
                // "N0" shows the amount with group separators and no decimals; for example,
                // 1234567 becomes "1,234,567" under a culture that uses commas.
                m_JPAwardTextAry[i].text = _Arg.ToString("N0");
            }

            if (_FeatureItemKind == G78_FeatureItemKind.GrandJP)
            {
                m_JpAudioSource = SlotAudioManager.Instance.PlayOnce("feature_jp_grand", null, false);
                _TargetAnimator = m_GrandJPBoardAnimator;
                _Trigger = "Grand";
                _fShowCollectTime = m_fGrandJPShowCollectTime;
            }
            if (_FeatureItemKind == G78_FeatureItemKind.MajorJP)
            {
                m_JpAudioSource = SlotAudioManager.Instance.PlayOnce("feature_jp_major", null, false);
                _Trigger = "Majer";
                _TargetAnimator = m_MajorJPBoardAnimator;
                _fShowCollectTime = m_fMajorJPShowCollectTime;
            }
            if (_FeatureItemKind == G78_FeatureItemKind.MinorJP)
            {
                m_JpAudioSource = SlotAudioManager.Instance.PlayOnce("feature_jp_minor", null, false);
                _Trigger = "Minor";
                _TargetAnimator = m_MinorJPBoardAnimator;
                _fShowCollectTime = m_fMinorJPShowCollectTime;
            }
            _TargetAnimator.gameObject.SetActive(true);
            // Rebind resets the board animator so the trigger plays from its initial state each
            // time.
            _TargetAnimator.Rebind();
            _TargetAnimator.SetTrigger(_Trigger);
            yield return new WaitForSeconds(m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.JPAwardAppear).length);
            m_dCurrentCountNumber += _Arg;
            // The count runs one second shorter than the wait that follows. For Grand, it counts
            // for 9 s within a 10 s wait.
            SlotGDK.Instance.Event_ShowWinAnimCount(m_dCurrentCountNumber, _fShowCollectTime - 1f);
            yield return new WaitForSeconds(_fShowCollectTime);
            for (int i = 0; i < m_JPCollectBtnGobjAry.Length; i++)
            {
                m_JPCollectBtnGobjAry[i].SetActive(true);
            }


            // Reset here because an earlier collect left it true, which would make the wait below
            // pass at once.
            m_bIsClickJPCollectBtn = false;

            // Kills an auto-collect call left over from an earlier board so it cannot fire while
            // this one waits.
            if (DOTween.IsTweening(m_sAutoCloseJpBoardTweenKey))
            {
                DOTween.Kill(m_sAutoCloseJpBoardTweenKey);
            }
            // If no one clicks within 10 s, the collect runs on its own. Passing false makes this
            // delay follow time scale, unlike the other delayed calls here.
            DOVirtual.DelayedCall(10f, OnClickJPCollectBtn, false).SetId(m_sAutoCloseJpBoardTweenKey);


            yield return new WaitUntil(() => m_bIsClickJPCollectBtn);

            // The board hides only after a collect, whether clicked or automatic.
            _TargetAnimator.gameObject.SetActive(false);

            if (_FinishCallback != null)
            {
                _FinishCallback(_iWheelIndexAry);
            }
        }

        /// <summary>
        /// Shows the multiplier panel, counts its amount into the running total, and closes it
        /// after a fixed 2-second count.
        /// </summary>
        private IEnumerator PlayMultiplierFeature(int[] _iWheelIndexAry, double _Arg, Action<int[]> _FinishCallback)
        {
            m_MultiplierAnimator.gameObject.SetActive(true);
            m_MultiplierAnimator.Rebind();
            SlotAudioManager.Instance.PlayOnce("feature_multiplier",null,true);
            // Clears a Disappear trigger left over from an earlier run so the panel does not close
            // as soon as it appears.
            m_MultiplierAnimator.ResetTrigger("Disappear");
            m_MultiplierAwardText.text = _Arg.ToString("N0");
            yield return new WaitForSeconds(m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.MultiplierAppear).length);
            m_dCurrentCountNumber += _Arg;
            // The count runs for 2 - 1 = 1 second, inside the 2-second wait.
            SlotGDK.Instance.Event_ShowWinAnimCount(m_dCurrentCountNumber, m_fMultiplierCountTime - 1f);
            yield return new WaitForSeconds(m_fMultiplierCountTime);
            m_MultiplierAnimator.SetTrigger("Disappear");
            yield return new WaitForSeconds(m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.MultiplierDisappear).length);
            m_MultiplierAnimator.gameObject.SetActive(false);

            if (_FinishCallback != null)
            {
                _FinishCallback(_iWheelIndexAry);
            }
        }

        /// <summary>
        /// Plays the arrow on each chosen wheel, shows its wild overlay after the arrow enters, and
        /// after the loop and exit clips turns the wheel into a special wild.
        /// </summary>
        private IEnumerator PlayWildFeature(int[] _iWheelIndexAry, Action<int[]> _FinishCallback)
        {
            for (int i = 0; i < _iWheelIndexAry.Length; i++)
            {
                m_SingleWheelFeatureBarAry[_iWheelIndexAry[i]].PlayArrowAnima();
            }

            SlotAudioManager.Instance.PlayOnce("feature_wheel_wild", null,true);

            yield return new WaitForSeconds(m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.ArrowInto).length);

            for (int i = 0; i < _iWheelIndexAry.Length; i++)
            {
                m_WheelWildAnimatorAry[_iWheelIndexAry[i]].gameObject.SetActive(true);
            }

            // Waits through both the loop and exit clips before the symbols change.
            yield return new WaitForSeconds(m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.ArrowLoop).length + m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.ArrowExit).length);

            for (int i = 0; i < _iWheelIndexAry.Length; i++)
            {
                m_SymbolShowCtrl.ChangeWheelToSpecialWild(_iWheelIndexAry[i]);
            }

            if (_FinishCallback != null)
            {
                _FinishCallback(_iWheelIndexAry);
            }
        }

        /// <summary>
        /// Shows the added free spins, flies the panel to the bottom spin button, and calls back
        /// after the appear and disappear clips.
        /// </summary>
        private IEnumerator PlayFreeSpinFeature(int[] _iWheelIndexAry, double[] _ArgAry, Action<int[]> _FinishCallback)
        {
            // Restores layout positions, since the previous run moved the panel to the spin
            // button.
            m_AddFreeSpinObj.transform.localPosition = Vector3.zero;
            m_AddFreeTimesObj.transform.localPosition = new Vector3(0, -47, 0);
            m_AddFreeTitleObj.transform.localPosition = new Vector3(5.5f,46f, 0);
            m_AddFreeSpinEffectObj.transform.position = SlotGameDataEx.s_BottomSpinBtnPosV3;

            m_AddFreeSpinAnimator.gameObject.SetActive(true);
            m_AddFreeSpinAnimator.Rebind();

            var _dAddTotalTimes = 0d;
            // All arguments are summed. For example, {3, 5} shows "8".
            for (int i = 0; i < _ArgAry.Length; i++)
            {
                _dAddTotalTimes += _ArgAry[i];
            }

            m_AddFreeSpinText.text = _dAddTotalTimes.ToString("N0");

            SlotAudioManager.Instance.PlayOnce("feature_addfreespin", null, true);
            // After 1.5 s (unscaled), the panel moves to the spin button over 0.5 s. On arrival a
            // sound plays and the effect shows, and 1.5 s later both the effect and the panel
            // hide.
            DOVirtual.DelayedCall(1.5f, () =>
            {
                m_AddFreeSpinObj.transform.DOMove(SlotGameDataEx.s_BottomSpinBtnPosV3, 0.5f).OnComplete(() =>
                {
                    SlotAudioManager.Instance.PlayOnce("change_item", null, false);
                    m_AddFreeSpinEffectObj.SetActive(true);

                    DOVirtual.DelayedCall(1.5f, () =>
                    {
                        m_AddFreeSpinEffectObj.SetActive(false);
                        m_AddFreeSpinAnimator.gameObject.SetActive(false);
                   });
                });


                // Tweens the times and title objects toward the world positions read at this
                // moment for 0.05 s, then back to their layout local offsets over 0.1 s.
                var _TargetPos = m_AddFreeTimesObj.transform.position;
                m_AddFreeTimesObj.transform.DOMove(_TargetPos, 0.05f)
                    .OnComplete(() => m_AddFreeTimesObj.transform.DOLocalMove(new Vector3(0, -47, 0), 0.1f));

                var _TargetPos2 = m_AddFreeTitleObj.transform.position;
                m_AddFreeTitleObj.transform.DOMove(_TargetPos2, 0.05f)
                    .OnComplete(() => m_AddFreeTitleObj.transform.DOLocalMove(new Vector3(5.5f, 46f, 0), 0.1f));

            },true);


            // Waits on the clip lengths only, not on the tweens above.
            yield return new WaitForSeconds(m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.AddFreeSpinAppear).length + m_AnimationClipRef.GetAnimationClip(G78_AnimationClipName.AddFreeSpinDisappear).length);

            if (_FinishCallback != null)
            {
                _FinishCallback(_iWheelIndexAry);
            }
        }

        /// <summary>
        /// Ends the round. It clears the running total and the loop flag, so the next
        /// PlayPrepareTriggerFeature starts a fresh loop, then returns items to their wait
        /// animation.
        /// </summary>
        public void RsetFeature()
        {
            m_dCurrentCountNumber = 0;
            m_bPlayScatterLoopAnima = false;

            if (m_PlayItemLoopAnimaCoroutine != null)
            {
                StopCoroutine(m_PlayItemLoopAnimaCoroutine);
            }

            for (int i = 0; i < m_FeatureItemAry.Length; i++)
            {
                m_FeatureItemAry[i].ResetAllTrigger();
                m_FeatureItemAry[i].PlayWaitAnima();
            }

            // Only overlays that are showing get their Win trigger cleared and are hidden.
            for (int i = 0; i < m_WheelWildAnimatorAry.Length; i++)
            {
                if (m_WheelWildAnimatorAry[i].gameObject.activeSelf)
                {
                    m_WheelWildAnimatorAry[i].ResetTrigger("Win");
                    m_WheelWildAnimatorAry[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Plays the win animation only on a wheel whose wild overlay is showing.
        /// </summary>
        public void PlayWheelWildWinAnima(int _iWheelIndex)
        {
            if (m_WheelWildAnimatorAry[_iWheelIndex].gameObject.activeSelf)
            {
                m_WheelWildAnimatorAry[_iWheelIndex].SetTrigger("Win");
            }
        }

        /// <summary>
        /// Stops the jackpot clip, releases the wait in PlayGetJPFeature, and notifies the jackpot
        /// controller. In normal play it resumes the BGM paused in StartJPShow.
        /// </summary>
        public void OnClickJPCollectBtn()
        {
            if (m_JpAudioSource != null)
            {
                SlotAudioManager.Instance.Stop(m_JpAudioSource);
                m_JpAudioSource = null;
            }

            m_bIsClickJPCollectBtn = true;
            m_InGameJackpotCtrl.AllPoolCounter();
            m_JackpotTitleAnimator.Rebind();
            if (MainGameHostEx.MonoRef.GetNowPlayMode() == SlotGameEx.GamePlayMode.Normal)
            {
                MainGameHostEx.MonoRef.PlayMainGameBGM();
            }


        }
    }

    /// <summary>
    /// Plain serializable class, configured in the inspector as one element per wheel of
    /// m_SingleWheelFeatureBarAry.
    /// </summary>
    [Serializable]
    public class G78_SingleWheelFeatureBar
    {
        [SerializeField] private Image m_LightBGImg;
        [SerializeField] private Animator m_Animator;
        private readonly float _fFadeAlphaDuration = 1f;

        public void OpenLight(bool _bLighten)
        {
            // Fades the light background to fully visible or fully transparent over one second,
            // following time scale.
            var _TargetAlpha = _bLighten ? 1 : 0;
            m_LightBGImg.CrossFadeAlpha(_TargetAlpha, _fFadeAlphaDuration, false);
        }

        public void PlayArrowAnima()
        {
            // Enabling and rebinding restarts the arrow animator from its default state on each
            // call.
            m_Animator.enabled = true;
            m_Animator.Rebind();

        }
    }
}
