using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Firmware.FirmwareInfo;
using Telvonex.Firmware.FirmwareInfo.Private;
using Xunit;

namespace Telvonex.Firmware.Tests
{
    public class FirmwareFileInfoReaderTests
    {
        private const uint Magic = 0xA930EBF3;

        private readonly FirmwareFileInfoReader reader = new FirmwareFileInfoReader(new FirmwareFileInfoService());

        [Fact]
        public async Task ReadsVersionAndHardwareIdsFromFirmwareFile()
        {
            // Header 1.3 at 0x200: 32 skipped bytes, 8-byte id, 32-byte extended id, 32-byte release.
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(path, Header(0x200, 1, 3, Ascii(string.Empty, 32), Ascii("DUCC", 8), Ascii("DUCC.2:EFGH", 32), Ascii(" 10.2.1 ", 32)));

                var info = await reader.GetFirmwareFileInfoAsync(path, CancellationToken.None);

                Assert.Equal(path, info.Path);
                Assert.Equal(new Version(1, 3), info.FirmwareHeaderVersion);
                Assert.Equal("10.2.1", info.FirmwareVersion);
                Assert.Equal(new[] { "DUCC", "DUCC.2", "EFGH" }, info.HardwareIds.Select(id => id.ToString()));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task FollowsLinkPartAndScansForVersionWhenHeaderHasNoRelease()
        {
            // A major-3 part at 0x200 points to a 2.2 part at 0x400 whose release is "no release",
            // so the version is taken from the JFFSID text in the file.
            var bytes = Header(0x200, 3, 0, BitConverter.GetBytes(0x400u));
            bytes = Concat(bytes, new byte[0x400 - bytes.Length]);
            bytes = Concat(bytes, Header(0, 2, 2, Ascii(string.Empty, 24), Ascii("ABCD:ABCD.3", 40), Ascii("no release", 32)));
            bytes = Concat(bytes, Ascii("JFFSID=\"id-ABCD-9.80.1-12\"", 64));

            var info = await reader.GetFirmwareFileInfoAsync(new MemoryStream(bytes), CancellationToken.None);

            Assert.Equal(new Version(2, 2), info.FirmwareHeaderVersion);
            Assert.Equal("9.80.1", info.FirmwareVersion);
            Assert.Equal(new[] { "ABCD", "ABCD.3" }, info.HardwareIds.Select(id => id.ToString()));
        }

        [Fact]
        public async Task ZeroPaddedHeaderFieldsGiveCleanIdsAndAnEmptyRelease()
        {
            // Fields padded with zero bytes: the ids lose the padding, and a release of only zeros
            // is empty, so the version is taken from the JFFSID text in the file.
            var bytes = Header(0x200, 1, 3, new byte[32], Ascii("DUCC", 8, '\0'), Ascii("DUCC.2", 32, '\0'), new byte[32]);
            bytes = Concat(bytes, Ascii("JFFSID=\"id-DUCC-9.80.1-12\"", 64));

            var info = await reader.GetFirmwareFileInfoAsync(new MemoryStream(bytes), CancellationToken.None);

            Assert.Equal("9.80.1", info.FirmwareVersion);
            Assert.Equal(new[] { new HardwareId("DUCC"), new HardwareId("DUCC.2") }, info.HardwareIds);
        }

        [Fact]
        public async Task ReadsOldFormatWithoutHeaderFromJffsidAndTail()
        {
            // No initialized magic: version from JFFSID, ids from the 8 bytes 24 bytes before the end.
            var bytes = Concat(Ascii("xx JFFSID=\"5.40.9\" xx", 0x300), Ascii("Q1:Q2", 8), new byte[16]);

            var info = await reader.GetFirmwareFileInfoAsync(new MemoryStream(bytes), CancellationToken.None);

            Assert.Null(info.FirmwareHeaderVersion);
            Assert.Equal("5.40.9", info.FirmwareVersion);
            Assert.Equal(new[] { new HardwareId("Q1"), new HardwareId("Q2") }, info.HardwareIds);
        }

        [Theory]
        [InlineData("JFFSID=\"1.0\"", "Not enough content")]
        [InlineData("JFFSID=\"1.0\"\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0\0", "No hardware identifier")]
        [InlineData("plain data without any identifier", "without finding version")]
        public async Task RefusesStreamsThatAreNoFirmware(string content, string reason)
        {
            var stream = new MemoryStream(Encoding.ASCII.GetBytes(content));

            var exception = await Assert.ThrowsAsync<UnrecognizedFormatException>(() => reader.GetFirmwareFileInfoAsync(stream, CancellationToken.None));

            Assert.Contains(reason, exception.Message);
        }

        [Fact]
        public async Task RefusesLinkPartsThatLoop()
        {
            var bytes = Header(0x200, 3, 0, BitConverter.GetBytes(0x200u));

            await Assert.ThrowsAsync<UnrecognizedFormatException>(() => reader.GetFirmwareFileInfoAsync(new MemoryStream(bytes), CancellationToken.None));
        }

        [Fact]
        public void HardwareIdsCompareByPrimaryAndUpperCase()
        {
            var revision = new HardwareId("ducc.2");

            Assert.Equal("DUCC.2", revision.ToString());
            Assert.False(revision.IsPrimary);
            Assert.True(revision.GetPrimary() == new HardwareId("DUCC"));
            Assert.True(revision.IsPrimaryIdEqual(new HardwareId("DUCC.3")));
            Assert.False(revision.IsPrimaryIdEqual(new HardwareId("DUCD")));
            Assert.True(revision != new HardwareId("DUCC"));
        }

        private static byte[] Header(int offset, uint major, uint minor, params byte[][] fields)
        {
            var bytes = Concat(new byte[offset], BitConverter.GetBytes(Magic), BitConverter.GetBytes(major), BitConverter.GetBytes(minor));
            return Concat(new[] { bytes }.Concat(fields).ToArray());
        }

        private static byte[] Ascii(string text, int length, char padding = ' ')
        {
            // Header fields are padded with blanks, which the reader trims, or with zero bytes.
            return Encoding.ASCII.GetBytes(text.PadRight(length, padding));
        }

        private static byte[] Concat(params byte[][] parts) => parts.SelectMany(part => part).ToArray();
    }
}
