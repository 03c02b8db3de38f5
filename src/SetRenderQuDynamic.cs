/*
 * Each fixed step, this shifts the render queue of particle, mesh and skinned mesh materials, and
 * of a second widget's draw call, so they draw just in front of or behind a target UI widget's
 * draw call. Start copies m_TargetObj, when set, into every job's m_GapTarget before any queue is
 * computed. Each job stores the last queue it applied, so renderers are only written when the
 * target's queue or the offset changes. In shared-material mode, one cached particle material and
 * one cached mesh material are reused across jobs.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetRenderQuDynamic : MonoBehaviour {	
	/// <summary>
	/// When set, this replaces the m_GapTarget of every job at Start; when null, each job keeps the
	/// target it was given.
	/// </summary>
	public UIWidget m_TargetObj;
	public RenderJob[] m_RenderJobs;

	////////// private ///////// 
	// store material of particle
	private Material mParticleMaterial;
	// store material of mesh
	private Material mMeshMaterial;
	// store material of skinned mesh
	private List<Material> mSkinnedMeshMaterial = new List<Material>();
	
	////////// function ///////// 
	void Start(){
		// Start runs before the first FixedUpdate, so jobs have their target before FixedRQueue
		// first reads it.
		if (m_TargetObj != null){
			for(int i = 0; i < m_RenderJobs.Length; i++){
                m_RenderJobs[i].m_GapTarget = m_TargetObj;
			}
		}
	}

	void OnDestroy()
	{
		if (m_RenderJobs != null)
		{
			for(int i = 0; i < m_RenderJobs.Length; i++){
				m_RenderJobs[i] = null;
			}
			m_RenderJobs = null;
		}
	}
	
	/// <summary>
	/// This runs at the physics step rate, so queue changes on the target are picked up within one
	/// fixed step.
	/// </summary>
	void FixedUpdate () {
        FixedRQueue();
	}

	public void FixedRQueue()
	{
		// Any job that has no target or draw call yet, or nothing to drive, is skipped; the jobs
		// after it are still updated this step.
		if (m_RenderJobs == null || m_RenderJobs.Length == 0)
			return;
		
		foreach(RenderJob job in m_RenderJobs)
		{
            if (job.m_GapTarget == null || job.m_GapTarget.drawCall == null || (job.m_ParticleSystem == null && job.m_MeshRenderer == null && job.m_SkinnedMeshRenderer == null && job.m_WidgetRenderer == null))
			{
				continue;
			}
			
			// The job's queue is the target draw call's queue plus or minus m_Position, e.g. 3000
			// with FRONT and 1 gives 3001, and with BACK and 2 gives 2998.
			int nRenderQueue = job.m_GapTarget.drawCall.renderQueue;
			nRenderQueue += job.m_type == RenderType.FRONT ? job.m_Position : -job.m_Position;


            
			// m_lastQueue starts at 0, so the first step with a valid target applies the queue
			// unless it computes to exactly 0.
			if (job.m_lastQueue != nRenderQueue) {				
				job.m_lastQueue = nRenderQueue;
                if (job.m_ParticleSystem != null) {
                    if (job.bIsUseSameMaterial)
                    {
                        // Reading Renderer.material gives the renderer its own material instance;
                        // the first shared particle job caches it, and later shared jobs are given
                        // that same instance, so the last job written sets the queue for all of
                        // them.
                        if (mParticleMaterial == null)
                        {
                            mParticleMaterial = job.m_ParticleSystem.GetComponent<Renderer>().material;
                        }
                        mParticleMaterial.renderQueue = job.m_lastQueue;
                        job.m_ParticleSystem.GetComponent<Renderer>().material = mParticleMaterial;
                    }
                    else
                    {
                        job.m_ParticleSystem.GetComponent<Renderer>().material.renderQueue = job.m_lastQueue;
                    }
                }
				
				
				if (job.m_MeshRenderer != null){
                    if (job.bIsUseSameMaterial)
                    {
                        if (mMeshMaterial == null)
                        {
                            // Same caching as for particles: one mesh material is shared by every
                            // mesh job with bIsUseSameMaterial set.
                            mMeshMaterial = job.m_MeshRenderer.GetComponent<Renderer>().material;
                        }
                        mMeshMaterial.renderQueue = job.m_lastQueue;
                        job.m_MeshRenderer.GetComponent<Renderer>().material = mMeshMaterial;
                    }
                    else
                    {
                        job.m_MeshRenderer.GetComponent<Renderer>().material.renderQueue = job.m_lastQueue;
                    }
				}

				
				if (job.m_SkinnedMeshRenderer!= null){
                    if (job.bIsUseSameMaterial)
                    {
                        // The list is filled from this job's renderer, updated and then cleared at
                        // the end, so each skinned job rebuilds it from its own materials rather
                        // than sharing across jobs.
                        if (mSkinnedMeshMaterial.Count == 0)
                        {
                            for(int i = 0 ; i < job.m_SkinnedMeshRenderer.GetComponent<Renderer>().materials.Length; ++i)
                            {
                                Renderer render = job.m_SkinnedMeshRenderer.GetComponent<Renderer>();
                                mSkinnedMeshMaterial.Add(render.materials[i]);
                            }
                        }

                        for (int i = 0; i < job.m_SkinnedMeshRenderer.GetComponent<Renderer>().materials.Length; i++)
                        {
                            mSkinnedMeshMaterial[i].renderQueue = job.m_lastQueue;
                            job.m_SkinnedMeshRenderer.GetComponent<Renderer>().materials[i] = mSkinnedMeshMaterial[i];
                        }

                        mSkinnedMeshMaterial.Clear();
                    }
                    else
                    {
			   		    // Without sharing, every material on the skinned renderer gets the same
			   		    // queue.
			   		    for (int i = 0; i < job.m_SkinnedMeshRenderer.GetComponent<Renderer>().materials.Length; ++i){
					        job.m_SkinnedMeshRenderer.GetComponent<Renderer>().materials[i].renderQueue = job.m_lastQueue;
			    	    }
                    }
		        }
				
				// The widget is written only once its draw call exists; because m_lastQueue is
				// already updated, it is next written when the queue changes again.
				if (job.m_WidgetRenderer != null && job.m_WidgetRenderer.drawCall != null){
					job.m_WidgetRenderer.drawCall.renderQueue = job.m_lastQueue;
				}
			}
		}
	
	}

	/////////// class ///////////	
	public enum RenderType{
		/// <summary>
		/// FRONT adds m_Position to the target's queue and BACK subtracts it.
		/// </summary>
		FRONT = 0,
		BACK = 1
	}
	
    [System.Serializable]
	public class RenderJob{
		public UIWidget m_GapTarget;
		public ParticleSystem m_ParticleSystem;
		public MeshRenderer m_MeshRenderer;
		public SkinnedMeshRenderer m_SkinnedMeshRenderer;
		public UIWidget m_WidgetRenderer;
		public RenderType m_type;
		/// <summary>
		/// Offset in queue steps from the target's draw call.
		/// </summary>
		public int 	m_Position = 1;
		/// <summary>
		/// Last queue applied by FixedRQueue; compared each step to skip unchanged jobs.
		/// </summary>
		public int  m_lastQueue;
        public bool bIsUseSameMaterial;
	}
	
}
