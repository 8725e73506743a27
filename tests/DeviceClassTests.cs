/*
 * Tests drive the device session classes end to end, each opening a session on the one shared
 * address, writing a command or raw bytes, reading it back through the class's own query methods
 * and closing. Instrument is a second session that writes a byte block under a header through
 * UCIInterop.Write, so a session under test can read bytes no text command would produce. Tests
 * that use it open both sessions before Keep and close both at the end. The closed-session test
 * checks failure results after Close and on a session never opened.
 */
using System;
using System.Globalization;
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
        /// <summary>
        /// Each Open in these tests uses this address, which is how the Instrument and the session
        /// under test reach the same kept data.
        /// </summary>
        private const string Addr = "[T:usb][PID:0x1234][VID:0x5678]";

        /// <summary>
        /// Plays the instrument's side: keeps raw bytes (lamps, status frames) where a query of
        /// the header finds them; the stand-in keeps them for the address, for every session.
        /// </summary>
        private sealed class Instrument : uci_utg4162a
        {
            public void Keep(string header, byte[] data)
            {
                // The header goes in CMDString; a negative Write result is a failure, so a failed
                // Keep stops the test here rather than at a later mismatched query.
                WParams wp = new WParams { CMDString = header, TimeOut = 1000 };
                Assert.True(UCIInterop.Write(_session, ref wp, data, (UInt32)data.Length) >= 0);
            }
        }

        [Fact]
        public void Utp3305s_SetParamThenQueryValue_ReadsTheSettingBack()
        {
            uci_utp3305s com = new uci_utp3305s();
            Assert.True(com.Open(Addr, 1000) >= 0);

            // The value is written with CRLF; the queries below read it back three ways: as a
            // double, as text and as raw bytes.
            Assert.True(com.SetParam(":SOURce1:VOLTage 5.5\r\n"));
            double v;
            Assert.True(com.QueryValue(":SOURce1:VOLTage?\r\n", 500, out v));
            Assert.Equal(5.5, v);
            string text;
            Assert.True(com.QueryValue(":SOURce1:VOLTage?\r\n", 500, out text));
            Assert.Equal("5.5", text);
            byte[] raw = new byte[8];
            // Only the first three bytes of the eight are compared, since the reply "5.5" fills
            // just those.
            Assert.True(com.QueryValue(":SOURce1:VOLTage?", 500, raw));
            Assert.Equal("5.5", Encoding.ASCII.GetString(raw, 0, 3));

            // The reply's '.' decimal reads the same on a PC whose culture writes ','.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Under de-DE, '.' is a group separator, so parsing "5.5" with the current culture
            // would give 55; the assert shows the reply is read culture-independently.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(com.QueryValue(":SOURce1:VOLTage?\r\n", 500, out v));
                Assert.Equal(5.5, v);
            }
            finally
            {
                // Restored in finally so a failing assert does not leave later tests running under
                // de-DE.
                CultureInfo.CurrentCulture = culture;
            }
            com.Close();
        }

        [Fact]
        public void Utp3303c_StatusRead_AsPowerAppSyncsIt_GivesTheFirstByte()
        {
            Instrument device = new Instrument();
            Assert.True(device.Open(Addr, 1000) >= 0);
            uci_utp3303c com = new uci_utp3303c();
            Assert.True(com.Open(Addr, 1000) >= 0);
            // Two bytes are kept; the byte overload of QueryValue yields only the first, 0x25, and
            // the 0x01 is dropped.
            device.Keep("STATUS", new byte[] { 0x25, 0x01 });

            byte status = 0;
            Assert.True(com.QueryValue("STATUS?", 50, ref status));
            Assert.Equal(0x25, status);
            com.Close();
            device.Close();
        }

        [Fact]
        public void Utg4162a_SyncLedStatus_CopiesTheLampBytesIntoTheStruct()
        {
            Instrument com = new Instrument();
            Assert.True(com.Open(Addr, 1000) >= 0);
            // Seventeen bytes, one per lamp; a 1 reads as VSwitch.Open and a 0 as VSwitch.OFF, and
            // SyncLedStatus returns the byte count.
            byte[] lamps = new byte[17];
            lamps[14] = 1; // CH1
            lamps[16] = 1; // SQUARE
            com.Keep("led", lamps);

            LEDStatus status = new LEDStatus();
            Assert.Equal(17, com.SyncLedStatus(ref status, 1000));
            Assert.Equal(VSwitch.Open, status.CH1);
            Assert.Equal(VSwitch.Open, status.SQUARE);
            Assert.Equal(VSwitch.OFF, status.CH2);
            Assert.Equal(VSwitch.OFF, status.SINE);

            // A reply shorter than the 17 lamps is an error and leaves status as it was.
            com.Keep("led", new byte[] { 1, 1, 1 });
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
            // After Close the query returns false and sets v to 0.0 rather than the 1.2 written
            // before.
            Assert.False(supply.QueryValue(":SOURce2:CURRent?", 500, out v, 0));
            Assert.Equal(0.0, v);
            Assert.False(supply.SetParam(":SOURce2:CURRent 1.5", 1));

            uci_utg4162a generator = new uci_utg4162a();
            LEDStatus status = new LEDStatus();
            // This generator was never opened, and SyncLedStatus returns Invalid_Session as its
            // int code.
            Assert.Equal((int)UciStatus.Invalid_Session, generator.SyncLedStatus(ref status, 1000));
        }

        /// <summary>
        /// Reads a reply into a 64-byte buffer and decodes only the r bytes Read reports.
        /// </summary>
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
            // Querying "key?;" returns exactly the key name that WriteKey sent, with nothing
            // added.
            Assert.Equal("util", ReadKept(com, "key?;"));
            com.Close();
        }

        [Fact]
        public void SyncFrameRead_As1000LReadsIt_GivesThe42Bytes()
        {
            Instrument device = new Instrument();
            Assert.True(device.Open(Addr, 1000) >= 0);
            uci_utg2025a com = new uci_utg2025a();
            Assert.True(com.Open(Addr, 1000) >= 0);
            // Only two bytes are set, but the whole 42-byte array is compared, so zero bytes must
            // also arrive unchanged.
            byte[] frame = new byte[42];
            frame[8] = 0xB5;  // first top-left digit: '5' with its point
            frame[41] = 0x03; // Output and Sync lamps
            device.Keep("SYNC", frame);

            byte[] data = new byte[42];
            Assert.Equal(42, com.Read("SYNC?;", data, 3000));
            Assert.Equal(frame, data);
            com.Close();
            device.Close();
        }

        [Fact]
        public void LedRead_AsPanelViewModelPollsIt_GivesTheLampBits()
        {
            uci_utg2025a com = new uci_utg2025a();
            Assert.True(com.Open(Addr, 1000) >= 0);
            Assert.True(com.Write("bmpled 5", 1000) >= 0);

            int status;
            // The int overload of Read turns the reply into a number, here 5 from "bmpled 5".
            Assert.True(com.Read("bmpled?", out status, 200) >= 0);
            // Bits 0 and 2: the first channel lamp and the trigger lamp.
            Assert.Equal(5, status);
            com.Close();
        }
    }
}
