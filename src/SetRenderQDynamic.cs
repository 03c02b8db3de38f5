/*
 * Keeps particle, mesh and skinned-mesh renderers drawn just in front of or behind a UIWidget. It
 * does this by copying the widget's draw call render queue to their materials on every late
 * update. The component registers OnLateUpdate with MonoUpdater while enabled and removes it on
 * disable, so the two calls must stay paired. Each RenderJob links one widget to its renderers.
 */
using UnityEngine;

public class SetRenderQDynamic : MonoBehaviour
{
	public enum RenderType
	{
		FRONT,   
		BACK,   
	}

	[System.Serializable]
	public class RenderJob
	{
		public UIWidget m_GapTarget;
		public ParticleSystem m_ParticleSystem;
		public MeshRenderer m_MeshRenderer;
		public SkinnedMeshRenderer m_SkinnedMeshRenderer;
		public RenderType m_type;
		/// <summary>
		/// Holds the last queue written to this job's materials; a new write happens only when the
		/// computed queue differs from it.
		/// </summary>
		public int m_lastQueue;
	}

	public RenderJob[] m_RenderJobs;

	private void OnDestroy()
	{
        if (m_RenderJobs != null)
        {
            for (int i = 0; i < m_RenderJobs.Length; ++i)
            {
                m_RenderJobs[i] = null;
            }

            m_RenderJobs = null;
        }
    }

	private void OnEnable()
	{
        if (MonoUpdater.Instance != null)
        {
            MonoUpdater.Instance.AddToLateUpdate(OnLateUpdate);
        }
        else
        {
            Debug.Log("MonoUpdater 不存在，請找Client！", Debug.PrintLevel.all);
        }
	}

	private void OnDisable()
	{
        if (MonoUpdater.Instance != null)
        {
            MonoUpdater.Instance.DelToLateUpdate(OnLateUpdate);
        }
        else
        {
            Debug.Log("MonoUpdater 不存在，請找Client！", Debug.PrintLevel.all);
        }
    }

    private void OnLateUpdate()
	{
        if (m_RenderJobs == null || m_RenderJobs.Length == 0)
        {
            return;
        }

		foreach (RenderJob curRDJob in m_RenderJobs) 
		{
			// An incomplete job is skipped; jobs after it are still updated this frame.
			if (curRDJob.m_GapTarget == null || curRDJob.m_GapTarget.drawCall == null ||
				(curRDJob.m_ParticleSystem == null && curRDJob.m_MeshRenderer == null && curRDJob.m_SkinnedMeshRenderer == null))
				continue;

			int renderQ = curRDJob.m_GapTarget.drawCall.renderQueue;
			// FRONT puts the renderers one queue above the widget and BACK one below, so a draw
			// call at 3000 gives 3001 or 2999.
			renderQ += (curRDJob.m_type == RenderType.FRONT) ? 1 : -1;
			if (curRDJob.m_lastQueue != renderQ)
			{
				curRDJob.m_lastQueue = renderQ;
				if (curRDJob.m_ParticleSystem != null)
				{
					// Renderer.material gives this renderer its own material instance, so the
					// queue change does not alter the shared material asset.
					curRDJob.m_ParticleSystem.GetComponent<Renderer>().material.renderQueue = curRDJob.m_lastQueue;
				}

				if (curRDJob.m_MeshRenderer != null)
				{
					curRDJob.m_MeshRenderer.GetComponent<Renderer>().material.renderQueue = curRDJob.m_lastQueue;
				}

				if (curRDJob.m_SkinnedMeshRenderer != null)
				{
					// Every material on the skinned mesh gets the same queue.
					for (int matIndex=0; matIndex<curRDJob.m_SkinnedMeshRenderer.GetComponent<Renderer>().materials.Length; ++matIndex)
						curRDJob.m_SkinnedMeshRenderer.GetComponent<Renderer>().materials[matIndex].renderQueue = curRDJob.m_lastQueue;
					}
			}
		}
	}
}
