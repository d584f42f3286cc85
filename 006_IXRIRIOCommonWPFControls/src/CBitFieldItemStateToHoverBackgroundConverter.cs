/*
 * Maps a bit's three-way state to a hover background brush, mirroring the plain background
 * converter: null picks the undefined hover brush, true the set hover brush, and false the not-set
 * hover brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// Converts bit state (undefined, not set, set) -> Brush (hovered)
	/// </summary>
	public class CBitFieldItemStateToHoverBackgroundConverter : IValueConverter
	{
		public Brush bitFieldItemIsNotSetHoverBrush { get; set; }
		public Brush bitFieldItemIsSetHoverBrush { get; set; }
		public Brush bitFieldItemIsUndefinedHoverBrush { get; set; }

		public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
		{
			if (a_value == null)
				return bitFieldItemIsUndefinedHoverBrush;
			// Unboxing to a nullable bool accepts a boxed bool; any other type throws here.
			Nullable<bool> a_vValue = (Nullable<bool>)a_value;
			// A false value fails this comparison and falls through to the not-set brush.
			if (a_vValue == true)
				return bitFieldItemIsSetHoverBrush;
			return bitFieldItemIsNotSetHoverBrush;
		}

		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
		{
			throw new NotSupportedException();
		}
	}
}
