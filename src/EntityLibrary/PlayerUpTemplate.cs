/*
 * Describes one row of the PlayerUpTemplate table, keyed by a uint Level and carrying six ints:
 * experience, gems and two item id/count pairs. OnVerifyHeader checks the seven header name/type
 * pairs in the order OnDeserialize reads the fields. A column added to one method must be added to
 * the other at the same position. Every field is fixed width, so each row is 4+6*4 = 28 bytes.
 */
namespace EntityLibrary {
	public class PlayerUpTemplate : TableEntry {

		public PlayerUpTemplate() {
		}

		//------------------------------------------------------------------
		//数据定义
		//序号
		public uint Level { get; set; }

		public int Exp { get; set; } //升级经验，升到下一级升级经验

		public int Gem { get; set; } //升级钻石奖励

		public int Item1ID { get; set; } //奖励物品1StaticItemID

		public int Item1Num { get; set; } //奖励物品1数量

		public int Item2ID { get; set; } //奖励物品2StaticItemID

		public int Item2Num { get; set; } //奖励物品2数量

		//------------------------------------------------------------------
		public override uint GetKey() {
			// Level is the key, so two rows with the same Level make GenericTable.Load report a
			// duplicate and return false.
			return Level;
		}



		//------------------------------------------------------------------
		public override bool OnVerifyHeader(MemoryStreamDecoder DataStream) {
			string TempKey;
			string TempType;

			// 读端校验:

			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Level" || TempType != "UINT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			// A column renamed or retyped in the source data fails this check before any row is
			// read.
			if(TempKey != "Exp" || TempType != "INT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Gem" || TempType != "INT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Item1ID" || TempType != "INT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Item1Num" || TempType != "INT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Item2ID" || TempType != "INT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Item2Num" || TempType != "INT") return false;
			return true;
		}

		//------------------------------------------------------------------
		public override bool OnDeserialize(MemoryStreamDecoder DataStream) {
			// The field order here is the byte order in the stream. Every int is four bytes, so
			// swapping two DecodeInt calls would silently swap their values instead of failing.
			Level = DataStream.DecodeUInt();
			Exp = DataStream.DecodeInt();
			Gem = DataStream.DecodeInt();
			Item1ID = DataStream.DecodeInt();
			Item1Num = DataStream.DecodeInt();
			Item2ID = DataStream.DecodeInt();
			Item2Num = DataStream.DecodeInt();

			return true;
		}

		public override TableEntry	CreateEntry() {
			return new PlayerUpTemplate();
		}
	}
}
