using System;
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.CoreObjects;
namespace IXRIRIO.TrovisE71Functions 
{
    /// <summary>
    /// Interaction logic for CRange
    /// </summary>
    public class CRange
    {
        /// <summary>
        /// Calculate Valid Range Minimum 
        /// </summary>
        /// <param name="a_data">Value1 = Min Old Value, Value2 = Max Value, Value3 = Delta</param>
        public static string RangeMinDelta(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            // Returns the old minimum if it leaves room for delta below max, otherwise max -
            // delta; e.g. min 50, max 60, delta 20 gives "40".
            string value = "";
            double min = a_data[0].doubleValue;
            double max = a_data[1].doubleValue;
            double delta = a_data[2].doubleValue;
            if (min <= (max - delta))
            {
                // Formatted with the current culture, so the decimal separator follows the user's
                // settings.
                value = min.ToString();
            }
            else
            {
                value = (max - delta).ToString();
            }
            return value;
        }
        /// <summary>
        /// Calculate Valid Range Maximum 
        /// </summary>
        /// <param name="a_data">Value1 = Max Old Value, Value2 = Min Value, Value3 = Delta</param>
        public static string RangeMaxDelta(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string value = "";
            double max = a_data[0].doubleValue;
            double min = a_data[1].doubleValue;
            double delta = a_data[2].doubleValue;

            // Mirror of RangeMinDelta: e.g. max 30, min 25, delta 10 gives "35".
            if (max >= (min + delta))
            {
                value = max.ToString();
            }
            else
            {
                value= (min + delta).ToString();
            }
            return value;
        }
    }
}
