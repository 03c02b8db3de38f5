/*
 * Formats a double by inserting a comma every three characters, counted from the right of its
 * default string form, so 1234567 becomes 1,234,567.
 */
using UnityEngine;

namespace ALLAVEX {
	public static class ParseNumberToStringWithComma {
		public static string Parse( double inputNum ) {
			string tmpStr = "";
			tmpStr = inputNum.ToString();
			int i = tmpStr.Length;
			int per = 3;//每三個有一個逗號
			int addCount = 0;
			if( i >= per ) {
				int commaCount = i / per;
				int remainder = i % per;
				if( remainder == 0 )
					commaCount--;
				addCount = commaCount;
			}
			for( int j = 0;j<addCount;j++ ) {
				int insertIndex = (j + 1) * per;
				// Inserting the rightmost comma first keeps the lower indices valid for the
				// inserts that follow.
				insertIndex = i - insertIndex;
				tmpStr = tmpStr.Insert( insertIndex,"," );
			}
			return tmpStr;
		}
	}
}
