using System.IO;
using System.Text;
using EntityLibrary;
using Xunit;

namespace Game.Tests
{
    // Job 2: static tables loaded from their binary streams and looked up by key.
    public class TableTests
    {
        static MemoryStream BetStream(params (uint index, uint bet)[] rows)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            foreach (var text in new[] { "Index", "UINT", "Bet", "UINT" })
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                writer.Write((ushort)bytes.Length);
                writer.Write(bytes);
            }
            writer.Write(rows.Length);
            foreach (var row in rows) { writer.Write(row.index); writer.Write(row.bet); }
            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void LoadsRowsAndFindsThemByKey()
        {
            var table = new GenericTable<BetList>();
            Assert.True(table.Load(BetStream((1, 10), (2, 50)), new BetList()));
            Assert.Equal(2, table.Count);
            Assert.Equal(50u, table.GetData(2).Bet);
            Assert.Null(table.GetData(3));
            Assert.Equal(196613u, new DoubleKey(3, 5).UIntKey);
            Assert.Equal(66051u, new TripleKey(1, 2, 3).UIntKey);
        }

        [Fact]
        public void RefusesDuplicateKeysAndWrongHeaders()
        {
            var table = new GenericTable<BetList>();
            Assert.False(table.Load(BetStream((1, 10), (1, 20)), new BetList()));
            Assert.Equal(10u, table.GetData(1).Bet);

            var wrong = BetStream((1, 10));
            wrong.Position = 2; wrong.WriteByte((byte)'X'); wrong.Position = 0;
            Assert.False(table.Load(wrong, new BetList()));
            Assert.Equal(0, table.Count);
        }
    }
}
