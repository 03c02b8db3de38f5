/*
 * Rebuilds the fish's collider list from the king spider state, turning the left and right crab
 * checkers on or off to match.
 */
using System.Collections.Generic;
using UnityEngine;

public class KingSpiderColloderHandler : FishColliderHandler
{
    [SerializeField] RadiusChecker m_LeftCrabs;
    [SerializeField] RadiusChecker m_RightCrabs;
    [SerializeField] RadiusChecker m_Body;
    [SerializeField] List<RadiusChecker> m_Others;

    public void    SetKingSpiderState(int state)
    {
        // The list is cleared first so that repeated calls don't stack duplicates. State 1 drops
        // the left crab, state 2 keeps only the body, and any other value restores both crabs. The
        // extra checkers are appended in every case.
        m_ColliderList.Clear();

        if (state == 1)
        {
            m_LeftCrabs.gameObject.SetActive(false);
            m_RightCrabs.gameObject.SetActive(true);
            m_ColliderList.Add(m_RightCrabs);
            m_ColliderList.Add(m_Body);
        }
        else if (state == 2)
        {
            m_RightCrabs.gameObject.SetActive(false);
            m_LeftCrabs.gameObject.SetActive(false);
            m_ColliderList.Add(m_Body);
        }
        else
        {
            m_LeftCrabs.gameObject.SetActive(true);
            m_RightCrabs.gameObject.SetActive(true);
            m_ColliderList.Add(m_LeftCrabs);
            m_ColliderList.Add(m_RightCrabs);
            m_ColliderList.Add(m_Body);
        }

        for (int i = 0; i < m_Others.Count; i++)
        {
            m_ColliderList.Add(m_Others[i]);
        }
    }

}
