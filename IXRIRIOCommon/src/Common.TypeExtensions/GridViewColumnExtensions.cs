using System.Windows.Controls;

namespace IXRIRIO.Common.TypeExtensions
{
    /// <summary>
    /// Extensions for WPF GridView columns.
    /// </summary>
    public static class GridViewColumnExtensions
    {
        /// <summary>
        /// Makes the column fit its current content: the width is pinned to the actual width and
        /// then set to NaN, which makes WPF measure the column again (auto width).
        /// </summary>
        public static void AutoSizeWidth(this GridViewColumn a_column)
        {
            a_column.Width = a_column.ActualWidth;
            a_column.Width = double.NaN;
        }
    }
}
