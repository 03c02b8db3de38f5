/*
 * Maps one row of a nine-column table, keyed by ID, onto properties that mix unsigned integers,
 * strings and a bool. The header check and the row reader walk the columns in the same order, so a
 * column that is added or moved must be changed in both methods and in the property types
 * together. CreateEntry hands out empty instances for the reader to fill.
 */
using System;

namespace EntityLibrary
{
	public class DailyMissionMsg : TableEntry
	{
		// COLUMN-LIST: [ID,MissionContent,PointTarget,ItemID,Qty,IsBound,ActivePoint,Navigate,NavigateSub]
		public DailyMissionMsg()
		{
		}

		public uint ID { get; set; }
		public String MissionContent { get; set; }
		public uint PointTarget { get; set; }
		public uint ItemID { get; set; }
		public uint Qty { get; set; }
		public bool IsBound { get; set; }
		public uint ActivePoint { get; set; }
		public String Navigate { get; set; }
		public String NavigateSub { get; set; }

		public override uint GetKey()
		{
			return ID;
		}
		
		/// <summary>
		/// Compares each column's name and type strings against the expected list in order and
		/// returns false on the first difference, so a table whose IsBound column is typed as
		/// anything other than BOOL is rejected even when every name matches.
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
            if ( szCodeName != "MissionContent" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "PointTarget" || szType != "UINT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "ItemID" || szType != "UINT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Qty" || szType != "UINT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "IsBound" || szType != "BOOL" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "ActivePoint" || szType != "UINT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Navigate" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "NavigateSub" || szType != "STRING" )
                return false;
               
			return true;
		}

		/// <summary>
		/// Consumes exactly nine values, one decoder call per column, choosing DecodeUInt,
		/// DecodeString or DecodeBool to match the header types checked above; a mismatch would
		/// shift every read that follows.
		/// </summary>
		public override bool OnDeserialize( MemoryStreamDecoder DataStream )
        {
			ID = DataStream.DecodeUInt();
			MissionContent = DataStream.DecodeString();
			PointTarget = DataStream.DecodeUInt();
			ItemID = DataStream.DecodeUInt();
			Qty = DataStream.DecodeUInt();
			// IsBound is the only bool column here, read with DecodeBool as the header's BOOL type
			// requires.
			IsBound = DataStream.DecodeBool();
			ActivePoint = DataStream.DecodeUInt();
			Navigate = DataStream.DecodeString();
			NavigateSub = DataStream.DecodeString();
			return true;
        }

		public override TableEntry CreateEntry()
		{
			return new DailyMissionMsg();
		}
	}
}
