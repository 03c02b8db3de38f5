using UnityEngine;

namespace ALLAVEX {
	public static class ParseNumberToStringWithComma {
		public static string Parse( double inputNum ) {
			string tmpStr = "";
			tmpStr = inputNum.ToString();
			int i = tmpStr.Length;
			int per = 3;//每三個有一個逗號
			int addCount = 0;
			// Example: 1234567 has 7 characters, 7 / 3 = 2 commas, inserted at index 4 then 1,
			// giving 1,234,567.
			if( i >= per ) {
				int tmp = i / per;
				int tmp2 = i % per;
				// An exact multiple of three needs one comma fewer, so 123456 becomes 123,456.
				if( tmp2 == 0 )
					tmp--;
				addCount = tmp;
			}
			for( int j = 0;j<addCount;j++ ) {
				int tmp4 = (j + 1) * per;
				tmp4 = i - tmp4;
				tmpStr = tmpStr.Insert( tmp4,"," );
			}
			return tmpStr;
		}
	}
}
