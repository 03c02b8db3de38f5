/*
 * Describes a serializable script entry with a time, a name and a type that defaults to NORMAL,
 * plus a list of army entries, each holding a fish name with start, end and check times and two
 * count limits.
 */
using UnityEngine;
using System.Collections.Generic;

namespace FishCore
{
	[System.Serializable]
	public class FishScriptForCalriTia {
		public int time;
		public string name="";
		public string type="NORMAL";
		[System.Serializable]
		public class FishArmyInfo
		{
			public int time_start=0;
			public int time_end;
			public string fish_name="";
			public int fish_count=1;
			public int fish_max=1;
			public int time_check=1;
			public FishArmyInfo(string name,int time_end){
				fish_count=1;
				fish_max=1;
				time_start=0;
				time_check=1;
				this.time_end=time_end;
				fish_name=name;
			}
		}
		public List<FishArmyInfo> fishes=new List<FishArmyInfo>();
		public FishScriptForCalriTia(){
			type="NORMAL";
		}
	}
}
