/*
 * Represents one row of a ten-column table keyed by ID that pairs display strings with four signed
 * integer columns and two bool flags. OnVerifyHeader confirms the header lists exactly these
 * columns with these types in this order. OnDeserialize then reads one row in that same order, and
 * CreateEntry yields empty instances. Any reordering must be mirrored in both methods.
 */
using System;

namespace EntityLibrary
{
	public class FishInfoOdds : TableEntry
	{
		// COLUMN-LIST: [ID,Img_ID,Name,Kind,MinOdds,MaxOdds,DoubleRange0,DoubleRange1,VIP,Enable]
		public FishInfoOdds()
		{
		}

		public uint ID { get; set; }
		public String Img_ID { get; set; }
		public String Name { get; set; }
		public String Kind { get; set; }
		public int MinOdds { get; set; }
		public int MaxOdds { get; set; }
		public int DoubleRange0 { get; set; }
		public int DoubleRange1 { get; set; }
		public bool VIP { get; set; }
		public bool Enable { get; set; }

		public override uint GetKey()
		{
			return ID;
		}
		
		/// <summary>
		/// Checks name/type pairs in sequence and stops at the first one that differs; for example,
		/// a header with MaxOdds before MinOdds fails at the fifth pair, after the first four pairs
		/// and the fifth pair's two strings have already been consumed.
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
            if ( szCodeName != "Img_ID" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Name" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Kind" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "MinOdds" || szType != "INT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "MaxOdds" || szType != "INT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "DoubleRange0" || szType != "INT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "DoubleRange1" || szType != "INT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "VIP" || szType != "BOOL" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Enable" || szType != "BOOL" )
                return false;
               
			return true;
		}

		/// <summary>
		/// Reads three strings after the UINT ID, then four DecodeInt calls for the odds and range
		/// columns, then two DecodeBool calls. The code sets no ordering rule for MinOdds against
		/// MaxOdds or DoubleRange0 against DoubleRange1 and stores them as read.
		/// </summary>
		public override bool OnDeserialize( MemoryStreamDecoder DataStream )
        {
			ID = DataStream.DecodeUInt();
			Img_ID = DataStream.DecodeString();
			Name = DataStream.DecodeString();
			Kind = DataStream.DecodeString();
			MinOdds = DataStream.DecodeInt();
			MaxOdds = DataStream.DecodeInt();
			DoubleRange0 = DataStream.DecodeInt();
			DoubleRange1 = DataStream.DecodeInt();
			VIP = DataStream.DecodeBool();
			Enable = DataStream.DecodeBool();
			return true;
        }

		public override TableEntry CreateEntry()
		{
			return new FishInfoOdds();
		}
	}
}
