using System;
using System.Windows;

namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// Deriving from DependencyObject lets the bit state, hover state and margin act as binding
	/// targets that notify on change.
	/// </summary>
	public class CBitFieldItem : DependencyObject
	{
		public static readonly DependencyProperty isHighlightedProperty =
			DependencyProperty.Register("isHighlighted", typeof(bool), typeof(CBitFieldItem),
				new FrameworkPropertyMetadata(false));
		public bool isHighlighted
		{
			get => (bool)GetValue(isHighlightedProperty);
			// The setter is internal, so only code in this assembly can mark an item highlighted
			// through this property.
			internal set => SetValue(isHighlightedProperty, value);
		}

		/// <summary>
		/// Is bit preset? Possible values: undefined (null), not set (false), or set (true).
		/// </summary>
		public static readonly DependencyProperty isSetProperty =
			DependencyProperty.Register("isSet", typeof(Nullable<bool>), typeof(CBitFieldItem),
				new FrameworkPropertyMetadata(null));
		public Nullable<bool> isSet
		{
			get => (Nullable<bool>)GetValue(isSetProperty);
			set => SetValue(isSetProperty, value);
		}

		/// <summary>
		/// Is bit's hover-state ON ? Possible values: undefined (null), not set (false), or set (true).
		/// </summary>
		public static readonly DependencyProperty isSetHoveredProperty =
			DependencyProperty.Register("isSetHovered", typeof(Nullable<bool>), typeof(CBitFieldItem),
				new FrameworkPropertyMetadata(null));
		public Nullable<bool> isSetHovered
		{
			get => (Nullable<bool>)GetValue(isSetHoveredProperty);
			set => SetValue(isSetHoveredProperty, value);
		}

		/// <summary>
		/// Items' margin
		/// </summary>
		public static readonly DependencyProperty marginProperty =
			DependencyProperty.Register("margin", typeof(Thickness), typeof(CBitFieldItem),
				new FrameworkPropertyMetadata(new Thickness(0)));
		public Thickness margin
		{
			get => (Thickness)GetValue(marginProperty);
			set => SetValue(marginProperty, value);
		}

		/// <summary>
		/// This is a plain property with no change notification, so a bound view will not see
		/// values assigned later.
		/// </summary>
		public string toolTipText { get; set; }
	}
}
