/*
 * Raises the render queue of this object's renderer material so it draws after a UI panel's draw
 * calls. It works on a per-object copy of the material, which is destroyed along with the
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
	public float m_fDelayInitTime;

	public UIPanel m_panel;
    private Material mMat;

	public int renderQueue = 3000;

	/// <summary>
	/// With a panel assigned, setup is deferred through DelaySetRender until m_fDelayInitTime
	/// seconds and then the end of a frame have passed; otherwise it runs at once.
	/// </summary>
	void Start()
	{
        if (m_panel != null)
        {
            StartCoroutine(DelaySetRender());
        }
        else
        {
            SetRender();
        }
	}

	private IEnumerator DelaySetRender()
	{
		yield return new WaitForSeconds(m_fDelayInitTime);

		yield return new WaitForEndOfFrame();

		SetRender();
	}

	void SetRender()
	{
        if (m_panel != null)
        {
            List<UIDrawCall> list = m_panel.drawCalls;
            if (list != null && list.Count > 0)
            {
                // The queue is only ever raised, to one above the panel's last draw call when that
                // is higher: a last queue of 3050 turns 3000 into 3051, while a value of 3100
                // stays 3100.
                renderQueue = renderQueue < (list[list.Count - 1].renderQueue + 1) ?
                              (list[list.Count - 1].renderQueue + 1) : renderQueue;
            }
        }

        Renderer render = this.GetComponent<Renderer>();

        if(render == null)
        {
            ParticleSystem particle = this.GetComponent<ParticleSystem>();
            
            if(particle != null)
            {
                render = particle.GetComponent<Renderer>();
            }
        }

        if (render != null)
        {
            // Copying sharedMaterial gives this renderer its own material, so other users of the
            // shared material keep their queue; OnDestroy frees the copy.
            mMat = new Material(render.sharedMaterial);
            mMat.renderQueue = renderQueue;
            render.material = mMat;
        }
	}

    private void OnDestroy()
    {
        if(mMat != null)
        {
            Destroy(mMat);
        }
    }
}
