// Stands in for Hammock's Hammock.Model.PropertyChangedBase: a base class that implements INotifyPropertyChanged.
using System.ComponentModel;

namespace Hammock.Model
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
