/*
 * Shows tournament progress as a row of light towers with matching effect towers. SetRoundLayer
 * clears the effects and lights the first N towers. ShowNowRound highlights one effect tower.
 * ShowFinalRound runs an endless sweep-and-blink coroutine that ResetTower or OnDestroy stops. The
 * effect towers' Animator integer "Status" takes -1 on reset, 0 during the final sweep and 1 for
 * the current round.
 */
using System.Collections;
using UnityEngine;

namespace PKTournament
{
	public class PKTourRoundTower : MonoBehaviour
	{
		public GameObject[] m_LightTowerAry;
		/// <summary>
		/// ShowFinalWinner indexes this with m_LightTowerAry.Length, so it needs at least as many
		/// entries as the light array.
		/// </summary>
		public GameObject[] m_EffectTowerAry;

		[Header("-Final Animation-----------")]
		public float m_Speed = 0.5f;
		public float m_StopAtFinal = 1f;
		public float m_ShinySpeed = 0.5f;
		public float m_StopAtAllShiny = 0.5f;
		/// <summary>
		/// Number of all-off/all-on blink cycles after each sweep; 0 skips blinking.
		/// </summary>
		public int m_AllShinyAmount;

		private Coroutine m_FinalWinnerCoroutine;

		void OnDestroy()
		{
			if(m_FinalWinnerCoroutine != null)
				StopCoroutine(m_FinalWinnerCoroutine);
		}

		public void SetRoundLayer(int _tarRound)
		{
			// Only negatives are rejected; 0 is accepted and turns every light off.
			if(_tarRound < 0)
			{
				Debug.LogError("Round number can not less than 1. Ori Round : " + _tarRound);
				return;
			}
			else if (_tarRound > 10)
			{
				Debug.LogError("Round number can not greater than 10. We will set it to round 10. Ori Round : " + _tarRound);
				_tarRound = 10;
			}

			InitEffetObjects();

			// With a round of 3, indices 0 to 2 light up and the rest go dark.
			for (int i = 0; i < m_LightTowerAry.Length; i ++ )
			{
				if(i < _tarRound)
				{
					m_LightTowerAry[i].SetActive(true);
				}
				else
				{
					m_LightTowerAry[i].SetActive(false);
				}
			}
		}
        

		public void ShowNowRound(int _tarRound)
		{
			if(m_EffectTowerAry.Length > 0)
			{
				// The round is used directly as a zero-based index, so 3 shows the fourth effect
				// tower, and it must lie within the array.
				m_EffectTowerAry[_tarRound].SetActive(true);
                SetTowerAnimationStatus(_tarRound ,1);
            }
		}

		public void ShowFinalRound()
		{
            m_FinalWinnerCoroutine = StartCoroutine(ShowFinalWinner());
        }

		public void ResetTower()
		{
			if(m_FinalWinnerCoroutine != null)
				StopCoroutine( m_FinalWinnerCoroutine );
			
			InitEffetObjects();
		}

		/// <summary>
		/// Active towers get Status -1 and have every child hidden before being deactivated;
		/// inactive ones are only deactivated.
		/// </summary>
		void InitEffetObjects()
		{
			foreach( GameObject effectTower in m_EffectTowerAry )
			{
				if(effectTower.activeSelf)
				{
					effectTower.GetComponent<Animator>().SetInteger("Status", -1);
				
					foreach (Transform child in effectTower.transform)
					{
						child.gameObject.SetActive(false);	
					}
				}
					
				effectTower.gameObject.SetActive(false);
			}
		}

		void SetTowerAnimationStatus(int Index ,int Status)
		{
			GameObject tempObj = m_EffectTowerAry[Index];
			tempObj.GetComponent<Animator>().SetInteger("Status", Status);

			// includeInactive finds the particle even while it is hidden, and a particle child is
			// required. Status 1 shows it and any other status hides it.
			ParticleSystem particle = tempObj.GetComponentInChildren<ParticleSystem>(true);
            if (Status == 1)
            {
                particle.gameObject.SetActive(true);
            }
            else {
                particle.gameObject.SetActive(false);
            }
        }

		/// <summary>
		/// With 4 towers and m_Speed 0.5, the sweep lights towers one by one over 2 s. Then come
		/// m_AllShinyAmount blinks, each lasting m_StopAtAllShiny plus m_ShinySpeed, then all
		/// towers go off for m_StopAtFinal, and the cycle restarts at index 0.
		/// </summary>
		IEnumerator ShowFinalWinner()
		{
            int m_Count = m_LightTowerAry.Length;
            int i = 0;
            while (true)
            {
                m_EffectTowerAry[i].SetActive(true);
                SetTowerAnimationStatus(i, 0);
                i++;
                yield return new WaitForSeconds(m_Speed);

                // The check comes after the increment and wait, so the last tower has shown for
                // m_Speed seconds before blinking begins.
                if (i == m_Count)
                {
                    for (int k = 0; k < m_AllShinyAmount; k++)
                    {
                        for (int j = 0; j < m_Count; j++)
                        {
                            m_EffectTowerAry[j].SetActive(false);
                        }
                        yield return new WaitForSeconds(m_StopAtAllShiny);

                        for (int j = 0; j < m_Count; j++)
                        {
                            m_EffectTowerAry[j].SetActive(true);
                            SetTowerAnimationStatus(j, 0);
                        }
                        yield return new WaitForSeconds(m_ShinySpeed);
                    }

                    for (int j = 0; j < m_Count; j++)
                        m_EffectTowerAry[j].SetActive(false);
                    
                    yield return new WaitForSeconds(m_StopAtFinal);
                    
                    i = 0;
                }
            }
        }
	}
}
