/*
 * Carries a highlighted index to event handlers; the index is fixed at construction.
 */
using System;

namespace IXRIRIO.CommonWPFControls
{
	public class CHighlightedIndexChangedEventArgs : EventArgs
	{
		public int highlightedIndex { get; private set; }

		public CHighlightedIndexChangedEventArgs(int a_nHighlightedIndex)
		{
			highlightedIndex = a_nHighlightedIndex;
		}
	}
}
