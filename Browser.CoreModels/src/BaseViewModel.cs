using System.ComponentModel;

namespace Browser.CoreModels
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged for a property name.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
