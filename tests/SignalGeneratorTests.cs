using System;
using System.Text;
using uci;
using Virtual_Console.DataAccess;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The calls the signal-generator panels make on their session, through uci_utg2025a,
    /// ucisgcom and UCIInterop into the uci stand-in, which keeps what is written and answers
    /// queries with it.
    /// </summary>
    public class SignalGeneratorTests
    {
        private const string Addr = "[T:usb][PID:0x1234][VID:0x5678]";

        /// <summary>
        /// Plays the instrument's side: puts a raw status frame where "SYNC?" finds it.
        /// </summary>
        private sealed class FrameDevice : uci_utg2025a
        {
            public void SetFrame(byte[] frame)
            {
                WParams wp = new WParams { CMDString = "SYNC", TimeOut = 1000 };
                Assert.True(UCIInterop.Write(_session, ref wp, frame, (UInt32)frame.Length) >= 0);
            }
        }

        private static string ReadKept(ucisgcom com, string query)
        {
            byte[] buf = new byte[64];
            int r = com.Read(query, buf, 1000);
            Assert.True(r >= 0);
            return Encoding.ASCII.GetString(buf, 0, r);
        }

        [Fact]
        public void WriteKey_AsPanelViewModelSendsIt_ReachesTheDeviceAsKeyName()
        {
            uci_utg2025a com = new uci_utg2025a();
            Assert.True(com.Open(Addr, 1000) >= 0);

            // MainWindow's buttons pass their Tag, e.g. the Utility key.
            Assert.True(com.WriteKey("util", 1000) >= 0);
            Assert.Equal("util", ReadKept(com, "key?;"));
            com.Close();
        }

        [Fact]
        public void KeyWrite_As1000LSendsIt_ReachesTheDeviceAsKeyName()
        {
            uci_utg2025a com = new uci_utg2025a();
            Assert.True(com.Open(Addr, 1000) >= 0);

            // UTG1000LViewModel.KeyPressHandle, then a long press of the knob.
            Assert.True(com.Write(String.Format("key:{0};", "wsn"), 1000) >= 0);
            Assert.Equal("wsn", ReadKept(com, "key?;"));
            Assert.True(com.Write("key:FKNLongpress;", 1000) >= 0);
            Assert.Equal("FKNLongpress", ReadKept(com, "key?;"));
            com.Close();
        }

        [Fact]
        public void SyncFrameRead_As1000LReadsIt_GivesThe42Bytes()
        {
            FrameDevice com = new FrameDevice();
            Assert.True(com.Open(Addr, 1000) >= 0);
            byte[] frame = new byte[42];
            frame[8] = 0xB5;  // first top-left digit: '5' with its point
            frame[41] = 0x03; // Output and Sync lamps
            com.SetFrame(frame);

            byte[] data = new byte[42];
            Assert.Equal(42, com.Read("SYNC?;", data, 3000));
            Assert.Equal(frame, data);
            com.Close();
        }

        [Fact]
        public void LedRead_AsPanelViewModelPollsIt_GivesTheLampBits()
        {
            uci_utg2025a com = new uci_utg2025a();
            Assert.True(com.Open(Addr, 1000) >= 0);
            Assert.True(com.Write("bmpled 5", 1000) >= 0);

            int status;
            Assert.True(com.Read("bmpled?", out status, 200) >= 0);
            // Bits 0 and 2: the first channel lamp and the trigger lamp.
            Assert.Equal(5, status);
            com.Close();
        }
    }
}
