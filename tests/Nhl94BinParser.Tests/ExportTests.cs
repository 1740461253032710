/*
 * Runs the program's entry point on a hand-built ROM that holds two rosters and a 32-entry table
 * pointing at them, then checks the CSV written beside the input. Record and Roster lay out the
 * bytes the parser walks.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace Nhl94BinParser.Tests
{
    public class ExportTests
    {
        // A record: a 2-byte length that counts itself, the text, then the data bytes.
        private static int Record(byte[] rom, int at, string text, params byte[] data)
        {
            // Only the low length byte is set. For "Ann Goal" it is 10, and the next record starts
            // 18 bytes on.
            rom[at + 1] = (byte)(text.Length + 2);
            Encoding.Latin1.GetBytes(text).CopyTo(rom, at + 2);
            data.CopyTo(rom, at + 2 + text.Length);
            return at + 2 + text.Length + data.Length;
        }

        // One goalie ("10.." in the goalie bytes), then one defender (the nibble), records from +0x60.
        private static void Roster(byte[] rom, int at, string team, params string[] players)
        {
            rom[at + 1] = 0x60;
            rom[at + 79] = 0x10;
            rom[at + 80] = 0x10;
            int next = at + 0x60;
            foreach (string player in players)
            {
                // 0x1A becomes the JNo column. Each later byte gives two nibble columns, so 0x12
                // to 0xDE yield 1 to 14.
                next = Record(rom, next, player, 0x1A, 0x12, 0x34, 0x56, 0x78, 0x9A, 0xBC, 0xDE);
            }
            rom[next + 1] = 2;  // terminator
            rom[next + 3] = 4;  // offset to the team-name record
            Record(rom, next + 6, team);
        }

        [Fact]
        public void MainWritesEveryPlayerOfEveryTeamToCsvBesideTheInput()
        {
            byte[] rom = new byte[0x600];
            Roster(rom, 0x400, "Boston", "Ann Goal", "Bob\u00FF Orr", "Cy Dee Back");
            Roster(rom, 0x500, "Chicago", "Dan Net", "Ed Wing");
            for (int i = 0; i < 32; i++)
            {
                // Setting the third byte of each four-byte entry to 4 or 5 makes the entries
                // alternate between the rosters at 0x400 and 0x500, 16 each.
                rom[0x30E + 4 * i + 2] = (byte)(4 + i % 2);
            }
            // The random folder name holds a dot.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string input = Path.Combine(dir, "rom.bin");
            File.WriteAllBytes(input, rom);

            object status = typeof(RomClass).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-i", input } });

            string[] rows = File.ReadAllLines(Path.Combine(dir, "rom-" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".csv"));
            Directory.Delete(dir, true);
            Assert.Equal(0, status);
            // There are two header rows, then 3 players for each Boston entry and 2 for each
            // Chicago entry: 82 rows.
            Assert.Equal(2 + 16 * 3 + 16 * 2, rows.Length);
            Assert.Equal("Goalie,First,Last,Team,Pos,JNo,Wgt,Agl,Spd,OfA,DfA,PkC,Lv0,GlH,Lv0,Lv0,StR,StL,GvR,GvL", rows[0]);
            Assert.Equal("Player,First,Last,Team,Pos,JNo,Wgt,Agl,Spd,OfA,DfA,ShP,ChK,H/F,StH,ShA,End,Rgh,Pas,Agr", rows[1]);
            const string data = ",1A,1,2,3,4,5,6,7,8,9,10,11,12,13,14";
            Assert.Equal("0,Ann,Goal,Boston,G" + data, rows[2]);
            // The 0xFF character is dropped, and names split at the first space, so Cy's last name
            // is Dee Back.
            Assert.Equal("1,Bob,Orr,Boston,D" + data, rows[3]);
            Assert.Equal("2,Cy,Dee Back,Boston,F" + data, rows[4]);
            Assert.Equal("3,Dan,Net,Chicago,G" + data, rows[5]);
            Assert.Equal("79,Ed,Wing,Chicago,D" + data, rows[81]);
        }
    }
}
