/*
 * Plays background music on this object's AudioSource, and plays sound effects on child
 * AudioSources created in Awake, one per SoundList clip, with the same indexes. Callers reach it
 * through Instance, which finds the scene object named "AudioManager" and forgets it on destroy or
 * quit. A music change fades the current clip out with the TweenVolume. When the fade ends, the
 * tween invokes OnFadeIn by name, which swaps in the clip for _nGameState, plays it and fades back
 * up to the volume recorded in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(TweenVolume))]
public class AudioManager : MonoBehaviour {
	static AudioManager _Instance = null;
	TweenVolume _twv;
	private float _fVolume;

	public List<AudioClip> BGMList = new List<AudioClip>();
	public List<AudioClip> SoundList = new List<AudioClip>();

	/// <summary>
	/// -1 means no music state is set. ResetMusicState restores this so the next SetMusicState call
	/// is not skipped as a repeat.
	/// </summary>
	private int _nGameState = -1;

	private List<GameObject> AudioList = new List<GameObject>();

	private AudioManager() { }

	public static AudioManager Instance {
		get {
			// Unity's bool conversion treats a destroyed object as missing. Until an object is
			// found, each access searches again by name and returns null if there is none.
			if (!_Instance) {
				GameObject audioManager = GameObject.Find("AudioManager");
				if (audioManager != null)	_Instance = audioManager.GetComponent<AudioManager>();
				else _Instance = null;
			}

			return _Instance;
		}
	}

	void OnDestroy() {
		_Instance = null;
	}

	public void OnApplicationQuit() {
		_Instance = null;
	}


	// Use this for initialization
	void Awake () {
		// The starting volume is kept as the target for every fade-in.
		_fVolume = GetComponent<AudioSource>().volume;
		_twv = GetComponent<TweenVolume>();

		// Sounds added to SoundList after Awake have no AudioSource, and PlaySound rejects their
		// indexes.
		for (int i = 0; i < SoundList.Count; ++i)
		{
			GameObject go = new GameObject("AudioSource" + i);
			go.transform.parent = this.transform;
			go.AddComponent<AudioSource>().GetComponent<AudioSource>().clip = SoundList[i];
			AudioList.Add(go);
		}
	}

	public void ResetMusicState() {
		_nGameState = -1;
	}

    public void SyncMute( bool bMute)
    {
        this.GetComponent<AudioSource>().mute = bMute;
        foreach(GameObject audioSource in AudioList)
        {
            audioSource.GetComponent<AudioSource>().mute = bMute;
        }
    }

	public void SetMusicState(int state) {
		// Ignores an out-of-range index, a null clip, the state already set, and a clip already
		// loaded.
		if (state < 0 || state >= BGMList.Count)	return;
		if (BGMList[state] == null)	return;
		if (_nGameState == state)	return;
		if (_nGameState >= 0 && _nGameState < BGMList.Count && GetComponent<AudioSource>().clip == BGMList[state])	return;

		_nGameState = state;
		// With a clip loaded, the change fades out and then OnFadeIn plays the new clip. With no
		// clip, it plays at once.
		if (GetComponent<AudioSource>().clip != null) {
			FadeOut();
		} else {
			GetComponent<AudioSource>().Stop();
			GetComponent<AudioSource>().clip = BGMList[_nGameState];
			GetComponent<AudioSource>().Play();
			Debug.Log(BGMList[_nGameState].name);
		}
	}

	public void PlayMusic() {
		Debug.Log("PlayMusic");
		GetComponent<AudioSource>().Play();
	}

	public void StopMusic()
    {
        this.GetComponent<AudioSource>().Stop();
    }

	public void SetMusicVolum(float fVolum) {
		this.GetComponent<AudioSource>().volume = fVolum;
	}

	public void ChangeMusicVolum(float fBeginVolum, float fEndVolum) {
		// Clears the finish callback so this volume change does not trigger OnFadeIn. Disabling
		// and re-enabling the tween restarts it from the new values.
		_twv.callWhenFinished = string.Empty;
		_twv.enabled = false;
		_twv.from = fBeginVolum;
		_twv.to = fEndVolum;
		_twv.enabled = true;
	}

	public void PlaySound(int nIndex) {
		Debug.Log("PlaySound(" + nIndex + ")");
		PlaySound(nIndex, false, 1.0f);
	}

	public void PlaySound(int nIndex, float fVolume) {
		PlaySound(nIndex, false, fVolume);
	}

	public void PlaySound(int nIndex, bool bIsLoop, float fVolume = 1.0f) {
		if (nIndex < 0 || nIndex >= AudioList.Count)	return;

		if (AudioList[nIndex].GetComponent<AudioSource>() == null) {
			Debug.Log("Did not found Sound Effect files");
			return;
		}
		AudioList[nIndex].GetComponent<AudioSource>().volume = fVolume;
		AudioList[nIndex].GetComponent<AudioSource>().loop = bIsLoop;
		AudioList[nIndex].GetComponent<AudioSource>().Play();
	}

	public void StopSound(int nIndex) {
		if (nIndex < 0 || nIndex >= AudioList.Count)	return;

		if (AudioList[nIndex].GetComponent<AudioSource>() == null) {
			Debug.Log("Did not found Sound Effect files");
			return;
		}
		AudioList[nIndex].GetComponent<AudioSource>().loop = false;
		AudioList[nIndex].GetComponent<AudioSource>().Stop();
	}

	public bool IsSoundPlaying(int nIndex) {
		// An invalid index or a missing source counts as playing.
		if (nIndex < 0 || nIndex >= AudioList.Count)	return true;

		if (AudioList[nIndex].GetComponent<AudioSource>() == null) {
			Debug.Log("Did not found Sound Effect files");
			return true;
		}

		if (AudioList[nIndex].GetComponent<AudioSource>().isPlaying)	return true;

		return false;
	}

	private void FadeOut() {
		// OnFadeIn is named as the method to call when the fade-out finishes.
		_twv.callWhenFinished = "OnFadeIn";
		_twv.enabled = false;
		_twv.from = GetComponent<AudioSource>().volume;
		_twv.to = 0;
		_twv.enabled = true;
	}

	private void FadeIn() {
		_twv.callWhenFinished = "NONE";
		_twv.enabled = false;
		_twv.from = 0;
		_twv.to = _fVolume;
		_twv.enabled = true;
	}

	/// <summary>
	/// Public because the tween invokes it by name. It reads the latest _nGameState, so a state
	/// change made during a fade plays the newest state.
	/// </summary>
	public void OnFadeIn() {
		GetComponent<AudioSource>().clip = BGMList[_nGameState];
		GetComponent<AudioSource>().Play();
		FadeIn();
	}
}
