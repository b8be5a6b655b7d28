using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Lantedor.IntrusionDetection.Module.Staging.Utilities
{
    /// <summary>A view model that tells its bindings when a property changes.</summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        protected BindableBase()
        {
            PropertyChanged += OnPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Sets the field and tells of the change; false (and nothing told) when the value is the same.</summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Runs after each change of the model's own properties.</summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
