/*
 * Describes one row of a five-column data table, keyed by Level, as a TableEntry subclass.
 * OnVerifyHeader checks the table's column header and OnDeserialize reads one row, both walking
 * the same fixed column order. CreateEntry supplies blank instances to fill.
 */
using System;

namespace EntityLibrary
{
	public class BetLevel : TableEntry
	{
		// COLUMN-LIST: [Level,RequireGem,RewardGold,WeaponBet,RequireUnlockTheme]
		public BetLevel()
		{
		}

		public uint Level { get; set; }
		public int RequireGem { get; set; }
		public int RewardGold { get; set; }
		public int WeaponBet { get; set; }
		public String RequireUnlockTheme { get; set; }

		public override uint GetKey()
		{
			return Level;
		}
		
		/// <summary>
		/// Reads one name/type string pair per column and returns false at the first pair that
		/// differs, leaving any later pairs unread; all five must match in order, so a header that
		/// starts with RequireGem fails on the first pair.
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
            if ( szCodeName != "RequireGem" || szType != "INT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "RewardGold" || szType != "INT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "WeaponBet" || szType != "INT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "RequireUnlockTheme" || szType != "STRING" )
                return false;
               
			return true;
		}

		/// <summary>
		/// Reads the columns in header order with no checks of its own, so reordering these lines
		/// or changing a property's type shifts every later value in the row.
		/// </summary>
		public override bool OnDeserialize( MemoryStreamDecoder DataStream )
        {
			Level = DataStream.DecodeUInt();
			RequireGem = DataStream.DecodeInt();
			RewardGold = DataStream.DecodeInt();
			WeaponBet = DataStream.DecodeInt();
			RequireUnlockTheme = DataStream.DecodeString();
			return true;
        }

		public override TableEntry CreateEntry()
		{
			return new BetLevel();
		}
	}
}
