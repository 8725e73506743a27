namespace Virtual_Console.Model
{
    /// <summary>
    /// Severity of a message shown in a panel's scrolling message bar.
    /// </summary>
    public enum MessageType
    {
        Normal,
        Information,
        Warning,
        Error,
    }
}
