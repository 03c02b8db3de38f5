/*
 * Plays the shared UI sound effects through one AudioCtrlManager, passing each SOUND_ID as its int
 * value, so reordering the enum changes which sound each id reaches. Every method returns early
 * while the manager is muted, including pause and stop.
 */
using UnityEngine;

//多一個控制 AudioCtrlManager
public class CommSound : PrefabSingleton<CommSound>
{
	public AudioCtrlManager m_AudioCtrlManager;

	public enum SOUND_ID
	{
		BTN_CONFIRM,
		BTN_CANCEL,
		PAGE_DOWN,
		PAGE_TAP,
		WINDOW_OPEN,
		WINDOW_CLOSE,
		COLLECT_SP_BONUS,
		COIN_OUT,
		COIN_IN,
		COIN_BLING
	}

	public void setup()
	{
	}

	public void PlaySound(SOUND_ID id)
	{
		if (m_AudioCtrlManager.m_AudioMute)
			return;

		m_AudioCtrlManager.PlaySound((int)id, true);
	}

	public void PlaySound(SOUND_ID id, float volunm, float pitch)
	{
		if (m_AudioCtrlManager.m_AudioMute)
			return;

		m_AudioCtrlManager.PlaySound((int)id, true, false, volunm, pitch);
	}

	public void PlaySoundLoop(SOUND_ID id)
	{
		if (m_AudioCtrlManager.m_AudioMute)
			return;

		m_AudioCtrlManager.PlaySound((int)id, true, true);
	}

	public void PauseSound(SOUND_ID id)
	{
		if (m_AudioCtrlManager.m_AudioMute)
			return;

		m_AudioCtrlManager.PauseSound((int)id);
	}

	public void StopSound(SOUND_ID id)
	{
		if (m_AudioCtrlManager.m_AudioMute)
			return;

		// Stopping is done through PlaySound with false as its second argument.
		m_AudioCtrlManager.PlaySound((int)id, false);
	}
}
