/*
 * Drives a door transition over a background: each public call plays one named door animation
 * state. Opening also plays the background and light animations and shows the light particles,
 * while closing or waiting hides them. Awake records the background's starting local position,
 * which CloseDoor and OpenDoor restore or offset from.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour
{
	public Animation m_DoorAnimation;
    public Animation m_BGAnimation;
	public Animation m_LightAnimation;
    public GameObject m_LightParticleGO;

	/// <summary>
	/// Set in Awake, and both door methods place the background relative to it, so Awake must run
	/// before either is called.
	/// </summary>
	private Vector3 m_oriBGPos = Vector3.zero;
    public GameObject m_Background;
	void Awake ()
	{
		m_oriBGPos = m_Background.transform.localPosition;
        m_LightParticleGO.SetActive(false);
	}

	public void CloseDoor (bool _isShowBG = false)
	{
        // With no door animation assigned, the call changes nothing, not even the background
        // position or the particles.
        if(m_DoorAnimation == null){
            return;
        }
        
        if (!_isShowBG)
        {
            // When _isShowBG is false, the background is shifted 9999 units along y from its
            // recorded position; passing true puts it back exactly.
            m_Background.transform.localPosition = m_oriBGPos + new Vector3(0, 9999, 0);
        }
        else
        {
            m_Background.transform.localPosition = m_oriBGPos;
        }

        // The state is matched by its name but played by its clip's name, so a missing state is
        // skipped without error.
        foreach (AnimationState state in m_DoorAnimation)
		{
			if (state.name == "door_close")
			{
				m_DoorAnimation.Play (state.clip.name);
			}
		}
        m_LightParticleGO.SetActive(false);
	}
    
	public void OpenDoor (bool _isShowBG = false)
	{
        if(m_DoorAnimation == null){
            return;
        }

        if (!_isShowBG)
        {
            m_Background.transform.localPosition = m_oriBGPos + new Vector3(0, 9999, 0);
        }
        else
        {
            m_Background.transform.localPosition = m_oriBGPos;
        }

        foreach (AnimationState state in m_DoorAnimation)
        {
            if (state.name == "door_open")
            {
                m_DoorAnimation.Play(state.clip.name);
            }
        }

        foreach (AnimationState state in m_BGAnimation)
        {
            if (state.name == "BG_open")
            {
                m_BGAnimation.Play(state.clip.name);
            }
        }

        foreach (AnimationState state in m_LightAnimation)
        {
            if (state.name == "fafafaJP_ray")
            {
            	m_LightAnimation.Play (state.clip.name);
            }
        }
        m_LightParticleGO.SetActive(true);
	}

	public void WaitDoor ()
	{
        if(m_DoorAnimation == null){
            return;
        }

		foreach (AnimationState state in m_DoorAnimation)
		{
			if (state.name == "door_wait")
			{
				m_DoorAnimation.Play (state.clip.name);
			}
		}
        m_LightParticleGO.SetActive(false);
	}
}
