/*
 * A pooled flying score label. SetData fills both texts and gives AutoDespawnObj its pool, and
 * ChangeNormalAlpha fades the normal text. ShowEnd fades the glow, grows the text and calls
 * CallCompleteEvent by name after 0.55 seconds.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO {
    public class G95_FlyTextCtrl : MonoBehaviour {
        [SerializeField]
        private AutoDespawnObj m_AutoDespawnObj = null;
        [SerializeField]
        private Text m_NormalText = null;
        [SerializeField]
        private Text m_GlowText = null;

        private Vector3 m_OriginScaleVect = Vector3.one;

        void Awake() {
            // The prefab's scale is cached once so that OnEnable can undo ShowEnd's enlargement
            // and fades each time the pooled object is reused.
            m_OriginScaleVect = m_NormalText.transform.localScale;
        }

        void OnEnable() {
            m_NormalText.transform.localScale = m_OriginScaleVect;
            m_NormalText.canvasRenderer.SetAlpha(1.0f);
            m_GlowText.canvasRenderer.SetAlpha(1.0f);
        }

        public void SetData(PathologicalGames.SpawnPool Pool, string Str) {
            m_AutoDespawnObj.SetPool(Pool);
            m_NormalText.text = Str;
            m_GlowText.text = Str;
        }

        public void ChangeNormalAlpha() {
            m_NormalText.CrossFadeAlpha(0.0f, 0.25f, false);
        }

        public void ShowEnd() {
            m_GlowText.CrossFadeAlpha(0.0f, 0.5f, false);
            m_NormalText.transform.DOScale(1.2f, 0.5f).SetId("G95ProcessTween");
            m_AutoDespawnObj.Invoke("CallCompleteEvent", 0.55f);
        }
    }
}
