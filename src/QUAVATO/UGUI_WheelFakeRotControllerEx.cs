/*
 * Holds one Animator per wheel index to stand in for a spinning reel. All of them are hidden on
 * Awake; a reel restarts and shows its own with SetSingleFakeSpriteStart and hides it with
 * SetSingleFakeSpriteStop.
 */
using UnityEngine;

namespace QUAVATO
{
    /// <summary>
    /// UGUI假滾輪控制器
    /// </summary>
    public class UGUI_WheelFakeRotControllerEx : MonoBehaviour
    {
        [SerializeField] protected Animator[] m_FakeAnimationAry;

        private void Awake()
        {
            SetAllFakeSpritesEnable(false);
        }

        public virtual void SetSingleFakeSpriteStart(int WheelIndex)
        {
            // Rebind resets the animator before it is shown.
            m_FakeAnimationAry[WheelIndex].Rebind();
            m_FakeAnimationAry[WheelIndex].gameObject.SetActive(true);
        }

        public virtual void SetSingleFakeSpriteStop(int WheelIndex)
        {
            m_FakeAnimationAry[WheelIndex].gameObject.SetActive(false);
        }

        public virtual void SetAllFakeSpriteStart()
        {
            SetAllFakeSpritesEnable(true);
        }

        protected void SetAllFakeSpritesEnable(bool IsEnable)
        {
            for (int i = 0, _len = m_FakeAnimationAry.Length; i < _len; i++)
            {
                m_FakeAnimationAry[i].gameObject.SetActive(IsEnable);
            }
        }
    }
}
