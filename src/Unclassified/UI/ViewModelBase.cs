using System.ComponentModel;

namespace Unclassified.UI
{
	/// <summary>
	/// Base class for view models: a display name and property change notification for the
	/// bindings of the view.
	/// </summary>
	abstract class ViewModelBase : INotifyPropertyChanged
	{
		private string displayName;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Gets or sets the name of the view model, shown by the view as its title.
		/// </summary>
		public string DisplayName
		{
			get { return displayName; }
			set
			{
				displayName = value;
				OnPropertyChanged("DisplayName");
			}
		}

		/// <summary>
		/// Raises the PropertyChanged event for the named property.
		/// </summary>
		/// <param name="propertyName">The name of the property that has changed.</param>
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
