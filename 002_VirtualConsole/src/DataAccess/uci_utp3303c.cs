namespace Virtual_Console.DataAccess
{
    /// <summary>
    /// Session with a UTP3303C or UTP3305C supply. It speaks the same SCPI as the UTP3305S, so it
    /// takes QueryValue and SetParam (and their shared I/O lock) from uci_utp3305s.
    /// </summary>
    public class uci_utp3303c : uci_utp3305s
    {
    }
}
