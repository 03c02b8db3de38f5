/*
 * Small helpers for the jackpot effect: restart the background glow, raise or lower the draw depth
 * of the listed widgets, and let the jackpot wheel spin.
 */
using UnityEngine;

namespace ALLAVEX {
    public class G51_SpecialJPAwardEffect : MonoBehaviour {
        [SerializeField]
        private GameObject m_JP_BG_Effect;//JP背景發光特效
        [SerializeField]
        private UIWidget[] m_JPObjSprite;//JP相關的元件精靈
        [SerializeField]
        private G51_JackpotWheelCtrl m_JackpotWheelCtrl;//JP小轉輪的控制

        //Func:設定物件開啟
        public void ActiveEffect() {
            // Switching off first makes the following SetActive(true) re-enable the object even if
            // it is already active, so its enable logic runs again.
            m_JP_BG_Effect.SetActive(false);
            m_JP_BG_Effect.SetActive(true);
        }

        //Func:增加物件深度
        public void AddSpriteDepth() {
            for (int i = 0; i < m_JPObjSprite.Length; ++i) {
                // Add and Sub shift by the same 20, so a matched pair returns each widget to its
                // starting depth.
                m_JPObjSprite[i].depth = m_JPObjSprite[i].depth + 20;
            }
        }

        //Func:減少物件深度
        public void SubSpriteDepth() {
            for (int i = 0; i < m_JPObjSprite.Length; ++i) {
                m_JPObjSprite[i].depth = m_JPObjSprite[i].depth - 20;
            }
        }

        //Func:讓小轉輪可以啟動
        public void OpAnimEnd() {
            m_JackpotWheelCtrl.SpinEnableOn();
        }

    }
}
