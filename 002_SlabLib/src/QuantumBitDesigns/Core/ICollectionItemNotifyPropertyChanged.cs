using System;
using System.ComponentModel;


namespace QuantumBitDesigns.Core
{
	/// <summary>
	/// Indicates the object is notified when elements contained therein are notified 
	/// </summary>
	public interface ICollectionItemNotifyPropertyChanged : INotifyPropertyChanged
	{
		/// <summary>
		/// Event notifying that a contained element has changed
		/// </summary>
		event PropertyChangedEventHandler CollectionItemPropertyChanged;

		/// <summary>
		/// Delegate function to process element notififications
		/// </summary>
		void NotifyPropertyChanged(PropertyChangedEventArgs e);
	}
}
