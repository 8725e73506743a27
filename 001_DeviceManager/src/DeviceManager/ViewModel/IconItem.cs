namespace DeviceManager.ViewModel
{
    /// <summary>
    /// An icon of the More panel: a program this window can start.
    /// </summary>
    public class IconItem
    {
        public string DisplayName { get; set; }
        /// <summary>
        /// Shown as the icon's tool tip.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Image path, bound to the Image's Source.
        /// </summary>
        public string Icon { get; set; }
    }
}
