/*
 * Holds an envelope Guid. When it actually changes, the setter raises PropertyChanged for Id and
 * then runs the optional IdChanged callback.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ObteTia.ViewModels
{
    public class EnvelopeViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public delegate void ActionDelegate();
        public ActionDelegate IdChanged { get; set; }
        Guid _id;
        public Guid Id
        {
            get => this._id;
            set
            {
                // Assigning the same Guid again does nothing, so neither the notification nor the
                // callback fires.
                if (this._id != value)
                {
                    this._id = value;
                    this.OnPropertyChanged("Id");
                    // IdChanged runs after the binding notification, and a null callback is
                    // skipped.
                    if (this.IdChanged != null)
                    {
                        this.IdChanged();
                    }
                }
            }
        }
    }
}
