namespace QUAVATO
{
	using UnityEngine;
	using SlotGameEx;

	/// <summary>
	/// G83 little symbol show ctrl.
	/// </summary>
	public class G83_LittleSymbolShowCtrl : MonoBehaviour
	{
		/// <summary>
		/// symbol id list
		/// </summary>
		[SerializeField]
		private int[] m_SymbolIDAry;

		/// <summary>
		/// symbol spirte list
		/// </summary>
		[SerializeField]
		private Sprite[] m_SymbolSpriteAry;

		/// <summary>
		/// symbol image
		/// </summary>
		[SerializeField]
		private SpriteRenderer m_SymbolImage;

		/// <summary>
		/// shiny image
		/// </summary>
		[SerializeField]
		private SpriteRenderer m_ShinyImage;

		/// <summary>
		/// 喘息時間
		/// </summary>
		[SerializeField]
		private float m_fAnimeTime = 2f;

		/// <summary>
		/// 喘息次數
		/// </summary>
		[SerializeField]
		private int m_iAnimeCount = 2;

		/// <summary>
		/// animation delta time
		/// </summary>
		private float m_fDeltaTime = 0f;

		/// <summary>
		/// symbol zoom speed
		/// </summary>
		[SerializeField]
		private float m_fSymbolZoomSpeed = 10f;

		/// <summary>
		/// Shiny遮罩透明度
		/// </summary>
		[SerializeField]
		private float m_fShinyAlphaSpeed = 10f;

		/// <summary>
		/// Shiny遮罩自轉速度
		/// </summary>
		[SerializeField]
		private float m_fShinyRotationSpeed = 100f;

		/// <summary>
		/// Delay Time
		/// </summary>
		[SerializeField]
		private float m_fDelayTime = 0.2f;
		/// <summary>
		/// Counts down the pause before a new grow cycle starts. While it is above 0 the animation
		/// freezes.
		/// </summary>
		private float m_fDelayCountTime = 0f;

		/// <summary>
		/// 翻轉的標籤
		/// </summary>
		private float m_fFilpFlop = 1f;

		/// <summary>
		/// change symbol
		/// </summary>
		/// <param name="_SymbolID"></param>
		public void ChangeSymbol(int _SymbolID)
		{
			for (int i = 0; i < m_SymbolIDAry.Length; i++)
			{
				// An unknown id keeps the current sprite.
				if (_SymbolID == m_SymbolIDAry[i])
				{
					m_SymbolImage.sprite = m_SymbolSpriteAry[i];
					break;
				}
			}
		}

		#region MonoBehaviour
		/// <summary>
		/// On enable.
		/// </summary>
		private void OnEnable()
		{
			m_fDeltaTime = 0f;
			m_ShinyImage.color = new Color(1f, 1f, 1f, 0f);
			// The pulse always starts from a scale of 100 and a transparent shine, so each enable
			// replays the same sequence.
			m_SymbolImage.transform.localScale = new Vector3(100, 100, 100);
			m_ShinyImage.transform.localScale = new Vector3(100, 100, 100);
			m_fFilpFlop = 1f;
		}

		/// <summary>
		/// Fixeds the update.
		/// </summary>
		private void FixedUpdate()
		{
			if (m_fDelayCountTime > 0)
			{
				m_fDelayCountTime -= Time.fixedDeltaTime;
				return;
			}
			else if (m_fDelayCountTime <= 0)
			{
				float fixed_time = Time.fixedDeltaTime;
				m_fDeltaTime += fixed_time;
				float m_NowShinyAngle = m_ShinyImage.transform.localEulerAngles.z;
				m_ShinyImage.transform.localEulerAngles = new Vector3(0, 0, m_NowShinyAngle + (fixed_time * m_fShinyRotationSpeed));
				Vector3 _symbolScale = m_SymbolImage.transform.localScale;

				m_SymbolImage.transform.localScale = 
				new Vector3(_symbolScale.x + (fixed_time * m_fFilpFlop * m_fSymbolZoomSpeed),
								_symbolScale.x + (fixed_time * m_fFilpFlop * m_fSymbolZoomSpeed));

				Color _shinyColor = m_ShinyImage.color;
				m_ShinyImage.color = new Color(1f, 1f, 1f, _shinyColor.a + (fixed_time * m_fFilpFlop * m_fShinyAlphaSpeed));
				// Each phase lasts m_fAnimeTime / m_iAnimeCount seconds, which is 1 second with
				// the defaults. A count of 0 would divide by zero.
				if (m_fDeltaTime >= m_fAnimeTime / m_iAnimeCount)
				{
					m_fDeltaTime = 0;
					m_fFilpFlop = m_fFilpFlop * -1f;
					// The pause applies only when a shrink phase ends, before growing starts
					// again.
					if (m_fFilpFlop == 1f)
					{
						m_fDelayCountTime = m_fDelayTime;
					}
				}
			}
		}
		#endregion
	}
}
