/*
 * Holds one row of a VIP skill table, keyed by its Vip value, and reads it from a
 * MemoryStreamDecoder. OnVerifyHeader checks the stream's column names and types, then
 * OnDeserialize reads each row's values in that same column order.
 */
namespace EntityLibrary
{
	public class VipSkill : TableEntry
	{
		/// <summary>
		/// constructor
		/// </summary>
		public VipSkill()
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
			return this.Vip;
		}
		
		/// <summary>
		/// OnVerifyHeader
		/// </summary>
		public override bool OnVerifyHeader(MemoryStreamDecoder DataStream)
		{
			string fieldName = DataStream.DecodeString();
			string fieldType = DataStream.DecodeString();
			// Each column is a name string followed by a type string, and the first mismatch
			// rejects the header without checking further columns.
			if (fieldName != "Vip" || fieldType != "UINT")
				return false;
			fieldName = DataStream.DecodeString();
			fieldType = DataStream.DecodeString();
			if (fieldName != "AutoShoot" || fieldType != "BOOL")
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
			// Reads must follow the header order Vip, AutoShoot, Laser, Bombing, Berserk, because
			// each Decode call takes the next value from the stream.
			this.Vip = DataStream.DecodeUInt();
			this.AutoShoot = DataStream.DecodeBool();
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
			// Returns a fresh empty row of this type for OnDeserialize to fill.
			return new VipSkill();
		}
	}
}
