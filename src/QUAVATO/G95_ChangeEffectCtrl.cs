/*
 * Controls one symbol change effect. SetData picks the sprites and the win text. ShowWait,
 * ShowChange, ShowScore and ShowPrepareFly each restart an Animator state from its beginning on
 * layer 0. OnPrepareMoveScoreComplete hands the effect back through the callback stored by the
 * latest ShowPrepareFly, and that callback is cleared on destroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace QUAVATO {
    public class G95_ChangeEffectCtrl : MonoBehaviour {
        Action<G95_ChangeEffectCtrl> Event_PrepareMoveScoreFinished = null;

        [SerializeField]
        private Animator m_Animator = null;
        [SerializeField]
        private UGUISpriteChange m_NormalSpriteChanger = null;
        [SerializeField]
        private UGUISpriteChange m_SpecialSpriteChanger = null;
        [SerializeField]
        private UGUISpriteChange m_GlowSpriteChanger = null;
        [SerializeField]
        private Text m_NormalText = null;
        [SerializeField]
        private Text m_GlowText = null;

        private void OnDestroy() {
            Event_PrepareMoveScoreFinished = null;
        }

        public void SetData(int SymID, long Win) {
            // Only the last digit of the symbol ID selects the sprite, so IDs 1, 11 and 21 all use
            // sprite 1.
            int SpriteID = SymID % 10;

            m_NormalSpriteChanger.ChangeSprite(SpriteID);
            m_SpecialSpriteChanger.ChangeSprite(SpriteID);
            m_GlowSpriteChanger.ChangeSprite(SpriteID);

            m_NormalText.text = SlotBaseFunc.ScoreAbbr(Win, 0);
            // The glow text mirrors the normal text, which GetTextContent later returns as the
            // flying score.
            m_GlowText.text = m_NormalText.text;
        }

        public void ShowWait() {
            m_Animator.Play("Wait", 0, 0.0f);
        }

        public void ShowChange() {
            m_Animator.Play("Change", 0, 0.0f);
        }

        public void ShowScore() {
            m_Animator.Play("TextAppear", 0, 0.0f);
        }

        public void ShowPrepareFly(Action<G95_ChangeEffectCtrl> CompleteEvent) {
            // A later call replaces any earlier callback.
            Event_PrepareMoveScoreFinished = CompleteEvent;
            m_Animator.Play("TextCollect", 0, 0.0f);
        }

        public Vector3 GetTextPos() {
            return m_NormalText.transform.position;
        }

        public string GetTextContent() {
            return m_NormalText.text;
        }

        public void OnPrepareMoveScoreComplete() {
            if (Event_PrepareMoveScoreFinished != null) {
                Event_PrepareMoveScoreFinished(this);
            }
        }
    }
}
