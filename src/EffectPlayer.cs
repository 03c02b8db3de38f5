/*
 * Replays a timed effect each time the object is enabled. Each ActiveObject[i] is switched on
 * after fWaitTimeAry[i] seconds. On disable, Reset rewinds and replays the animations, hides those
 * objects again, clears and restarts the particle systems and rewinds the sprite animations, so
 * the next enable starts from a clean state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectPlayer : MonoBehaviour {

	public float[] fWaitTimeAry;

	public Animation[] AnimAry;
	public UISpriteAnimation[] UISpriteAry;
	public ParticleSystem[] ParticleAry;

	public GameObject[] ActiveObject;

	public bool Debug;

	bool OpenDebugWindow;

	Rect windowRect = new Rect (200, 100, 200, 300);
	
	
	void SetActiveObject(float[] fTimeAry){
		for(int i=0;i<ActiveObject.Length;i++){
			// fTimeAry needs at least as many entries as ActiveObject.
			StartCoroutine(Active(fTimeAry[i],i));
		}
	}

	void OnEnable(){
		
		SetActiveObject (fWaitTimeAry);
	}

	void OnDisable(){
		Reset ();
	}

	IEnumerator Active(float fTime , int i){

		yield return new WaitForSeconds (fTime);

		ActiveObject [i].SetActive (true);

	}

	private void Reset(){
		for(int i=0; i<AnimAry.Length;i++){
			AnimAry[i].Rewind ();
			AnimAry[i].enabled = true;
			AnimAry[i].Play ();
		}

		for(int i=0; i<ActiveObject.Length;i++){
			ActiveObject[i].SetActive(false);
		}

		for(int i=0;i< ParticleAry.Length;i++){
			ParticleAry[i].GetComponent<ParticleSystem>().Stop();
			ParticleAry[i].GetComponent<ParticleSystem>().Clear();
			ParticleAry[i].GetComponent<ParticleSystem>().Play();
		}

		for(int i=0;i<UISpriteAry.Length;i++){
			UISpriteAry[i].ResetToBeginning();
		}

	}


}
