/*
 * Abstract base for weapon-card UI panels. Initialize stores the PlayerUICtrl and then runs the
 * subclass's Init. StartUIAction looks up the handler stored in m_WeaponCardUIActions for an
 * action type and passes it optional JSON data. BetToString formats a bet total as a short label
 * for subclasses to show.
 */
using UnityEngine;
using DG.Tweening;
using ValriZo;
using System.Collections.Generic;

namespace JallaNia
{
    public abstract class WeaponCardPlayerUI : MonoBehaviour
    {
        protected PlayerUICtrl                          m_PlayerUICtrl;
        protected SkillModel                            m_SkillModel;


        protected Dictionary<WeaponCardUIAction, System.Action<JSON>>
                                                        m_WeaponCardUIActions = new Dictionary<WeaponCardUIAction, System.Action<JSON>>();


        protected abstract void Init();
        /// <summary>
        /// m_PlayerUICtrl is assigned before Init runs, so a subclass's Init can already use it.
        /// </summary>
        public void Initialize(PlayerUICtrl playerUICtrl)
        {
            m_PlayerUICtrl = playerUICtrl;
            Init();
        }


        public void SetSkillModel(SkillModel skillModel)
        {
            m_SkillModel = skillModel;
        }


        public void StartUIAction(WeaponCardUIAction actionType, JSON data = null)
        {
            System.Action<JSON> action = null;

            // TryGetValue leaves action null for an unregistered type, so an unknown action, like
            // a handler stored as null, does nothing and throws nothing.
            m_WeaponCardUIActions.TryGetValue(actionType, out action);

            if (action != null)
                action(data);
        }


        /// <summary>
        /// The bet is multiplied by iUseCount first, so 5,000 with 4 uses gives 20,000, which
        /// becomes "20K". A total that is not a whole thousand, such as 12,500, prints in full as
        /// "12,500". From 10,000,000 up the value is cut to whole millions, so 12,500,000 gives
        /// "12M". Totals below 10,000 print in full with group separators.
        /// </summary>
        protected virtual string         BetToString          (double dBet, int iUseCount = 1)
        {
            dBet *= iUseCount;

            string sBet = string.Empty;
            
            if (dBet >= 10000  &&  dBet < 10000000  &&  dBet % 1000 == 0)
            {
                int iBet = (int)(dBet / 1000);
                sBet = string.Format("{0:N0}" , iBet) + "K";
            }
            else if (dBet >= 10000000)
            {
                int iBet = (int)(dBet / 1000000);
                sBet = string.Format("{0:N0}" , iBet) + "M";
            }
            else
                sBet = string.Format("{0:N0}" , dBet);

            return sBet;
        }
    }
}
