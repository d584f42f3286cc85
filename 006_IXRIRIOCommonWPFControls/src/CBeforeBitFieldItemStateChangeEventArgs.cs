using System.Collections.Generic;
using System.Windows;

namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// Handler for the before-change notification of a bit-field item.
	/// </summary>
	public delegate void BeforeBitFieldItemStateChangeEventHandler(object sender, CBeforeBitFieldItemStateChangeEventArgs a_beforeBitFieldItemStateChangedEventArgs);

	/// <summary>
	/// Raised before a bit-field item changes its state; setting Handled vetoes the change.
	/// </summary>
	public class CBeforeBitFieldItemStateChangeEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// The list is stored as passed, so handlers read the caller's own list instance.
		/// </summary>
		public CBeforeBitFieldItemStateChangeEventArgs(RoutedEvent a_routedEvent, IList<bool?> a_potentialStates)
			: base(a_routedEvent)
		{
			potentialStates = a_potentialStates;
		}

		/// <summary>
		/// The states of all items as they would be after the change, in item order.
		/// </summary>
		public IList<bool?> potentialStates { get; private set; }
	}
}
