/*
 * Provides the PK-mode skill declaration board and the manager that spawns and retires it. The
 * manager picks a left gold or right blue anchor from the seat and spawns a board there; for the
 * main player this happens only after a one-second skill effect. It then subscribes its own
 * HideSpecialDeclare to the board's hide event, calls Show and records the board in a list. The
 * board sets its skill icon in Init and animates its money text as values arrive. It closes
 * through Hide, then onPKEnd, then HideFinished, which pays the final coin once and raises the
 * hide event. The manager's handler unsubscribes, delists and despawns the board, and the board's
 * Reset then clears it for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using System;

namespace JallaNia
{
    public class FishPK_PlayerDeclaredBoard : PlayerDeclaredBoard
    {
        [Header("PK")]
        [SerializeField] private Image m_sPKSkillType;
        /// <summary>
        /// Indexed 0 to 4 by Init, so it needs five sprites once Wind boards can appear.
        /// </summary>
        [SerializeField] private Sprite[] m_sPKSkillTypeImgs;
        [SerializeField] private LayoutElement m_lLayoutElemet;

        /// <summary>
        /// Read-only view of the base seat field written by Show.
        /// </summary>
        public int SeatID
        {
            get { return m_SeatID; }
        }

        public override void Show(int SeatID, int LangID, string AudioName, float NarrowDelayTime, int SkillType, bool IsFeatureKill = false, bool IsReward = false)
        {
            #region LEEEDDGGGEEEE
            m_MoneyText.text = string.Empty;
            // Stores seat, language and skill type and blanks the money text before Init reads the
            // skill type.
            m_LangID = LangID;
            m_SeatID = SeatID;
            m_SkillTypeID = SkillType;

            Init();
            #endregion
        }

        protected override void Init()
        {
            #region LEEEDDGGGEEEE
            // Fresh lists for each show; Reset later only clears them.
            this.m_UpdateDataList = new List<DeclaredBoardUpdateData>();
            this.m_DieFishIdList = new List<int>();
            int Num = 0;
            // Maps skill type to a sprite slot: Bomb and any unlisted value use 0, Drill 1,
            // Electric 2, Flash 3, Wind 4.
            switch ((ESkillType)m_SkillTypeID)
            {
                case ESkillType.Bomb:
                default:
                    Num = 0;
                    break;
                case ESkillType.Drill:
                    Num = 1;
                    break;
                case ESkillType.Electric:
                    Num = 2;
                    break;
                case ESkillType.Flash:
                    Num = 3;
                    break;
                case ESkillType.Wind:
                    Num = 4;
                    break;
            }
            m_sPKSkillType.sprite = m_sPKSkillTypeImgs[Num];
            // Resizes the image to the chosen sprite's own pixel size.
            m_sPKSkillType.SetNativeSize();

            #endregion
        }

        public override void onScrollCompleted()
        {
            #region LEEEDDGGGEEEE
            // The text is updated on every call, even when the bounce below is skipped.
            m_MoneyText.text = m_CurrentCoin.ToString("N0");
            // Text longer than 11 characters rests at scale 0.3, otherwise 0.4: 100,000,000 has 11
            // characters and gets 0.4, while 1,000,000,000 has 13 and gets 0.3.
            float LocalScale = (m_MoneyText.text.Length > 11) ? 0.3f : 0.4f;
            // A non-null m_JumpMoney marks a bounce in progress and is cleared only when the
            // shrink-back finishes, so overlapping calls never stack bounces.
            if (m_JumpMoney != null)
                return;
            // Pops to rest scale plus 0.1 in 0.01 s, then eases back linearly over 0.25 s.
            m_JumpMoney = m_MoneyText.transform.DOScale(LocalScale + 0.1f, 0.01f).OnComplete(
                ()=> {
                    m_MoneyText.transform.DOScale(LocalScale, 0.25f).SetEase(Ease.Linear).OnComplete(()=> {
                        m_JumpMoney = null;
                    });
                });

            #endregion
        }

        public override void JumpMoney(double Money, bool IsOther, bool IsFeature = true)
        {
            #region LEEEDDGGGEEEE

            // Only feature payouts spawn the floating amount, started at m_AddMoneyPos.
            if (!IsFeature)
                return;

            SourceManager.Instance.SpawnEffect("AddMoneyText", Vector3.zero, transform.rotation, delegate (GameObject moneyTextObj)
            {
                moneyTextObj.GetComponent<AddMoneyText>().init(Money, m_AddMoneyPos.position, false, IsOther, IsFeature, false);
            }, m_AddMoneyPos);

            #endregion
        }

        public override void Hide(bool IsAnimation = true)
        {
            #region LEEEDDGGGEEEE
            // While the scroll tween reference is set Hide does nothing; Kill clears it first, so
            // its Hide always proceeds.
            if (m_ScrollingTween != null)
                return;

            // Marks the board as closing; onPKEnd acts only once this is set.
            m_IsFinal = true;

            if (!IsAnimation)
            {
                HideFinished();
            }
            else
            {
                // With animation the board only sets the animator's IsEnd flag; finishing is left
                // to onPKEnd.
                this.m_Animator.SetBool("IsEnd", true);
            }
            #endregion
        }

        public void onPKEnd()
        {
            if (!m_IsFinal)
                return;

            // Squashes the board vertically over 0.1 s before HideFinished; Reset restores the
            // scale to one.
            transform.DOScaleY(0.0f, 0.1f)
                .OnComplete(() => { HideFinished(); });
        }

        protected override void HideFinished()
        {
            #region LEEEDDGGGEEEE
            // The final coin is credited at most once per show: the flag is set even when the
            // amount is zero or less, and Reset clears it.
            if (!m_IsGivePlayerCoin && PlayerUIManager.Instance != null)
            {
                if (m_FinalCoin > 0)
                {
                    PlayerUIManager.Instance.DoDelayHUDCoin(m_FinalCoin, m_SeatID, 0.5f);
                    // In the PK level the PK coin display receives the same amount and delay.
                    if (GameLogic_Lobby.Instance.gameLevel == GameLogic_Lobby.GameLevel.pk)
                    {
                        PlayerUIManager.Instance.UpdataPKCoin(m_FinalCoin, m_SeatID, 0.5f);
                    }
                }
                m_IsGivePlayerCoin = true;
            }

            if (m_HideTween != null && DG.Tweening.DOTween.IsTweening(m_HideTween))
                DG.Tweening.DOTween.Kill(m_HideTween);

            // A subscriber, such as the manager's HideSpecialDeclare, takes over disposal; without
            // one the board only deactivates itself. Reset runs in both cases.
            if (Event_HideFinished != null)
                Event_HideFinished(this);
            else
                gameObject.SetActive(false);
            Reset();
            #endregion
        }

        public override void UpdateMoney(double Money)
        {
            #region LEEEDDGGGEEEE
            m_MoneyText.text = Money.ToString("N0");
            // Uses the same 11-character scale rule as onScrollCompleted, applied at once without
            // a bounce; storing m_CurrentCoin lets the next scroll completion show this value.
            Vector3 VEC3 = (m_MoneyText.text.Length > 11) ? new Vector3(0.3f, 0.3f) : new Vector3(0.4f, 0.4f);
            m_MoneyText.transform.localScale = VEC3;
            m_CurrentCoin = Money;
            #endregion
        }

        protected override void SetShowMoneyAndScrolling()
        {
            #region LEEEDDGGGEEEE
            // Starts the base class money display from the current coin.
            SetMoneyText(m_CurrentCoin, 0, false, 3f, true);
            #endregion
        }

        public override void Reset()
        {
            #region LEEEDDGGGEEEE
            // Toggling on then off leaves the object inactive whatever state it started in.
            gameObject.SetActive(true);
            gameObject.SetActive(false);

            // Clears each per-show flag and amount so a pooled board starts fresh on its next
            // Show.
            IsMainPlayer = false;
            IsHaveScore = false;
            m_Scrolling = false;
            m_IsGivePlayerCoin = false;
            m_IsFinal = false;
            m_CurrentCoin = 0;
            m_TargetCoin = 0;
            m_FinalCoin = 0;
            m_UpdateDataList.Clear();
            m_DieFishIdList.Clear();
            isIntial = false;
            transform.localScale = Vector3.one;

            m_lLayoutElemet.preferredHeight = 50.0f;

            #endregion
        }

        public Vector3 GetTitleImagePosition()
        {
            // Falls back to the board's own position when no title image is assigned.
            if (m_sPKSkillType != null)
                return m_sPKSkillType.transform.position;
            else
                return transform.position;
        }

        /// <summary> 刪除特殊技能面板 </summary>
        public void Kill()
        {
            // Stops the scroll tween and nulls it so Hide's guard passes, then hides without
            // animation, which reaches HideFinished immediately.
            DOTween.Kill(m_ScrollingTween);
            m_ScrollingTween = null;
            Hide(false);
        }
    }

    public class FishPK_ShowAwardsManager : ShowAwardsManager
    {
        /// <summary>
        /// Parents for spawned boards, chosen per seat in ShowSpecialDeclare.
        /// </summary>
        public Transform m_TSpecialLeft;
        public Transform m_TSpecialRight;

        /// <summary> 新手教學Name </summary>
        string DoTweenPKDeclare = "DoTweenPKDeclare";

        /// <summary> 技能面板; </summary>
        public override void ShowSpecialDeclare(EventArgs e, Action<PlayerDeclaredBoard> Responder)
        {
            SpecialDeclareEventArgs _Args = e as SpecialDeclareEventArgs;
            Transform _target = m_TSpecialLeft;
            string _SpecialObjName = "PK_SpecialDeclare_Glod";
            // Seat 1 switches to the blue prefab and the right anchor; every other seat keeps gold
            // and left.
            if (_Args.Seat == 1)
            {
                _SpecialObjName = "PK_SpecialDeclare_Blue";
                _target = m_TSpecialRight;
            }

            if (_Args.IsMainPlayer)
            {
                // For the main player, a skill effect named by prefixing PK to the effect type
                // shows for 1 s, shrinks over 0.2 s and is despawned; only then is the board
                // spawned, so it appears about 1.2 s later than for an opponent.
                SourceManager.Instance.SpawnPKObj("PK" + _Args.EffectType, new Vector3(0f, 0f), Quaternion.identity, (effectObj) =>
                {
                    effectObj.transform.localScale = Vector3.one;
                    // This delay ignores Unity's time scale.
                    DOVirtual.DelayedCall(1f, () =>
                    {
                        effectObj.transform.DOScale(0, 0.2f).OnComplete(() =>
                        {
                            SourceManager.Instance.PKDespawn(effectObj, false);
                            SourceManager.Instance.SpawnPKObj(_SpecialObjName, new Vector3(0f, 0f), Quaternion.identity, (pkobj) => {
                                int ChildCount = pkobj.transform.childCount;
                                pkobj.transform.SetSiblingIndex(ChildCount - 1);
                                FishPK_PlayerDeclaredBoard Board = pkobj.GetComponent<FishPK_PlayerDeclaredBoard>();
                                Board.IsMainPlayer = _Args.IsMainPlayer;
                                // Subscribing before Show routes any later hide of this board back
                                // to HideSpecialDeclare; Responder receives the board after it is
                                // shown and listed.
                                Board.Event_HideFinished += HideSpecialDeclare;
                                Board.Show(_Args.Seat, _Args.LangID, _Args.AudioName, _Args.NarrowDelay, _Args.SkillType);
                                m_SpecialDeclareBoardList.Add(Board);
                                if (Responder != null)
                                {
                                    Responder(Board);
                                }
                            }, _target);
                        });
                    }, true);
                }, null);
            }
            else
            {
                SourceManager.Instance.SpawnPKObj(_SpecialObjName, new Vector3(0f, 0f), Quaternion.identity, (boardObj) =>
                {
                    FishPK_PlayerDeclaredBoard _FatDeclaredBoard = boardObj.GetComponent<FishPK_PlayerDeclaredBoard>();
                    int ChildCount = boardObj.transform.childCount;
                    boardObj.transform.SetSiblingIndex(ChildCount - 1);
                    _FatDeclaredBoard.IsMainPlayer = _Args.IsMainPlayer;
                    _FatDeclaredBoard.Event_HideFinished += HideSpecialDeclare;
                    _FatDeclaredBoard.Show(_Args.Seat, _Args.LangID, _Args.AudioName, _Args.NarrowDelay, _Args.SkillType);
                    m_SpecialDeclareBoardList.Add(_FatDeclaredBoard);

                    if (Responder != null)
                    {
                        Responder(_FatDeclaredBoard);
                    }
                }, _target);
            }
        }

        /// <summary>
        /// Left empty, so refreshing declaration boards has no effect in PK mode.
        /// </summary>
        public override void RefreshDeclareBoard(int upDateSeat, float offset = 0f)
        {

        }

        public override void HideSpecialDeclare(PlayerDeclaredBoard Board)
        {
            // Unsubscribing first keeps a pooled board from carrying this handler twice when
            // ShowSpecialDeclare subscribes again; the board's own Reset runs after this despawn.
            Board.Event_HideFinished -= HideSpecialDeclare;
            m_SpecialDeclareBoardList.Remove(Board);
            SourceManager.Instance.PKDespawn(Board.gameObject, false);
        }

    }
}
