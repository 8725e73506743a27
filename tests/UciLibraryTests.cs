/*
 * Drives the ucisgcom session API against the uci library, with devices supplied through
 * UCI_NODES. The tests cover writes and reads, error codes, device-change events, ARB file upload
 * progress and cancellation, and screen capture. Each test opens a session on UsbAddr and closes
 * it before ending. ReadText turns a Read into text, with a negative status giving null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using uci;
using Xunit;

namespace Tests
{
    public class UciLibraryTests
    {
        /// <summary>
        /// Read returns a byte count or a negative status. The count trims the 64-byte buffer, and
        /// any negative value becomes null.
        /// </summary>
        private static string ReadText(ucisgcom com, string cmd)
        {
            byte[] buf = new byte[64];
            int r = com.Read(cmd, buf, 1000);
            return r < 0 ? null : Encoding.ASCII.GetString(buf, 0, r);
        }

        [Fact]
        public void Session_WriteThenQuery_AnswersTheKeptValue()
        {
            Native.SetNodes(Native.UsbNode);
            ucisgcom com = new ucisgcom();
            Assert.True(com.Open(Native.UsbAddr, 1000) >= 0);
            // One write carries two settings separated by ';', one in SCPI long form and one in
            // "VSET2:3.3" form. Both are kept for later queries.
            Assert.True(com.Write(":SOURce1:VOLTage 5.5;VSET2:3.3", 1000) >= 0);

            Assert.Equal("5.5", ReadText(com, ":SOURce1:VOLTage?"));
            // The form uci_utp3305s uses: write the query, then read with no command.
            Assert.True(com.Write("VSET2?", 1000) >= 0);
            // An empty command reads the answer to the preceding written query, VSET2?.
            Assert.Equal("3.3", ReadText(com, string.Empty));
            // IDN? answers with the node's name field, and the trailing ';' is accepted.
            Assert.Equal("UTG2025A", ReadText(com, "IDN?;"));
            Assert.True(com.IsConnectedOK());

            com.Close();
            // Closing an already closed session is expected not to throw.
            com.Close();
            Assert.False(com.IsConnectedOK());
        }

        [Fact]
        public void Errors_BadAddressAndUnsetQuery_GiveNegativeCodeAndText()
        {
            ucisgcom com = new ucisgcom();
            // A bare IP without [T:...] fields is rejected with Connect_InvalidAddress, and
            // GetLastError then holds text.
            Assert.Equal((int)UciStatus.Connect_InvalidAddress, com.Open("127.0.0.1", 1000));
            Assert.False(string.IsNullOrEmpty(UCIInterop.GetLastError()));

            Assert.True(com.Open(Native.UsbAddr, 1000) >= 0);
            // Querying a setting that was never written gives a negative result, which ReadText
            // maps to null.
            Assert.Null(ReadText(com, "NEVERSET?"));
            com.Close();
        }

        [Fact]
        public void DeviceChange_AsAppTakesIt_InsertedReachesTheClosedSession()
        {
            Native.SetNodes(Native.UsbNode);
            ucisgcom com = new ucisgcom();
            Assert.True(com.Open(Native.UsbAddr, 1000) >= 0);
            // The attribute string is set on InvalidSession rather than a session, turning
            // device-change reporting on.
            UCIInterop.SetAttribute(UCIInterop.InvalidSession, "lang:en-US;devchange:1;", null, 0);
            List<DevChangeArgs> events = new List<DevChangeArgs>();
            com.DeviceChangeEvent += (s, e) => events.Add(e);

            // Emptying UCI_NODES removes the device. The next call fails with WriteDataFail and
            // raises one Removed event, whose PID and VID come from UsbAddr.
            Native.SetNodes(string.Empty);
            Assert.Equal(UciStatus.WriteDataFail, com.ReadScreen(new byte[16], 1000));
            DevChangeArgs removed = Assert.Single(events);
            Assert.Equal(USBChangeEvent.Removed, removed.Event);
            Assert.Equal(0x1234, removed.PID);
            Assert.Equal(0x5678, removed.VID);

            // App closes the removed device's session and waits on the same object.
            com.Close();
            events.Clear();
            Native.SetNodes(Native.UsbNode);
            // A call on the closed session is where the Inserted event is expected once the node
            // is back; the write's own result is not checked.
            com.Write("local:2", 1000);
            DevChangeArgs inserted = Assert.Single(events);
            Assert.Equal(USBChangeEvent.Inserted, inserted.Event);
            Assert.Equal("UTG2025A", inserted.DevName);
            // Turning devchange off keeps later tests from receiving events.
            UCIInterop.SetAttribute(UCIInterop.InvalidSession, "devchange:0;", null, 0);
        }

        [Fact]
        public void WriteARBFile_ReportsProgress_AndStopsWhenCancelled()
        {
            string path = Path.GetTempFileName();
            // 2500 zero bytes, which the transfer reports as a FrameSum of 3.
            File.WriteAllBytes(path, new byte[2500]);
            ucisgcom com = new ucisgcom();
            Assert.True(com.Open(Native.UsbAddr, 1000) >= 0);
            List<int> frames = new List<int>();
            int cancelAt = 0, frameSum = 0;
            // Nothing asserts inside the handler: it runs inside the native callback.
            com.FileTranfer += (s, e) =>
            {
                frames.Add(e.FrameCount);
                frameSum = e.FrameSum;
                // Setting Return to -1 cancels the transfer. A cancelAt of 0 never matches, since
                // the counts seen are -1, 1, 2 and 3.
                if (e.FrameCount == cancelAt) e.Return = -1;
            };

            Assert.True(com.WriteARBFile(path, SGCHNo.CH2, ARBWriteMode.ARB_LOAD_CARRIER_FILE, FileMedium.FM_RAM, 1000) >= 0);
            // The first event reports FrameCount -1, and the frames after it are numbered from 1.
            Assert.Equal(new[] { -1, 1, 2, 3 }, frames);
            Assert.Equal(3, frameSum);

            frames.Clear();
            cancelAt = 1;
            Assert.True(com.WriteARBFile(path, SGCHNo.CH2, ARBWriteMode.Carrier, FileMedium.FM_RAM, 1000) < 0);
            // Cancelling at frame 1 stops the transfer there, and WriteARBFile returns a negative
            // code.
            Assert.Equal(new[] { -1, 1 }, frames);
            com.Close();
            File.Delete(path);
        }

        [Fact]
        public void CaptureScreen_SavesTheBitmapOfTheExpectedSize()
        {
            string path = Path.GetTempFileName();
            ucisgcom com = new ucisgcom();
            Assert.True(com.Open(Native.UsbAddr, 1000) >= 0);
            com.Write("bmp BM0123", 1000);
            // BitmapFileSize is static and sets the size the capture must have; the "bmp BM0123"
            // write supplied 6 bytes of screen data.
            ucisgcom.BitmapFileSize = 6;
            Assert.True(com.CaptureScreen(path));
            Assert.Equal("BM0123", File.ReadAllText(path));

            ucisgcom.BitmapFileSize = 100;
            // When 100 bytes are expected and 6 arrive, CaptureScreen returns false.
            Assert.False(com.CaptureScreen(path));
            com.Close();
            File.Delete(path);
        }
    }
}
