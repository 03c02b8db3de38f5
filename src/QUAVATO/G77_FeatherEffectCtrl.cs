/*
 * Shows and hides feather effects by index; all are hidden in Awake. When an effect is shown, its
 * optional light object is set to IsLight.
 */
using UnityEngine;

namespace QUAVATO
{
	public class G77_FeatherEffectCtrl : MonoBehaviour
	{
		[SerializeField] private GameObject[] m_FeatherEffectAry;
		[SerializeField] private GameObject[] m_LightOpenObjAry;

		private int m_FeatherCount;
		public int GetFeatherCount
		{
			get { return m_FeatherCount; }
		}

		private void Awake()
		{
			m_FeatherCount = m_FeatherEffectAry.Length;
			for (int i = 0; i < m_FeatherCount; i++)
			{
				m_FeatherEffectAry[i].SetActive(false);
			}
		}

		public void ShowEffect(int Index, bool IsLight)
		{
			// Light entries may be null and are then skipped; feather entries must exist for every
			// index used.
			if (m_LightOpenObjAry[Index] != null)
			{
				m_LightOpenObjAry[Index].gameObject.SetActive(IsLight);
			}
			m_FeatherEffectAry[Index].gameObject.SetActive(true);
		}

		public void HideEffect(int Index)
		{
			m_FeatherEffectAry[Index].gameObject.SetActive(false);
		}
	}
}
