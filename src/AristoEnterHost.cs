/*
 * Starts music state 0 when the scene begins, can play sound 0, and loads the ImtDawnscene scene
 * on EnterAristoScene; audio calls are skipped without an AudioManager instance.
 */
using UnityEngine;

public class AristoEnterHost : MonoBehaviour {
	// Use this for initialization
	void Start () {
		if(AudioManager.Instance != null)
		{
			Debug.Log("Start");

			AudioManager.Instance.SetMusicState(0);
			AudioManager.Instance.PlayMusic();
		}
	}

	void PlaySound()
	{
		if(AudioManager.Instance != null)
		{
			Debug.Log("PlaySound");

			AudioManager.Instance.PlaySound(0);
		}
	}
	
	public void EnterAristoScene () {
		Debug.Log("EnterAristoScene");

		UnityEngine.SceneManagement.SceneManager.LoadScene("ImtDawnscene");
	}
}
