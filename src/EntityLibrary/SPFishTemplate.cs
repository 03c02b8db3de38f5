/*
 * Describes one row of the SPFishTemplate table: a uint ID key, two strings, four stage flags and
 * a trailing string. OnVerifyHeader checks the eight header name/type pairs, and OnDeserialize
 * reads the values in that same order. Rows vary in length because each string is a two-byte byte
 * count plus its UTF-8 bytes. For example, Name "A" with empty Icon and Tip takes 4+3+2+4+2 = 15
 * bytes.
 */
namespace EntityLibrary {
	public class SPFishTemplate : TableEntry {

		public SPFishTemplate() {
		}

		//------------------------------------------------------------------
		//数据定义
		//序号
		public uint ID { get; set; }

		public string Name { get; set; } //鱼的名称

		public string Icon { get; set; } //鱼的图标

		public bool IsInStage1 { get; set; } //是否出现在一阶段

		public bool IsInStage2 { get; set; } //是否出现在二阶段

		public bool IsInStage3 { get; set; } //是否出现在三阶段

		public bool IsInStage4 { get; set; } //是否出现在四阶段

		public string Tip { get; set; } //鱼的 tip

		//------------------------------------------------------------------
		public override uint GetKey() {
			// ID is the dictionary key, and two rows sharing an ID make the whole load report
			// failure.
			return ID;
		}



		//------------------------------------------------------------------
		public override bool OnVerifyHeader(MemoryStreamDecoder DataStream) {
			string TempKey;
			string TempType;

			// 读端校验:

			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "ID" || TempType != "UINT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			// STRING columns are read with DecodeString, so this tag must match the two-byte
			// length-prefixed layout used in OnDeserialize.
			if(TempKey != "Name" || TempType != "STRING") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Icon" || TempType != "STRING") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "IsInStage1" || TempType != "BOOL") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "IsInStage2" || TempType != "BOOL") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "IsInStage3" || TempType != "BOOL") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "IsInStage4" || TempType != "BOOL") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Tip" || TempType != "STRING") return false;
			return true;
		}

		//------------------------------------------------------------------
		public override bool OnDeserialize(MemoryStreamDecoder DataStream) {
			ID = DataStream.DecodeUInt();
			Name = DataStream.DecodeString();
			Icon = DataStream.DecodeString();
			// The four stage flags take one byte each, and any nonzero byte reads as true.
			IsInStage1 = DataStream.DecodeBool();
			IsInStage2 = DataStream.DecodeBool();
			IsInStage3 = DataStream.DecodeBool();
			IsInStage4 = DataStream.DecodeBool();
			// Tip follows the flags, so reading the wrong number of flags would shift its length
			// prefix and misread every later row.
			Tip = DataStream.DecodeString();

			return true;
		}

		public override TableEntry	CreateEntry() {
			return new SPFishTemplate();
		}
	}
}
