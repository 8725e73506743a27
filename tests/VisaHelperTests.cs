/*
 * Checks that VisaService returns a VisaHelper for a valid VISA resource and null for anything
 * else. It also checks that WriteBlock sends a command followed by file bytes as an IEEE 488.2
 * definite-length block, read back through the library's visa_Received export. After
 * DestroyVisaHelper, the helper's writes are expected to fail.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using VisaService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// VisaService and VisaHelper (002) over the VISA stand-in (stubs/visa).
    /// </summary>
    public class VisaHelperTests
    {
        private const string GoodAddress = "USB0::0x1234::0x5678::VISATEST01::INSTR";

        /// <summary>
        /// The stand-in's own export: the last message the instrument received.
        /// </summary>
        [DllImport("visa32.dll")]
        private static extern int visa_Received(string resource, byte[] buf, uint cnt);

        [Fact]
        public void VisaProbe_GoodAddressGivesHelper_BadAddressGivesNull()
        {
            VisaService.VisaService service = new VisaService.VisaService();

            Assert.NotNull(service.AddVisaHelper(GoodAddress));
            Assert.Null(service.AddVisaHelper("not a visa address"));

            service.DestroyVisaHelper(GoodAddress);
        }

        [Fact]
        public void WriteBlock_AsTheUtg900DownloadSendsAFile_ReachesTheInstrumentAsOneBlock()
        {
            string path = Path.GetTempFileName();
            // The bytes include 0x00, 0x0A and 0xFF, so arriving unchanged shows they travel as a
            // counted block, not as terminated text.
            File.WriteAllBytes(path, new byte[] { 0x00, 0x7F, 0x0A, 0xFF });
            VisaService.VisaService service = new VisaService.VisaService();
            VisaHelper helper = service.AddVisaHelper(GoodAddress);

            Assert.True(helper.WriteBlock("CH1:ARB:CARRIER", File.ReadAllBytes(path)) >= 0);
            byte[] received = new byte[64];
            int length = visa_Received(GoodAddress, received, (uint)received.Length);
            // "#14" is '#', then one digit giving the width of the count, then the count 4.
            // Together with the command and a space, the header is 19 characters.
            Assert.Equal("CH1:ARB:CARRIER #14", Encoding.ASCII.GetString(received, 0, 19));
            // The payload is everything received after the 19-character header.
            Assert.Equal(new byte[] { 0x00, 0x7F, 0x0A, 0xFF }, received[19..length]);

            service.DestroyVisaHelper(GoodAddress);
            // After DestroyVisaHelper, the same helper's WriteBlock returns a negative code.
            Assert.True(helper.WriteBlock("SYSTEM:UPDATE", new byte[1]) < 0);
            File.Delete(path);
        }
    }
}
