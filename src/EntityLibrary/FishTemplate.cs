/*
 * Maps one row of a fifteen-column table, keyed by ID, onto a fish record made of two unsigned
 * bounds, several strings and eight bool flags, four of which mark per-stage membership. The
 * header check and the row reader both walk the same column order. Because eight consecutive
 * columns share the BOOL type, a swap of two of them is caught only by the name comparison in
 * OnVerifyHeader, never by a type difference. CreateEntry returns blank instances.
 */
using System;

namespace EntityLibrary
{
	public class FishTemplate : TableEntry
	{
		// COLUMN-LIST: [ID,Name,Min,Max,Icon,IsWinningsFish,IsSpecialFish,IsOceanKing,IsBoss,IsInStage1,IsInStage2,IsInStage3,IsInStage4,DeadVoice,FeatureVoice]
		public FishTemplate()
		{
		}

		/// <summary>
		/// GetKey returns this column, so it identifies the row.
		/// </summary>
		public uint ID { get; set; }
		public String Name { get; set; }
		/// <summary>
		/// Min and Max are stored as read; nothing here requires Min to be at most Max.
		/// </summary>
		public uint Min { get; set; }
		public uint Max { get; set; }
		public String Icon { get; set; }
		/// <summary>
		/// The four type flags and the four IsInStage flags are independent bools; nothing here
		/// makes them mutually exclusive.
		/// </summary>
		public bool IsWinningsFish { get; set; }
		public bool IsSpecialFish { get; set; }
		public bool IsOceanKing { get; set; }
		public bool IsBoss { get; set; }
		public bool IsInStage1 { get; set; }
		public bool IsInStage2 { get; set; }
		public bool IsInStage3 { get; set; }
		public bool IsInStage4 { get; set; }
		public String DeadVoice { get; set; }
		public String FeatureVoice { get; set; }

		public override uint GetKey()
		{
			return ID;
		}
		
		/// <summary>
		/// Returns false at the first name or type mismatch among the fifteen pairs, checking them
		/// strictly in order; a header with IsInStage2 and IsInStage1 swapped passes every type
		/// test but fails on the name at the tenth pair.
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
            if ( szCodeName != "Min" || szType != "UINT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Max" || szType != "UINT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Icon" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "IsWinningsFish" || szType != "BOOL" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "IsSpecialFish" || szType != "BOOL" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "IsOceanKing" || szType != "BOOL" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "IsBoss" || szType != "BOOL" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "IsInStage1" || szType != "BOOL" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "IsInStage2" || szType != "BOOL" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "IsInStage3" || szType != "BOOL" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "IsInStage4" || szType != "BOOL" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "DeadVoice" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "FeatureVoice" || szType != "STRING" )
                return false;
               
			return true;
		}

		/// <summary>
		/// Reads one row in header order: a UINT and a STRING, two UINTs, a STRING, eight BOOLs
		/// from IsWinningsFish through IsInStage4, then two STRINGs. The eight bool reads are
		/// positional, so their order here must match the header list exactly.
		/// </summary>
		public override bool OnDeserialize( MemoryStreamDecoder DataStream )
        {
			ID = DataStream.DecodeUInt();
			Name = DataStream.DecodeString();
			Min = DataStream.DecodeUInt();
			Max = DataStream.DecodeUInt();
			Icon = DataStream.DecodeString();
			IsWinningsFish = DataStream.DecodeBool();
			IsSpecialFish = DataStream.DecodeBool();
			IsOceanKing = DataStream.DecodeBool();
			IsBoss = DataStream.DecodeBool();
			IsInStage1 = DataStream.DecodeBool();
			IsInStage2 = DataStream.DecodeBool();
			IsInStage3 = DataStream.DecodeBool();
			IsInStage4 = DataStream.DecodeBool();
			DeadVoice = DataStream.DecodeString();
			FeatureVoice = DataStream.DecodeString();
			return true;
        }

		public override TableEntry CreateEntry()
		{
			return new FishTemplate();
		}
	}
}
