/*
 * Holds one three-column row keyed by ID, with Name and PrefabName as strings, checked and read
 * from the decoder in that one fixed order.
 */
using System;

namespace EntityLibrary
{
	public class GunBaseGear : TableEntry
	{
		// COLUMN-LIST: [ID,Name,PrefabName]
		public GunBaseGear()
		{
		}

		public uint ID { get; set; }
		public String Name { get; set; }
		public String PrefabName { get; set; }

		public override uint GetKey()
		{
			return ID;
		}
		
		/// <summary>
		/// Stops at the first name/type pair that differs from ID UINT, Name STRING, PrefabName
		/// STRING and returns false without reading further pairs.
		/// </summary>
		public override bool OnVerifyHeader( MemoryStreamDecoder DataStream )
		{
            String szCodeName, szType;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "ID" || szType != "UINT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Name" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "PrefabName" || szType != "STRING" )
                return false;
               
			return true;
		}

		/// <summary>
		/// Three reads, one per column, in header order.
		/// </summary>
		public override bool OnDeserialize( MemoryStreamDecoder DataStream )
        {
			ID = DataStream.DecodeUInt();
			Name = DataStream.DecodeString();
			PrefabName = DataStream.DecodeString();
			return true;
        }

		public override TableEntry CreateEntry()
		{
			return new GunBaseGear();
		}
	}
}
