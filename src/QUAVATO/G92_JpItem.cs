/*
 * Sets the jackpot award through the base pool item and also writes the award to an extra text as
 * a rounded, digit-grouped whole number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO
{
    /// <summary>
    /// 東亞:中獎JP池
    /// </summary>
    public class G92_JpItem : InGameJackpotPoolItem
    {
        /// <summary>
        /// 得獎JP池顯示
        /// </summary>
        [Header("Custom")]
        [SerializeField] private Text m_GetAwardPoolText = null;


        public override void SetAward(double Award, bool IsPlayAnimation)
        {
            base.SetAward(Award, IsPlayAnimation);

            m_GetAwardPoolText.text = Award.ToString("N0");
        }

    }

}
