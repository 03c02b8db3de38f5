/*
 * Describes one row of the SkillTipMsg table: a uint Index key, two ushorts and three strings.
 * OnVerifyHeader checks the six header name/type pairs in the order OnDeserialize reads the
 * fields, and GenericTable stores each row under Index rather than SkillID or Level. The fixed
 * part is 4+2+2 = 8 bytes, and each string adds at least 2 bytes for its length prefix, so a row
 * with three empty strings is 14 bytes.
 */
namespace EntityLibrary {
	public class SkillTipMsg : TableEntry {

		public SkillTipMsg() {
		}

		//------------------------------------------------------------------
		//数据定义
		//Skill模板主键
		public uint Index { get; set; }

		public ushort SkillID { get; set; } //技能ID

		public ushort Level { get; set; } //技能等级

		public string Title { get; set; } //提示标题

		public string Content { get; set; } //提示内容

		public string Note { get; set; } //提示备注

		//------------------------------------------------------------------
		public override uint GetKey() {
			// Rows are keyed by Index alone, so the same SkillID and Level may appear in several
			// rows.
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
			// USHORT columns take two bytes each and are read by DecodeUShort in OnDeserialize.
			if(TempKey != "SkillID" || TempType != "USHORT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Level" || TempType != "USHORT") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Title" || TempType != "STRING") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Content" || TempType != "STRING") return false;
			TempKey 	= DataStream.DecodeString();
			TempType 	= DataStream.DecodeString();
			if(TempKey != "Note" || TempType != "STRING") return false;
			return true;
		}

		//------------------------------------------------------------------
		public override bool OnDeserialize(MemoryStreamDecoder DataStream) {
			Index = DataStream.DecodeUInt();
			// Reading these two fields as ints would consume four bytes each and shift every field
			// after them.
			SkillID = DataStream.DecodeUShort();
			Level = DataStream.DecodeUShort();
			Title = DataStream.DecodeString();
			Content = DataStream.DecodeString();
			Note = DataStream.DecodeString();

			return true;
		}

		public override TableEntry	CreateEntry() {
			return new SkillTipMsg();
		}
	}
}
