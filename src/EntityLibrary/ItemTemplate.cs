/*
 * Describes one five-column row keyed by ItemID: a UINT followed by four strings naming the item
 * and its display assets. The header check and the row read use the same order.
 */
using System;

namespace EntityLibrary
{
	public class ItemTemplate : TableEntry
	{
		// COLUMN-LIST: [ItemID,Name,NamePrefab,IconPrefab,BonusBgSpriteName]
		public ItemTemplate()
		{
		}

		public uint ItemID { get; set; }
		public String Name { get; set; }
		public String NamePrefab { get; set; }
		public String IconPrefab { get; set; }
		public String BonusBgSpriteName { get; set; }

		public override uint GetKey()
		{
			return ItemID;
		}
		
		/// <summary>
		/// Returns false at the first mismatching name/type pair; the key column here is named
		/// ItemID, so a header that uses ID fails at the first pair.
		/// </summary>
		public override bool OnVerifyHeader( MemoryStreamDecoder DataStream )
		{
            String szCodeName, szType;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "ItemID" || szType != "UINT" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "Name" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "NamePrefab" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "IconPrefab" || szType != "STRING" )
                return false;
            szCodeName  = DataStream.DecodeString();
            szType      = DataStream.DecodeString();
            if ( szCodeName != "BonusBgSpriteName" || szType != "STRING" )
                return false;
               
			return true;
		}

		/// <summary>
		/// Reads ItemID and then the four strings; since all four share a type, only the header's
		/// names fix which string lands in which property.
		/// </summary>
		public override bool OnDeserialize( MemoryStreamDecoder DataStream )
        {
			ItemID = DataStream.DecodeUInt();
			Name = DataStream.DecodeString();
			NamePrefab = DataStream.DecodeString();
			IconPrefab = DataStream.DecodeString();
			BonusBgSpriteName = DataStream.DecodeString();
			return true;
        }

		public override TableEntry CreateEntry()
		{
			return new ItemTemplate();
		}
	}
}
