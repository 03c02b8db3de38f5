/*
 * Extends the shared symbol show controller with one special case: symbol ID 4 on wheel 2. When
 * spin data arrives, OnGetSpinData records that symbol in m_FeatureWild if it lands in a visible
 * row. When bingo data arrives, its bingo show plays only if its row is among the winning
 * positions. The stop and bingo overrides pick stop sounds, swap ID 4's sprites through
 * m_FeatureWild and keep ID 4 out of the SG bingo show; Init and Exit pair the event
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

namespace QUAVATO
{
    public class G54_SymbolShowCtrl : SymbolShowControllerEx
    {
        [Header("Custom"), SerializeField] WheelBlockControllerEx m_WheelBlockCtrl;
        [SerializeField] G54_FeatureWild m_FeatureWild;
        /// <summary>
        /// Holds the current wheel's highlight row, because PlayTargetSymbolShowWhenStop has no
        /// parameter for it; it keeps its last value until the next
        /// CheckAndShowSymbolEffectWhenStop call.
        /// </summary>
        short[] m_ShowPosAry;

        public override void Init()
        {
            base.Init();
            m_WheelBlockCtrl.Event_GetSpinRequest += OnGetSpinData;
            AwardControllerEx.s_StartShowBingoDataEvent += OnStartBingoShow;
        }

        protected override void Exit()
        {
            base.Exit();
            AwardControllerEx.s_StartShowBingoDataEvent -= OnStartBingoShow;
            m_WheelBlockCtrl.Event_GetSpinRequest -= OnGetSpinData;
        }

        public override void Reset()
        {
            base.Reset();
            m_FeatureWild.ResetFeatureWild();
        }

        #region Event

        /// <summary> 事件: 取得一般spin的遊戲資料 </summary>
        void OnGetSpinData(SlotGameEx.WheelBlockResultArgs Args)
        {
            // The previous record is cleared first, so a spin without ID 4 on wheel 2 leaves none
            // behind.
            m_FeatureWild.ResetFeatureWild();

            //遊戲資訊中有沒有feature被選到
            int index = Array.FindIndex(Args.ResultAry[2], o => o == 4);
            if (index != -1)
            {
                //是否有在最上面/最下面看不到的範圍 不在的話就GG了
                WheelEx wheel = m_WheelBlockCtrl.WheelAry[2];
                // Accepts only visible indices: with 3 hidden rows on top, 9 symbols and 3 hidden
                // rows below, only indices 3 to 5 pass.
                if (index >= wheel.OutOfTopSymbolAmount && index < wheel.SymbolAmount - wheel.OutOfBottomSymbolAmount)
                {
                    Debug.Log("<color='#ffafc1'>(KILL)OnGetSpinData >> symIndex == " + index + "</color>", Debug.PrintLevel.all);
                    m_FeatureWild.SetFeatureWild(2, (short)index);
                }
            }
        }

        /// <summary> 事件: 收到Bingo資訊，準備開始演出 </summary>
        void OnStartBingoShow(List<SlotGameEx.BingoArgs> BingoDataList)
        {
            //檢查是否有feature
            if (m_FeatureWild.CheckFeatureWildExist())
            {
                Debug.Log("<color='#ffafc1'>(KILL)OnStartBingoShow >> Check m_FeatureWild!</color>", Debug.PrintLevel.all);
                // Each bingo line is tested on its own, so the ID 4 show can be triggered once for
                // every line that marks its row.
                foreach (var item in BingoDataList)
                {
                    CheckTargetBingo(item.BingoPosList);
                }
            }
        }

        //檢查指定位置是否是bingo
        void CheckTargetBingo(List<short[]> ShowPosList)
        {
            int wheelI = m_FeatureWild.WheelIndex;
            int symI = m_FeatureWild.SymIndex;
            // Turns the stored symbol index into a row of the visible mask by removing the hidden
            // top rows; rows outside the mask are ignored.
            int showI = symI - m_WheelBlockCtrl.WheelAry[wheelI].OutOfTopSymbolAmount;
            if (showI >= ShowPosList[wheelI].Length || showI < 0)
            {
                return;
            }
            //如果這格有中獎，播放動畫
            if (ShowPosList[wheelI][showI] == 1)
            {
                SymbolEx symbol = m_WheelBlockCtrl.WheelAry[wheelI].GetSymbolBySortedIndex(symI);
                // Uses the bingo animation settings configured for symbol ID 4 in SymbolShowList.
                SymbolShowAnimationArgs data = SymbolShowList.Find(s => s.SymbolID == 4).BingoAnimationArgs;
                PlayTargetSymbolShowWhenBingo(wheelI, symI, symbol, data, false);
            }
        }

        #endregion

        /// <summary> 停輪時停止符號的演出 </summary>
        public override bool CheckAndShowSymbolEffectWhenStop(WheelEx WheelObj, SymbolEx[] SymbolAry, short[] ShowPosAry = null)
        {
            // Stored before the base call, so a PlayTargetSymbolShowWhenStop reached from it reads
            // this wheel's row and not the previous wheel's.
            m_ShowPosAry = ShowPosAry;
            bool checkResult = base.CheckAndShowSymbolEffectWhenStop(WheelObj, SymbolAry, ShowPosAry);
            return checkResult;
        }

        /// <summary> 播放停輪時指定位置的Symbol演出 </summary>
        protected override void PlayTargetSymbolShowWhenStop(int WheelIndex, int SymbolIndex, SymbolEx SymbolObj, SymbolShowAnimationArgs AniData)
        {
            // Records whether the special stop sound played, which replaces the normal one below.
            bool playAudio = false;
            //是否點陣的格子
            if (m_ShowPosAry != null)
            {
                //判斷是否有BigA/BigB/BigC
                bool isBigTrigger = m_WheelBlockCtrl.CheckSymbolIDInResult(0, 2);
                // The special sound needs a mask, CheckSymbolIDInResult(0, 2) to hold, and this
                // row marked 1; the length check keeps rows beyond the mask from being read.
                if (isBigTrigger)
                {
                    WheelEx wheel = m_WheelBlockCtrl.WheelAry[WheelIndex];
                    //符號有顯示出來 需要每縮不然下面陰影的Symbol會當掉
                    if (SymbolIndex - wheel.OutOfTopSymbolAmount < m_ShowPosAry.Length && m_ShowPosAry[SymbolIndex - wheel.OutOfTopSymbolAmount] == 1)
                    {
                        if (SymbolObj.SymbolInfo.Type == SlotGameEx.SymbolType.Wild)
                        {
                            playAudio = true;
                            SlotAudioManager.Instance.PlayOnce("special_stop");
                            // A wild stop also adds one to a shiny count through m_Rule, passing
                            // the wheel index and 2.
                            m_Rule.AddShinyCountInTargetCheckedShowItem(WheelIndex, 2, 1);
                        }
                        if (SymbolObj.SymbolInfo.Type == SlotGameEx.SymbolType.Scatter)
                        {
                            playAudio = true;
                            SlotAudioManager.Instance.PlayOnce("special_stop");
                        }
                    }
                }
            }

            if (!playAudio)
            {
                // Without the special sound, the symbol's own AudioKey plays, or "normal_stop"
                // when that key is empty.
                if (string.IsNullOrEmpty(AniData.AudioKey))
                {
                    SlotAudioManager.Instance.PlayOnce("normal_stop");
                }
                else
                {
                    SlotAudioManager.Instance.PlayOnce(AniData.AudioKey);
                }
            }

            //取得及播放動畫
            PlaySymbolAnimation(SymbolObj, AniData, true, (UIMultiAtlasAnimation Ani) =>
            {
                Ani.Reset();
            });

        }

        /// <summary> 播放賓果時指定位置的Symbol演出 </summary>
        protected override void PlayTargetSymbolShowWhenBingo(int WheelIndex, int SymbolIndex, SymbolEx SymbolObj, SymbolShowAnimationArgs AniData, bool IsPoolObj = false)
        {
            //播放音效
            if (SymbolObj.SymbolInfo.Type != SlotGameEx.SymbolType.Scatter && !AniData.DontPlaySound)
            {
                SlotAudioManager.Instance.PlayOnce(AniData.AudioKey);
            }

            //播放Symbol演出
            if (SymbolObj.SymbolInfo.SymbolID == 4)
            {
                UIMultiAtlasAnimation ani = SymbolObj.GetComponent<UIMultiAtlasAnimation>();
                if (ani != null)
                {
                    m_FeatureWild.ChangeAnimationOriginSprite(ani);
                }
                m_FeatureWild.ChangeSymbolSprite(SymbolObj);
                // DontPlaySound is set after the sound check above, and DontPlayAnimation after
                // the animation below, so this call still plays both and only later calls given
                // the same args object skip them.
                AniData.DontPlaySound = true;
            }
            else
            {
                SymbolObj.ResetAnimationAndSprite();
                SymbolObj.SetNowSpriteToOrigin();
            }
            if (!AniData.DontPlayAnimation)
            {
                // IsPoolObj chooses RePlaySymbolAnimation over PlaySymbolAnimation;
                // CheckTargetBingo always passes false.
                if (!IsPoolObj)
                {
                    PlaySymbolAnimation(SymbolObj, AniData);
                }
                else
                {
                    RePlaySymbolAnimation(SymbolObj, AniData);
                }
            }

            if (SymbolObj.SymbolInfo.SymbolID == 4)
            {
                AniData.DontPlayAnimation = true;
            }
        }

        protected override void PlayTargetSymbolShowWhenSGBingo(int WheelIndex, int SymbolIndex, SymbolEx SymbolObj, SymbolShowAnimationArgs AniData)
        {
            // ID 4 gets no SG bingo show; every other symbol uses the base behaviour.
            if (SymbolObj.SymbolInfo.SymbolID == 4)
            {
                return;
            }
            base.PlayTargetSymbolShowWhenSGBingo(WheelIndex, SymbolIndex, SymbolObj, AniData);
        }
    }
}
