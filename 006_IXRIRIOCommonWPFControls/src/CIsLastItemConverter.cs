using System;
using System.Windows;
using System.Globalization;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using System.Windows.Data;
using System.Windows.Media.Animation;

using IXRIRIO.BaseTools;

namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// Converter that takes the item and the ItemsControl as input and answers, whether the item is the last element of the itemscontrol
	/// </summary>
	public class CIsLastItemConverter : System.Windows.Data.IMultiValueConverter
	{

		#region IMultiValueConverter Members

		/// <summary>
		/// Answers Binding.DoNothing rather than false when the inputs are incomplete: fewer than
		/// two values, a second value that is not an ItemsControl, or a null item.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null || values.Length < 2 || !(values[1] is ItemsControl))
			{
				return Binding.DoNothing;
			}
			if (values[0] == null)
			{
				return Binding.DoNothing;
			}
			ItemsControl itemsControl = (ItemsControl)values[1];
			// IndexOf finds the first match, so an item listed twice reports false even at the
			// end. An item that is not in an empty list gives -1 == -1 and reports true.
			return (itemsControl.Items.IndexOf(values[0]) == itemsControl.Items.Count - 1);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new System.NotSupportedException();
		}

		#endregion
	}
}
