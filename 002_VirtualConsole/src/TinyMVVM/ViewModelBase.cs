using System.ComponentModel;

namespace Virtual_Console.TinyMVVM
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for a property named by its text.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
