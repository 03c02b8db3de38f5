/*
 * Holds one three-column row keyed by ID, a UINT followed by the StrKey and Content strings,
 * checked and read from the decoder in that fixed order.
 */
using System;

namespace EntityLibrary
{
	public class MarqueeMsg : TableEntry
	{
		// COLUMN-LIST: [ID,StrKey,Content]
		public MarqueeMsg()
		{
		}

		public uint ID { get; set; }
		public String StrKey { get; set; }
		public String Content { get; set; }

		public override uint GetKey()
		{
			return ID;
		}
		
		/// <summary>
		/// Fails at the first pair that differs; StrKey and Content are both STRING, so only their
		/// names catch a swap.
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
            if ( szCodeName != "StrKey" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Content" || szType != "STRING" )
                return false;
               
			return true;
		}

		/// <summary>
		/// Reads the three columns in header order.
		/// </summary>
		public override bool OnDeserialize( MemoryStreamDecoder DataStream )
        {
			ID = DataStream.DecodeUInt();
			StrKey = DataStream.DecodeString();
			Content = DataStream.DecodeString();
			return true;
        }

		public override TableEntry CreateEntry()
		{
			return new MarqueeMsg();
		}
	}
}
