namespace SG_COM_LIB.DataAccess
{
    /// <summary>
    /// What a screen read leaves in ScreenDataUpdate.PixelsBuffer.
    /// </summary>
    public enum ImageFormat
    {
        /// <summary>
        /// Raw pixel rows, top row first, in the bitmap's pixel format with no header.
        /// </summary>
        Pixels,
    }
}
