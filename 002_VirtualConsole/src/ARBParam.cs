/*
 * Holds a file path, a target channel and an ARBWriteMode together.
 */
using uci;

namespace Virtual_Console
{
    public class ARBParam
    {
        public string Path;
        public SGCHNo CH;
        public ARBWriteMode Mode;
    }
}
