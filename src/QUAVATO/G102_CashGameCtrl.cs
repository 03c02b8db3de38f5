/*
 * Runs the cash-drop bonus round. Each step asks the server through SendFeverCommand, and
 * GetRequest routes the reply by sg_state to an init handler or a process handler. The init reply
 * fills the pick and bonus boards and plays the opening board. That board's start and end
 * animation events swap the main-game layers for the bonus layer, start the bonus music and finish
 * the opening. DoProcess then spawns falling banknotes into a ten-slot array. PrepareBanknoteDate
 * records a banknote's slot and sends the next request, and the reply spends one pick and plays
 * the server's chosen award on that slot. After an END reply the award board shows the total, and
 * its events restore the main game and call FinishSpecialGame.
 */
using System;
using System.Collections;
using DG.Tweening;
using QUAVATO.SlotGameEx;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    public class G102_CashGameCtrl : SpecialGameBase
    {
        #region Enum

        /// <summary>
        /// Values match the server's banknote state code, which ExecutionBanknoteState casts
        /// directly: 0 adds picks, 1 doubles the win and 2 pays money. LOOP (-1) is only the
        /// initial value and animates no banknote.
        /// </summary>
        private enum CashAwardState
        {
            LOOP = -1,
            ADDPICK,
            DOUBLEWIN,
            GETMONEY,
        }

        #endregion

        #region Field

        [Header("Properties")]
        // pick 數字版tips 高度
        public int m_TipsHight = 500;
        [SerializeField]
        private float m_OpenShowTime = 3;
        /// <summary>
        /// Length of each cross-fade in TransBG, in either direction.
        /// </summary>
        [SerializeField]
        private float m_TansBGTime = 0.5f;
        /// <summary>
        /// Delay used by Recovery, the opening board's start event and both award-board events
        /// before their changes are applied.
        /// </summary>
        [SerializeField]
        private float m_BoardFadeOutTime = 1;
        /// <summary>
        /// Delay in Recovery before FinishRecovery; the default 4 outlasts the m_BoardFadeOutTime
        /// layer swap plus the fade.
        /// </summary>
        [SerializeField]
        private float m_SwitchSGTime = 4;
        /// <summary>
        /// Delay from the opening board's end event to FinishEnterGameOpening.
        /// </summary>
        [SerializeField]
        private float m_EnterGameOpeningFinished = 1;
        // 鈔票出生時間
        [SerializeField]
        private float m_BirthplaceTime = 1f;
        // 鈔票掉落速度
        [SerializeField]
        private float m_BanknoteDropSpeed = 5f;
        // 開啟獎勵板時間
        [SerializeField]
        private float m_OpenAwardBoardTime = 1;

        [Header("Controller")]
        [SerializeField]
        private UGUI_RotaryWheelController m_RotaryWheelController;
        [SerializeField]
        private AwardControllerEx m_AwardControllerEx;

        [Header("Show Objects")]
        [SerializeField]
        private GameObject m_SpecialCanvas;
        /// <summary>
        /// Opening board; its G102_AnimeEvent component raises the start and end events handled by
        /// OnOpenAnimaBoardStrat and OnOpenAnimaBoardEnd.
        /// </summary>
        [SerializeField]
        private Animator m_BeginAnimaBoard;
        /// <summary>
        /// Award board opened after the END reply; its start and end events drive the return to the
        /// main game.
        /// </summary>
        [SerializeField]
        private G102_AnimeEvent m_ShowAwardAnimaBoard;
        [SerializeField]
        private Text m_PickBoard;
        [SerializeField]
        private Text m_BonusPointBoard;
        /// <summary>
        /// Shows the remaining picks; ExecutionBanknoteState and AddPickValue rewrite it as the
        /// count changes.
        /// </summary>
        [SerializeField]
        private Text m_SpinValue;
        [SerializeField]
        private Text m_CashBonusValue;
        [SerializeField]
        private Text m_WinNumber;
        /// <summary>
        /// Made interactable only in the opening board's start handler.
        /// </summary>
        [SerializeField]
        private Button m_StartButton;
        [SerializeField]
        private GameObject m_CashGameInterface;
        /// <summary>
        /// Placed over the main game's spin button position when the bonus layer appears.
        /// </summary>
        [SerializeField]
        private GameObject m_PickButton;
        [SerializeField]
        private Transform m_CashBonusTips;
        /// <summary>
        /// Rises 80 units above the coin-number position when the round opens and drops back on the
        /// first pick.
        /// </summary>
        [SerializeField]
        private Transform m_CashDownTips;
        [SerializeField]
        private Transform m_BanknotePrefab;
        [SerializeField]
        private Transform m_BanknoteAnimaRoot;

        [SerializeField]
        private CanvasGroup m_JackpotAreaGroup;
        [SerializeField]
        private CanvasGroup m_CollectAreaGroup;
        [SerializeField]
        private CanvasGroup m_BonusRouletteGroup;
        [SerializeField]
        private CanvasGroup m_CGGroup;
        /// <summary>
        /// Main-game groups faded and toggled together with the jackpot, collect and roulette
        /// groups in TransBG.
        /// </summary>
        [SerializeField]
        private CanvasGroup[] m_MGGroup;
        /// <summary>
        /// Spawn points; each banknote starts at one chosen at random.
        /// </summary>
        [SerializeField]
        private Transform[] m_Birthplace;

        /// <summary>
        /// pick值
        /// </summary>
        private int m_iPickValue;
        /// <summary>
        /// 當前pick值
        /// </summary>
        private int m_iCurrentPickValue;
        /// <summary>
        /// 鈔票獎勵狀態
        /// </summary>
        private int m_iBanknoteState;
        /// <summary>
        /// 鈔票數值
        /// </summary>
        private double m_dBanknoteValue;
        /// <summary>
        /// 下注規則得獎的總和
        /// </summary>
        private double m_dCashBonusValue;
        /// <summary>
        /// 已生成的鈔票數量
        /// </summary>
        private int m_iBanknoteNumber;
        /// <summary>
        /// 當前出場鈔票
        /// </summary>
        private int m_iCurrnetBanknoteObj;
        /// <summary>
        /// 準備要退場的鈔票數量
        /// </summary>
        private int m_iDisappearBanknoteNumber;
        /// <summary>
        /// 這次的獎勵
        /// </summary>
        private double m_dThisWinValue;
        /// <summary>
        /// 總獎勵
        /// </summary>
        private double m_dTotalWinValue;
        /// <summary>
        /// 是否開啟了下方的提示
        /// </summary>
        private bool m_bDownTipsOpen;
        /// <summary>
        /// 特殊遊戲狀態
        /// </summary>
        private SlotGameEx.SpecialGameState m_SGStatus;
        /// <summary>
        /// 獎勵狀態
        /// </summary>
        private SlotGameEx.WinType m_WinType;
        /// <summary>
        /// SG BGM
        /// </summary>
        private AudioSource m_SG_BGM;
        /// <summary>
        /// 主遊戲結算用缓存data
        /// </summary>
        private SlotGameEx.SpinResultExArgs m_ResultArgs;

        private int m_SGID = -1;
        /// <summary>
        /// Last banknote state cast from a process reply; stays LOOP until the first one arrives.
        /// </summary>
        private CashAwardState m_CGState = CashAwardState.LOOP;
        private JSON m_MainGameWheelData = new JSON();
        /// <summary>
        /// Live banknotes indexed by each banknote's m_iCurrentBanknoteNumber. CreateBanknote wraps
        /// back to slot 0 after the tenth, replacing that slot's reference.
        /// </summary>
        private Transform[] m_BanknoteObj = new Transform[10];

        #endregion

        #region Unity Event Function

        /// <summary>
        /// Removes the board and bingo handlers, including the static AwardControllerEx event,
        /// which would otherwise keep calling into this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            AddOrDecEvent(false);
            StopCoroutine(BanknoteStartDrop());
        }

        #endregion

        #region Public Function

        /// <summary>
        /// Handlers are subscribed before the request goes out, because the INIT reply plays the
        /// opening board whose events they handle.
        /// </summary>
        public override void EnterSpecialGameOpening(JSON JsonData)
        {
            IsExecuting = true;

            AddOrDecEvent(true);

            SendFeverCommand(null);
        }

        /// <summary>
        /// Resumes a round in progress from saved data. Bonus comes from key 4 and picks from key 1
        /// of sg_map, as in a process reply. The bonus layer appears after m_BoardFadeOutTime
        /// without replaying the opening board, and FinishRecovery follows after m_SwitchSGTime.
        /// The down tips are not opened here.
        /// </summary>
        public override void Recovery(JSON _JsonData)
        {
            IsExecuting = true;

            JSON sgMapJson = _JsonData.ToJSON("sg_map");
            m_dCashBonusValue = sgMapJson.ToDouble("4");
            m_iCurrentPickValue = sgMapJson.ToInt16("1");
            m_CashBonusValue.text = m_dCashBonusValue.ToString("N0");     

            ParseSpinValue(sgMapJson);

            AddOrDecEvent(true);

            DOVirtual.DelayedCall(m_BoardFadeOutTime, () =>
            {
                TransBG(true);

                m_CashGameInterface.SetActive(true);
                Vector3 pos = SlotGameDataEx.s_BottomCoinNumberPosV3;
                m_CashBonusTips.transform.position = new Vector2(pos.x, pos.y + m_TipsHight);

                m_PickButton.SetActive(true);
                m_PickButton.transform.position = SlotGameDataEx.s_BottomSpinBtnPosV3;

            }, false);

            DOVirtual.DelayedCall(m_SwitchSGTime, () =>
            {
                FinishRecovery();
            }, false);
        }

        /// <summary>
        /// Starts the banknote spawner; it keeps running until a reply sets the state to END.
        /// </summary>
        public override void DoProcess()
        {
            StartCoroutine(BanknoteStartDrop());
        }

        public override void DoAfterShowAward() { }

        /// <summary>
        /// m_SGStatus is stored before dispatch. END replies share the PROCESS handler, and
        /// ExecutionBanknoteState checks this state to also open the award board. Other state
        /// values are ignored.
        /// </summary>
        public override void GetRequest(JSON _JsonData)
        {
            m_SGStatus = (SlotGameEx.SpecialGameState)_JsonData.ToInt("sg_state");

            switch (m_SGStatus)
            {
                case SlotGameEx.SpecialGameState.INIT:
                    ReceiveInitData(_JsonData);
                    break;
                case SlotGameEx.SpecialGameState.PROCESS:
                    ReceiveProcessData(_JsonData);
                    break;
                case SlotGameEx.SpecialGameState.END:
                    ReceiveProcessData(_JsonData);
                    break;
            }
        }

        /// <summary>
        /// Bonus is read from key 0 here but from key 4 in process and recovery data. Key 1 fills
        /// both the pick board and, through ParseSpinValue, the remaining-picks text.
        /// </summary>
        private void ReceiveInitData(JSON _JsonData)
        {
            JSON sgMapJson = _JsonData.ToJSON("sg_map");

            // 中了5條線之後的所有獎金
            m_dCashBonusValue = sgMapJson.ToDouble("0");

            // pick次數
            m_iCurrentPickValue = sgMapJson.ToInt16("1");
            m_PickBoard.text = sgMapJson.ToInt16("1").ToString("N0");

            m_BonusPointBoard.text = sgMapJson.ToDouble("0").ToString("N0");

            m_CashBonusValue.text = m_dCashBonusValue.ToString("N0");

            ParseSpinValue(sgMapJson);
            
            m_BeginAnimaBoard.gameObject.SetActive(true);
            m_BeginAnimaBoard.Play("In");
        }

        /// <summary>
        /// Stores every value from a pick reply before ExecutionBanknoteState uses them. Only
        /// banknote states 0, 1 and 2 play an award.
        /// </summary>
        private void ReceiveProcessData(JSON _JsonData)
        {
            JSON sgMapJson = _JsonData.ToJSON("sg_map");

            // 鈔票的狀態
            m_iBanknoteState = sgMapJson.ToInt("2");

            // 鈔票的數值
            m_dBanknoteValue = sgMapJson.ToDouble("3");

            // 中了5條線之後的所有獎金
            m_dCashBonusValue = sgMapJson.ToDouble("4");

            // 特獎的獎勵值
            m_dThisWinValue = _JsonData.ToDouble("this_win_amount");

            // 收到鈔票總值
            m_dTotalWinValue = _JsonData.ToDouble("total_win_amount");

            ExecutionBanknoteState();
        }

        private void ParseSpinValue(JSON sgMapJson)
        {
            m_SpinValue.text = sgMapJson.ToInt("1").ToString("N0");
        }

        public void SpinStartButton()
        {
            m_BeginAnimaBoard.Play("Out");
        }

        /// <summary>
        /// Spawns one banknote, then waits a random 1 to 1.5 s with the defaults (m_BirthplaceTime
        /// to m_BirthplaceTime + 0.5). The END check happens after each wait, so no banknote is
        /// spawned once END has arrived.
        /// </summary>
        private IEnumerator BanknoteStartDrop()
        {
            while (!(m_SGStatus == SlotGameEx.SpecialGameState.END))
            {
                CreateBanknote();
                yield return new WaitForSeconds(UnityEngine.Random.Range(m_BirthplaceTime, m_BirthplaceTime + 0.5f));
            }
        }

        /// <summary>
        /// Fills slots 0 to 9 in turn; once the counter reaches 10 it resets, so the eleventh
        /// banknote takes slot 0. Each banknote is told its slot so that RemoveTargetBanknote can
        /// find it.
        /// </summary>
        private void CreateBanknote()
        {
            if (m_iBanknoteNumber >= m_BanknoteObj.Length)
            {
                m_iBanknoteNumber = 0;
            }

            Vector3 appearPos = m_Birthplace[UnityEngine.Random.Range(0, m_Birthplace.Length)].transform.position;
            m_BanknoteObj[m_iBanknoteNumber] = Instantiate(m_BanknotePrefab, appearPos, Quaternion.identity, m_BanknoteAnimaRoot);
             m_BanknoteObj[m_iBanknoteNumber].GetComponent<G102_BanknoteCtrl>().m_iCurrentBanknoteNumber = m_iBanknoteNumber;
            m_BanknoteObj[m_iBanknoteNumber].GetComponent<G102_BanknoteCtrl>().PrepareMove(m_BanknoteDropSpeed);
            m_iBanknoteNumber++;
        }

        /// <summary>
        /// 註冊鈔票獎勵
        /// </summary>
        public void PrepareBanknoteDate(int _number)
        {
            // Records which slot the reply will animate; ExecutionBanknoteState and
            // RemoveTargetBanknote both read it.
            m_iDisappearBanknoteNumber = _number;
            // The reply returns through GetRequest as PROCESS or END.
            SendFeverCommand(null);
        }

        private void ExecutionBanknoteState()
        {
            // Spends one pick per reply; e.g. 3 left become 2. At 0 the special canvas is shown,
            // and AddPickValue hides it again if an add-pick award lifts the count.
            m_iCurrentPickValue--;

            m_SpinValue.text = m_iCurrentPickValue.ToString("N0");

            // Only the first pick after the opening board lowers the down tips back to the
            // coin-number line and hides them.
            if (m_bDownTipsOpen)
            {
                m_bDownTipsOpen = false;

                var cashBonusPos = SlotGameDataEx.s_BottomCoinNumberPosV3.y;
                m_CashDownTips.DOMoveY(cashBonusPos, 1).OnComplete(() =>
                {
                    m_CashDownTips.gameObject.SetActive(false);
                });
            }

            if (m_iCurrentPickValue == 0)
            {
                m_SpecialCanvas.SetActive(true);
            }

            // A state outside 0 to 2 falls to the default branch and animates nothing.
            m_CGState = (CashAwardState)m_iBanknoteState;

            switch (m_CGState)
            {
                case CashAwardState.ADDPICK:
                    // Expects the picked banknote to still occupy the slot set in
                    // PrepareBanknoteDate.
                    m_BanknoteObj[m_iDisappearBanknoteNumber].GetComponent<G102_BanknoteCtrl>().ShowAddPickAnima(m_dBanknoteValue);
                    break;
                case CashAwardState.DOUBLEWIN:
                    m_CashBonusValue.text = m_dCashBonusValue.ToString("N0");
                    m_BanknoteObj[m_iDisappearBanknoteNumber].GetComponent<G102_BanknoteCtrl>().ShowDoubleWinAnima();
                    break;
                case CashAwardState.GETMONEY:
                    m_CashBonusValue.text = m_dCashBonusValue.ToString("N0");
                    m_BanknoteObj[m_iDisappearBanknoteNumber].GetComponent<G102_BanknoteCtrl>().ShowGetJinEAnima(m_dBanknoteValue);
                    break;
                default:
                    break;
            }

            // On END the award board opens after m_OpenAwardBoardTime showing the total win. Its
            // animation events then finish the round.
            if (m_SGStatus == SlotGameEx.SpecialGameState.END)
            {
                DOVirtual.DelayedCall(m_OpenAwardBoardTime, () =>
                {
                    m_SpecialCanvas.SetActive(true);
                    m_WinNumber.text = m_dTotalWinValue.ToString("N0");
                    m_ShowAwardAnimaBoard.gameObject.SetActive(true);
                    SlotGDK.Instance.Event_ShowWinAnimCount(m_dTotalWinValue, 0.25f);
                    StopCoroutine(BanknoteStartDrop());
                }, false);
            }
        }

        /// <summary>
        /// 添加PICK值
        /// </summary>
        public void AddPickValue(int _addPickValue)
        {
            // Adds to picks already reduced by ExecutionBanknoteState; e.g. 0 left plus 2 gives 2
            // and hides the special canvas.
            m_iCurrentPickValue += _addPickValue;

            m_SpinValue.text = m_iCurrentPickValue.ToString("N0");

            if (m_iCurrentPickValue != 0) //表示已經加了PICK值退場
            {
                m_SpecialCanvas.SetActive(false);
            }
        }

        /// <summary>True from a banknote's click until its reward has been shown and it is removed.</summary>
        [System.NonSerialized] public bool m_bBanknoteExecuting;

        /// <summary>Shows the cash bonus once a double-win banknote has flown to it.</summary>
        public void UpdatePickBonusValue()
        {
            m_CashBonusValue.text = m_dCashBonusValue.ToString("N0");
        }

        /// <summary>Removes a banknote that fell out or finished its reward; a picked one frees the next pick.</summary>
        public void RemoveTargetBanknote(G102_BanknoteCtrl _banknote)
        {
            // After CreateBanknote wraps around, the slot may hold a newer banknote, so it is
            // cleared only if it still refers to this one.
            int _index = _banknote.m_iCurrentBanknoteNumber;
            if (m_BanknoteObj[_index] == _banknote.transform)
            {
                m_BanknoteObj[_index] = null;
            }
            // Matches by slot index rather than by object, so it is the slot recorded in
            // PrepareBanknoteDate that releases the flag.
            if (_index == m_iDisappearBanknoteNumber)
            {
                m_bBanknoteExecuting = false;
            }
            Destroy(_banknote.gameObject);
        }

        #endregion

        #region On Board Animator Control

        /// <summary>
        /// 預告動畫前置動作
        /// </summary>
        private void OnOpenAnimaBoardStrat()
        {
            // After m_BoardFadeOutTime, swaps to the bonus layer and places the pick button and
            // tips relative to the main game's spin button and coin-number positions. The down
            // tips rise 80 units over one second, and m_bDownTipsOpen lets the first pick lower
            // them.
            DOVirtual.DelayedCall(m_BoardFadeOutTime, () =>
            {
                TransBG(true);
                m_StartButton.interactable = true;
                m_CashGameInterface.SetActive(true);
                m_CashDownTips.gameObject.SetActive(true);
                m_PickButton.SetActive(true);
                
                // 底牌 以及 BET Toatl的位置
                m_PickButton.transform.position = SlotGameDataEx.s_BottomSpinBtnPosV3;
                Vector3 pos = SlotGameDataEx.s_BottomCoinNumberPosV3;
                m_CashBonusTips.transform.position = new Vector2(pos.x, pos.y + m_TipsHight);
                m_CashDownTips.transform.position = pos;
                m_CashDownTips.DOMoveY(pos.y + 80, 1);
                m_bDownTipsOpen = true;
                
            }, false);
        }

        /// <summary>
        /// 預告動畫最後動作
        /// </summary>
        private void OnOpenAnimaBoardEnd()
        {
            // Starts the music, or fades it back in if a source is still held. It then hides the
            // opening board and reports the opening finished after m_EnterGameOpeningFinished.
            PlayOrFadeInSpecialGameBGM();

            m_SpecialCanvas.SetActive(false);
            m_BeginAnimaBoard.gameObject.SetActive(false);
            DOVirtual.DelayedCall(m_EnterGameOpeningFinished, FinishEnterGameOpening, false);
        }

        /// <summary>
        /// When true, the special-game layer fades in while the main-game groups fade out and are
        /// then deactivated. When false, the groups are reactivated first so their fade-in can be
        /// seen. The bonus roulette group is reactivated on the way back as well.
        /// </summary>
        private void TransBG(bool _bToCG)
        {
            if (_bToCG)
            {
                // Each tween step gives the bonus layer the value and every main-game group its
                // complement; e.g. 0.25 gives 0.25 and 0.75.
                DOVirtual.Float(0f, 1f, m_TansBGTime, (float value) =>
                {
                    m_CGGroup.alpha = value;
                    m_JackpotAreaGroup.alpha = 1 - value;
                    m_CollectAreaGroup.alpha = 1 - value;
                    m_BonusRouletteGroup.alpha = 1 - value;
                    for (int i = 0; i < m_MGGroup.Length; i++)
                    {
                        m_MGGroup[i].alpha = 1 - value;
                    }
                }).OnComplete(() =>
                {
                    // Deactivating only after the fade completes keeps the fade-out visible.
                    m_JackpotAreaGroup.gameObject.SetActive(false);
                    m_CollectAreaGroup.gameObject.SetActive(false);
                    m_BonusRouletteGroup.gameObject.SetActive(false);
                    for (int i = 0; i < m_MGGroup.Length; i++)
                    {
                        m_MGGroup[i].gameObject.SetActive(false);
                    }
                });
            }
            else
            {
                m_JackpotAreaGroup.gameObject.SetActive(true);
                m_CollectAreaGroup.gameObject.SetActive(true);
                m_BonusRouletteGroup.gameObject.SetActive(true);
                for (int i = 0; i < m_MGGroup.Length; i++)
                {
                    m_MGGroup[i].gameObject.SetActive(true);
                }

                // Runs from 1 to 0, so the bonus layer fades out as the main groups fade in; the
                // bonus layer itself stays active.
                DOVirtual.Float(1f, 0f, m_TansBGTime, (float value) =>
                {
                    m_CGGroup.alpha = value;
                    m_JackpotAreaGroup.alpha = 1 - value;
                    m_CollectAreaGroup.alpha = 1 - value;
                    m_BonusRouletteGroup.alpha = 1 - value;
                    for (int i = 0; i < m_MGGroup.Length; i++)
                    {
                        m_MGGroup[i].alpha = 1 - value;
                    }
                });
            }
        }

        /// <summary>
        /// 關閉動畫前置動作
        /// </summary>
        private void ShowAwardAnimeBoardStart()
        {
            // Cuts the music at once rather than fading it. After m_BoardFadeOutTime it rebuilds
            // the coin groove and fades back to the main game.
            StopSpecialGameBGM();

            DOVirtual.DelayedCall(m_BoardFadeOutTime, () =>
            {
                G102_GameManager.Instance.CoinSystemCtrl.CoinGrooveRemake(true);
                TransBG(false);
                m_CashGameInterface.SetActive(false);
            }, false);
        }

        /// <summary>
        /// 關閉動畫最後動作
        /// </summary>
        private void ShowAwardAnimeBoardEnd()
        {
            m_ShowAwardAnimaBoard.gameObject.SetActive(false);
            m_PickButton.SetActive(false);

            // A later round has to subscribe again, which EnterSpecialGameOpening and Recovery do.
            AddOrDecEvent(false);

            // Resets the spawn counter so the next round fills slots from 0.
            m_iBanknoteNumber = 0;

            // FinishSpecialGame runs after one more m_BoardFadeOutTime delay.
            DOVirtual.DelayedCall(m_BoardFadeOutTime, FinishSpecialGame, false);
        }
        #endregion

        #region Private Function

        /// <summary>
        /// Each true call needs a matching false call, since a second true adds every handler again
        /// and it would then fire twice.
        /// </summary>
        private void AddOrDecEvent(bool _bAdded)
        {
            if (_bAdded)
            {
                m_BeginAnimaBoard.GetComponent<G102_AnimeEvent>().Event_AnimaStart += OnOpenAnimaBoardStrat;
                m_BeginAnimaBoard.GetComponent<G102_AnimeEvent>().Event_AnimaEnd += OnOpenAnimaBoardEnd;
                m_ShowAwardAnimaBoard.Event_AnimaStart += ShowAwardAnimeBoardStart;
                m_ShowAwardAnimaBoard.Event_AnimaEnd += ShowAwardAnimeBoardEnd;

                // The bingo event is static, so it must be removed (as OnDestroy and
                // ShowAwardAnimeBoardEnd do) to stop it calling this instance.
                AwardControllerEx.s_StartShowBingoEvent += FadeOutBGM;
            }
            else
            {
                m_BeginAnimaBoard.GetComponent<G102_AnimeEvent>().Event_AnimaStart -= OnOpenAnimaBoardStrat;
                m_BeginAnimaBoard.GetComponent<G102_AnimeEvent>().Event_AnimaEnd -= OnOpenAnimaBoardEnd;
                m_ShowAwardAnimaBoard.Event_AnimaStart -= ShowAwardAnimeBoardStart;
                m_ShowAwardAnimaBoard.Event_AnimaEnd -= ShowAwardAnimeBoardEnd;

                AwardControllerEx.s_StartShowBingoEvent -= FadeOutBGM;
            }
        }    

        /// <summary>
        /// 撥放或淡入Special game BGM
        /// </summary>
        private void PlayOrFadeInSpecialGameBGM()
        {
            // A held source means the music was only faded out by the bingo event, so it is faded
            // back in instead of starting a second loop.
            if (m_SG_BGM == null)
                m_SG_BGM = SlotAudioManager.Instance.PlayLoop("sg_music");
            else
                FadeInBGM();
        }

        /// <summary>
        /// 立即結束 Special game BGM
        /// </summary>
        private void StopSpecialGameBGM()
        {
            // Clearing the reference makes the next PlayOrFadeInSpecialGameBGM start a new loop.
            if (m_SG_BGM != null)
            {
                SlotAudioManager.Instance.Stop(m_SG_BGM);
                m_SG_BGM = null;
            }
        }

        /// <summary>
        /// 淡出 Special game BGM
        /// </summary>
        private void FadeOutBGM()
        {
            // Fades from the current volume to 0 over 0.5 s but keeps the source, so FadeInBGM can
            // restore it.
            if (m_SG_BGM != null)
                SlotAudioManager.Instance.VolumeMoveTowards(m_SG_BGM, m_SG_BGM.volume, 0f, 0.5f, null);
        }

        /// <summary>
        /// 淡入 Special game BGM
        /// </summary>
        private void FadeInBGM()
        {
            if (m_SG_BGM != null)
                SlotAudioManager.Instance.VolumeMoveTowards(m_SG_BGM, m_SG_BGM.volume, 1f, 0.5f, null);
        }
        #endregion
    }
}
