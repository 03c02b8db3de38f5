/*
 * Gives static Join and Disjoin calls that forward a member to an event club founder. The founder
 * is taken from EventClub.Instance on first use and kept in a static field.
 */
using UnityEngine;
namespace JallaNia
{
    /// <summary>
    /// The Extension for using EventClub.Instance API easily.
    /// </summary>
    public static class EventClubExtension
    {
        #region Static Property
        private static IEventClubFounder Founder
        {
            get
            {
                // The founder is only fetched while the cache is null, so later calls reuse the
                // first instance they got.
                if ( m_Founder == null )
                {
                    m_Founder = EventClub.Instance;
                }
                return m_Founder;
            }
        }
        #endregion//Static Property

        #region Static API
        public static void Join( IEventClubMember Member )
        {
            Founder.Join(Member);
        }

        public static void Disjoin(IEventClubMember Member)
        {
            Founder.Disjoin(Member);
        }
        #endregion//Static API

        #region Static Field
        private static IEventClubFounder m_Founder = null;
        #endregion//Static Field
    }
}
