using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;

namespace Nhl94BinParser
{
    class Program
    {
        private static string GetArgument(IEnumerable<string> args, string option)
        {
            // This returns the value after the option, or null if the option is absent or is the
            // last argument.
            return args.SkipWhile(i => i != option).Skip(1).Take(1).FirstOrDefault();
        }

        static int Main(string[] args)
        {
            string InputFile = GetArgument(args, "-i");
            if (InputFile == null) { Console.Error.WriteLine("Usage: -i <rom file>"); return 1; }
        // The file name uses the input path less its extension, followed by the short date with
        // slashes replaced so it stays a valid file name.
        string OutputFile = Path.ChangeExtension(InputFile, null) + "-" + DateTime.Now.ToShortDateString().Replace("/", "-") + ".csv";
            // get file
            RomClass Rom = new RomClass(File.ReadAllBytes(InputFile));
    
            // initialize variables
            int TeamCount = 32;
            // This is a table of 4-byte roster addresses, one for each team, indexed by 4 * i.
            int TeamRosterVector = 0x30E;

            int PlayerIndex = 0;
            using StreamWriter SW = new StreamWriter(OutputFile, false);
            // There are two header rows: the first names the goalie columns and the second names
            // the skater columns.
            SW.Write("Goalie,First,Last,Team,Pos,JNo,Wgt,Agl,Spd,OfA,DfA,PkC,Lv0,GlH,Lv0,Lv0,StR,StL,GvR,GvL\r\n");
            SW.Write("Player,First,Last,Team,Pos,JNo,Wgt,Agl,Spd,OfA,DfA,ShP,ChK,H/F,StH,ShA,End,Rgh,Pas,Agr\r\n");

            for (int i = 0; i <= TeamCount - 1; i++)
            {
                // get address of team roster
                int RosterAddress = Rom[TeamRosterVector + 4 * i, 4];

                // get # of goalies
                int GoalieCount = Rom.GetHex(RosterAddress + 80, 2).IndexOf("0");

                // get # of defenders
                int DefCount = Rom[RosterAddress + 79, 1] / 0x10;

                // initialize public data lists
                ArrayList PlayerName = new ArrayList();
                ArrayList PlayerData = new ArrayList();

                // set starting address
                int PlayerRecordAddr = RosterAddress + Rom[RosterAddress, 2];
                
                // get total # of players in roster
                int k = 0;
                // Each player record holds a 2-byte length that counts itself, then the name
                // bytes, then 8 data bytes. The next record starts at length + 8. At most 37
                // records are read per team.
                do
                {
                    // get vector to player name
                    int NameLength = Rom[PlayerRecordAddr, 2];
                    
                    // detect end of roster
                    if (NameLength == 2) { break; }

                    // run to next player header
                    int PlayerDataAddr = PlayerRecordAddr + NameLength;

                    // log player name
                    PlayerName.Add(Rom.GetStr(PlayerRecordAddr + 2, NameLength - 2));
                    // calculate next player in data table
                    PlayerData.Add(Rom.GetHex(PlayerDataAddr, 1) + Rom.GetCsv(PlayerDataAddr + 1, 7));
                    // Skip past the name and the 8 data bytes (1 byte read as hex plus 7 bytes
                    // split into nibbles).
                    PlayerRecordAddr += Rom[PlayerRecordAddr, 2] + 8;
                    k += 1;
                }
                while (k <= 36);

                // get number of letters in team name
                int TeamNameOffsetAddr = PlayerRecordAddr + 2;
                // After the terminator, a 2-byte relative offset points to the team-name record,
                // which has the same length-prefixed layout as player names.
                int TeamNameRecordAddr = TeamNameOffsetAddr + Rom[TeamNameOffsetAddr, 2];
                int TeamNameSize = Rom[TeamNameRecordAddr, 2];
                string TeamNameStr = Rom.GetStr((TeamNameRecordAddr + 2), (TeamNameSize - 2));

                // write to stream
                for (int h = 0; h < PlayerName.Count; h++)
                {
                    // Players are classified by their index: the first GoalieCount entries are
                    // goalies, the next DefCount are defenders and the rest are forwards.
                    string PosRole = h >= GoalieCount ? (h >= GoalieCount + DefCount ? "F" : "D") : "G";
                    string FullName = (string)PlayerName[h];
                    // The first name and last name are split at the first space; a name without
                    // one is taken as the last name.
                    int spaceindex = FullName.IndexOf(" ");
                    PlayerName[h] = FullName.Substring(0, Math.Max(spaceindex, 0)) + "," + FullName.Substring(spaceindex + 1);
                    SW.Write(PlayerIndex.ToString() + "," + PlayerName[h] + "," + TeamNameStr + "," + PosRole + "," + PlayerData[h] + "\r\n");
                    PlayerIndex += 1;
                }
    }
            SW.Close();

            // The method returns 0 once the CSV is written.
            return 0;
        }

    }
    public class RomClass
    {
        // private variables
        private byte[] Data;

        // constructor
        public RomClass(byte[] ByteArray)
        {
            Data = ByteArray;
        }

        // indexer
        /// <summary>
        /// get or set value of Size bytes at index
        /// </summary>
        [IndexerName("GetOrSetValue")]
        public int this[int Index, int Size = 1]
        {
            set
            {
                this.SetValue(value, Index, Size);
            }
            get
            {
                return this.GetValue(Index, Size);
            }
        }

        // private methods
        private int GetValue(int Index, int Size)
        {
            int temp_value = 0;
            for (int i = 0; i < Size; i++)
            {
                // Bytes are combined big-endian, most significant first. For example, bytes 0x01
                // 0x02 with Size 2 give 1*256 + 2 = 258.
                temp_value = checked((int)(temp_value + Math.Round((double)(Data[Index + i] * (Math.Pow(256, (Size - i - 1)))))));
            }
            return temp_value;
        }

        private void SetValue(int Value, int Index, int Size)
        {

            // Values above the largest value that fits in Size bytes are clamped to that maximum.
            if (Value > (Math.Pow(256, Size) - 1)) { Value = (int)Math.Round((Math.Pow(256, Size) - 1)); }
            for (int i = 0; i < Size; i++)
            {
                Data[Index + i] = checked((byte)(Value / (long)(Math.Round((double)(Math.Pow(256, (Size - i - 1)))))));
                Value = (int)(Math.Round((double)Value) - (double)Data[Index + i] * (Math.Pow(256, (Size - i - 1))));
            }
        }

        // public methods

        public string GetStr(int Index, int Length = 1)
        {
            string value = "";
            for (int i = 0; i < Length; i++)
            {
                int tempValue = Data[Index + i];
                // Bytes outside the printable ASCII range are dropped.
                if (tempValue >= 32 & tempValue <= 126) { value = value + Strings.Chr((int)tempValue); }
            }
            return value;
        }

        public string GetHex(int Index, int Size = 1)
        {
            string value = "";
            for (int i = 0; i < Size; i++)
            {
                string hex = Conversion.Hex(Data[Index + i]);
                // Values are padded so every byte gives exactly two hex digits.
                if (hex.Length < 2) { hex = "0" + hex; }
                value = value + hex;
            }
            return value;
        }

        public string GetCsv(int Index, int Length = 1)
        {
           
            string value = "";
            for (int i = 0; i < Length; i++)
            {
                int tempValue = Data[Index + i];
                // The high nibble is written first and the low nibble second. For example, byte
                // 0x4B appends ",4,11".
                int high = tempValue / 16;
                int low = tempValue - (high * 16);

                value = value + "," + Convert.ToString(high) + "," + Convert.ToString(low);
            }
            return value;
        }

        public void Write(string fileName, byte[] byteArray)
        {
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                fs.Write(byteArray, 0, byteArray.Length);
            }
        }
    }
}
