/*
 * Plays a number animation for a wild symbol using one sprite sequence per digit 0–9. The number
 * is shown in a one-, two- or three-digit layout. Each AnimCall method asks the
 * G97_PoseidonWildCtrl on the same GameObject for the digit at a position, maps that digit to its
 * sprite array and restarts a pair of G97_SpriteAnim players with it.
 */
using UnityEngine;

#region G97-Scripts
namespace QUAVATO {
    /// <summary>
    /// [97]PoseidonWild Win Anim
    /// </summary>
    public class G97_PoseidonWildWinAnim : MonoBehaviour {
#region Parameters
        [SerializeField]
        private G97_SpriteAnim[] m_ThreeNumsSpriteAry;
        [SerializeField]
        private G97_SpriteAnim[] m_TwoNumsSpriteAry;
        [SerializeField]
        private G97_SpriteAnim[] m_OneNumsSpriteAry;
        [Header("Sprites Animation")]
        [SerializeField]
        private Sprite[] m_ZeroAry;
        [SerializeField]
        private Sprite[] m_OneAry;
        [SerializeField]
        private Sprite[] m_TwoAry;
        [SerializeField]
        private Sprite[] m_ThreeAry;
        [SerializeField]
        private Sprite[] m_FourAry;
        [SerializeField]
        private Sprite[] m_FiveAry;
        [SerializeField]
        private Sprite[] m_SixAry;
        [SerializeField]
        private Sprite[] m_SevenAry;
        [SerializeField]
        private Sprite[] m_EightAry;
        [SerializeField]
        private Sprite[] m_NineAry;
        private G97_PoseidonWildCtrl m_WildCtrl;
#endregion
#region BuiltIn-Function
        void Awake() {
            // The wild controller must sit on the same GameObject, because every digit lookup goes
            // through it.
            m_WildCtrl = gameObject.GetComponent<G97_PoseidonWildCtrl>();
        }
#endregion
#region Function
        /// <summary>
        /// Get Num Sprites
        /// </summary>
        /// <param name="Num"></param>
        /// <returns></returns>
        private Sprite[] GetNumSprites(int Num) {
            // Maps a single digit to its sprite sequence. Any value outside 0–9 gets null.
            switch(Num) {
                case 0: return m_ZeroAry;
                case 1: return m_OneAry;
                case 2: return m_TwoAry;
                case 3: return m_ThreeAry;
                case 4: return m_FourAry;
                case 5: return m_FiveAry;
                case 6: return m_SixAry;
                case 7: return m_SevenAry;
                case 8: return m_EightAry;
                case 9: return m_NineAry;
                default: return null;
            }
        }

        /// <summary>
        /// Animation Call Play One Num
        /// </summary>
        private void AnimCallPlayOneNum() {
            // The one-digit layout always uses digit position 0 and drives both of its players
            // with the same sprites.
            int Num = m_WildCtrl.GetTargetNum(0);
            m_OneNumsSpriteAry[0].ResetSpriteList(GetNumSprites(Num));
            m_OneNumsSpriteAry[1].ResetSpriteList(GetNumSprites(Num));
            m_OneNumsSpriteAry[0].Play();
            m_OneNumsSpriteAry[1].Play();
        }
        /// <summary>
        /// Animation Call Play Two Num
        /// </summary>
        /// <param name="Index"></param>
        private void AnimCallPlayTwoNum(int Index) {
            int Num = m_WildCtrl.GetTargetNum(Index);
            // Each digit position owns two consecutive slots. For example, Index 1 maps to slots 2
            // and 3.
            int TempIndex = Index * 2;
            m_TwoNumsSpriteAry[TempIndex].ResetSpriteList(GetNumSprites(Num));
            m_TwoNumsSpriteAry[TempIndex + 1].ResetSpriteList(GetNumSprites(Num));
            m_TwoNumsSpriteAry[TempIndex].Play();
            m_TwoNumsSpriteAry[TempIndex + 1].Play();
        }
        /// <summary>
        /// Animation Call Play Three Num
        /// </summary>
        /// <param name="Index"></param>
        private void AnimCallPlayThreeNum(int Index) {
            int Num = m_WildCtrl.GetTargetNum(Index);
            // Uses the same pairing as the two-digit layout. For example, Index 2 maps to slots 4
            // and 5.
            int TempIndex = Index * 2;
            m_ThreeNumsSpriteAry[TempIndex].ResetSpriteList(GetNumSprites(Num));
            m_ThreeNumsSpriteAry[TempIndex + 1].ResetSpriteList(GetNumSprites(Num));
            m_ThreeNumsSpriteAry[TempIndex].Play();
            m_ThreeNumsSpriteAry[TempIndex + 1].Play();
        }
#endregion
    }
}
#endregion
