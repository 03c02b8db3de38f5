/*
 * Drives four bat indicators, each with a default object and a lit animator, and keeps the lit
 * state in BatItem.IsLighting. StartGame sets the state directly with a Loop. OpenLight and
 * CloseLight play the Start and End triggers and sounds only when the state changes.
 * OnStartComplete and OnEndComplete finish those transitions, and PlayLoop keeps the loops in
 * step.
 */
using UnityEngine;

namespace QUAVATO
{
	public class G77_BatsCtrl : MonoBehaviour
	{
		[SerializeField] private BatItem[] m_BatAry;

		private void Awake()
		{
			Init();
		}

		/// <summary>
		/// 初始化
		/// </summary>
		public void Init()
		{
			// Four is fixed here and below, so m_BatAry needs at least four items.
			for (int i = 0; i < 4; i++)
			{
				m_BatAry[i].IsLighting = false;
			}
		}

		/// <summary>
		/// 依據Bet籌碼開啟蝙蝠
		/// </summary>
		public void StartGame(int Index, bool IsLight)
		{
			m_BatAry[Index].IsLighting = IsLight;
			m_BatAry[Index].LightBatAnima.gameObject.SetActive(IsLight);
			m_BatAry[Index].LightBatAnima.ResetTrigger("End");

			if (IsLight)
			{
				m_BatAry[Index].LightBatAnima.Play("Loop", 0, 0);
			}
		}

		/// <summary>
		/// 開啟亮起蝙蝠
		/// </summary>
		public void OpenLight(int Index)
		{
			bool IsAlreadyLight = m_BatAry[Index].IsLighting;

			m_BatAry[Index].IsLighting = true;
			m_BatAry[Index].LightBatAnima.gameObject.SetActive(true);
			m_BatAry[Index].LightBatAnima.ResetTrigger("End");
			
			// A bat that is already lit gets no Start trigger and no sound.
			if (!IsAlreadyLight)
			{
				m_BatAry[Index].LightBatAnima.SetTrigger("Start");
				PlayOpenLightAudio();
			}
		}

		/// <summary>
		/// 關閉亮起蝙蝠
		/// </summary>
		public void CloseLight(int Index)
		{
			m_BatAry[Index].IsLighting = false;
			
			// The End trigger and sound need an initialized animator; otherwise only the flag is
			// cleared.
			if (m_BatAry[Index].LightBatAnima.isInitialized)
			{
				m_BatAry[Index].LightBatAnima.SetTrigger("End");
				PlayCloseLightAudio();
			}
		}

		public void RevertAllBat()
		{
			for (int i = 0; i < 4; i++)
			{
				RevertBat(i);
			}
		}

		public void RevertBat(int Index)
		{
			m_BatAry[Index].DefaultBat.SetActive(true);
			if (m_BatAry[Index].IsLighting)
			{
				m_BatAry[Index].LightBatAnima.gameObject.SetActive(true);
				PlayLoop(Index);
			}
		}

		public void CloseBat(int Index)
		{
			m_BatAry[Index].DefaultBat.SetActive(false);
			m_BatAry[Index].LightBatAnima.gameObject.SetActive(false);
		}

		public bool CheckBatIsLight(int Index)
		{
			return m_BatAry[Index].IsLighting;
		}

		/// <summary>
		/// Copies the normalized time of the first other bat found in Loop, so all lit loops play
		/// in phase. If none is looping, it starts at 0.
		/// </summary>
		private void PlayLoop(int Index)
		{
			float tAmount = 0;
			for (int i = 0; i < 4; i++)
			{
				if (i != Index && m_BatAry[i].LightBatAnima.isInitialized)
				{
					if (m_BatAry[i].LightBatAnima.GetCurrentAnimatorStateInfo(0).IsName("Loop"))
					{
						tAmount = m_BatAry[i].LightBatAnima.GetCurrentAnimatorStateInfo(0).normalizedTime;
						break;
					}
				}
			}
			m_BatAry[Index].LightBatAnima.Play("Loop", 0, tAmount);
		}

		public void OnStartComplete(int Index)
		{
			if (m_BatAry[Index].IsLighting)
			{
				PlayLoop(Index);
			}
		}

		public void OnEndComplete(int Index)
		{
			// Hides the lit object only if the bat was not relit while End played.
			if (!m_BatAry[Index].IsLighting)
			{
				m_BatAry[Index].LightBatAnima.gameObject.SetActive(false);
			}
		}

		private void PlayOpenLightAudio() //賠率燈亮
		{
			SlotAudioManager.Instance.PlayOnce("77_goldenreel_on", null, true);
		}

		private void PlayCloseLightAudio() //賠率燈滅
		{
			SlotAudioManager.Instance.PlayOnce("77_goldenreel_off", null, true);
		}

		/// <summary>
		/// Inspector data for one bat. IsLighting is hidden and changed only through the
		/// controller's methods.
		/// </summary>
		[System.Serializable]
		public class BatItem
		{
			public GameObject DefaultBat;
			public Animator LightBatAnima;
			[HideInInspector] public bool IsLighting;
		}
	}
}
