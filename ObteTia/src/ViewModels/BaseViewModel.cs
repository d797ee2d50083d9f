/*
 * Base view model that raises PropertyChanged for a given property name so that bound views
 * refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ObteTia.ViewModels
{
	public class BaseViewModel : INotifyPropertyChanged
	{
		public BaseViewModel()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name)
		{
			// The null-conditional call does nothing when no handler is attached.
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
