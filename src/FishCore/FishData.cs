/*
 * Flattens a FishCore2D into one spawn record per fish, each holding a spawn time, a disappear
 * time, a speed and an index into a flat list of paths. FishDataGenerator first builds each path
 * and a lookup key for it. It then walks group loops, path loops and individual fish to compute
 * the times, and finally orders the records by fish type. It reads cached group and path times, so
 * those must be computed before generation.
 */
using UnityEngine;
using System.Collections.Generic;
using FishCore;

namespace FishCore
{
	[System.Serializable]
	public class FishDataList{
		public int cnt;
		public List<FishPath2D> fishPath=new List<FishPath2D>();
		public List<FishPathData> fishDataList=new List<FishPathData>();
	}
	[System.Serializable]
	public class FishPathData{
		public int fishtype;
		public float delayTime=0.0f;
		public float dispearTime=0.0f;
		public int speed=0;
		public int pathIndex;
		public FishPathData(int type,float t,int p,int s,float dt){
			fishtype=type;
			delayTime=t;
			speed=s;
			pathIndex=p;
			dispearTime=dt;
		}
		/// <summary>
		/// Returns the first position of pathKey in the list, or 0 when it is absent.
		/// </summary>
		private static int FindPathId(int pathKey,List<int> pathIndexList){
			int id=0;
			for(int i=0;i<pathIndexList.Count;i++){
				if(pathIndexList[i]==pathKey){
					id=i;
					break;
				}
			}
			return id;
		}
		public static FishDataList FishDataGenerator(FishCore2D core){
			FishDataList fishDataList = new FishDataList();
			List<int> pathIndexList=new List<int>();
			List<float> pathLastTimeList=new List<float>();

			for(int i=0;i<core.fishGroup.Count;i++){
				for(int j=0;j<core.fishGroup[i].fishPaths.Count;j++){
					core.fishGroup[i].fishPaths[j].SetPath();
					float dt=0.0f;
					List<FishNodeEvent> eventList=core.fishGroup[i].fishPaths[j].effect;
					// Gives a path with no events one zero-time event; the event is added to the
					// path's own effect list, so the path object changes.
					if(eventList.Count==0){
						eventList.Add(new FishNodeEvent(0,0.0f,0,1.0f,0,-1));
					}
					for(int k=0;k<eventList.Count;k++)
						dt+=eventList[k].time;
					// The key is the group number times 100 plus the path number, both one-based,
					// so group 2, path 3 gives 203; its position matches the path's position in
					// fishDataList.fishPath.
					pathIndexList.Add((i+1)*100+(j+1));
					pathLastTimeList.Add(dt);
					fishDataList.fishPath.Add(core.fishGroup[i].fishPaths[j]);
				}
			}

			for(int i=0;i<core.fishGroup.Count;i++){//foreach group
				for(int j=0;j<core.fishGroup[i].loopCount;j++){//loopCount
					
					float groupLoopInterval=0.0f;
					float groupDelay=0.0f;
					groupLoopInterval=core.fishGroup[i].loopIntervalTime;
					groupDelay=core.fishGroup[i].delayTime;
					for(int k=0;k<core.fishGroup[i].fishPaths.Count;k++){//foreach fishpath

						int index=FindPathId((i+1)*100+(k+1),pathIndexList);
						float dt=pathLastTimeList[index];

						for(int l=0;l<core.fishGroup[i].fishPaths[k].loopCount;l++){//path loopCount
							
							float pathLoopInterval=0.0f;
							float pathDelay=0.0f;
							pathLoopInterval=core.fishGroup[i].fishPaths[k].loopIntervalTime;
							pathDelay=core.fishGroup[i].fishPaths[k].delayTime;
							for(int m=0;m<core.fishGroup[i].fishPaths[k].fishCount;m++){//fishCount
								float fishTime=0.0f;

								if(j==0){
									fishTime+=groupDelay;
								}else{
									fishTime+=groupDelay+j*(core.fishGroup[i].absoluteEndTime+groupLoopInterval);
								}

								// Repeat l starts after l runs (absoluteTime less the delay) and l gaps.
								fishTime+=pathDelay+l*(core.fishGroup[i].fishPaths[k].absoluteTime-pathDelay+pathLoopInterval);
									
								fishTime+=m*core.fishGroup[i].fishPaths[k].fishIntervalTime;
								// Example: group delay 2, path delay 1, and fish m = 3 at a 1
								// second interval spawn at 6; a 3.33 second crossing gives a
								// disappear time of 9.33 before the event total is added.
								float fishDispearTime=(float)System.Math.Round(fishTime+core.fishGroup[i].fishPaths[k].GetPathTime(core.FPS),2);//To get dispearTime
								fishTime=(float)System.Math.Round(fishTime,2);

								fishDispearTime+=dt;
								int fType = core.fishGroup[i].fishPaths[k].fishKind;
								// Speed is curveSpeed truncated to int, so 1.5 becomes 1.
								FishPathData newFishData=new FishPathData(fType,fishTime,index,
									(int)core.fishGroup[i].fishPaths[k].curveSpeed,fishDispearTime);
								fishDataList.fishDataList.Add(newFishData);
							}
						}
					}
				}
			}
			// Exchange sort by fishtype, ascending; records of the same type may not keep their
			// generated order.
			for(int i=0;i<fishDataList.fishDataList.Count;i++){
				for(int j=i+1;j<fishDataList.fishDataList.Count;j++){
					if(fishDataList.fishDataList[j].fishtype<fishDataList.fishDataList[i].fishtype){
						FishPathData temp=fishDataList.fishDataList[j];
						fishDataList.fishDataList[j]=fishDataList.fishDataList[i];
						fishDataList.fishDataList[i]=temp;
					}
				}
			}
			return fishDataList;
		}
		/// <summary>
		/// Returns the latest dispearTime plus one second, truncated to int. It returns 1 for an
		/// empty list.
		/// </summary>
		public static int GetFishTideTime(List<FishPathData> fishData){
			var max=0.0f;
			for(int i=0;i<fishData.Count;i++)
				if(fishData[i].dispearTime>max)
					max=fishData[i].dispearTime;
			return (int)max+1;
		}
		/// <summary>
		/// Keeps one counter per fish type from 0 to 500; a type outside that range throws.
		/// </summary>
		public static int[] GetAllFishCount(List<FishPathData> fishData){
			int[] fishCounts=new int[501];
			for(int i=0;i<fishData.Count;i++){
				fishCounts[fishData[i].fishtype]++;
			}
			return fishCounts;
		}
	}
}
