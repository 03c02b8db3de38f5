/*
 * Holds one row of the VIP skill template table, keyed by Vip, and reads it from a
 * MemoryStreamDecoder. OnVerifyHeader checks the first nine column name and type pairs in order,
 * and only then does OnDeserialize read each row positionally in that same order. It differs from
 * VipSkill by placing two skill item IDs and their levels between AutoShoot and Laser, so streams
 * for the two tables are not interchangeable.
 */
namespace EntityLibrary
{
	public class VipSkillTemplate : TableEntry
	{
		/// <summary>
		/// constructor
		/// </summary>
		public VipSkillTemplate()
		{
		}
		
		/// <summary>
		/// Vip
		/// </summary>
		public uint Vip
		{
			get;
			set;
		}
		
		/// <summary>
		/// AutoShoot
		/// </summary>
		public bool AutoShoot
		{
			get;
			set;
		}
		
		/// <summary>
		/// Skill1ItemID
		/// </summary>
		public int Skill1ItemID
		{
			get;
			set;
		}
		
		/// <summary>
		/// Skill2ItemID
		/// </summary>
		public int Skill2ItemID
		{
			get;
			set;
		}
		
		/// <summary>
		/// Skill1Lv
		/// </summary>
		public int Skill1Lv
		{
			get;
			set;
		}
		
		/// <summary>
		/// Skill2Lv
		/// </summary>
		public int Skill2Lv
		{
			get;
			set;
		}
		
		/// <summary>
		/// Laser
		/// </summary>
		public int Laser
		{
			get;
			set;
		}
		
		/// <summary>
		/// Bombing
		/// </summary>
		public int Bombing
		{
			get;
			set;
		}
		
		/// <summary>
		/// Berserk
		/// </summary>
		public int Berserk
		{
			get;
			set;
		}
		
		/// <summary>
		/// GetKey
		/// </summary>
		public override uint GetKey()
		{
			// The row key is the Vip value, so a row with Vip 3 returns key 3.
			return this.Vip;
		}
		
		/// <summary>
		/// OnVerifyHeader
		/// </summary>
		public override bool OnVerifyHeader(MemoryStreamDecoder DataStream)
		{
			string fieldName = DataStream.DecodeString();
			string fieldType = DataStream.DecodeString();
			// Columns are read as name then type, so a stream whose first column is Vip of type
			// INT rather than UINT is rejected here.
			if (fieldName != "Vip" || fieldType != "UINT")
				return false;
			fieldName = DataStream.DecodeString();
			fieldType = DataStream.DecodeString();
			if (fieldName != "AutoShoot" || fieldType != "BOOL")
				return false;
			fieldName = DataStream.DecodeString();
			fieldType = DataStream.DecodeString();
			// The four skill columns sit between AutoShoot and Laser, so a VipSkill-style header,
			// which has Laser third, fails at this check.
			if (fieldName != "Skill1ItemID" || fieldType != "INT")
				return false;
			fieldName = DataStream.DecodeString();
			fieldType = DataStream.DecodeString();
			if (fieldName != "Skill2ItemID" || fieldType != "INT")
				return false;
			fieldName = DataStream.DecodeString();
			fieldType = DataStream.DecodeString();
			if (fieldName != "Skill1Lv" || fieldType != "INT")
				return false;
			fieldName = DataStream.DecodeString();
			fieldType = DataStream.DecodeString();
			if (fieldName != "Skill2Lv" || fieldType != "INT")
				return false;
			fieldName = DataStream.DecodeString();
			fieldType = DataStream.DecodeString();
			if (fieldName != "Laser" || fieldType != "INT")
				return false;
			fieldName = DataStream.DecodeString();
			fieldType = DataStream.DecodeString();
			if (fieldName != "Bombing" || fieldType != "INT")
				return false;
			fieldName = DataStream.DecodeString();
			fieldType = DataStream.DecodeString();
			if (fieldName != "Berserk" || fieldType != "INT")
				return false;
			return true;
		}
		
		/// <summary>
		/// OnDeserialize
		/// </summary>
		public override bool OnDeserialize(MemoryStreamDecoder DataStream)
		{
			// Values are decoded in the verified header order, so swapping the Skill2ItemID and
			// Skill1Lv reads would put the Skill2ItemID value into Skill1Lv.
			this.Vip = DataStream.DecodeUInt();
			this.AutoShoot = DataStream.DecodeBool();
			this.Skill1ItemID = DataStream.DecodeInt();
			this.Skill2ItemID = DataStream.DecodeInt();
			this.Skill1Lv = DataStream.DecodeInt();
			this.Skill2Lv = DataStream.DecodeInt();
			this.Laser = DataStream.DecodeInt();
			this.Bombing = DataStream.DecodeInt();
			this.Berserk = DataStream.DecodeInt();
			return true;
		}
		
		/// <summary>
		/// Create Table Entry
		/// </summary>
		public override TableEntry CreateEntry()
		{
			// Gives a blank instance of this type for OnDeserialize to fill.
			return new VipSkillTemplate();
		}
	}
}
