/*
 * Holds one visibility flag for an item, starting as true, and raises a property change
 * notification only when a new value differs from the current one.
 */
namespace Virtual_Console
{
    public class ItemSpaceViewModel : Virtual_Console.TinyMVVM.ViewModelBase
    {
        #region Member
        private bool _isVisible;
        #endregion

        public ItemSpaceViewModel()
        {
            _isVisible = true;
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value)
                    return;
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }
    }
}
