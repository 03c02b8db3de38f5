/*
 * Drives the daily-bonus dice presentation: it reshuffles the dice sprites until each die is
 * stopped by its own delayed coroutine, sets 3D dice faces by texture offset, and plays a timed
 * sequence of dice Animator triggers, looping Spine god animations, light effects and sounds for a
 * pair result. The checks on the rolled values store m_iReadyHandNumber, which ReadyHandDiceIndex,
 * Isleopard, SequenceiDiceArray and TripleEffect later read, so IsReadyHand must run first on the
 * same roll. The shuffle loop and the stop routines share m_iDiceStopQuantity and
 * m_iDiceStopIndexAry. SkipResult stops every coroutine on this component and jumps straight to
 * the final faces.
 */
using UnityEngine;
using System.Collections;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using DG.Tweening;

public class DailyBonusVer2DiceHost : MonoBehaviour
{
    // ---------- Definition ----------
    public enum DICE_ANIMATIONE_STATE
    {
        /// <summary>
        /// Each member name is passed as a string to the dice Animator's SetTrigger, so a renamed
        /// member needs a trigger of the same name in the Animator controller.
        /// </summary>
        DEFAULT,
        SHAKE,
        READYHAND,
        PUSH,
        RESULT,
        SKIP
    };

    public enum GOD_ANIMATION_STATE
    {
        /// <summary>
        /// Each member name is prefixed with "God_" to form the Spine animation name, so RunIdle
        /// plays "God_RunIdle"; names must match the skeleton data.
        /// </summary>
        Idle,
        RunDice,
        Look,
        Push,
        RunIdle,
        Happy,
        SKIP,
        Pray
    };

    public class SicboAnimationEffectData
    {
        /// <summary>
        /// Timing set returned by SicboAnimationDealyTime, in seconds: two waits used by the push
        /// sequence and one stop delay per die.
        /// </summary>
        public float m_fGODToResultDelayTime;
        public float m_fGODToReadyHandDelayTime;
        public float[] m_fSicboUIResultDelayTimeAry;

        public SicboAnimationEffectData(float _fGODToResultDelayTime, float _fGODToReadyHandDelayTime, float[] _fSicboUIResultDelayTimeAry)
        {
            m_fGODToResultDelayTime = _fGODToResultDelayTime;
            m_fGODToReadyHandDelayTime = _fGODToReadyHandDelayTime;
            m_fSicboUIResultDelayTimeAry = _fSicboUIResultDelayTimeAry;
        }
    }

    // ---------- Const ----------
    const int c_iDiceSide = 6;              // 骰子六個面
    /// <summary>
    /// The shuffle loop keeps running until m_iDiceStopQuantity reaches this count.
    /// </summary>
    const int c_iDiceQuantity = 3;          // 骰子數量

    // ---------- Property ----------
    public GameObject m_TripleBGEffect;

    /// <summary>
    /// Count of dice stopped so far. The stop routine only ever increments it, so it must be reset
    /// together with m_iDiceStopIndexAry before another roll; otherwise the shuffle loop exits at
    /// once.
    /// </summary>
    public int m_iDiceStopQuantity;

    public Animator m_BGWaveAnimator;

    public GameObject m_BGAlphaFilckersGobj;

    /// <summary>
    /// Six labels, one per triple face, filled by index in InitTripleOddsTextLabel.
    /// </summary>
    public UILabel[] m_TripleOddsTextLabelAry = new UILabel[6];

    public bool[] m_iDiceStopIndexAry = new bool[3];                                                    // 骰子是否已停止
    public UISprite[] m_DiceUISpriteAry = new UISprite[3];                                              // 骰子UI Texture
    public GameObject[] m_DiceUIShowStopEffectAry = new GameObject[3];                                   // 骰子停止時顯示得到效果
    public MeshRenderer[] m_MeshRenderAry = new MeshRenderer[3];                                        // 骰子模型Mesh
    /// <summary>
    /// Local Y position of the triple highlight for each face 1 to 6, indexed by face value minus
    /// one; for example, face 3 puts it at y -26.
    /// </summary>
    private Vector3[] m_TripleUIEffectBGPosition = new Vector3[]
    {
        new Vector3(0,-126,0),
        new Vector3(0,-77,0),
        new Vector3(0,-26,0),
        new Vector3(0,23,0),
        new Vector3(0,74,0),
        new Vector3(0,123.5f,0)
    };
    /// <summary>
    /// Set by IsReadyHand to the paired face value, or to 0 when the roll has no pair.
    /// </summary>
    private int m_iReadyHandNumber;                                                                     // 骰子中出現豹子的錠子數字是什麼
    public Animator m_DiceAnimator;                                                                     // 骰子動畫
    public SkeletonAnimation m_GodSpineAnimation;                                                       // 神的動畫
    public GameObject m_DiceEffectSpot;                                                                 // 骰子上的光效(Spriter控制的)
    public GameObject m_DiceEffectGodRay;                                                               // 神上的光效(Spriter控制的)
    public AudioCtrlManager m_AudioCtrlManager;                                                         // 音效控制元件
    public DailyBonusVer2MessageWindow m_DailyBonusVer2MessageWindow;                                   // 每日獎勵2：訊息視窗
    // ---------- Function ----------

    // ---------- Gold Dice -----------
    [Header("GoldUi")]
    private bool m_isGoldDice;                                          // 骰子是否為金骰子
    public UISprite[] m_GoldDiceUISpriteAry;
    public Animator m_GoldSicboAnimator;                                // 骰寶動畫
    public MeshRenderer[] m_GoldDiceMeshRenderAry;                      // 金骰子Mesh Render
    public GameObject m_GoldTripleBgEffect;                             // 三倍獎金顯示特效

    private int[] m_iDicePointTemp;                                     // 骰子點暫存

    public UIUnityRenderer[] m_DiceUIUnityRenderer;

    public UILabel[] m_GoldTripleOddsTextLabelAry = new UILabel[6];

    /// <summary>
    /// 初始化三倍賠率公式文字
    /// </summary>
    /// <param name="_iTripleBonusAry">Triple bonus ary.</param>
    public void InitTripleOddsTextLabel(int[] _iTripleBonusAry)
    {
        // Reads one bonus per label, so the array needs at least as many entries as there are
        // labels. "N0" adds group separators and drops decimals, so 12000 becomes "12,000" in an
        // English culture.
        for (int a = 0; a < m_TripleOddsTextLabelAry.Length; a++)
        {
            m_TripleOddsTextLabelAry[a].text = _iTripleBonusAry[a].ToString("N0");
        }
    }

    /// <summary>
    /// 三倍獎金Effect
    /// </summary>
    /// <param name="_bIsShow">If set to <c>true</c> _b is show.</param>
    public void TripleEffect(bool _bIsShow)
    {
        // Indexes by the paired face minus one, so IsReadyHand must have stored a pair (1 to 6)
        // before this call. The wave animator and the flicker object are switched on whatever
        // _bIsShow is.
        m_TripleBGEffect.transform.localPosition = m_TripleUIEffectBGPosition[m_iReadyHandNumber - 1];
        m_TripleBGEffect.SetActive(_bIsShow);
        m_BGWaveAnimator.enabled = true;
        m_BGAlphaFilckersGobj.SetActive(true);
    }

    /// <summary>
    /// 骰子亂數變換
    /// </summary>
    public void RandomShowDiceTexture()
    {
        StartCoroutine(RandomShowDiceTexture_Sub());
    }

    private IEnumerator RandomShowDiceTexture_Sub()
    {
        // One cached wait is reused on every pass; a coroutine resumes at most once per frame, so
        // the 0.01 s wait in effect means every frame.
        WaitForSeconds _Wait = new WaitForSeconds(0.01f);

        // Gold dice use sprite names with a "_Golden" suffix.
        string _sText = m_isGoldDice ? "_Golden" : string.Empty;
        while (m_iDiceStopQuantity < c_iDiceQuantity)
        {
            for (int a = 0; a < m_DiceUISpriteAry.Length; a++)
            {
                // Only dice not yet stopped are reshuffled, so stopped dice keep the face set by
                // SetDiceTexture. Random.Range with int bounds excludes 7, which gives faces 1 to
                // 6.
                if (m_iDiceStopIndexAry[a] == false)
                {
                    m_DiceUISpriteAry[a].spriteName = "UIDaily_Dice_" + UnityEngine.Random.Range(1, 7) + _sText;
                }
            }
            yield return _Wait;
        }
    }

    /// <summary>
    /// 骰子動畫時間
    /// </summary>
    /// <param name="_iResultType"></param>
    /// <returns></returns>
    public SicboAnimationEffectData SicboAnimationDealyTime(int _iResultType, bool IsPushAnimation)
    {
        // Any result type other than 0 to 3 returns all-zero timings.
        SicboAnimationEffectData _ReturnData = new SicboAnimationEffectData(0f, 0f, new float[3] { 0, 0, 0 });

        // ----- 一般下注 -----
        if (_iResultType == 0)
        {
            _ReturnData = new SicboAnimationEffectData(0f, 0f, new float[3] { 0.5f, 0.5f, 0.5f });
        }
        // ----- 下注押豹子 -----
        else if (_iResultType == 1)
        {
            if (IsPushAnimation == true)
            {
                // Example: type 1 with push waits 1 s and then 1 s in the push sequence, and the
                // dice stop at 2, 2 and 4.8 s.
                _ReturnData = new SicboAnimationEffectData(1f, 1f, new float[3] { 2f, 2f, 4.8f });
            }
            else if (IsPushAnimation == false)
            {
                _ReturnData = new SicboAnimationEffectData(0f, 0f, new float[3] { 0f, 0f, 3.75f });
            }
        }
        // ----- 下注沒押豹子 -----
        else if (_iResultType == 2)
        {
            if (IsPushAnimation == true)
            {
                // Same stop pattern as type 1, but the second god wait is 0.5 s and the last die
                // stops at 4.3 s.
                _ReturnData = new SicboAnimationEffectData(1f, 0.5f, new float[3] { 2f, 2f, 4.3f });
            }
            else if (IsPushAnimation == false)
            {
                _ReturnData = new SicboAnimationEffectData(0f, 0f, new float[3] { 0f, 0f, 3.75f });
            }
        }
        // ----- 下注沒押豹子 -----
        else if (_iResultType == 3)
        {
            if (IsPushAnimation == true)
            {
                _ReturnData = new SicboAnimationEffectData(0f, 0.5f, new float[3] { 0.5f, 0.5f, 3f });
            }
            else if (IsPushAnimation == false)
            {
                _ReturnData = new SicboAnimationEffectData(0f, 0f, new float[3] { 0f, 0f, 3.5f });
            }
        }

        return _ReturnData;
    }

    /// <summary>
    /// 骰子依照延遲時間停止
    /// </summary>
    /// <param name="_fDelayTime"></param>
    /// <param name="_iDiceNumber"></param>
    public void SicboUIAndBonusUIResult(float[] _fDelayTime, int[] _iDiceNumber)
    {
        for (int a = 0; a < m_DiceUISpriteAry.Length; a++)
        {
            // Starts one independent timer per die, so each delay counts from this call, not from
            // the previous die. Both arrays need an entry for every sprite.
            StartCoroutine(SicboUIAndBonusUIResult_Sub(_fDelayTime[a], a, _iDiceNumber));
        }
    }

    private IEnumerator SicboUIAndBonusUIResult_Sub(float _fDelayTime, int _iIndex, int[] _iDiceNumber)
    {
        yield return new WaitForSeconds(_fDelayTime);

        // The final face is shown first. The die is then flagged so the shuffle skips it, and then
        // counted; the third count ends the shuffle loop.
        SetDiceTexture(_iIndex, _iDiceNumber[_iIndex]);

        m_iDiceStopIndexAry[_iIndex] = true;

        m_iDiceStopQuantity++;
    }

    /// <summary>
    /// 設定骰子圖
    /// </summary>
    /// <param name="_iIndex">骰子索引</param>
    /// <param name="_iDiceSymbol">骰子點數(1~6)</param>
    public void SetDiceTexture(int _iIndex, int _iDiceSymbol)
    {
        string _sText = m_isGoldDice ? "_Golden" : string.Empty;

        // Stop sound 22 plays only for indices below 3.
        if (_iIndex < 3)
        {
            m_AudioCtrlManager.PlaySound(22, true, false);
        }
        m_DiceUISpriteAry[_iIndex].spriteName = "UIDaily_Dice_" + _iDiceSymbol + _sText;

        m_DiceUIShowStopEffectAry[_iIndex].SetActive(true);
    }

    /// <summary>
    /// 顯示豹子結果
    /// </summary>
    /// <param name="_bIsPushAnimation"></param>
    /// <param name="_iReadyHandDiceIndex"></param>
    public void ShowSicboReadyHandResult(bool _bIsPushAnimation, int _iReadyHandDiceIndex)
    {
        StartCoroutine(ShowSicboReadyHandResult_Sub(_bIsPushAnimation, _iReadyHandDiceIndex));
    }

    /// <summary>
    /// _iReadyHandDiceIndex is used as the result type for SicboAnimationDealyTime. Positions 1 to
    /// 3 from ReadyHandDiceIndex therefore pick the type 1 to 3 timings, and 0 picks zero waits.
    /// </summary>
    private IEnumerator ShowSicboReadyHandResult_Sub(bool _bIsPushAnimation, int _iReadyHandDiceIndex)
    {
        if (_bIsPushAnimation == true)
        {
            // With index 1, the push path waits 1 + 1 + 1 + 1 + 0.3 = 4.3 s before the window
            // shakes.
            SetDiceAnimatorTrigger(DICE_ANIMATIONE_STATE.READYHAND);

            yield return new WaitForSeconds(SicboAnimationDealyTime(_iReadyHandDiceIndex, _bIsPushAnimation).m_fGODToResultDelayTime);

            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.RunIdle);
            yield return new WaitForSeconds(SicboAnimationDealyTime(_iReadyHandDiceIndex, _bIsPushAnimation).m_fGODToReadyHandDelayTime);

            // Sound 6 is paused before sound 7 plays. Sound 8 is started below and paused one
            // second later.
            m_AudioCtrlManager.PauseSound(6);
            m_AudioCtrlManager.PlaySound(7, true, false);
            yield return new WaitForSeconds(1f);

            PushDiceEffect(true);
            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.Look);
            m_AudioCtrlManager.PlaySound(8, true, true);
            yield return new WaitForSeconds(1f);
            m_AudioCtrlManager.PauseSound(8);

            SetDiceAndGODAnimatorTrigger(DICE_ANIMATIONE_STATE.PUSH, GOD_ANIMATION_STATE.Push);
            yield return new WaitForSeconds(0.3f);

            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.RunIdle);

            PushDiceEffect(false);

            m_AudioCtrlManager.PlaySound(10, true, false);
            m_DailyBonusVer2MessageWindow.ShakeWindow(10f, 0.5f, 0f, 0.005f);
        }
        else
        {
            // Without push, the waits add up to 0.25 + 0.5 + 0.5 + 0.5 + 2 + 1 = 4.75 s. The god
            // ray switched on by RoteDiceEffect stays on until one second after the RESULT
            // trigger.
            SetDiceAnimatorTrigger(DICE_ANIMATIONE_STATE.READYHAND);
            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.RunIdle);

            yield return new WaitForSeconds(0.25f);

            m_AudioCtrlManager.PauseSound(6);
            m_AudioCtrlManager.PlaySound(7, true, false);
            yield return new WaitForSeconds(0.5f);

            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.Look);
            yield return new WaitForSeconds(0.5f);

            m_AudioCtrlManager.PlaySound(11, true, true);
            RoteDiceEffect(true);
            yield return new WaitForSeconds(0.5f);

            m_AudioCtrlManager.PlaySound(8, true, true);
            yield return new WaitForSeconds(2f);

            SetDiceAnimatorTrigger(DICE_ANIMATIONE_STATE.RESULT);
            yield return new WaitForSeconds(1f);

            RoteDiceEffect(false);

            SetGODAnimatorTrigger(GOD_ANIMATION_STATE.RunIdle);

            // Looping sounds 11 and 8 are paused here. SkipResult pauses the same two when the
            // sequence is cut short.
            m_AudioCtrlManager.PauseSound(11);
            m_AudioCtrlManager.PauseSound(8);
        }
    }

    /// <summary>
    /// 骰子動畫控制
    /// </summary>
    /// <param name="_DICE_ANIMATIONE_STATE"></param>
    public void SetDiceAnimatorTrigger(DICE_ANIMATIONE_STATE _DICE_ANIMATIONE_STATE)
    {
        m_DiceAnimator.SetTrigger(_DICE_ANIMATIONE_STATE.ToString());
    }

    /// <summary>
    /// 骰子質量結果
    /// </summary>
    /// <param name="_iValue"></param>
    public void SetDiceAnimatorStopType(int _iValue)
    {
        // The "STOPTYPE" integer and the "ISPUSHANIMA" bool below must exist as parameters in the
        // dice Animator controller.
        m_DiceAnimator.SetInteger("STOPTYPE", _iValue);
    }

    /// <summary>
    /// 是否按下快速猜大小
    /// </summary>
    /// <param name="_bValue"></param>
    public void SetDiceAnimatorIdPush(bool _bValue)
    {
        m_DiceAnimator.SetBool("ISPUSHANIMA", _bValue);
    }

    /// <summary>
    /// 神動畫控制
    /// </summary>
    /// <param name="_GOD_ANIMATIONE_STATE"></param>
    public void SetGODAnimatorTrigger(GOD_ANIMATION_STATE _GOD_ANIMATIONE_STATE)
    {
        // The skeleton is initialized on demand when its AnimationState has not been built yet, so
        // this can run before the Spine component sets itself up. The animation loops on track 0
        // and replaces whatever was playing there.
        if (m_GodSpineAnimation.state == null)
        {
            m_GodSpineAnimation.Initialize(false);
        }
        m_GodSpineAnimation.state.SetAnimation(0, "God_" + _GOD_ANIMATIONE_STATE.ToString(), true);
    }

    /// <summary>
    /// 骰子及神動畫同時控制
    /// </summary>
    /// <param name="_DICE_ANIMATIONE_STATE"></param>
    /// <param name="_GOD_ANIMATIONE_STATE"></param>
    public void SetDiceAndGODAnimatorTrigger(DICE_ANIMATIONE_STATE _DICE_ANIMATIONE_STATE, GOD_ANIMATION_STATE _GOD_ANIMATIONE_STATE)
    {
        // Same effect as calling SetDiceAnimatorTrigger and then SetGODAnimatorTrigger.
        m_DiceAnimator.SetTrigger(_DICE_ANIMATIONE_STATE.ToString());
        if (m_GodSpineAnimation.state == null)
        {
            m_GodSpineAnimation.Initialize(false);
        }
        m_GodSpineAnimation.state.SetAnimation(0, "God_" + _GOD_ANIMATIONE_STATE.ToString(), true);
    }

    /// <summary>
    /// 判斷骰子動畫中的狀態為何
    /// </summary>
    /// <param name="_sState"></param>
    /// <returns></returns>
    public bool IsDiceAnimatorState(string _sState)
    {
        // Compares against the tag of the current layer-0 state, not its name.
        return m_DiceAnimator.GetCurrentAnimatorStateInfo(0).IsTag(_sState);
    }

    /// <summary>
    /// 將整數陣列統計起來(ex：2 2 2 開出來等於6)
    /// </summary>
    /// <param name="_iTempAry"></param>
    /// <returns></returns>
    public int ReturnIntgerAryTotalPoint(int[] _iTempAry)
    {
        // An empty array gives 0; for example, {1, 4, 6} sums to 11.
        int _iTotalPoint = 0;
        for (int a = 0; a < _iTempAry.Length; a++)
        {
            _iTotalPoint = _iTotalPoint + _iTempAry[a];
        }
        return _iTotalPoint;
    }

    /// <summary>
    /// 設定骰子顯示點數
    /// </summary>
    /// <param name="_iDice01PointAry"></param>
    public void SetDiceTextureOffset(int[] _iDice01PointAry)
    {
        for (int a = 0; a < m_MeshRenderAry.Length; a++)
        {
            // Each face takes one sixth of the texture's vertical range, and the offset is (7 -
            // point) / 6: point 1 gives 1.0 and point 6 gives 1/6. The main and bump maps get the
            // same offset so the normal map stays aligned with the face.
            float _fTempValue = 1f / c_iDiceSide * (c_iDiceSide + 1 - _iDice01PointAry[a]);
            m_MeshRenderAry[a].material.SetTextureOffset("_MainTex", new Vector2(0f, _fTempValue));
            m_MeshRenderAry[a].material.SetTextureOffset("_BumpMap", new Vector2(0f, _fTempValue));
        }
    }

    /// <summary>
    /// 骰子光環Effect開關
    /// </summary>
    /// <param name="_bEffectActive"></param>
    public void PushDiceEffect(bool _bEffectActive)
    {
        // A missing reference is logged rather than thrown, and the other effect is still toggled.
        if (m_DiceEffectSpot == null)
        {
            Debug.LogError(@"Please check m_DiceEffectSpot ref!!!!!!!");
        }
        else
        {
            m_DiceEffectSpot.SetActive(_bEffectActive);
        }

        if (m_DiceEffectGodRay == null)
        {
            Debug.LogError(@"Please check m_DiceEffectGodRay ref!!!!!!!!!");
        }
        else
        {
            m_DiceEffectGodRay.SetActive(_bEffectActive);
        }
    }

    /// <summary>
    /// Roll骰子Effect開關
    /// </summary>
    /// <param name="_bEffectActive"></param>
    public void RoteDiceEffect(bool _bEffectActive)
    {
        // Toggles only the god ray and leaves the spot effect as it is.
        if (m_DiceEffectGodRay == null)
        {
            Debug.LogError(@"Please check m_DiceEffectGodRay ref!!!!!!!!!");
        }
        else
        {
            m_DiceEffectGodRay.SetActive(_bEffectActive);
        }
    }

    /// <summary>
    /// 判斷玩家是否抽到豹子
    /// </summary>
    /// <param name="_iDiceAry"></param>
    /// <returns></returns>
    public bool IsReadyHand(int[] _iDiceAry)
    {
        // Returns on the first equal pair, so any pair counts, not only a full triple; it also
        // stores the paired value, or 0 when there is no pair, as a side effect.
        m_iReadyHandNumber = 0;
        // Example: {5, 2, 5} matches at indices 0 and 2, stores 5 and returns true.
        for (int a = 0; a < _iDiceAry.Length; a++)
        {
            for (int b = a + 1; b < _iDiceAry.Length; b++)
            {
                if (_iDiceAry[a] == _iDiceAry[b])
                {
                    m_iReadyHandNumber = _iDiceAry[a];
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 取得不是豹子的骰子索引(用於重組豹子陣列)
    /// </summary>
    /// <param name="_iDiceAry"></param>
    /// <returns></returns>
    public int ReadyHandDiceIndex(int[] _iDiceAry)
    {
        // Returns the one-based position of the first die that differs from the pair, or 0 when no
        // pair is stored or every die matches it; pair 4 with {4, 2, 4} returns 2.
        if (m_iReadyHandNumber == 0)
        {
            return 0;
        }

        for (int a = 0; a < _iDiceAry.Length; a++)
        {
            if (_iDiceAry[a] != m_iReadyHandNumber)
            {
                return a + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// 判斷是否通殺
    /// </summary>
    /// <param name="_iDiceAry"></param>
    /// <returns></returns>
    public bool Isleopard(int[] _iDiceAry)
    {
        // Uses the stored pair value, so the result only means something after IsReadyHand; an
        // empty array returns true.
        for (int a = 0; a < _iDiceAry.Length; a++)
        {
            if (_iDiceAry[a] != m_iReadyHandNumber)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 重新排序骰子陣列(將是豹子的骰子排序至前面兩格)
    /// </summary>
    /// <param name="_iDiceAry"></param>
    /// <returns></returns>
    public int[] SequenceiDiceArray(int[] _iDiceAry)
    {
        // Example: pair 2 with {5, 2, 2} gives {2, 2, 5}, while a triple {3, 3, 3} leaves the odd
        // value at 0 and gives {3, 3, 3}. The 0 test relies on faces being 1 to 6. The input needs
        // at least three entries, and slots past the third stay 0.
        int _iStopDiceNum = 0;
        int[] _iDiceAryTemp = new int[_iDiceAry.Length];

        for (int a = 0; a < _iDiceAry.Length; a++)
        {
            if (_iDiceAry[a] != m_iReadyHandNumber)
            {
                _iStopDiceNum = _iDiceAry[a];
                break;
            }
        }
        _iDiceAryTemp[0] = _iDiceAryTemp[1] = m_iReadyHandNumber;
        if (_iStopDiceNum != 0)
        {
            _iDiceAryTemp[2] = _iStopDiceNum;
        }
        else
        {
            _iDiceAryTemp[2] = m_iReadyHandNumber;
        }

        return _iDiceAryTemp;
    }

    /// <summary>
    /// 跳過結果
    /// </summary>
    public void SkipResult(int[] _iDiceNumber)
    {
        // Stops the shuffle, the per-die stop timers and the pair sequence together, leaving
        // m_iDiceStopQuantity and the stop flags as they were. The final faces are then set
        // directly, which plays the stop sound and effect for each die.
        StopAllCoroutines();

        SetDiceAndGODAnimatorTrigger(DICE_ANIMATIONE_STATE.SKIP, GOD_ANIMATION_STATE.Happy);
        PushDiceEffect(false);
        RoteDiceEffect(false);
        m_AudioCtrlManager.PauseSound(11);
        m_AudioCtrlManager.PauseSound(8);

        for (int a = 0; a < m_DiceUISpriteAry.Length; a++)
        {
            SetDiceTexture(a, _iDiceNumber[a]);
        }
    }
}
