using uci;

namespace Virtual_Console.DataAccess
{
    /// <summary>
    /// Session with a UTG2000A, UTG1000A or UTG6000B class generator (and the UTG1000L). These
    /// models need nothing beyond the ucisgcom commands: key writes, screen and "SYNC?;" reads.
    /// </summary>
    public class uci_utg2025a : ucisgcom
    {
    }
}
