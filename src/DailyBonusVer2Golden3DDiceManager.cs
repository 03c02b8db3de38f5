/*
 * Drives the golden sic bo dice show: it sets the face each of the three 3D dice shows, fires dice
 * Animator triggers and loops Spine animations on the god character, and switches the dice effect
 * objects. Callers pick a result type and a push flag and start ShowSicboReadyHandResult, whose
 * coroutine runs one of two fixed timelines of animation, sound and effect steps. On the push
 * timeline, the first two waits come from SicboAnimationDealyTime and the remaining steps use
 * fixed times. IsDiceAnimatorState lets callers poll the dice Animator to see which state it has
 * reached.
 */
using System.Collections;
using UnityEngine;

public class DailyBonusVer2Golden3DDiceManager : MonoBehaviour {
    private const int c_iDiceSide = 6;
    private const int c_iDiceQuantity = 3;

    // 可詳查Animator的StateName，現狀為<巢狀> subStateMachine -> 選擇State
    public enum DICE_ANIMATIONE_STATE {
        DEFAULT,
        SHAKE,
        READYHAND,
        PUSH,
        RESULT,
        SKIP
    }

    public enum GOD_ANIMATION_STATE {
        Idle,
        RunDice,
		Look,
		Push,
		RunIdle,
		Happy,
        SKIP,
        Pray
    }
    public Animator m_DiceAnimator;
    public Spine.Unity.SkeletonAnimation m_GodSpineAnimation;
    public MeshRenderer[] m_MeshRenderAry = new MeshRenderer[3];
    public AudioCtrlManager m_AudioCtrlManager;
    public GameObject m_DiceEffectSpot;
    public GameObject m_DiceEffectGodRay;


    // 設定骰子貼圖偏移
    public void SetDiceTextureOffset(int[] _iDice01PointAry) {
        if(_iDice01PointAry == null) {
            return;
        }

        for (int i = 0; i < m_MeshRenderAry.Length; i++) {
            float fOffset = (1f/6f) * (7 - _iDice01PointAry[i]);

            // Both the colour and the bump texture get the same offset, so the normal map stays
            // lined up with the visible face.
            m_MeshRenderAry[i].material.SetTextureOffset("_MainTex", new Vector2(0, fOffset));
            m_MeshRenderAry[i].material.SetTextureOffset("_BumpMap", new Vector2(0, fOffset));
        }
    }

    // 設定骰子動畫開關BOOL
    public void SetDiceAnimatorIdPush(bool _bValue) {
        m_DiceAnimator.SetBool("ISPUSHANIMA", _bValue);
    }

    // 設定骰子動畫停止動畫類型
    public void SetDiceAnimatorStopType(int _iValue) {
        m_DiceAnimator.SetInteger("STOPTYPE", _iValue);
    }

    // 駐龍獨立出來作動畫用
    public void ShowSicboReadyHandResult(bool _bIsPushAnimation, int _iReadyHandDiceIndex) {
        StartCoroutine(ShowSicboReadyHandResult_Sub(_bIsPushAnimation, _iReadyHandDiceIndex));
    }

    // 同時設定骰子與God的動畫觸發Trigger
    public void SetDiceAndGODAnimatorTrigger(DICE_ANIMATIONE_STATE _DICE_ANIMATIONE_STATE, GOD_ANIMATION_STATE _GOD_ANIMATIONE_STATE) {
        m_DiceAnimator.SetTrigger(_DICE_ANIMATIONE_STATE.ToString());
        if (m_GodSpineAnimation.state == null) {
            // Builds the Spine animation state when it does not exist yet, so the call also works
            // before the component has set itself up.
            m_GodSpineAnimation.Initialize(false);
        }
        // Plays a looping clip named "God_" plus the enum name, such as "God_RunIdle", on track 0,
        // replacing whatever that track was playing.
        m_GodSpineAnimation.state.SetAnimation(0, "God_" + _GOD_ANIMATIONE_STATE.ToString(), true);
    }

    IEnumerator ShowSicboReadyHandResult_Sub(bool _bIsPushAnimation, int _iReadyHandDiceIndex) {
        // Waits one frame before the first trigger.
        yield return null;



        //===============================================================
        //  タイミング調整は別の人に頼んだから、ハードコードで対応
        //===============================================================

        // Player的骰子
        if (_bIsPushAnimation) {
            SetDiceAnimatorTrigger(DICE_ANIMATIONE_STATE.READYHAND);
            // With result type 1 and push on, this wait and the next are both 1s, so the whole
            // push timeline takes 1 + 1 + 1 + 1 + 0.3 = 4.3s. Type 0 gives 0s for both waits,
            // which leaves 2.3s.
            yield return new WaitForSeconds(SicboAnimationDealyTime(_iReadyHandDiceIndex, _bIsPushAnimation).m_fGODToResultDelayTime);

            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.RunIdle);
            yield return new WaitForSeconds(SicboAnimationDealyTime(_iReadyHandDiceIndex, _bIsPushAnimation).m_fGODToReadyHandDelayTime);

            // Swaps the rolling score sound for its follow-up sound before the push effect starts.
            m_AudioCtrlManager.PauseSound((int)DailyBonusVer2GoldenSoundType.SHOW_SCORE_ROLL);
            m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.SHOW_SCORE_ROLL_HET, true);
            yield return new WaitForSeconds(1f);

            PushDiceEffect(true);
            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.Look);
            m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.PUSH_ROLL_LOOP, true, true);
            yield return new WaitForSeconds(1f);

            // Stops the push loop sound just as the PUSH dice trigger and the god's Push clip
            // start.
            m_AudioCtrlManager.PauseSound((int)DailyBonusVer2GoldenSoundType.PUSH_ROLL_LOOP);
            SetDiceAndGODAnimatorTrigger(DICE_ANIMATIONE_STATE.PUSH, GOD_ANIMATION_STATE.Push);
            yield return new WaitForSeconds(0.3f);

            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.RunIdle);
            // Turns off the spot and the god ray together after the 0.3s push beat.
            PushDiceEffect(false);

            m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.ORI_CONFIRM, true);
		}
        // Bank的骰子
        else {
            // The bank timeline ignores SicboAnimationDealyTime and uses fixed waits of 0.25 + 0.5
            // + 0.5 + 0.5 + 2 + 1 = 4.75s in total.
            SetDiceAnimatorTrigger(DICE_ANIMATIONE_STATE.READYHAND);
            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.RunIdle);
            yield return new WaitForSeconds(0.25f);

            m_AudioCtrlManager.PauseSound((int)DailyBonusVer2GoldenSoundType.SHOW_SCORE_ROLL);
            m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.SHOW_SCORE_ROLL_HET, true);
            yield return new WaitForSeconds(0.5f);

            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.Look);
            yield return new WaitForSeconds(0.5f);
            m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.PUSH_ROLL_1, true, true);
            RoteDiceEffect(true);
            //骰子旋轉特效
            yield return new WaitForSeconds(0.5f);
            m_AudioCtrlManager.PlaySound((int)DailyBonusVer2GoldenSoundType.PUSH_ROLL_LOOP, true, true);

            yield return new WaitForSeconds(2f);


            // RESULT fires while the rotation effect and both roll sounds are still running; they
            // are stopped one second later.
            SetDiceAnimatorTrigger(DICE_ANIMATIONE_STATE.RESULT);
            yield return new WaitForSeconds(1f);
  
            RoteDiceEffect(false);
            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.RunIdle);

            m_AudioCtrlManager.PauseSound((int)DailyBonusVer2GoldenSoundType.PUSH_ROLL_1);
            m_AudioCtrlManager.PauseSound((int)DailyBonusVer2GoldenSoundType.PUSH_ROLL_LOOP);
        }
    }

    // 設定骰子的動畫觸發Trigger
    public void SetDiceAnimatorTrigger(DICE_ANIMATIONE_STATE _DICE_ANIMATIONE_STATE) {
        m_DiceAnimator.SetTrigger(_DICE_ANIMATIONE_STATE.ToString());
    }



    /// <summary>
    /// Returns the two god-timing delays plus three more delays for the given result type (0 to 3)
    /// and push flag. For example, type 2 with push on returns (1, 0.5, {2, 2, 4.3}). Type 0
    /// ignores the push flag. Any other type returns the default of zeros with a three-element zero
    /// array.
    /// </summary>
    public SicboAnimationEffectData SicboAnimationDealyTime(int _iResultType, bool IsPushAnimation) {
        SicboAnimationEffectData DelaySicboAnimationEffect = new SicboAnimationEffectData(0, 0, new float[3]);

        if (_iResultType == 0) {
            //Player點數

            float[] fTempDelayTimeAry = { 0.5f, 0.5f, 0.5f };
            DelaySicboAnimationEffect = new SicboAnimationEffectData(0f, 0f, fTempDelayTimeAry);

        } else if (_iResultType == 1) {
            //三豹

            if (IsPushAnimation) {
                float[] fTempDelayTimeAry = { 2f, 2f, 4.8f };
                DelaySicboAnimationEffect = new SicboAnimationEffectData(1f, 1f, fTempDelayTimeAry);
            } else if (!IsPushAnimation) {
                float[] fTempDelayTimeAry = { 0, 0, 3.75f };
                DelaySicboAnimationEffect = new SicboAnimationEffectData(0f, 0f, fTempDelayTimeAry);
            }


        } else if (_iResultType == 2) {
            //對子

            if (IsPushAnimation) {
                float[] fTempDelayTimeAry = { 2f, 2f, 4.3f };
                DelaySicboAnimationEffect = new SicboAnimationEffectData(1f, 0.5f, fTempDelayTimeAry);
            } else if (!IsPushAnimation) {
                float[] fTempDelayTimeAry = { 0, 0, 3.75f };
                DelaySicboAnimationEffect = new SicboAnimationEffectData(0f, 0f, fTempDelayTimeAry);
            }
        } else if (_iResultType == 3) {
            //普通

            if (IsPushAnimation) {
                float[] fTempDelayTimeAry = { 0.5f, 0.5f, 3f };
                DelaySicboAnimationEffect = new SicboAnimationEffectData(0f, 0.5f, fTempDelayTimeAry);
            } else if (!IsPushAnimation) {
                float[] fTempDelayTimeAry = { 0f, 0f, 3.5f };
                DelaySicboAnimationEffect = new SicboAnimationEffectData(0f, 0f, fTempDelayTimeAry);
            }
        }
        return DelaySicboAnimationEffect;
    }




    // 設定God的動畫觸發Trigger
    public void SetGODAnimatorTrigger(GOD_ANIMATION_STATE _GOD_ANIMATIONE_STATE) {
        if (m_GodSpineAnimation.state == null) {
            m_GodSpineAnimation.Initialize(false);
        }
        m_GodSpineAnimation.state.SetAnimation(0, "God_" + _GOD_ANIMATIONE_STATE.ToString(), true);
    }

    // 控制推骰特效
    public void PushDiceEffect(bool _bEffectActive) {
        if (m_DiceEffectSpot == null) {
            Debug.LogError("Please check m_DiceEffectSpot ref!!!!!!!");
        } else {
            m_DiceEffectSpot.SetActive(_bEffectActive);
        }

        if (m_DiceEffectGodRay == null) {
            Debug.LogError("Please check m_DiceEffectGodRay ref!!!!!!!!!");
        } else {
            m_DiceEffectGodRay.SetActive(_bEffectActive);
        }
    }
    // 控制骰子旋轉特效
    public void RoteDiceEffect(bool _bEffectActive) {
        if (m_DiceEffectGodRay == null) {
            Debug.LogError("Please check m_DiceEffectGodRay ref!!!!!!!!!");
        } else {
            m_DiceEffectGodRay.SetActive(_bEffectActive);
        }
    }



    // 用來判斷骰子是否進入Animator:State XX
    public bool IsDiceAnimatorState(string _sState) {
        // Compares against the tag of the current state on layer 0, not its name, so the Animator
        // states need matching tags set.
        return m_DiceAnimator.GetCurrentAnimatorStateInfo(0).IsTag(_sState);
    }

    /// <summary>
    /// Holds one set of sic bo delays in seconds, as built by SicboAnimationDealyTime. The array is
    /// stored as the same reference that was passed in.
    /// </summary>
    public class SicboAnimationEffectData {
        public float m_fGODToResultDelayTime;
        public float m_fGODToReadyHandDelayTime;
        public float[] m_fSicboUIResultDelayTimeAry;

        public SicboAnimationEffectData(float _fGODToResultDelayTime, float _fGODToReadyHandDelayTime, float[] _fSicboUIResultDelayTimeAry) {
            m_fGODToResultDelayTime = _fGODToResultDelayTime;
            m_fGODToReadyHandDelayTime = _fGODToReadyHandDelayTime;
            m_fSicboUIResultDelayTimeAry = _fSicboUIResultDelayTimeAry;
        }
    }
}
