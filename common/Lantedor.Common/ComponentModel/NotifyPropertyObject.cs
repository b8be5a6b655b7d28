// Written from its callers in 039 (the Mercury configuration): an object that tells of its property changes.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Lantedor.ComponentModel
{
    public abstract class NotifyPropertyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
