/*
 * Describes one row of the StaticString_TH table, which has the same header and row layout as
 * StaticString: a uint Index key and two length-prefixed UTF-8 strings. The header check and the
 * row read walk the three columns in the same order. A row with empty strings is 4+2+2 = 8 bytes.
 */
namespace EntityLibrary {
	public class StaticString_TH : TableEntry {

		public StaticString_TH() {
		}

		//------------------------------------------------------------------
		//数据定义
		//数据序号
		public uint Index { get; set; }

		public string StrKey { get; set; } //key

		public string Content { get; set; } //value

		//------------------------------------------------------------------
		public override uint GetKey() {
			// Rows are keyed by Index, so a repeated StrKey is accepted while a repeated Index
			// fails the load.
			return Index;
		}



		//------------------------------------------------------------------
		public override bool OnVerifyHeader(MemoryStreamDecoder DataStream) {
			string TempKey;
			string TempType;

			// 读端校验:

			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Index" || TempType != "UINT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "StrKey" || TempType != "STRING") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Content" || TempType != "STRING") return false;
			return true;
		}

		//------------------------------------------------------------------
		public override bool OnDeserialize(MemoryStreamDecoder DataStream) {
			Index = DataStream.DecodeUInt();
			StrKey = DataStream.DecodeString();
			Content = DataStream.DecodeString();

			return true;
		}

		public override TableEntry	CreateEntry() {
			return new StaticString_TH();
		}
	}
}
