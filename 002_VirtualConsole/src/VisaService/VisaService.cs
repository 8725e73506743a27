using System.Collections.Generic;

namespace VisaService
{
    /// <summary>
    /// Keeps one open <see cref="VisaHelper"/> per VISA address.
    /// </summary>
    public class VisaService
    {
        /// <summary>
        /// Time in milliseconds that opening an instrument session may take.
        /// </summary>
        private const uint OpenTimeout = 2000;

        private Dictionary<string, VisaHelper> _helpers = new Dictionary<string, VisaHelper>();

        /// <summary>
        /// Opens a session to the address, or returns the one already open for it. Returns null
        /// when the address cannot be opened.
        /// </summary>
        public VisaHelper AddVisaHelper(string address)
        {
            VisaHelper helper;
            if (_helpers.TryGetValue(address, out helper))
            {
                return helper;
            }

            helper = new VisaHelper(address);
            if (!helper.Open(OpenTimeout))
            {
                return null;
            }
            _helpers.Add(address, helper);
            return helper;
        }

        /// <summary>
        /// Closes the session opened for the address and forgets it.
        /// </summary>
        public void DestroyVisaHelper(string address)
        {
            VisaHelper helper;
            if (_helpers.TryGetValue(address, out helper))
            {
                helper.Close();
                _helpers.Remove(address);
            }
        }
    }
}
