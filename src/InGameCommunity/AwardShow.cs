/*
 * Shows one award banner from a fixed set and hides it again after m_fInactiveTime seconds. Each
 * SetAwardAndPerform call stops any pending hide, hides every banner, activates the one for the
 * requested type and restarts the hide timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace InGameCommunity
{
	public class AwardShow : MonoBehaviour
	{
		[SerializeField] private GameObject[] m_AwardGOAry;
		[SerializeField] private float m_fInactiveTime;

		private GameObject m_TargetGO;
		private Coroutine m_InactiveRoutine;

		public void SetAwardAndPerform_Test(JSON _data)
		{
			// Values 0 to 3 map to the four award types; any other value does nothing.
			switch (_data.ToInt("award_type"))
			{
			case 0 : SetAwardAndPerform(AwardType.BIG_WIN);
				break;
			case 1 : SetAwardAndPerform(AwardType.MEGA_WIN);
				break;
			case 2 : SetAwardAndPerform(AwardType.SUPER_WIN);
				break;
			case 3 : SetAwardAndPerform(AwardType.FREE_GAME);
				break;
			}
		}

		public void SetAwardAndPerform(AwardType _awardType) 
		{
			if (m_InactiveRoutine != null)
				StopCoroutine(m_InactiveRoutine);

			for (int i = 0; i < m_AwardGOAry.Length; i++)
			{
				m_AwardGOAry[i].SetActive(false);
			}

			for (int i = 0; i < m_AwardGOAry.Length; i++)
			{
				// The banner at index (int)_awardType - 1 is shown; if no index matches,
				// m_TargetGO keeps the banner from the previous call.
				if (i == (int)_awardType - 1)
				{
					m_AwardGOAry[i].SetActive(true);
					m_TargetGO = m_AwardGOAry[i];
				}
			}
			
			m_InactiveRoutine = StartCoroutine(InactiveObjectRoutine());
		}

		private IEnumerator InactiveObjectRoutine()
		{
			yield return new WaitForSeconds(m_fInactiveTime);
			m_TargetGO.SetActive(false);
		}
	}
}
