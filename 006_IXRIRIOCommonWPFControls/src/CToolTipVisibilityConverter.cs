/*
 * Collapses a tooltip when the bound value is null, empty or not a string, so that "as" yields
 * null; otherwise it shows the tooltip.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace IXRIRIO.CommonWPFControls
{
	class CToolTipVisibilityConverter : IValueConverter
	{
		public object Convert(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
		{
			return (string.IsNullOrEmpty(a_value as string)) ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object a_value, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
		{
			throw new NotSupportedException();
		}
	}
}
