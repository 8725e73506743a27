using System;
using System.Text;
using uci;
using Virtual_Console.DataAccess;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Virtual Console's device session classes, through ucisgcom and UCIInterop into the uci
    /// stand-in, which keeps what is written and answers queries with it.
    /// </summary>
    public class DeviceClassTests
    {
        private const string Addr = "[T:usb][PID:0x1234][VID:0x5678]";

        /// <summary>
        /// Plays the instrument's side: puts the raw lamp bytes where "led?" finds them.
        /// </summary>
        private sealed class LampDevice : uci_utg4162a
        {
            public void SetLamps(byte[] lamps)
            {
                WParams wp = new WParams { CMDString = "led", TimeOut = 1000 };
                Assert.True(UCIInterop.Write(_session, ref wp, lamps, (UInt32)lamps.Length) >= 0);
            }
        }

        [Fact]
        public void Utp3305s_SetParamThenQueryValue_ReadsTheSettingBack()
        {
            uci_utp3305s com = new uci_utp3305s();
            Assert.True(com.Open(Addr, 1000) >= 0);

            Assert.True(com.SetParam(":SOURce1:VOLTage 5.5\r\n"));
            double v;
            Assert.True(com.QueryValue(":SOURce1:VOLTage?\r\n", 500, out v));
            Assert.Equal(5.5, v);
            string text;
            Assert.True(com.QueryValue(":SOURce1:VOLTage?\r\n", 500, out text));
            Assert.Equal("5.5", text);
            byte[] raw = new byte[8];
            Assert.True(com.QueryValue(":SOURce1:VOLTage?", 500, raw));
            Assert.Equal("5.5", Encoding.ASCII.GetString(raw, 0, 3));
            com.Close();
        }

        [Fact]
        public void Utp3303c_SetParamThenQueryValue_ReadsTheSettingBack()
        {
            uci_utp3303c com = new uci_utp3303c();
            Assert.True(com.Open(Addr, 1000) >= 0);

            Assert.True(com.SetParam("OUTP2 1"));
            byte state = 0;
            Assert.True(com.QueryValue("OUTP2?", 500, ref state));
            Assert.Equal((byte)'1', state);
            com.Close();
        }

        [Fact]
        public void Utg4162a_SyncLedStatus_CopiesTheLampBytesIntoTheStruct()
        {
            LampDevice com = new LampDevice();
            Assert.True(com.Open(Addr, 1000) >= 0);
            byte[] lamps = new byte[17];
            lamps[14] = 1; // CH1
            lamps[16] = 1; // SQUARE
            com.SetLamps(lamps);

            LEDStatus status = new LEDStatus();
            Assert.Equal(17, com.SyncLedStatus(ref status, 1000));
            Assert.Equal(VSwitch.Open, status.CH1);
            Assert.Equal(VSwitch.Open, status.SQUARE);
            Assert.Equal(VSwitch.OFF, status.CH2);
            Assert.Equal(VSwitch.OFF, status.SINE);

            // A reply shorter than the 17 lamps is an error and leaves status as it was.
            com.SetLamps(new byte[] { 1, 1, 1 });
            Assert.True(com.SyncLedStatus(ref status, 1000) < 0);
            Assert.Equal(VSwitch.OFF, status.Noise);
            com.Close();
        }

        [Fact]
        public void Query_OnClosedSession_Fails()
        {
            uci_utp3305s supply = new uci_utp3305s();
            Assert.True(supply.Open(Addr, 1000) >= 0);
            Assert.True(supply.SetParam(":SOURce2:CURRent 1.2"));
            supply.Close();
            double v;
            Assert.False(supply.QueryValue(":SOURce2:CURRent?", 500, out v, 0));
            Assert.Equal(0.0, v);
            Assert.False(supply.SetParam(":SOURce2:CURRent 1.5", 1));

            uci_utg4162a generator = new uci_utg4162a();
            LEDStatus status = new LEDStatus();
            Assert.Equal((int)UciStatus.Invalid_Session, generator.SyncLedStatus(ref status, 1000));
        }
    }
}
