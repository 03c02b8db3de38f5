/*
 * Plays configured sound and sprite-animation effects on slot wheel symbols when a wheel stops,
 * when a bingo is shown, and when an SG bingo is shown. Each visible symbol's SymbolID is looked
 * up in SymbolShowList to find its settings. The Check methods walk each wheel's visible rows,
 * decide per position whether to show an effect, and hand off to the PlayTarget methods, which
 * play audio through SlotAudioManager and animation through PlaySymbolAnimation or
 * RePlaySymbolAnimation. Animated objects, either the originals or copies spawned from the
 * SpawnPool into a higher panel, are kept in m_PlaySymbolList so later bingo calls can replay them
 * in place and Reset can restore and despawn them. Init must run before any playback, and Reset
 * clears per-round state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// Symbol特效
    /// </summary>
    public class SymbolShowControllerEx : MonoBehaviour
    {
        /// <summary>
        /// When set, this decides whether the stop effect shows at a position and takes priority
        /// over m_Rule. It receives the wheel, the symbol and the sorted index, including the rows
        /// above the visible area.
        /// </summary>
        public Func<WheelEx, SymbolEx, int, bool> Event_SpecialRuleWhenStop;  //客製化停輪特效觸發規則，需要程式端客製
        /// <summary>
        /// Raised when a stop animation finishes, after the animation has been reset. It receives
        /// the original symbol, not a high-panel copy.
        /// </summary>
        public Action<SymbolEx, UIMultiAtlasAnimation> Event_SymbolShowFinishedWhenStop;
        /// <summary>
        /// Raised when a normal bingo animation finishes. It receives the symbol passed to
        /// PlayTargetSymbolShowWhenBingo.
        /// </summary>
        public Action<SymbolEx, UIMultiAtlasAnimation> Event_SymbolShowFinishedWhenBingo;
        /// <summary>
        /// Raised when an SG bingo loop ends because m_IsDontScatterBingoPlay became true. It
        /// receives the SymbolEx on the animated object, which can be null.
        /// </summary>
        public Action<SymbolEx, UIMultiAtlasAnimation> Event_SymbolShowFinishedWhenEnterSG;

        [Serializable]
        public class ShowerReorderableListTable : ReorderableList<SymbolShowItem> { }

        [Serializable]
        public class SymbolShowAnimationArgs
        {
            /// <summary>
            /// Maps onto the animation flags. Loop sets IsLoop, while OnlyOnce and
            /// OnlyOnceAndStopAtLastest set IsCantPlayAgain. OnlyOnceAndStopAtLastest also keeps
            /// the last frame, because OnAnimationFinished skips the sprite restore for it.
            /// </summary>
            public enum AnimationMode
            {
                NoLoop = 1,
                Loop = 2,
                OnlyOnce = 3,          //Symbol特效只會播放一次，再次呼叫將不播放
                OnlyOnceAndStopAtLastest = 4 //Symbol特效只會播放一次，不會復原
            }

            /// <summary>
            /// An empty key means PlaySymbolAnimation returns null without animating. It also means
            /// bingo effects are skipped for this item entirely.
            /// </summary>
            [Tooltip("If this symbol have effect, key value doesn't be NULL!")]
            public string AnimationKey = string.Empty;
            public string AudioKey;
            /// <summary>
            /// Any mode other than Loop plays without looping, so NoLoop only clears both flags.
            /// </summary>
            public AnimationMode AnimationPlayMode = AnimationMode.NoLoop;
            /// <summary>
            /// The value -1 keeps the animation's own frame rate, because ChangeFramePerSecond is
            /// called only for other values.
            /// </summary>
            public int AnimationFramePerSecond = 30;
            public bool IsNeedShowInHighPanel;
            /// <summary>
            /// Set to true by PlayTargetSymbolShowWhenSGBingo so the SG sound plays once. The
            /// object is shared by every position showing this symbol, so the flag silences them
            /// all until Reset clears it.
            /// </summary>
            [HideInInspector]
            public bool DontPlaySound;
            [HideInInspector]
            public bool DontPlayAnimation;
        }

        /// <summary>
        /// One configuration entry per SymbolID. Lookups use List.Find, so if two entries have the
        /// same ID only the first one is used.
        /// </summary>
        [Serializable]
        public class SymbolShowItem
        {
            public int SymbolID;
            /// <summary>
            /// Spawned and faded out by CheckAndShowSymbolShinyWhenStop. When it is null, that
            /// symbol gets no shiny effect.
            /// </summary>
            public GameObject ShinyPrefabs;      //停輪發亮閃光
            public SymbolShowAnimationArgs StopAnimationArgs;
            public SymbolShowAnimationArgs BingoAnimationArgs;
        }

        [Header("Symbol Special Effect List")]
        public ShowerReorderableListTable SymbolShowList = new ShowerReorderableListTable();

        [SerializeField]
        protected SymbolShowRule m_Rule;    //若Event_SpecialRuleWhenStop為NULL時使用的停輪特效觸發規則

        [SerializeField]
        protected GameObject m_SpecialShowPanel; //用來存放SymbolEffect的容器，當未指定時，使用自身的Panel

        [SerializeField]
        protected GameObject m_SymbolTempPrefabs; //組Symbol發亮閃爍的暫時Symbol容器，當未指定時，使用PlayAnimSymbol Prefabs

        protected UIMultiAtlasAniManager m_AniManager;
        protected SpawnPool m_SpawnPool;
        /// <summary>
        /// Holds every object that PlaySymbolAnimation has started: the high-panel copy when one
        /// was made, otherwise the original. Entries are added on every call and are not
        /// deduplicated, until Reset clears the list.
        /// </summary>
        protected List<SymbolEx> m_PlaySymbolList = new List<SymbolEx>();
        /// <summary>
        /// One cached WaitForFixedUpdate instance, reused on every yield in
        /// DoUpdateNewChildPosition, so the position follow advances once per fixed physics step.
        /// </summary>
        protected WaitForFixedUpdate m_WaitForEndOfFrame = new WaitForFixedUpdate();
        protected int m_SymbolShowCount;

        /// <summary>
        /// When true, SG bingo loops stop at their next finish or delayed replay. It starts true
        /// after Reset or StopAllAnimation, and only PlayTargetSymbolShowWhenSGBingo sets it to
        /// false.
        /// </summary>
        protected bool m_IsDontScatterBingoPlay;
        /// <summary>
        /// Becomes true after the first CheckAndShowSymbolEffectWhenBingo pass. From then on, a
        /// symbol whose loop is already playing is not restarted.
        /// </summary>
        protected bool m_IsPlayedBingoFirstly;

        protected const string c_ShinyAlphaKey = "ShinyAlphaKey";
        /// <summary>
        /// Combined with an animated transform's instance ID to give each SG replay tween its own
        /// DOTween id.
        /// </summary>
        protected const string c_SGBingoKey = "SGBingoKey_";

        private void OnDestroy()
        {
            // Exit also runs here, so tweens, coroutines and pooled objects are released when this
            // component is destroyed.
            Exit();
        }

        /// <summary>
        /// Must run before any effect method. PlaySymbolAnimation, RePlaySymbolAnimation and
        /// CreateUpSymbolInPool all use m_AniManager, m_SpawnPool and m_SpecialShowPanel, which are
        /// resolved here.
        /// </summary>
        public virtual void Init()
        {
            m_AniManager = GetComponentInChildren<UIMultiAtlasAniManager>();
            if (m_AniManager == null)
            {
                Debug.LogWarning("[SymbolShowControllerEx][Init] Have No UIMultiAtlasAniManager! Please Add this One.");
            }

            m_SpawnPool = GetComponentInChildren<SpawnPool>();
            if (m_SpawnPool == null)
            {
                Debug.LogWarning("[SymbolShowControllerEx][Init] Have No SpawnPool! Please Add this One.");
            }

            if (m_SpecialShowPanel == null)
            {
                m_SpecialShowPanel = this.gameObject;
            }
            // Stores the configured entry count at the time of Init. Entries added later are not
            // reflected in this count.
            m_SymbolShowCount = SymbolShowList.Count;
        }

        protected virtual void Exit()
        {
            // Removes Init from the static s_Init event. Without this, the event would keep a
            // reference to this destroyed component.
            MainGameHostEx.s_Init -= Init;
            base.StopAllCoroutines();
            // DOTween.KillAll kills every tween in the process, not just those created here. That
            // includes shiny fades and SG replay delays, whose OnComplete despawn then never runs.
            DOTween.KillAll();
            m_PlaySymbolList.Clear();

            if (m_SpawnPool != null)
            {
                m_SpawnPool.DespawnAll();
            }

            // Clears the temp prefab and every ShinyPrefabs reference so this component no longer
            // holds those assets after exit.
            m_SymbolTempPrefabs = null;

            for (int i = 0, count = SymbolShowList.Count; i < count; i++)
            {
                SymbolShowList[i].ShinyPrefabs = null;
            }
        }

        /// <summary>
        /// 將生成在外面的Symbol全部放入Pool中
        /// </summary>
        public void DespawnAll()
        {
            m_SpawnPool.DespawnAll();
        }

        /// <summary>
        /// Prepares for a new round. Every tracked symbol is stopped and restored to its original
        /// sprite, then pooled copies are despawned. All per-item DontPlay flags are cleared so
        /// that sounds and animations can play again.
        /// </summary>
        public virtual void Reset()
        {
            m_IsPlayedBingoFirstly = false;
            // Setting this to true ends any SG bingo loop that is still running once it reaches
            // its next finish or delayed replay.
            m_IsDontScatterBingoPlay = true;

            if (m_Rule != null)
            {
                m_Rule.Reset();
            }

            for (int i = 0, count = m_PlaySymbolList.Count; i < count; i++)
            {
                if (m_PlaySymbolList[i] != null)
                {
                    m_PlaySymbolList[i].ResetAnimationAndSprite();
                    m_PlaySymbolList[i].RevertSpriteToOrigin();
                }
            }
            m_PlaySymbolList.Clear();
            // Despawns the high-panel copies and shiny objects. Their entries in m_PlaySymbolList
            // were already restored and cleared above.
            DespawnAll();

            for (int i = 0, count = SymbolShowList.Count; i < count; i++)
            {
                SymbolShowList[i].BingoAnimationArgs.DontPlayAnimation = false;
                SymbolShowList[i].BingoAnimationArgs.DontPlaySound = false;
                SymbolShowList[i].StopAnimationArgs.DontPlayAnimation = false;
                SymbolShowList[i].StopAnimationArgs.DontPlaySound = false;
            }
        }

        /// <summary>
        /// Stops each tracked animation and raises the flag that ends SG loops. The list is not
        /// cleared, so a later bingo call can still find these symbols by position.
        /// </summary>
        public virtual void StopAllAnimation()
        {
            for (int i = 0, count = m_PlaySymbolList.Count; i < count; i++)
            {
                m_PlaySymbolList[i].StopAnimation();
            }
            m_IsDontScatterBingoPlay = true;

        }

        public virtual void StopAllSGAnimation()
        {
            StopAllAnimation();
        }

        /// <summary>
        /// ShowPosList needs one entry per wheel in WheelAry, in the same order. Within each entry,
        /// a value of 1 marks a visible row to animate. A null or empty list does nothing and
        /// leaves m_IsPlayedBingoFirstly unchanged.
        /// </summary>
        public void CheckAndShowSymbolEffectWhenBingo(WheelEx[] WheelAry, List<short[]> ShowPosList, bool IsShowEnterSG = false)
        {
            if (ShowPosList == null || ShowPosList.Count == 0)
            {
                return;
            }

            for (int i = 0, count = WheelAry.Length; i < count; i++)
            {
                WheelEx targetWheel = WheelAry[i];
                short[] targetSthPosAry = ShowPosList[i];
                // Sorted indices run from OutOfTopSymbolAmount up to, but not including, this
                // limit. For example, with 1 hidden top row and 3 visible rows, j takes the values
                // 1, 2 and 3, which map to showPosIndex 0, 1 and 2.
                int limitIndex = targetWheel.OutOfTopSymbolAmount + targetWheel.VisibleSymbolAmount;

                // The wheel is skipped when its flag array is shorter than its visible row count.
                // With 3 visible rows, a length of 2 skips the wheel, while a length of 3 or more
                // is processed.
                if (targetSthPosAry.Length + targetWheel.OutOfTopSymbolAmount < limitIndex)
                {
                    continue;
                }

                for (int j = targetWheel.OutOfTopSymbolAmount; j < limitIndex; j++)
                {
                    int showPosIndex = j - targetWheel.OutOfTopSymbolAmount;
                    if (targetSthPosAry[showPosIndex] == 1)    //非透明扣除處理
                    {
                        SymbolEx symbol = targetWheel.GetSymbolBySortedIndex(j);

                        SymbolShowItem target = SymbolShowList.Find(showItem => showItem.SymbolID == symbol.SymbolInfo.SymbolID);

                        if (target != null && !string.IsNullOrEmpty(target.BingoAnimationArgs.AnimationKey))
                        {
                            SymbolShowAnimationArgs aniData = target.BingoAnimationArgs;
                            bool isNeedToPlay = true;

                            // Looks for an object already tracked at the same world position,
                            // within 0.01 units. This matches a high-panel copy placed over this
                            // symbol, so the copy is replayed instead of a new copy being stacked
                            // on top.
                            int samePosSymbolIndex = m_PlaySymbolList.FindIndex(s => Vector3.Distance(s.transform.position, symbol.transform.position) < 0.01f);
                            if (samePosSymbolIndex > -1)
                            {
                                // The tracked object is left alone only when it is a looping
                                // animation that is still playing, a bingo has already been shown
                                // once, and this is not an SG bingo. In every other case it is
                                // replayed.
                                isNeedToPlay = !(m_PlaySymbolList[samePosSymbolIndex].GetAnimationCtrl().IsLoop && m_PlaySymbolList[samePosSymbolIndex].GetAnimationCtrl().IsPlaying && m_IsPlayedBingoFirstly && !IsShowEnterSG);

                                if (target.BingoAnimationArgs.AnimationPlayMode == SymbolShowAnimationArgs.AnimationMode.OnlyOnce || target.BingoAnimationArgs.AnimationPlayMode == SymbolShowAnimationArgs.AnimationMode.OnlyOnceAndStopAtLastest)
                                {
                                    // For the OnlyOnce modes, this replaces the decision above.
                                    // The tracked object replays only if it has never played.
                                    isNeedToPlay = !(m_PlaySymbolList[samePosSymbolIndex].GetAnimationCtrl().IsPlayed);
                                }

                                if (isNeedToPlay)
                                {
                                    if (IsShowEnterSG)
                                    {
                                        PlayTargetSymbolShowWhenSGBingo(targetWheel.WheelIndex, j, m_PlaySymbolList[samePosSymbolIndex], aniData);
                                    }
                                    else
                                    {
                                        // Passes IsPoolObj true so the tracked object is replayed
                                        // in place, without being copied again or added to the
                                        // list again.
                                        PlayTargetSymbolShowWhenBingo(targetWheel.WheelIndex, j, m_PlaySymbolList[samePosSymbolIndex], aniData, true);
                                    }
                                }
                            }
                            else
                            {
                                if (IsShowEnterSG)
                                {
                                    PlayTargetSymbolShowWhenSGBingo(targetWheel.WheelIndex, j, symbol, aniData);
                                }
                                else
                                {
                                    PlayTargetSymbolShowWhenBingo(targetWheel.WheelIndex, j, symbol, aniData);
                                }
                            }
                        }
                    }
                }
            }

            // Set after the whole pass, so the loop-skip check above applies only from the second
            // bingo call onward.
            m_IsPlayedBingoFirstly = true;
        }

        /// <summary>
        /// Returns true if at least one visible position on this wheel showed its stop effect. An
        /// entry qualifies if it has either an animation key or an audio key. SymbolAry is indexed
        /// by sorted index, including the hidden top rows.
        /// </summary>
        public virtual bool CheckAndShowSymbolEffectWhenStop(WheelEx WheelObj, SymbolEx[] SymbolAry, short[] ShowPosAry = null)
        {
            bool isGetAnyBingo = false;
            bool isNeedCheckStopPos = true;

            if (ShowPosAry == null || ShowPosAry.Length == 0)
            {
                isNeedCheckStopPos = false;
            }

            int ErrLimitIndex = WheelObj.OutOfTopSymbolAmount + WheelObj.VisibleSymbolAmount;

            for (int j = WheelObj.OutOfTopSymbolAmount; j < ErrLimitIndex; j++)
            {
                SymbolEx symbol = SymbolAry[j];
                SymbolShowItem target = SymbolShowList.Find(showItem => showItem.SymbolID == symbol.SymbolInfo.SymbolID);

                if (target != null)
                {
                    if ((!string.IsNullOrEmpty(target.StopAnimationArgs.AnimationKey)) || (!string.IsNullOrEmpty(target.StopAnimationArgs.AudioKey)))
                    {
                        bool isShowEffect = false;
                        if (Event_SpecialRuleWhenStop != null)
                        {
                            // The custom rule, when set, replaces m_Rule. Its false result can
                            // still be overridden by ShowPosAry below.
                            isShowEffect = Event_SpecialRuleWhenStop(WheelObj, symbol, j);
                        }
                        else if (m_Rule != null)
                        {
                            isShowEffect = m_Rule.CheckTargetIsShowEffect(WheelObj, SymbolAry[j].SymbolInfo.SymbolID, j, 1);
                        }
                        // ShowPosAry is used only as a fallback when the rule said no. It is
                        // indexed from the first visible row, and positions beyond its length are
                        // treated as not flagged.
                        if (!isShowEffect && isNeedCheckStopPos && j - WheelObj.OutOfTopSymbolAmount < ShowPosAry.Length)
                        {
                            isShowEffect = ShowPosAry[j - WheelObj.OutOfTopSymbolAmount] == 1;
                        }

                        if (isShowEffect)
                        {
                            isGetAnyBingo = true;

                            SymbolShowAnimationArgs aniData = target.StopAnimationArgs;
                            PlayTargetSymbolShowWhenStop(WheelObj.WheelIndex, j, symbol, aniData);
                        }
                    }
                }
            }

            return isGetAnyBingo;
        }

        /// <summary>
        /// 根據Visibility 標記的位置檢查並放置閃爍特效在透明底下（主遊戲Debug用）
        /// </summary>
        public virtual void CheckAndShowSymbolShinyWhenStop(WheelEx WheelObj, SymbolEx[] SymbolAry, short[] ShowPosAry = null)
        {

            bool isNeedCheckStopPos = true;

            if (ShowPosAry == null || ShowPosAry.Length == 0)
            {
                isNeedCheckStopPos = false;
            }

            int ErrLimitIndex = WheelObj.OutOfTopSymbolAmount + WheelObj.VisibleSymbolAmount;

            for (int j = WheelObj.OutOfTopSymbolAmount; j < ErrLimitIndex; j++)
            {
                SymbolEx symbol = SymbolAry[j];

                SymbolShowItem target = SymbolShowList.Find(showItem => showItem.SymbolID == symbol.SymbolInfo.SymbolID);

                if (target != null)
                {
                    if (target.ShinyPrefabs != null)
                    {
                        bool isShowEffect = false;
                        // Unlike the stop-effect check, a non-empty ShowPosAry here is the only
                        // rule used, even when it does not flag the position.
                        if (isNeedCheckStopPos)
                        {
                            isShowEffect = j - WheelObj.OutOfTopSymbolAmount < ShowPosAry.Length && ShowPosAry[j - WheelObj.OutOfTopSymbolAmount] == 1;
                        }
                        else if (Event_SpecialRuleWhenStop != null)
                        {
                            isShowEffect = Event_SpecialRuleWhenStop(WheelObj, symbol, j);
                        }
                        else if (m_Rule != null)
                        {
                            SymbolShowRule.CheckedShowItem item = m_Rule.GetShowItem(symbol.SymbolInfo.SymbolID);
                            // For an item marked IsBreak, the shiny effect shows only on wheels
                            // listed in its ShinyWheelList, instead of going through
                            // CheckTargetIsShowEffect.
                            if (item != null && item.IsBreak)
                            {
                                isShowEffect = item.ShinyWheelList.FindIndex(n => n == WheelObj.WheelIndex) > -1;
                            }
                            else
                            {
                                isShowEffect = m_Rule.CheckTargetIsShowEffect(WheelObj, symbol.SymbolInfo.SymbolID, j, 0);
                            }

                        }

                        if (isShowEffect)
                        {
                            // The tween id joins the prefix, the wheel index and the sorted index
                            // as text. For example, wheel 2 at index 3 gives "ShinyAlphaKey23".
                            CreateShinyObject(c_ShinyAlphaKey + WheelObj.WheelIndex + j, target.ShinyPrefabs, symbol.transform.position);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks for position updating because the wheel may still be moving when this runs. A
        /// high-panel copy then keeps following the original symbol until the original comes to
        /// rest.
        /// </summary>
        protected virtual void PlayTargetSymbolShowWhenStop(int WheelIndex, int SymbolIndex, SymbolEx SymbolObj, SymbolShowAnimationArgs AniData)
        {
            if (!AniData.DontPlaySound)
            {
                SlotAudioManager.Instance.PlayOnce(AniData.AudioKey, null, true);
            }

            if (!AniData.DontPlayAnimation)
            {
                PlaySymbolAnimation(SymbolObj, AniData, true, (Ani) =>
                {
                    // Resets the finished animation before the stop-finished event is raised.
                    Ani.Reset();
                    if (Event_SymbolShowFinishedWhenStop != null)
                    {
                        Event_SymbolShowFinishedWhenStop(SymbolObj, Ani);
                    }
                });
            }
        }

        /// <summary>
        /// IsPoolObj true means SymbolObj is already a tracked object. RePlaySymbolAnimation then
        /// restarts it in place, without making a high-panel copy or adding it to m_PlaySymbolList
        /// again.
        /// </summary>
        protected virtual void PlayTargetSymbolShowWhenBingo(int WheelIndex, int SymbolIndex, SymbolEx SymbolObj, SymbolShowAnimationArgs AniData, bool IsPoolObj = false)
        {
            if (!AniData.DontPlaySound)
            {
                SlotAudioManager.Instance.PlayOnce(AniData.AudioKey, null, true);
            }

            if (!AniData.DontPlayAnimation)
            {
                if (!IsPoolObj)
                {
                    PlaySymbolAnimation(SymbolObj, AniData, false, (Ani) =>
                    {
                        if (Event_SymbolShowFinishedWhenBingo != null)
                        {
                            Event_SymbolShowFinishedWhenBingo(SymbolObj, Ani);
                        }
                    });
                }
                else
                {
                    RePlaySymbolAnimation(SymbolObj, AniData, (Ani) =>
                    {
                        if (Event_SymbolShowFinishedWhenBingo != null)
                        {
                            Event_SymbolShowFinishedWhenBingo(SymbolObj, Ani);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Starts an SG bingo loop. After each play finishes, PlayBingoAniLoop waits and replays it
        /// until m_IsDontScatterBingoPlay turns true.
        /// </summary>
        protected virtual void PlayTargetSymbolShowWhenSGBingo(int WheelIndex, int SymbolIndex, SymbolEx SymbolObj, SymbolShowAnimationArgs AniData)
        {
            // Clearing this flag is what keeps the loop in PlayBingoAniLoop running.
            // StopAllAnimation or Reset sets it back to true.
            m_IsDontScatterBingoPlay = false;

            if (!AniData.DontPlaySound)
            {
                AniData.DontPlaySound = true;
                SlotAudioManager.Instance.PlayOnce(AniData.AudioKey, null, true);
            }

            if (!AniData.DontPlayAnimation)
            {
                // A symbol already tracked (the copy playing at this position) is replayed in
                // place rather than copied again.
                if (m_PlaySymbolList.Contains(SymbolObj))
                {
                    RePlaySymbolAnimation(SymbolObj, AniData, PlayBingoAniLoop);
                }
                else
                {
                    PlaySymbolAnimation(SymbolObj, AniData, false, PlayBingoAniLoop);
                }
            }
        }

        /// <summary>
        /// Runs each time an SG bingo play finishes. If looping has been turned off, it restores
        /// the sprite and raises the enter-SG event. Otherwise it waits one second, ignoring
        /// timescale, and then plays again with this method re-attached. The flag is checked again
        /// after the delay, so a stop requested during the wait also ends the loop.
        /// </summary>
        protected virtual void PlayBingoAniLoop(UIMultiAtlasAnimation Ani)
        {
            // Detached first so the finish handler cannot fire again before the delayed replay
            // attaches it again.
            Ani.Event_PlayFinished = null;

            if (m_IsDontScatterBingoPlay)
            {
                SymbolEx symbol = Ani.GetComponent<SymbolEx>();
                if (symbol != null)
                {
                    symbol.RevertSpriteToOrigin();
                }
                else
                {
                    Ani.ResetToOriginSprite();
                }

                OnDontPlaySymbolShowWhenSGBingo(Ani);
                return;
            }

            DOVirtual.DelayedCall(1.0f, () =>
            {
                if (!m_IsDontScatterBingoPlay)
                {
                    // This replay goes through Ani.Play directly, so OnAnimationFinished no longer
                    // runs after the first cycle. Only this method handles the finish.
                    Ani.Play(true);
                    Ani.Event_PlayFinished = PlayBingoAniLoop;
                }
                else
                {
                    SymbolEx symbol = Ani.GetComponent<SymbolEx>();
                    if (symbol != null)
                    {
                        symbol.RevertSpriteToOrigin();
                    }
                    else
                    {
                        Ani.ResetToOriginSprite();
                    }

                    OnDontPlaySymbolShowWhenSGBingo(Ani);
                }
            }, true).SetId(c_SGBingoKey + Ani.transform.GetInstanceID());
        }

        protected void OnDontPlaySymbolShowWhenSGBingo(UIMultiAtlasAnimation Ani)
        {
            SymbolEx symbol = Ani.GetComponent<SymbolEx>();
            if (Event_SymbolShowFinishedWhenEnterSG != null)
            {
                Event_SymbolShowFinishedWhenEnterSG(symbol, Ani);
            }
        }

        /// <summary>
        /// Returns null when the key is empty or unknown to the animation manager. If
        /// IsNeedShowInHighPanel is set, it animates a copy spawned at depth 10 in the special
        /// panel; otherwise it animates the symbol itself. The animated object is appended to
        /// m_PlaySymbolList.
        /// </summary>
        protected UIMultiAtlasAnimation PlaySymbolAnimation(SymbolEx Target, SymbolShowAnimationArgs AniData, bool IsNeedUpdatePosition = false, Action<UIMultiAtlasAnimation> AnimationFinishedCallback = null)
        {
            if (string.IsNullOrEmpty(AniData.AnimationKey))
            {
                return null;
            }

            if (m_AniManager != null && !m_AniManager.CheckAnimationKey(AniData.AnimationKey))
            {
                return null;
            }

            GameObject target = null;
            if (AniData.IsNeedShowInHighPanel)
            {
                target = CreateUpSymbolInPool(Target, 10, IsNeedUpdatePosition);
            }
            else
            {
                target = Target.gameObject;
            }

            SymbolEx symbol = target.GetComponent<SymbolEx>();
            bool isLoop = AniData.AnimationPlayMode == SymbolShowAnimationArgs.AnimationMode.Loop;
            // Both OnlyOnce modes set IsCantPlayAgain, which stops later play calls on the same
            // animation.
            bool isNoPlayAgain = AniData.AnimationPlayMode == SymbolShowAnimationArgs.AnimationMode.OnlyOnce || AniData.AnimationPlayMode == SymbolShowAnimationArgs.AnimationMode.OnlyOnceAndStopAtLastest;

            UIMultiAtlasAnimation targetAni = null;
            if (m_AniManager != null)
            {
                targetAni = symbol.SetAnimation(m_AniManager.GetAtlasList(), m_AniManager.GetSpriteData(AniData.AnimationKey));
                targetAni.IsFixedSpriteSize = m_AniManager.IsFixedSpriteSize;
            }

            targetAni.IsLoop = isLoop;
            targetAni.IsCantPlayAgain = isNoPlayAgain;

            if (AniData.AnimationFramePerSecond != -1)
            {
                targetAni.ChangeFramePerSecond(AniData.AnimationFramePerSecond);
            }

            // The handler detaches itself so it fires once. It restores the original Target, not
            // the copy, through OnAnimationFinished, and then hands the caller's callback the
            // animation that played.
            targetAni.Event_PlayFinished = (Ani) =>
            {
                targetAni.Event_PlayFinished = null;
                OnAnimationFinished(Target, Ani, AniData);
                if (AnimationFinishedCallback != null)
                {
                    AnimationFinishedCallback(targetAni);
                }
            };
            symbol.PlayAnimation(targetAni);
            m_PlaySymbolList.Add(symbol);
            return targetAni;
        }

        /// <summary>
        /// Works like PlaySymbolAnimation, but always animates Target itself, with no high-panel
        /// copy and no key check. Target is not added to m_PlaySymbolList, because callers pass
        /// objects that are already tracked.
        /// </summary>
        protected UIMultiAtlasAnimation RePlaySymbolAnimation(SymbolEx Target, SymbolShowAnimationArgs AniData, Action<UIMultiAtlasAnimation> AnimationFinishedCallback = null)
        {
            UIMultiAtlasAnimation targetAni = null;
            if (m_AniManager != null)
            {
                targetAni = Target.SetAnimation(m_AniManager.GetAtlasList(), m_AniManager.GetSpriteData(AniData.AnimationKey));
                targetAni.IsFixedSpriteSize = m_AniManager.IsFixedSpriteSize;
            }

            targetAni.IsLoop = AniData.AnimationPlayMode == SymbolShowAnimationArgs.AnimationMode.Loop;
            targetAni.IsCantPlayAgain = AniData.AnimationPlayMode == SymbolShowAnimationArgs.AnimationMode.OnlyOnce || AniData.AnimationPlayMode == SymbolShowAnimationArgs.AnimationMode.OnlyOnceAndStopAtLastest;

            if (AniData.AnimationFramePerSecond != -1)
            {
                targetAni.ChangeFramePerSecond(AniData.AnimationFramePerSecond);
            }

            targetAni.Event_PlayFinished = (Ani) =>
            {
                targetAni.Event_PlayFinished = null;
                OnAnimationFinished(Target, Ani, AniData);
                if (AnimationFinishedCallback != null)
                {
                    AnimationFinishedCallback(targetAni);
                }
            };
            Target.PlayAnimation(targetAni);
            return targetAni;
        }

        /// <summary>
        /// The shiny object is spawned under the special panel at the given world position and
        /// drawn at depth 30. Its alpha fades from 1 to 0 over 0.3 seconds, and then it goes back
        /// to the pool.
        /// </summary>
        protected GameObject CreateShinyObject(string Key, GameObject Prefabs, Vector3 Position)
        {
            if (Prefabs == null)
            {
                Debug.LogError("[SymbolShowControllerEx] CreateShinyObject : Prefab is NULL.");
                return null;
            }

            Transform shiny = m_SpawnPool.Spawn(Prefabs, Position, Quaternion.identity, m_SpecialShowPanel.transform);
            shiny.transform.localScale = Vector3.one;

            UIWidget widget = shiny.GetComponent<UIWidget>();

            if (widget != null)
            {
                widget.depth = 30;    //測試應比Exsignia_Symbol1 高
            }

            DOVirtual.Float(1.0f, 0.0f, 0.3f, (a) =>
            {
                TweenAlphaCallBack(shiny, a);
            }).SetId(Key).OnComplete(() =>
            {
                // This check is needed because Reset or Exit may already have despawned the object
                // before the fade completes.
                if (m_SpawnPool.IsSpawned(shiny))
                {
                    m_SpawnPool.Despawn(shiny);
                }
            });

            return shiny.gameObject;
        }

        #region Show Animation Syste
        /// <summary>
        /// 透過生成複製Symbol至面板上層，使Symbol能顯示在最高的面版上
        /// </summary>
        public GameObject CreateUpSymbolInPool(SymbolEx SymbolObj, int Depth = 1, bool IsNeedUpdatePosition = false)
        {
            GameObject prefab = m_SymbolTempPrefabs == null ? SymbolObj.gameObject : m_SymbolTempPrefabs;
            // If the pool already holds a pool for this prefab name, it spawns by name. Otherwise
            // it passes the prefab itself to the pool.
            bool havePool = m_SpawnPool.prefabs.ContainsKey(prefab.name);
            Transform symbolCopy = null;

            if (havePool)
            {
                symbolCopy = m_SpawnPool.Spawn(prefab.name, m_SpecialShowPanel.transform);
            }
            else
            {
                symbolCopy = m_SpawnPool.Spawn(prefab, m_SpecialShowPanel.transform);
            }

            symbolCopy.localScale = Vector3.one;
            UISprite sprite = symbolCopy.GetComponent<UISprite>();

            UISprite targetSprite = SymbolObj.GetComponent<UISprite>();
            sprite.atlas = targetSprite.atlas;
            sprite.spriteName = targetSprite.spriteName;
            // Called after the sprite name is copied, so the copy takes the pixel size of the
            // sprite it now shows.
            sprite.MakePixelPerfect();

            symbolCopy.position = SymbolObj.transform.position;

            sprite.depth = Depth;
            SymbolEx symbol = symbolCopy.GetComponent<SymbolEx>();
            if (symbol != null)
            {
                // The copy is initialised and given the original's SymbolInfo, so code that reads
                // the copy's SymbolID sees the same symbol.
                symbol.Init();
                symbol.SymbolInfo = SymbolObj.SymbolInfo;
            }

            if (IsNeedUpdatePosition)
            {
                StartCoroutine(DoUpdateNewChildPosition(SymbolObj.gameObject, symbolCopy.gameObject));
            }

            return symbolCopy.gameObject;
        }

        /// <summary>
        /// Moves NewChild onto TargetObj once per fixed step until TargetObj moves 0.0001 units or
        /// less between two steps, then snaps NewChild into place one last time.
        /// </summary>
        protected IEnumerator DoUpdateNewChildPosition(GameObject TargetObj, GameObject NewChild)
        {
            bool isKeep = true;

            Vector3 lastPosition = TargetObj.transform.position;
            while (isKeep)
            {
                yield return m_WaitForEndOfFrame;
                NewChild.transform.position = TargetObj.transform.position;

                float dis = Vector3.Distance(TargetObj.transform.position, lastPosition);
                // CompareTo returns -1, 0 or 1, so the condition holds when the distance is at
                // most 0.0001. For example, a move of 0.00005 gives -1 and stops the follow, while
                // 0.002 gives 1 and keeps it going.
                if (dis.CompareTo(0.0001f) < 1)
                {
                    isKeep = false;
                }
                lastPosition = TargetObj.transform.position;
            }

            NewChild.transform.position = TargetObj.transform.position;
        }

        /// <summary>
        /// Restores both the animation and the symbol to their original sprites.
        /// OnlyOnceAndStopAtLastest is the exception, where the last frame stays on screen.
        /// </summary>
        protected virtual void OnAnimationFinished(SymbolEx SymObj, UIMultiAtlasAnimation Ani, SymbolShowAnimationArgs AniData)
        {
            Ani.Event_PlayFinished = null;
            if (AniData.AnimationPlayMode != SymbolShowAnimationArgs.AnimationMode.OnlyOnceAndStopAtLastest)
            {
                Ani.ResetToOriginSprite();
                SymObj.RevertSpriteToOrigin();
            }
        }
        #endregion

        #region DOTWEEN CallBack
        private void TweenAlphaCallBack(Transform Target, float Value)
        {
            // Requires a UIWidget on the shiny object. CreateShinyObject checks for one only when
            // setting depth, not before this fade runs.
            Target.GetComponent<UIWidget>().alpha = Value;
        }
        #endregion
    }
}
