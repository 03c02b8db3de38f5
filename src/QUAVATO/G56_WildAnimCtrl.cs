/*
 * Switches a symbol animation between its normal look and a free-game look that shows a
 * multiplier, and sets the depths of its sprites; every enable returns it to the normal look.
 */
using UnityEngine;

namespace QUAVATO
{
    public class G56_WildAnimCtrl : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_NormalObj;
        [SerializeField]
        private GameObject m_FreeGameObj;

        [SerializeField]
        private UISprite m_NormalSprite;
        [SerializeField]
        private UISprite m_FGSprite;
        [SerializeField]
        private UISprite m_FGOdds;
        [SerializeField]
        private UISprite m_FGOddsLight;


        void Start()
        {

        }

        private void OnEnable()
        {
            ResetAnim();
        }

        private void ResetAnim()
        {
            m_NormalObj.SetActive(true);
            m_FreeGameObj.SetActive(false);
        }

        public void SetFreeGameWild(int _odds)
        {
            // Only odds 2 to 4 switch to the free-game look, using sprites named "x" plus the
            // value (for example "x3"); any other value shows the normal look.
            if (2 <= _odds && _odds <= 4)
            {
                m_FGOdds.spriteName = "x" + _odds;
                m_FGOddsLight.spriteName = "x" + _odds;
                m_NormalObj.SetActive(false);
                m_FreeGameObj.SetActive(true);
            }
            else
            {
                m_NormalObj.SetActive(true);
                m_FreeGameObj.SetActive(false);
            }
        }

        public void SetSpriteDepth(int _wheelIndex, int _symbolIndex)
        {
            // Three depths per slot: the base for both symbol sprites, +1 for the odds and +2 for
            // its light. For example, wheel 1 with index 2 gives (6 + 2 - 1) * 3 = 21, then 22 and
            // 23.
            int _depth = (_wheelIndex * 6 + _symbolIndex - 1) * 3;
            m_NormalSprite.depth = _depth;
            m_FGSprite.depth = _depth;
            m_FGOdds.depth = _depth + 1;
            m_FGOddsLight.depth = _depth + 2;
        }
    }
}
