namespace Virtual_Console
{
    /// <summary>
    /// The instrument model, found from the built-in name given at start (App.AnalysisDeviceType).
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// No model: the value a DeviceParams holds until a name is matched.
        /// </summary>
        None = 0,
        UTG1000A,
        UTG1000L,
        UTG2000B,
        UTG2025A,
        UTG2025A_NEW,
        UTG2062A,
        UTG2122A,
        UTG4000A_X,
        UTG4082A,
        UTG4102A,
        UTG4122A,
        UTG4162A,
        UTG6000B,
        UTG900,
        UTP3303C,
        UTP3305C,
        UTP3305S,
    }

    /// <summary>
    /// The family a model belongs to; it picks the session class and the panel window.
    /// </summary>
    public enum DeviceClassType
    {
        /// <summary>
        /// No family: the value a DeviceParams holds until a model is matched.
        /// </summary>
        None = 0,
        UTG2000A,
        UTG1000A,
        UTG6000B,
        UTG4000A,
        UTP330XC,
        UTP3305S,
        UTG900,
        SG8000,
    }
}
