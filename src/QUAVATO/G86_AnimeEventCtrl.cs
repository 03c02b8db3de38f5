/*
 * Forwards three parameterless calls to optional delegates and plays wild-related sounds through
 * SlotAudioManager. Two of the delegates receive this component, so a listener can tell which
 * instance fired. The sound handles are static and shared by every instance. While a handle of one
 * kind is held, no instance starts another sound of that kind.
 */
using UnityEngine;
using System;

namespace QUAVATO
{
    public class G86_AnimeEventCtrl : MonoBehaviour
    {
        public Action<G86_AnimeEventCtrl> Event_OnChangeWildAnimeEnd;
        public Action<G86_AnimeEventCtrl> Event_OnSymbolBurn;
        public Action Event_OnAnimeEnd;

        public void OnFeatureWildAnimeEnd(){
            if(Event_OnChangeWildAnimeEnd != null){
                Event_OnChangeWildAnimeEnd(this);
            }
        }

        public void OnSymbolBurn(){
            if(Event_OnSymbolBurn != null){
                Event_OnSymbolBurn(this);
            }
        }


        public void OnAnimeEnd(){
            if(Event_OnAnimeEnd != null){
                Event_OnAnimeEnd();
            }
        }

        #region SoundEffect
            static AudioSource m_Wild_Change = null;
            static AudioSource m_Wild_Rotation;
            static AudioSource m_Wild_Burn;
            static AudioSource m_Wild_Horn;

            /// <summary>
            /// Per-instance arm flag. HornSafetyOff sets it and each horn play clears it, so one
            /// arming allows at most one horn.
            /// </summary>
            bool m_bCanSymbolHornPlay;

            public void PlayWildChangeSound(){
                if(m_Wild_Change == null){
                    // The callback given to PlayOnce sets the shared handle back to null. Until
                    // that callback runs, repeated calls from any instance do nothing.
                    m_Wild_Change = SlotAudioManager.Instance.PlayOnce("wild_change", () =>{ m_Wild_Change = null;}, false);
                }
            }

            public void HornSafetyOff(){
                m_bCanSymbolHornPlay = true;
            }

            public void PlayWildHornSound(){//連續轉換時會外露在停輪前，判定不要在播轉換時間就行
                // While a wild-change handle is held the horn is skipped even when armed, and the
                // flag stays set for a later call.
                if(m_Wild_Change == null && m_bCanSymbolHornPlay){
                    m_bCanSymbolHornPlay = false;
                    m_Wild_Horn = SlotAudioManager.Instance.PlayOnce("wild_horn", () =>{ m_Wild_Horn = null;}, false);
                }
            }

            public void PlayWildRotation(){
                if(m_Wild_Rotation == null){
                    m_Wild_Rotation = SlotAudioManager.Instance.PlayOnce("wild_rotation", () =>{ m_Wild_Rotation = null;}, false);
                }
            }

            public void PlayWildBurn(){
                if(m_Wild_Burn == null)
                {
                    m_Wild_Burn = SlotAudioManager.Instance.PlayOnce("wild_burn", () => {m_Wild_Burn = null; }, false);
                }
            }
        #endregion
    }
}
