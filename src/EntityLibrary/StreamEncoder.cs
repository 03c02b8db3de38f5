/*
 * Writes primitives and strings through a BinaryWriter in the layout StreamDecoder reads back;
 * m_Writer is assigned only by a subclass such as MemoryStreamEncoder.
 */
namespace EntityLibrary {
	using System.IO;
	using System.Text;

	public class StreamEncoder {

		protected BinaryWriter	m_Writer;

		public StreamEncoder() {
		}

		public void		EncodeByte(byte Data) {
			m_Writer.Write(Data);
		}

		public void		EncodeBool(bool Data) {
			// Writes 1 or 0 as a single byte, which DecodeBool turns back into true or false.
			if(Data)
				EncodeByte(1);
			else
				EncodeByte(0);
		}

		public void		EncodeShort(short Data) {
			m_Writer.Write(Data);
		}

		public void		EncodeInt(int Data) {
			m_Writer.Write(Data);
		}

		public void		EncodeInt64(long Data) {
			m_Writer.Write(Data);
		}

		public void		EncodeUShort(ushort Data) {
			m_Writer.Write(Data);
		}

		public void		EncodeUInt(uint Data) {
			m_Writer.Write(Data);
		}

		public void		EncodeUInt64(ulong Data) {
			m_Writer.Write(Data);
		}

		public void		EncodeFloat(float Data) {
			m_Writer.Write(Data);
		}

		/// <summary>
		/// Writes the UTF-8 byte count, not the character count, as a ushort prefix; e.g. "ok"
		/// writes 2 and then two bytes.
		/// </summary>
		public void		EncodeString(string Data) {
			byte[]		TempBuffer = Encoding.UTF8.GetBytes(Data);
			ushort		Length = (ushort)TempBuffer.Length;
			m_Writer.Write(Length);
			m_Writer.Write(TempBuffer);
		}
	}
}
