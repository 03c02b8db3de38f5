using System;
using System.Collections.Generic;

namespace JallaNia
{
    /// <summary>A member of the event club: receives the club's messages.</summary>
    public interface IEventClubMember
    {
        void OnReceiveClubMessage(string Cmd, IEventClubMember Sender, EventArgs Args, Action<string, IEventClubMember, EventArgs> CallBack = null);
    }

    /// <summary>Keeps the club's member list.</summary>
    public interface IEventClubFounder
    {
        void Join(IEventClubMember Member);
        void Disjoin(IEventClubMember Member);
    }

    /// <summary>The fish table's event club: the objects that take part in club messages.</summary>
    public class EventClub : IEventClubFounder
    {
        static EventClub m_Instance;
        public static EventClub Instance { get { return m_Instance ?? (m_Instance = new EventClub()); } }

        readonly List<IEventClubMember> m_Members = new List<IEventClubMember>();

        public void Join(IEventClubMember Member)
        {
            if (Member != null && !m_Members.Contains(Member))
            {
                m_Members.Add(Member);
            }
        }

        public void Disjoin(IEventClubMember Member)
        {
            m_Members.Remove(Member);
        }
    }
}
