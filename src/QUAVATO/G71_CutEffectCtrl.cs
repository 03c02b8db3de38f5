/*
 * Plays a one-shot Spine mask effect and turns its animation callbacks into C# events, each
 * passing this controller. A "symbolchange" event inside the animation raises Event_SymbolChange,
 * and the end of the animation raises Event_Complete. The Spine handlers are attached only by
 * Play, and OnDestroy detaches them.
 */
using Spine;
using Spine.Unity;
using System;
using UnityEngine;

namespace QUAVATO
{
    public class G71_CutEffectCtrl : MonoBehaviour
    {
        public Action<G71_CutEffectCtrl> Event_SymbolChange;
        public Action<G71_CutEffectCtrl> Event_Complete;

        [SerializeField]
        private SkeletonAnimation m_EffectSpine;


        private void OnDestroy()
        {
            m_EffectSpine.state.Event -= OnSpineEvent;
            m_EffectSpine.state.Complete -= OnSpineComplete;
        }

        public void Play(int PosIndex)
        {
            // Initializes the skeleton on demand, so the animation state exists even when Play
            // runs before the component has set itself up.
            if (m_EffectSpine.state == null)
            {
                m_EffectSpine.Initialize(true);
            }

            // Removing before adding keeps one subscription per handler however often Play is
            // called.
            m_EffectSpine.state.Event -= OnSpineEvent;
            m_EffectSpine.state.Complete -= OnSpineComplete;

            m_EffectSpine.state.Event += OnSpineEvent;
            m_EffectSpine.state.Complete += OnSpineComplete;

            // PosIndex 0 plays mask_upnosee and any other value plays mask_allshow; neither clip
            // loops, so the Complete callback follows its end.
            if (PosIndex == 0)
            {
                m_EffectSpine.state.SetAnimation(0, "mask_upnosee", false);
            }
            else
            {
                m_EffectSpine.state.SetAnimation(0, "mask_allshow", false);
            }

            // Applies the new animation at zero elapsed time, so its first pose shows at once
            // rather than on the next regular update.
            m_EffectSpine.Update(0);
        }

        private void OnSpineEvent(TrackEntry trackEntry, Spine.Event e)
        {
            // Spine events with any other name are ignored.
            if (e.Data.Name == "symbolchange")
            {
                if (Event_SymbolChange != null)
                {
                    Event_SymbolChange(this);
                }
            }
        }

        private void OnSpineComplete(TrackEntry trackEntry)
        {
            if (Event_Complete != null)
            {
                Event_Complete(this);
            }
        }
    }
}
