/*
 * Holds the whole fish tide as a process-wide singleton: its groups, the FPS used by every timing
 * formula, and a total tide time that is derived from the groups rather than set directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace FishCore{
	[System.Serializable]
	public class FishCore2D{
		public float fishTideTime=0.0f;//cur tide time
		public int resolutionX=480;
		public int resolutionY=360;
		public string fileName="FishTide";

		public int FPS=30;
		public List<FishGroup2D> fishGroup=new List<FishGroup2D>();
		
		/// <summary>
		/// Replaces the field initializers, so each new instance starts at 1136 by 640 and is named
		/// ARMY_01.
		/// </summary>
		private FishCore2D(){
			resolutionX=1136;
			resolutionY=640;
			fileName="ARMY_01";
			fishTideTime=0.0f;
		}
		private static FishCore2D instance=new FishCore2D();
		public static FishCore2D getInstance(){
			return instance;
		}
		public void SetFishTideTime(){
			var max=0.0f;
			foreach(var path in this.fishGroup){
				if(max<path.GetGroupEndTime(FPS)){
					max=path.GetGroupEndTime(FPS);
				}
			}
			fishTideTime= max;
		}
		public float GetFishTideTime(){
			SetFishTideTime();
			return fishTideTime;
		}
		public void SetAllFishPathInGroup(){
			foreach (var fishGroup in this.fishGroup) {
				fishGroup.SetAllFishPath();
			}
		}
		/// <summary>
		/// Only refreshes each group's maximum from cached path end times; the paths' own times
		/// must already be computed.
		/// </summary>
		public void SetAllAbsoluteTime(){
			foreach (var fishGroup in this.fishGroup)
			{
				fishGroup.SetGroupAbsoluteEndTime(FPS);
			}
		}
		public static void setInstance(FishCore2D core){
			FishCore2D.instance=core;
		}
		
		public string[] GetFishGroupName(){
			if(this.fishGroup.Count>0){
				string[] str=new string[this.fishGroup.Count];
				for(int i=0;i<this.fishGroup.Count;i++)
					str[i]=this.fishGroup[i].name;
				return str;
			}
			return null;
		}
		/// <summary>
		/// Swaps in a fresh default shared instance; the object this is called on keeps its data.
		/// </summary>
		public void Release(){
			instance=new FishCore2D();
		}
	}
}
