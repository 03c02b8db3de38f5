/*
 * Counts the displayed score up to each new higher target over m_Duration seconds with a
 * coroutine, and plays particles and a sound when the target rises.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PKTournament
{
	public class PKTourContestTopBarScore : MonoBehaviour
	{
        public delegate void PlaySoundAction(int _id, bool isLoop = false);

        public static event PlaySoundAction PlaySound;

        public UILabel 			m_ScoreLabel;
		
		public GameObject		m_ScoreCountUpParticleEffect;
		
		[Header("Parameter Settings")]
		public float 			m_Duration;
		
		private ParticleSystem[]	m_ScoreCountUpParticleAry;
		
		private float			m_fCurrentScore;
		private float 			m_fCountingFromScore;
		private float 			m_fCountingToScore;
		private bool			m_IsCounting = false;
		private float			m_fAccTime = 0;
		
		private Coroutine		m_UpdateScoreRoutine;
		
		private void Awake()
		{
			m_ScoreCountUpParticleAry = m_ScoreCountUpParticleEffect.GetComponentsInChildren<ParticleSystem>();
		}
		
		private void Start()
		{
			m_fCurrentScore = 0;
			m_fCountingFromScore = 0;
			
			m_ScoreLabel.text = "-";
		}
		
		public void ResetToZero()
		{
			m_fCountingFromScore = 0;
			m_ScoreLabel.text = "0";
		}
		
		public void UpdateScore(float _targetScore)
		{
			// Only a higher target restarts the count from the shown value. A lower or equal
			// target keeps the old target and timing, and the coroutine restart below just resumes
			// it. Example: counting from 100 toward 300 with m_Duration 2, after 0.5 s t is 0.25
			// and the label shows 150.
			if(_targetScore > m_fCurrentScore)
			{
				m_fCountingFromScore = m_fCurrentScore;
				m_fCountingToScore = _targetScore;
				m_fAccTime = 0.0f;
				
				foreach(ParticleSystem _ParticleEffect in m_ScoreCountUpParticleAry)
				{
					_ParticleEffect.Clear();
					_ParticleEffect.Play();
				}

                PlaySound(10, false);
            }
			
			if(m_UpdateScoreRoutine != null) StopCoroutine(m_UpdateScoreRoutine);
			m_UpdateScoreRoutine = StartCoroutine(UpdateScoreRoutine());
		}
		
		public bool IsCountingFinish
		{
			// The exact float comparison holds because the coroutine ends by assigning the target
			// itself.
			get { return !m_IsCounting && m_fCurrentScore == m_fCountingToScore; }
		}
		
		IEnumerator UpdateScoreRoutine()
		{
			while(m_fAccTime / m_Duration < 1.0f)
			{
				m_IsCounting = true;
				
				m_fAccTime += Time.deltaTime;

				float _tarScore = Mathf.Lerp(m_fCountingFromScore, m_fCountingToScore, m_fAccTime / m_Duration);
				m_ScoreLabel.text = string.Format("{0:N0}", _tarScore);
				m_fCurrentScore = _tarScore;
				yield return new WaitForEndOfFrame();
			}

            // Also covers a restart after the time is already used up, where the loop body never
            // runs.
            m_fCurrentScore = m_fCountingToScore;
            m_ScoreLabel.text = string.Format("{0:N0}", m_fCurrentScore);

            m_IsCounting = false;
		}
	}
}
