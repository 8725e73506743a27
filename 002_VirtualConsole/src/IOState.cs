/*
 * Keeps a private busy flag, set true on construction and false on finalization.
 */
namespace Virtual_Console
{
    public sealed class IOState
    {
        private bool _IsBusy;
        public IOState(ref bool isBusy)
        {
            _IsBusy = isBusy;
            _IsBusy = true;
        }
        ~IOState()
        {
            _IsBusy = false;
        }
    }
}
