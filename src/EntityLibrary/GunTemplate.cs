/*
 * Represents one seven-column row keyed by Level, holding a gun name and five prefab name strings.
 * OnVerifyHeader checks the header against this column list, and OnDeserialize then reads one row
 * in the same order. Because six of the seven columns are strings, their relative order is guarded
 * only by the names in the header check.
 */
using System;

namespace EntityLibrary
{
	public class GunTemplate : TableEntry
	{
		// COLUMN-LIST: [Level,GunName,PrefabName,BulletPrefabName,ExplosionPrefabName,ChanagePrefabName,BackpackPrefabName]
		public GunTemplate()
		{
		}

		/// <summary>
		/// GetKey returns this column, not a separate ID.
		/// </summary>
		public uint Level { get; set; }
		public String GunName { get; set; }
		public String PrefabName { get; set; }
		public String BulletPrefabName { get; set; }
		public String ExplosionPrefabName { get; set; }
		public String ChanagePrefabName { get; set; }
		public String BackpackPrefabName { get; set; }

		public override uint GetKey()
		{
			return Level;
		}
		
		/// <summary>
		/// Returns false at the first pair that differs; the table header must spell
		/// ChanagePrefabName exactly as written here.
		/// </summary>
		public override bool OnVerifyHeader( MemoryStreamDecoder DataStream )
		{
            String szCodeName, szType;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Level" || szType != "UINT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "GunName" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "PrefabName" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "BulletPrefabName" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "ExplosionPrefabName" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "ChanagePrefabName" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "BackpackPrefabName" || szType != "STRING" )
                return false;
               
			return true;
		}

		/// <summary>
		/// After the UINT Level, six DecodeString calls fill the string columns by position, so
		/// their order must track the header list.
		/// </summary>
		public override bool OnDeserialize( MemoryStreamDecoder DataStream )
        {
			Level = DataStream.DecodeUInt();
			GunName = DataStream.DecodeString();
			PrefabName = DataStream.DecodeString();
			BulletPrefabName = DataStream.DecodeString();
			ExplosionPrefabName = DataStream.DecodeString();
			ChanagePrefabName = DataStream.DecodeString();
			BackpackPrefabName = DataStream.DecodeString();
			return true;
        }

		public override TableEntry CreateEntry()
		{
			return new GunTemplate();
		}
	}
}
