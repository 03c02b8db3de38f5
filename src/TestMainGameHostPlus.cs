/*
 * Replays a set of scene objects for testing. Enabling the component schedules each ActiveObject
 * to switch on after its delay in fWaitTimeAry. Disabling it switches them off again and restarts
 * the listed animations, particle systems and sprite animations, so the next enable plays from the
 * start. DebugWindow draws buttons that run the same two steps by hand.
 */
using UnityEngine;
using System.Collections;

public class TestMainGameHostPlus : MonoBehaviour {
	
	/// <summary>
	/// Read by index alongside ActiveObject, so it needs at least as many entries as ActiveObject
	/// has.
	/// </summary>
	public float[]  fWaitTimeAry;
	
	public Animation[]			AnimAry;		// 曲畫的動畫
	
	public UISpriteAnimation[]	UISpriteAry;	// UISprite 的動畫
	
	public ParticleSystem[]	ParticleAry;	// Effect 介面上的特效粒子
	
	public GameObject[] 		ActiveObject;	// Active 要被一個一個群組控制的 Object
	private static bool OpenDebugWindow=false; // 印出按鈕
	
	private Rect windowRect = new Rect (200, 100, 200, 300);	// Window 大小
	
	// 顯示出 window 的畫面設定
	void DebugWindow(int windowID)
	{
		// 執行讀秒
		if(GUI.Button(new Rect(100,150,100,50), "ActiveObject"))
		{
			TestActiveObject( fWaitTimeAry );
		}
		
		// 重置物件
		if(GUI.Button(new Rect(100,200,100,50), "ResetObject"))
		{
			TestReset();
		}
		
	}	
	
	// Active 物件進行延遲啟動
	void TestActiveObject(float[] fTimeAry)
	{
		for(int i=0; i<ActiveObject.Length; ++i)
		{
			// Starts one coroutine per object, each waiting only its own delay, so all delays
			// count from the same moment.
			StartCoroutine(Active(fTimeAry[i], i));
		}
	}
	
	void OnEnable() 
	{
		TestActiveObject( fWaitTimeAry );
	}
	
	void OnDisable() 
	{
		TestReset();
	}
	
	// 停止讀秒 並啟動物件
	IEnumerator Active(float fTime, int i)
	{
		yield return new WaitForSeconds(fTime);
		
		// Empty slots in the array are skipped without error.
		if(ActiveObject != null && ActiveObject[i] != null)
        {
            ActiveObject[i].SetActive(true);
        }
	}
	
	// 重置 Animation UISprite Effect Active
	void TestReset()
	{
		// Animation
		if(AnimAry!=null && AnimAry.Length>0)
		{
			for(int i=0; i<AnimAry.Length; ++i)
			{
				if(AnimAry[i]!=null)
				{
					AnimAry[i].Rewind();
					AnimAry[i].enabled = true;
					AnimAry[i].Play();
				}
			}
		}

        // Active
        if (ActiveObject != null && ActiveObject.Length > 0)
        {
            for (int i = 0; i < ActiveObject.Length; ++i)
            {
                if (ActiveObject[i] != null)
                {
                    ActiveObject[i].SetActive(false);
                }
            }
        }
		
		// Effect
		if(ParticleAry!=null && ParticleAry.Length>0)
		{
			for(int i=0; i<ParticleAry.Length; ++i)
			{
				if(ParticleAry[i]==null)
					continue;
				
				ParticleSystem pSys = ParticleAry[i].GetComponent<ParticleSystem>();
				if(pSys == null)
					continue;
				
				// Stop and Clear remove particles that are already alive, so Play starts the
				// effect from empty.
				pSys.Stop();
				pSys.Clear();
				pSys.Play();
			}
		}
		
		// UISpriteAnimation
		if(UISpriteAry!=null && UISpriteAry.Length>0)
		{
			for(int i=0; i<UISpriteAry.Length; ++i)
			{
				if(UISpriteAry[i]!=null)
					UISpriteAry[i].ResetToBeginning();				
			}
		}
	}
}
