/*
 * Holds the typed rows of a static data table keyed by a uint and loaded from a binary stream.
 * Load reads a header of name/type string pairs, which a fresh entry from the template checks
 * through OnVerifyHeader, then a 32-bit row count, then that many rows. Each row is filled by a
 * new entry's OnDeserialize and stored under its GetKey value. Lookups wrap the uint in a
 * TableKey, and TableKeyComparer makes two TableKey objects with equal Key values match. DoubleKey
 * and TripleKey pack several smaller keys into one uint.
 */
namespace EntityLibrary {
	using System.IO;
	using System.Collections.Generic;
	using System.Text;


	/// <summary>
	/// 一些Table的键值结构组成
	/// </summary>
	public class TableKey {
		public TableKey(uint Value) {
			Key = Value;
		}

		public uint Key { get; set; }
	}

	/// <summary>
	/// 双主键组成: 16位主键左移 + 16位次键  组合成32位主键
	/// </summary>
	public class DoubleKey {
		private ushort m_PrimaryKey { get; set; }
		private ushort m_SecondaryKey { get; set; }

		public uint UIntKey {
			get {
				// The primary key fills the high 16 bits and the secondary key the low 16; e.g.
				// (3, 5) gives 3*65536+5 = 196613.
				return ((uint)m_PrimaryKey << 16) + m_SecondaryKey;
			}
		}

		public DoubleKey(ushort PrimaryKey, ushort SecondaryKey) {
			m_PrimaryKey = PrimaryKey;
			m_SecondaryKey = SecondaryKey;
		}
	}

	/// <summary>
	/// 三主键组成: 16位主键左移 + 8位次键 + 8 位第三键 组成32位主键
	/// 第三键 范围 (0 - 255)
	/// </summary>
	public class TripleKey {
		private ushort m_PrimaryKey { get; set; }
		private byte m_SecondaryKey { get; set; }
		private byte m_ThirdKey { get; set; }

		public uint UIntKey {
			get {
				// Bits 31-16 hold the primary key, bits 15-8 the secondary key and bits 7-0 the
				// third; e.g. (1, 2, 3) gives 65536+512+3 = 66051.
				return ((uint)m_PrimaryKey << 16) + ((uint)m_SecondaryKey << 8) + m_ThirdKey;
			}
		}

		public TripleKey(ushort PrimaryKey, byte SecondaryKey, byte ThirdKey) {
			m_PrimaryKey = PrimaryKey;
			m_SecondaryKey = SecondaryKey;
			m_ThirdKey = ThirdKey;
		}
	}

	/// <summary>
	/// Compares by Key value. TableKey does not override Equals, so without this comparer the
	/// dictionary would compare references and no lookup made with a new TableKey would match.
	/// </summary>
	public class TableKeyComparer : IEqualityComparer<TableKey> {
		public bool Equals(TableKey X, TableKey Y) {
			return X.Key == Y.Key;
		}

		public int GetHashCode(TableKey Obj) {
			return Obj.Key.GetHashCode();
		}
	}

	/// <summary>
	/// 一些功能模块要使用到K主键的表格条目必须从此类继承
	/// </summary>
	public abstract class TableEntry {
		/// <summary>
		/// 因为产品要频繁增加字段,造成严重版本兼容问题
		/// 这里对应加载的txt表格字段检查,便于排查
		/// </summary>
		/// <param name="DataStream"></param>
		/// <returns></returns>
		public abstract bool OnVerifyHeader(MemoryStreamDecoder DataStream);

		/// <summary>
		/// 序列化加载txt表格
		/// </summary>
		/// <param name="DataStream"></param>
		/// <returns></returns>
		public abstract bool OnDeserialize(MemoryStreamDecoder DataStream);

		public abstract uint GetKey();

		public abstract TableEntry CreateEntry();
	}

	/// <summary>
	/// 静态数据表泛型类 ( 参数限制: 一定要继承 TableEntry )
	/// </summary>
	public class GenericTable<T> where T : TableEntry {

		/// <summary>
		/// A single key object that GetData overwrites on every lookup, so no TableKey is allocated
		/// per query; it is never stored in the dictionary.
		/// </summary>
		private TableKey m_Key = new TableKey(0);
		private Dictionary<TableKey, T> m_Container = new Dictionary<TableKey, T>(new TableKeyComparer());

		public int Count { get { return m_Container.Count; } }
		public IEnumerable<T> Values { get { return m_Container.Values; } }

		public GenericTable() {

		}

		/// <summary>
		/// Returns null when the key is absent, so callers must check the result before using it.
		/// </summary>
		public T GetData(uint Key) {
			m_Key.Key = Key;
			if (m_Container.TryGetValue(m_Key, out T Ret)) {
				return Ret;
			}

			return null;
		}

		public bool AddData(uint Key, T Data) {
			// Rejects a key that is already present instead of letting Dictionary.Add throw. A new
			// TableKey is stored so that later writes to m_Key do not change keys already in the
			// dictionary.
			if (GetData(Key) != null) {
				return false;
			}

			m_Container.Add(new TableKey(Key), Data);
			return true;
		}

		public bool Load(MemoryStream InStream, TableEntry TemplateObject) {
			// Clears the table first. A load that fails at the header leaves the table empty,
			// while one that finds duplicates keeps the first row read for each key.
			m_Container.Clear();

			// 使用MemoryStreamDecoder装载流数据
			MemoryStreamDecoder Reader = new MemoryStreamDecoder(InStream);

			// 校验表头字符串的个数和字符编码,与泛型T中定义的个数匹配
			if (!TemplateObject.CreateEntry().OnVerifyHeader(Reader)) {
				Debug.LogError("Failed to VerifyHeader: Table[" + TemplateObject.GetType() + "].");
				return false;
			}

			StringBuilder Errors = new StringBuilder();

			int Size = Reader.DecodeInt();

			// 针对不同的类,执行多态的反序列过程
			// 循环不断把各行数据读取到容器当中
			for (int i = 0; i < Size; ++i) {
				// Each row gets its own instance from the template's CreateEntry.
				TableEntry Entry = TemplateObject.CreateEntry();

				Entry.OnDeserialize(Reader);
				// The (T) cast throws InvalidCastException if the template creates a type other
				// than T. A duplicate key is recorded but reading continues, which keeps the
				// stream aligned for later rows and lets every duplicate be reported in one
				// message.
				if (!AddData(Entry.GetKey(), (T)Entry)) {
					Errors.AppendLine("Duplicate ID[" + Entry.GetKey() + "], Table[" + TemplateObject.GetType() + "].");
				}
			}

			// Returns false when any duplicate was found, even though the non-duplicate rows stay
			// loaded.
			if (Errors.Length > 0) {
				Debug.LogError(Errors.ToString());
				return false;
			}

			return true;
		}
	}

}
