namespace DeviceManager
{
    /// <summary>
    /// Settings shared by the program's windows.
    /// </summary>
    public static class AppSetting
    {
        /// <summary>
        /// The maker's name shown before the window titles; read from the resources of the current
        /// culture.
        /// </summary>
        public static string CompanyName
        {
            get { return DeviceManager.Properties.Resources.TITLE_COMPANY_NAME; }
        }
    }
}
