using System;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.BaseTools
{
    /// <summary>
    /// Shows a number with a fixed count of decimal places in the given culture, and turns typed
    /// text back into an invariant-culture number string.
    /// </summary>
    public class CFormatNumberConverter : IValueConverter
    {
        public CFormatNumberConverter()
        {
            decimalPlaces = 0;
        }

        /// <summary>
        /// Number of decimal places Convert writes.
        /// </summary>
        public int decimalPlaces { get; set; }

        /// <summary>
        /// Formats a number, e.g. 1.5 with 2 decimal places in German gives "1,50"; null gives "".
        /// </summary>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value == null)
            {
                return "";
            }
            double fValue = System.Convert.ToDouble(a_value, CultureInfo.InvariantCulture);
            return fValue.ToString("F" + decimalPlaces, a_culture);
        }

        /// <summary>
        /// Accepts "," or "." as the decimal separator: both become ".", so "1,5" and "1.5" give
        /// "1.5". Group separators are not accepted, so "1.000,5" gives "1.000.5", which does not
        /// parse as a number.
        /// </summary>
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            return a_value.ToString().Trim().Replace(',', '.');
        }
    }
}
