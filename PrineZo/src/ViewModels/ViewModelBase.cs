using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PrineZo.ViewModels
{
    /// <summary>
    /// Common base for MVVM view models: INotifyPropertyChanged plumbing so views
    /// bound to these properties refresh automatically when a value changes.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // A null property name raises nothing.
            if (propertyName == null) return;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets a backing field and raises PropertyChanged only when the value actually changed.
        /// Returns true when the value changed, so callers can react (e.g. reload details on selection).
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
        {
            // Uses the type's default equality, so for strings an identical value raises no event
            // and returns false.
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
