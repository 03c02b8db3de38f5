/*
 * Describes one two-column row, Index then Bet, keyed by Index. The header check and the row read
 * follow the same column order, so they must change together.
 */
using System;

namespace EntityLibrary
{
	public class BetList : TableEntry
	{
		// COLUMN-LIST: [Index,Bet]
		public BetList()
		{
		}

		public uint Index { get; set; }
		public uint Bet { get; set; }

		public override uint GetKey()
		{
			return Index;
		}
		
		/// <summary>
		/// Fails on the first name/type pair that differs from Index UINT followed by Bet UINT.
		/// </summary>
		public override bool OnVerifyHeader( MemoryStreamDecoder DataStream )
		{
            String szCodeName, szType;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Index" || szType != "UINT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Bet" || szType != "UINT" )
                return false;
               
			return true;
		}

		public override bool OnDeserialize( MemoryStreamDecoder DataStream )
        {
			Index = DataStream.DecodeUInt();
			Bet = DataStream.DecodeUInt();
			return true;
        }

		public override TableEntry CreateEntry()
		{
			return new BetList();
		}
	}
}
