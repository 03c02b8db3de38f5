/*
 * Reads little-endian primitives and length-prefixed UTF-8 strings back from a stream through a
 * BinaryReader, in the byte layout StreamEncoder writes. Each Decode call therefore has to match
 * the Encode call made at the same position. StreamDecoder holds the reader and its subclasses
 * supply it; MemoryStreamDecoder is the type table entries read from. MemoryStreamEncoder is the
 * writing side, built on a fixed-size byte array.
 */
namespace EntityLibrary {
	using System.IO;
	using System.Text;

	public class StreamDecoder {
		/// <summary>
		/// Null until a subclass constructor assigns it, so any read on a plain StreamDecoder
		/// throws NullReferenceException.
		/// </summary>
		protected BinaryReader	m_Reader;

		public StreamDecoder() {
		}

		public void		SeekBegin() {					//调用之后Pos=0
			m_Reader.BaseStream.Seek(0, SeekOrigin.Begin);
		}

		public void		Seek(int Pos) {					//设置从原点开始的偏移量
			m_Reader.BaseStream.Seek(Pos, SeekOrigin.Begin);
		}

		public byte		DecodeByte() {
			return	m_Reader.ReadByte();
		}

		public bool		DecodeBool() {
			byte		Data =  DecodeByte();
			// Any nonzero byte reads as true, so this accepts the 1 that EncodeBool writes and
			// also values 2 to 255.
			if(Data == 0)
				return false;
			else
				return true;
		}

		public short	DecodeShort() {
			return m_Reader.ReadInt16();
		}

		public int		DecodeInt() {
			return m_Reader.ReadInt32();
		}

		public long		DecodeInt64() {
			return m_Reader.ReadInt64();
		}

		public ushort	DecodeUShort() {
			return m_Reader.ReadUInt16();
		}

		public uint		DecodeUInt() {
			return m_Reader.ReadUInt32();
		}

		public ulong	DecodeUInt64() {
			return m_Reader.ReadUInt64();
		}

		public float	DecodeFloat() {
			return m_Reader.ReadSingle();
		}

		/// <summary>
		/// Expects a two-byte unsigned byte count followed by that many UTF-8 bytes; e.g. a prefix
		/// of 2 followed by the bytes of "ok" yields "ok". The count is in bytes, not characters.
		/// </summary>
		public string	DecodeString() {
			ushort		Length = m_Reader.ReadUInt16();
			byte[]		TempBuffer = new byte[Length + 1];
			TempBuffer = m_Reader.ReadBytes(Length);
			string		Therstr = Encoding.UTF8.GetString(TempBuffer);
			return Therstr;
		}
	}

	public class MemoryStreamEncoder : StreamEncoder {

		private byte[]		m_Buffer;
		private MemoryStream	m_MemoryStream;

		public const int	DEFAULT_SIZE = 1024;


		public MemoryStreamEncoder() {
			// A MemoryStream built over a supplied array cannot grow, so writing more than
			// DEFAULT_SIZE bytes throws NotSupportedException.
			m_Buffer		= new byte[DEFAULT_SIZE];
			m_MemoryStream	= new MemoryStream(m_Buffer);
			m_Writer		= new BinaryWriter(m_MemoryStream);
		}

		public MemoryStreamEncoder(int BufferSize) {
			m_Buffer		= new byte[BufferSize];
			m_MemoryStream	= new MemoryStream(m_Buffer);
			m_Writer		= new BinaryWriter(m_MemoryStream);
		}
	}

	public class MemoryStreamDecoder : StreamDecoder {
		private byte[]			m_Buffer;
		private MemoryStream	m_MemoryStream;

		public const int		DEFAULT_SIZE = 1024;

		public MemoryStreamDecoder() {
			m_Buffer		= new byte[DEFAULT_SIZE];
			m_MemoryStream	= new MemoryStream(m_Buffer);
			m_Reader		= new BinaryReader(m_MemoryStream);
		}

		public MemoryStreamDecoder(int BufferSize) {
			m_Buffer		= new byte[BufferSize];
			m_MemoryStream	= new MemoryStream(m_Buffer);
			m_Reader		= new BinaryReader(m_MemoryStream);
		}

		/// <summary>
		/// Reads from the stream's current position onward, and m_Buffer stays null because the
		/// caller's stream holds the bytes. GenericTable.Load builds its reader with this
		/// constructor.
		/// </summary>
		public MemoryStreamDecoder(MemoryStream InStream) {
			m_MemoryStream	= InStream;
			m_Reader		= new BinaryReader(m_MemoryStream);
		}
	}

}
