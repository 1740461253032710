/*
 * Checks RomClass's big-endian indexer, its two-digit hex output, and writing the image to a file.
 */
using System.IO;
using Xunit;

namespace Nhl94BinParser.Tests
{
    public class RomClassTests
    {
        [Fact]
        public void SetValuesAndWriteTheImage()
        {
            byte[] bytes = new byte[5];
            RomClass rom = new RomClass(bytes);
            rom[0, 1] = 0x7F;
            rom[1, 2] = 0x1234;
            // The stored byte is 0xFF, as the first assertion shows.
            rom[3, 1] = 300;  // too large for one byte
            string file = Path.GetTempFileName();

            rom.Write(file, bytes);
            Assert.Equal(new byte[] { 0x7F, 0x12, 0x34, 0xFF, 0 }, File.ReadAllBytes(file));

            byte[] expanded = { 1, 2, 3, 4, 5, 6, 7, 8 };
            // A longer array is written as given, all eight bytes.
            rom.Write(file, expanded);
            Assert.Equal(expanded, File.ReadAllBytes(file));
            File.Delete(file);
        }

        [Fact]
        public void ReadsBigEndianValuesAndTwoDigitHex()
        {
            RomClass rom = new RomClass(new byte[] { 0x01, 0x02, 0x03, 0x04, 0x0A });
            Assert.Equal(0x0102, rom[0, 2]);
            Assert.Equal(0x01020304, rom[0, 4]);
            // Three bytes from offset 2, each as two uppercase hex digits with a leading zero.
            Assert.Equal("03040A", rom.GetHex(2, 3));
        }
    }
}
