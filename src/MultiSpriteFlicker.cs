using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 多重圖閃爍效果
/// </summary>
public class MultiSpriteFlicker : MonoBehaviour
{
	[SerializeField] private List<SpriteRenderer> m_SpriteRenderers;

	/// <summary>
	/// 原始顏色
	/// </summary>
	private List<Color> m_Color;
	/// <summary>
	/// 暫存顏色資料
	/// </summary>
	private List<Color> m_TmpColor;

	public void Awake()
	{
		// Both lists match m_SpriteRenderers index for index. A null renderer still gets a
		// placeholder so later indices line up.
		m_Color = new List<Color>(m_SpriteRenderers.Count);
		m_TmpColor = new List<Color>(m_SpriteRenderers.Count);

		for (int i = 0; i < m_SpriteRenderers.Count; i++)
		{
			//remember default color
			Color color = new Color();
			if (m_SpriteRenderers[i] != null)
			{
				color = m_SpriteRenderers[i].color;
			}

			m_Color.Add(color);
			// The restore colours start as the default colours. They are updated whenever
			// Transparent runs.
			m_TmpColor.Add(color);
		}
	}

	/// <summary>
	/// Spriteで変更できる
	/// DOTween
	/// </summary>
	/// <param name="ChangeColor"> change color</param>
	/// <param name="Time"> One cycle Time</param>
	/// <param name="loops">loop count</param>
	/// <param name="IsForce"> break tween</param>
	public void FlickColor(Color ChangeColor, float Time = 0.12f, int loops = 4, bool IsForce = false)
    {
        int i = 0;
        for (; i < m_SpriteRenderers.Count; i++)
        {
			if (m_SpriteRenderers[i] != null)
			{
				//もしDOTween走っている
				if (DOTween.IsTweening(m_SpriteRenderers[i]))
					//強制停止する
					if (IsForce)
					{
						m_SpriteRenderers[i].DOKill();
						m_SpriteRenderers[i].color = Color.white;
					}
					else
						return;


				// The lambda captures the shared loop variable i, which equals Count once the loop
				// finishes. So every callback that runs after the loop restores all renderers.
				m_SpriteRenderers[i].DOColor(ChangeColor, Time)
				.SetLoops(loops, LoopType.Yoyo).OnComplete(() =>
				{
					//already no anymore
					if (i == m_SpriteRenderers.Count)
					{
						//to Default
						for (int j = 0; j < m_SpriteRenderers.Count; j++)
						{
							if (m_SpriteRenderers[j] != null)
							{
								m_SpriteRenderers[j].color = m_TmpColor[j];
							}
						}
					}
				});
			}
        }
    }

	/// <summary>
	/// 半透明化
	/// </summary>
	/// <param name="isTrue"></param>
	public void Transparent(bool isTrue)
	{
		for (int i = 0; i < m_SpriteRenderers.Count; i++)
		{
			if (isTrue)
			{
				var SpriteColor = m_Color[i];
				//Halfness
				SpriteColor.a = 0.5f;
				if (m_SpriteRenderers[i] != null)
				{
					m_SpriteRenderers[i].color = SpriteColor;
				}
			}
			else
			{
				if (m_SpriteRenderers[i] != null)
				{
					m_SpriteRenderers[i].color = m_Color[i];
				}
			}

			// remember color
			if (m_SpriteRenderers[i] != null)
			{
				// Records the colour that a flash restores to on completion.
				m_TmpColor[i] = m_SpriteRenderers[i].color;
            }


		}
	}

	// Update is called once per frame
	void Update()
	{

	}

}
