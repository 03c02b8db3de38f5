/*
 * Fills a machine's branding label and three tip lines from the Game multilanguage table. It then
 * moves the second and third tip blocks down by the printed heights of the lines above them, so
 * text of different lengths does not overlap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MachineTips : MonoBehaviour
{
	public UILabel Branding;
	
	public GameObject Tips1;	
	public UILabel Line1;
		
	public GameObject Tips2;
	public UILabel Line2;

	public GameObject Tips3;
	public UILabel Line3;

	public int MachineIndex;
	
	public void SetMachineTips(int MachineIndex)
	{
		SetMachineTipsText(MachineIndex);
		SetMachineTipsPos();
	}
	
	private void SetMachineTipsText(int MachineIndex)
	{
		// Each machine owns four consecutive text entries, with MachineIndex starting at 1. For
		// example, MachineIndex 3 gives index 8, so the branding reads entry 9 and the lines read
		// 10, 11 and 12.
		int index = (MachineIndex - 1) * 4; 
		if(Branding != null) {
			Branding.text = MultLang.GetText(MultLangSet.Game , index + 1);
		}
		
		int iOffSetY = 15;

		MultLang.SetLabel(Line1, MultLangSet.Game , index + 2);
		MultLang.SetLabel(Line2, MultLangSet.Game , index + 3);
		MultLang.SetLabel(Line3, MultLangSet.Game , index + 4);
		
	}

	IEnumerator SetMachineTipsPosWaitOneFrame(){
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		SetMachineTipsPos();
	}
	
	private void SetMachineTipsPos(){
		Vector3 vResult;
		int iOffsetBetweenTissueY = 15;
		//Tips1 pos
		vResult = Tips1.transform.localPosition;
		
		//Tips2 pos
		vResult = Tips2.transform.localPosition;
		// Offsets are applied to the current local position, so every call moves the blocks
		// further down. Tips2 drops by Line1's height plus 15, and Tips3 by both line heights plus
		// 30.
		Tips2.transform.localPosition = new Vector3(vResult.x, vResult.y - (Line1.printedSize.y + iOffsetBetweenTissueY), vResult.z);
		
		//Tips3 pos
		vResult = Tips3.transform.localPosition;
		Tips3.transform.localPosition = new Vector3(vResult.x, vResult.y - (Line2.printedSize.y + Line1.printedSize.y + iOffsetBetweenTissueY * 2), vResult.z);
	}
}
