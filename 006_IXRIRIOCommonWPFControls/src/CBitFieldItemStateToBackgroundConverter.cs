/*
 * Maps a bit's three-way state to a background brush for one-way bindings: null picks the
 * undefined brush, true the set brush, and false the not-set brush.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// Converts bit state (undefined, not set, set) -> Brush
	/// </summary>
	public class CBitFieldItemStateToBackgroundConverter : IValueConverter
	{
		public Brush bitFieldItemIsNotSetBrush { get; set; }
		public Brush bitFieldItemIsSetBrush { get; set; }
		public Brush bitFieldItemIsUndefinedBrush { get; set; }

		public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
		{
			if (a_value == null)
				return bitFieldItemIsUndefinedBrush;
			// A boxed nullable bool arrives either as null or as a plain bool, so this unboxing
			// holds; any other type throws InvalidCastException.
			if ((bool)a_value == true)
				return bitFieldItemIsSetBrush;
            return bitFieldItemIsNotSetBrush;
        }

		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
		{
			// Converting a brush back to a state is unsupported.
			throw new NotSupportedException();
		}
	}
}
