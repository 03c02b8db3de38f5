/*
 * Holds a serializable record of three integers plus a nested army entry made of a count field, a
 * string list and an integer list.
 */
using System.Collections.Generic;

namespace FishCore
{
	[System.Serializable]
	public class FishInfoForCalriTia {
		public int type;
		public int odds;
		public int alive;
		[System.Serializable]
		public class ArmyInfo
		{
			public int num;
			public List<string> name=new List<string>();
			public List<int> count=new List<int>();
		}
		public ArmyInfo army=new ArmyInfo();
	}
}
