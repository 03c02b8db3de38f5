/*
 * Plays a one-shot background wipe. After Init, each FixedUpdate shrinks the old image's fill from
 * one side while growing the new image's fill from the other, sliding the wave strip along the
 * seam. Once the new image is full, the strip moves another half width, then the old background
 * and the wave are hidden and the component destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
public class FishWaveEffect : MonoBehaviour {
	GameObject bg001;
	GameObject bg002;
	GameObject wave;
	RectTransform scroll;
	public float speed;
	public bool isShow;
	float width;
	float scrollbar = 1;
	Image preBG;
	Image curBG;

	public void Init(GameObject bg1,GameObject bg2,GameObject s,float speed)
	{
		this.speed = speed;
		bg2.SetActive(true);
		s.SetActive(true);
		bg001 = bg1;
		bg002 = bg2;
		wave = s;
		preBG = bg001.GetComponent<Image>();
		preBG.color = new Color(preBG.color.r,preBG.color.g,preBG.color.b,1);
		preBG.enabled = true;
		preBG.fillOrigin = 0;
		curBG = bg002.GetComponent<Image>();
		curBG.color = new Color(curBG.color.r,curBG.color.g,curBG.color.b,1);
		curBG.enabled = true;
		curBG.fillOrigin = 1;
		scroll = s.GetComponent<RectTransform>();
		preBG.fillAmount = 1;
		curBG.fillAmount = 0;
		width = bg001.GetComponent<RectTransform>().rect.width * bg001.GetComponent<RectTransform>().localScale.x;
		// The formula -width*fill + width/2 keeps the strip on the seam: fill 0 places it at
		// +width/2 and fill 1 at -width/2.
		scroll.localPosition = new Vector3(-width * curBG.fillAmount + width/2,0,0);
		isShow = true;
	}

	void FixedUpdate()
	{
		if(isShow)
		{
			if(curBG.fillAmount < 1)
			{
				preBG.fillAmount -= Time.fixedDeltaTime * speed;
				curBG.fillAmount += Time.fixedDeltaTime * speed;
				scroll.localPosition = new Vector3(-width * curBG.fillAmount + width/2,0,0);
				scrollbar =  curBG.fillAmount;
			}
			else
			{
				scrollbar += Time.fixedDeltaTime * speed;
				scroll.localPosition = new Vector3(-width * scrollbar + width/2,0,0);
				// With speed 0.5 and a 0.02 fixed step, fill rises by 0.01 per tick, taking 100
				// ticks to reach full and 50 more to reach 1.5.
				if(scrollbar >= 1.5f)
				{
					
					bg001.SetActive(false);
					preBG.fillAmount = 1;
					wave.SetActive(false);
					DestroyImmediate(this);
					isShow = false;
				}
			}
		}
	}

}
