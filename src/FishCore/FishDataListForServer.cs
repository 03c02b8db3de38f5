/*
 * Defines serializable records that pair an id and a fish name with integer wait and dead times,
 * plus a list wrapper with its own count field.
 */
using UnityEngine;
using System.Collections.Generic;
//为上传给服务器，产生特定需求的数据

namespace FishCore
{
	[System.Serializable]
	public class FishPathDataForServer{
		public int id;
		public string fish_name="";
		public int wait_time;
		public int dead_time;
		public FishPathDataForServer(int id,string fish_name,int wait_time,int dead_time){
			this.id=id;
			this.fish_name=fish_name;
			this.wait_time=wait_time;
			this.dead_time=dead_time;
		}
		/// <summary>
		/// Exchanges all four fields with a, so list slots keep the same objects while their
		/// contents trade places.
		/// </summary>
		public void Swap(FishPathDataForServer a){
			int iTempId=a.id;
			string iTempName=a.fish_name;
			int iTempWT=a.wait_time;
			int iTempDT=a.dead_time;
			a.id=id;
			a.fish_name=fish_name;
			a.wait_time=wait_time;
			a.dead_time=dead_time;
			id=iTempId;
			fish_name=iTempName;
			wait_time=iTempWT;
			dead_time=iTempDT;
		}
	}
	[System.Serializable]
	public class FishDataListForServer{
		public int fish_count;
		public List<FishPathDataForServer> fishDataList=new List<FishPathDataForServer>();
	}
}
