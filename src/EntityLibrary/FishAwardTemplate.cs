/*
 * Holds one three-column row of ID, Name and AwardPicName, keyed by ID, and reads it from the
 * decoder in that fixed order after the header has been checked against the same order.
 */
using System;

namespace EntityLibrary
{
	public class FishAwardTemplate : TableEntry
	{
		// COLUMN-LIST: [ID,Name,AwardPicName]
		public FishAwardTemplate()
		{
		}

		public uint ID { get; set; }
		public String Name { get; set; }
		public String AwardPicName { get; set; }

		public override uint GetKey()
		{
			return ID;
		}
		
		/// <summary>
		/// Returns false at the first mismatch; both name columns must be STRING, so a Name or
		/// AwardPicName column with a numeric type fails here.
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
            if ( szCodeName != "AwardPicName" || szType != "STRING" )
                return false;
               
			return true;
		}

		public override bool OnDeserialize( MemoryStreamDecoder DataStream )
        {
			ID = DataStream.DecodeUInt();
			Name = DataStream.DecodeString();
			AwardPicName = DataStream.DecodeString();
			return true;
        }

		public override TableEntry CreateEntry()
		{
			return new FishAwardTemplate();
		}
	}
}
