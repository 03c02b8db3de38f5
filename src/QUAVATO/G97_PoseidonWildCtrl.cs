/*
 * Shows a one-to-three-digit number on a wild symbol and drives its Animator. SetValue splits a
 * value into digits with ExplodeScore. It then redraws the sprite layout that matches the digit
 * count and passes that count to the animator. The Play methods build a state name from the count,
 * such as "Idle_2", and start it on layer 0. Move, Merge and PlusOne store a callback that
 * AnimCallComplete invokes with this instance, while Idle and Win clear it. m_ValueAry,
 * m_CurrentStrLength and m_ScoreValue are shared by these steps, so a value must be set before a
 * Play method relies on the digit count.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;

namespace QUAVATO
{
    public class G97_PoseidonWildCtrl : MonoBehaviour
    {
        /// <summary>
        /// 一般动画播放完成回调事件
        /// </summary>
        private Action<G97_PoseidonWildCtrl> Event_AnimComplete;

        /// <summary>
        /// 关联的动画控制器
        /// </summary>
        [SerializeField]
        private Animator m_Animator;

        /// <summary>
        /// 显示层级控制
        /// </summary>
        [SerializeField]
        private SortSpritesOrder m_OrderCtrl;
        /// <summary>
        /// Digit layout for three-digit values, where element i shows m_ValueAry[i]: element 0
        /// draws the units and element 2 the hundreds, so the array needs three entries.
        /// </summary>
        [Header("Sprite Changer")]
        [SerializeField]
        private UGUISpriteChange[] m_HundredsDigitChanger;

        /// <summary>
        /// Two-digit layout, where element 0 shows the units and element 1 the tens.
        /// </summary>
        [SerializeField]
        private UGUISpriteChange[] m_TensDigitChanger;

        /// <summary>
        /// Single-digit layout, fed from m_ValueAry[0].
        /// </summary>
        [SerializeField]
        private UGUISpriteChange m_UnitsDigitChanger;

        /// <summary>
        /// Light copies of the layouts above get the same digits, but only when m_HaveLightSprites
        /// is true; when it is false they may stay empty.
        /// </summary>
        [SerializeField]
        private UGUISpriteChange[] m_HundredsDigitLightChanger;

        [SerializeField]
        private UGUISpriteChange[] m_TensDigitLightChanger;

        [SerializeField]
        private UGUISpriteChange m_UnitsDigitLightChanger;

        /// <summary>
        /// 当前设定数字位数
        /// </summary>
        private short m_CurrentStrLength;

        /// <summary>
        /// 播放的动画是哪一个
        /// </summary>
        private short m_PlayAnimStatusID;

        /// <summary>
        /// 当前数值
        /// </summary>
        private short m_ScoreValue;

        [Header("Light Sprite Changer")]
        [SerializeField]
        private bool m_HaveLightSprites = true;

        /// <summary>
        /// 播放的动画名
        /// </summary>
        private string m_PlayAnimStr = string.Empty;

        /// <summary>
        /// NonSerialized keeps these out of Unity's serialized data, so each instance starts at -1
        /// until code assigns them.
        /// </summary>
        [NonSerialized]
        public short WildID = -1;

        [NonSerialized]
        public short WheelIndex = -1;

        [NonSerialized]
        public short SymbolIndex = -1;

        /// <summary>
        /// 3个数位数值
        /// </summary>
        private int[] m_ValueAry = new int[3];

        private void OnDestroy()
        {
            // Drops the stored callback so the destroyed component stops referencing the
            // callback's target.
            Event_AnimComplete = null;
        }

        /// <summary>
        /// 显示图案
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// 隐藏图案
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 更改层级
        /// </summary>
        /// <param name="PlusValue"></param>
        public void ChangeDepth(int PlusValue)
        {
            m_OrderCtrl.PlusOrderIndex(PlusValue);
        }

        /// <summary>
        /// 設定目前的值
        /// </summary>
        /// <param name="Value"></param>
        public void SetValue(short Value)
        {
            // ExplodeScore must run first because it fills m_ValueAry and returns the digit count
            // that ChangeValueSprite and SetIdleNum read.
            m_CurrentStrLength = ExplodeScore(Value);
            ChangeValueSprite();
            SetIdleNum();
        }

        /// <summary>
        /// 取得目前的值
        /// </summary>
        public short GetValue()
        {
            return m_ScoreValue;
        }

        /// <summary>
        /// 取得指定位置的目标数值
        /// </summary>
        public int GetTargetNum(int Index)
        {
            // Index 0 is units, 1 is tens and 2 is hundreds; any other index throws
            // IndexOutOfRangeException.
            return m_ValueAry[Index];
        }

        public void PlayIdleAnim()
        {
            // Idle has no completion callback, so one left by an earlier Move or Merge is cleared
            // and AnimCallComplete then does nothing.
            Event_AnimComplete = null;

            // The name is rebuilt only when the digit count changed or the last state was of
            // another kind; otherwise the same state is replayed. For a value of 47 this gives
            // "Idle_2".
            if (m_PlayAnimStatusID != m_CurrentStrLength || !m_PlayAnimStr.Contains("Idle"))
            {
                m_PlayAnimStatusID = m_CurrentStrLength;
                m_PlayAnimStr = "Idle_" + m_PlayAnimStatusID;
            }

            PlayAnim(m_PlayAnimStr);
        }

        public void PlayMoveAnim(Action<G97_PoseidonWildCtrl> EndCallback)
        {
            // Kept until AnimCallComplete invokes it with this instance.
            Event_AnimComplete = EndCallback;

            if (m_PlayAnimStatusID != m_CurrentStrLength || !m_PlayAnimStr.Contains("Move"))
            {
                m_PlayAnimStatusID = m_CurrentStrLength;
                m_PlayAnimStr = "Move_" + m_PlayAnimStatusID;
            }

            PlayAnim(m_PlayAnimStr);
        }

        public void PlayMergeAnim(short NewValue, Action<G97_PoseidonWildCtrl> EndCallback)
        {
            Event_AnimComplete = EndCallback;
            // Setting the value first makes the chosen state match the new digit count; for
            // example, merging into 120 selects "Merge_3".
            SetValue(NewValue);

            if (m_PlayAnimStatusID != m_CurrentStrLength || !m_PlayAnimStr.Contains("Merge"))
            {
                m_PlayAnimStatusID = m_CurrentStrLength;
                m_PlayAnimStr = "Merge_" + m_PlayAnimStatusID;
            }

            PlayAnim(m_PlayAnimStr);
        }

        public void PlayPlusOneAnim(short NewValue, Action<G97_PoseidonWildCtrl> EndCallback)
        {
            Event_AnimComplete = EndCallback;
            // Splits the new value into m_ValueAry and m_ScoreValue but does not redraw the
            // sprites, which AnimCallChangeValue does later.
            short LengthTemp = ExplodeScore(NewValue);

            // The new count comes first, so going from 99 to 100 plays "3_to_2".
            m_PlayAnimStr = LengthTemp + "_to_" + m_CurrentStrLength;
            PlayAnim(m_PlayAnimStr);

            // The count is updated only after the old count is used in the name.
            // m_PlayAnimStatusID is left unchanged, and because this name contains no "Idle",
            // "Move", "Merge" or "Win", the next of those calls rebuilds its name.
            m_CurrentStrLength = LengthTemp;
        }

        public void PlayWinAnim()
        {
            // Like idle, the win state carries no completion callback.
            Event_AnimComplete = null;

            if (m_PlayAnimStatusID != m_CurrentStrLength || !m_PlayAnimStr.Contains("Win"))
            {
                m_PlayAnimStatusID = m_CurrentStrLength;
                m_PlayAnimStr = "Win_" + m_PlayAnimStatusID;
            }

            PlayAnim(m_PlayAnimStr);
        }

        /// <summary>
        /// 播放動畫
        /// </summary>
        /// <param name="AnimStr"></param>
        private void PlayAnim(string AnimStr)
        {
            int AnimID = Animator.StringToHash(AnimStr);
            // A name with no matching state on layer 0 plays nothing.
            if (m_Animator.HasState(0, AnimID))
            {
                // Normalized time 0 restarts the state from its beginning even if it is already
                // playing.
                m_Animator.Play(AnimID, 0, 0);
            }
        }

        /// <summary>
        /// Sets the animator's Num parameter to the digit count
        /// </summary>
        private void SetIdleNum()
        {
            // Skips the write while the animator is not initialized or has no parameters at all.
            if (m_Animator.isInitialized && m_Animator.parameterCount > 0)
            {
                m_Animator.SetInteger("Num", m_CurrentStrLength);
            }
        }

        /// <summary>
        /// 更新倍數數字
        /// </summary>
        private void ChangeValueSprite()
        {
            int Temp = 0;
            // Only the layout matching the digit count is updated, and the other layouts keep
            // their earlier sprites.
            for (int i = 0; i < m_CurrentStrLength; i++)
            {
                Temp = m_ValueAry[i];
                if (m_CurrentStrLength == 3)
                {
                    m_HundredsDigitChanger[i].ChangeSprite(Temp);

                    if (m_HaveLightSprites)
                    {
                        m_HundredsDigitLightChanger[i].ChangeSprite(Temp);
                    }
                }
                else if (m_CurrentStrLength == 2)
                {
                    m_TensDigitChanger[i].ChangeSprite(Temp);

                    if (m_HaveLightSprites)
                    {
                        m_TensDigitLightChanger[i].ChangeSprite(Temp);
                    }
                }
                else
                {
                    m_UnitsDigitChanger.ChangeSprite(Temp);

                    if (m_HaveLightSprites)
                    {
                        m_UnitsDigitLightChanger.ChangeSprite(Temp);
                    }
                }
            }
        }

        /// <summary>
        /// 分解得分
        /// </summary>
        /// <param Name="Value"></param>
        private short ExplodeScore(short Value)
        {
            m_ScoreValue = Value;
            // Digits are stored lowest first, so 105 gives m_ValueAry {5, 0, 1}.
            m_ValueAry[2] = Value / 100;
            m_ValueAry[1] = (Value % 100) / 10;
            m_ValueAry[0] = Value % 10;

            short LengthTemp = 1;

            // The count ignores leading zeros: 105 gives 3, 47 gives 2, and 7 or 0 gives 1.
            if (m_ValueAry[2] == 0 && m_ValueAry[1] == 0)
            {
                LengthTemp = 1;
            }
            else if (m_ValueAry[2] == 0)
            {
                LengthTemp = 2;
            }
            else
            {
                LengthTemp = 3;
            }

            return LengthTemp;
        }

        private void AnimCallChangeValue()
        {
            // Redraws the digits from m_ValueAry, which PlayPlusOneAnim changes without redrawing.
            ChangeValueSprite();
        }

        private void AnimCallComplete()
        {
            // Move, Merge and PlusOne set this; Idle and Win clear it, so after those it is null
            // and nothing is called.
            if (Event_AnimComplete != null)
            {
                Event_AnimComplete(this);
            }
        }
    }
}
