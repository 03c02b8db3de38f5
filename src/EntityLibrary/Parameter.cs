/*
 * Describes one row of the Parameter table: a uint Index key followed by a bool flag and three
 * floats. OnVerifyHeader checks the stream's column names and type tags against this layout, and
 * OnDeserialize reads the values in the same order, so the two must change together. Every field
 * has a fixed width, so each row takes 4+1+4+4+4 = 17 bytes.
 */
namespace EntityLibrary {
	public class Parameter : TableEntry {

		public Parameter() {
		}

		//------------------------------------------------------------------
		//数据定义
		//序号
		public uint Index { get; set; }

		public bool IsAntiAddictionEnabled { get; set; } //防沉迷开关

		public float AntiAddictionCycleSec { get; set; } //防沉迷周期(秒)

		public float BombCrabRange { get; set; } //炸弹蟹爆炸范围

		public float DrillHitFishInterval { get; set; } //钻头每次鉴别鱼的时间间隔

		//------------------------------------------------------------------
		public override uint GetKey() {
			// Index is the key under which GenericTable stores this row.
			return Index;
		}



		//------------------------------------------------------------------
		public override bool OnVerifyHeader(MemoryStreamDecoder DataStream) {
			string TempKey;
			string TempType;

			// 读端校验:

			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			// Returns false at the first name or type mismatch, leaving the stream partway through
			// the header; GenericTable.Load then logs the failure and stops.
			if(TempKey != "Index" || TempType != "UINT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "IsAntiAddictionEnabled" || TempType != "BOOL") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "AntiAddictionCycleSec" || TempType != "FLOAT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "BombCrabRange" || TempType != "FLOAT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "DrillHitFishInterval" || TempType != "FLOAT") return false;
			return true;
		}

		//------------------------------------------------------------------
		public override bool OnDeserialize(MemoryStreamDecoder DataStream) {
			Index = DataStream.DecodeUInt();
			// Reads one byte, and any nonzero value becomes true.
			IsAntiAddictionEnabled = DataStream.DecodeBool();
			AntiAddictionCycleSec = DataStream.DecodeFloat();
			BombCrabRange = DataStream.DecodeFloat();
			DrillHitFishInterval = DataStream.DecodeFloat();

			return true;
		}

		public override TableEntry	CreateEntry() {
			return new Parameter();
		}
	}
}
