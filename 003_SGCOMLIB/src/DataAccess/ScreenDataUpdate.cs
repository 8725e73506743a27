using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SG_COM_LIB.DataAccess
{
    /// <summary>
    /// The mirror of an instrument's screen: a read fills PixelsBuffer, and ThreadUpdate shows it
    /// in MemBitmap, which a view's Image displays. Create it on the UI thread, since MemBitmap
    /// belongs to the thread that creates it.
    /// </summary>
    public class ScreenDataUpdate
    {
        private readonly int _width;
        private readonly int _height;
        private readonly int _stride;

        /// <summary>
        /// Sizes the buffer for width x height pixels of format; for example 800 x 480 in Bgr32
        /// takes 1536000 bytes. Only ImageFormat.Pixels exists, so imageFormat names the buffer's
        /// layout without changing it.
        /// </summary>
        public ScreenDataUpdate(int width, int height, PixelFormat format, ImageFormat imageFormat)
        {
            _width = width;
            _height = height;
            _stride = width * ((format.BitsPerPixel + 7) / 8);
            PixelsBuffer = new byte[_stride * height];
            MemBitmap = new WriteableBitmap(width, height, 96, 96, format, null);
        }

        /// <summary>
        /// The pixels the next ThreadUpdate shows.
        /// </summary>
        public byte[] PixelsBuffer { get; private set; }

        public WriteableBitmap MemBitmap { get; private set; }

        /// <summary>
        /// Shows the buffer. Called from timer threads too: the frame is copied at once and drawn
        /// on the bitmap's Dispatcher without waiting, so a caller holding a lock the UI thread
        /// waits for cannot deadlock.
        /// </summary>
        public void ThreadUpdate()
        {
            CopyToBitmap((byte[])PixelsBuffer.Clone());
        }

        /// <summary>
        /// Blanks the buffer and the bitmap (black in the Bgr formats).
        /// </summary>
        public void ClearScreen()
        {
            Array.Clear(PixelsBuffer, 0, PixelsBuffer.Length);
            CopyToBitmap(new byte[PixelsBuffer.Length]);
        }

        private void CopyToBitmap(byte[] frame)
        {
            if (MemBitmap.Dispatcher.CheckAccess())
                MemBitmap.WritePixels(new Int32Rect(0, 0, _width, _height), frame, _stride, 0);
            else
                MemBitmap.Dispatcher.BeginInvoke(new Action<byte[]>(CopyToBitmap), frame);
        }
    }
}
