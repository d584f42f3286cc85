using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Attached property that makes ListView columns without a fixed width share the space left
    /// after the fixed columns.
    /// </summary>
    public class ListViewColumnStretch:DependencyObject
    {
        /// <summary>
        /// The coerce callback does the event hookup, so it runs whenever the value is coerced,
        /// including on each set.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = 
            DependencyProperty.RegisterAttached("Stretch", typeof(bool), 
            typeof(ListViewColumnStretch), new UIPropertyMetadata(true, null, OnCoerceStretch));                

        public static bool GetStretch(DependencyObject obj) 
        { 
            //get the value of the attached property
            return (bool)obj.GetValue(StretchProperty); 
        } 

        public static void SetStretch(DependencyObject obj, bool value) 
        { 
            //set the attached property
            obj.SetValue(StretchProperty, value); 
        } 

        /// <summary>
        /// Subscribe to about events and set the column widths
        /// </summary>
        public static object OnCoerceStretch(DependencyObject source, object value)
        {
            // Each coercion removes the Loaded and SizeChanged handlers and adds them back only
            // when the value is true.
            ListView listView = source as ListView; 
            if (source is ListView == false)
            {
                //This property can be only used with ListView instance only.
                throw new System.ArgumentException("This property may only be used on ListViews");
            }
            else
            {
                //Subscribe to loaded and size changed events and recalculate the
                //Column widths
                listView.Loaded -= new RoutedEventHandler(lv_Loaded);
                listView.SizeChanged -= new SizeChangedEventHandler(lv_SizeChanged);
                if ((bool)value)
                {
                    listView.Loaded += new RoutedEventHandler(lv_Loaded);
                    listView.SizeChanged += new SizeChangedEventHandler(lv_SizeChanged);
                }
            }
            return value;
        }

        static void lv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ListView view = sender as ListView;
            // Size changes before load are ignored; the Loaded handler does the first layout.
            if (view.IsLoaded)
            {
                SetColumnWidths(view);
            }
        }

        /// <summary>
        /// Call recalculation when the listview was loaded
        /// </summary>
        static void lv_Loaded(object sender, RoutedEventArgs e)
        {
            SetColumnWidths(sender as ListView);
        }

        /// <summary>
        /// Setting the column widths in listview
        /// </summary>
        public static void SetColumnWidths(ListView listView)
        {
            //Get the tag of the listview we are resizing.
            //The tag contains columns that should fill the space
            List<GridViewColumn> columns = listView.Tag as List<GridViewColumn>;

            //Total width of fixed width columns
            double totalWidth = 0;

            //We should width of the actual listview.
            //From that, we will set minus the fixed column widths 
            //On the fx column widths, we will set the remaining space
            GridView g = listView.View as GridView;
            if (g != null)
            {
                // First run: columns whose Width is not a number (Auto, NaN) become stretch
                // columns, and the list is cached in Tag.
                if (columns == null)
                {
                    columns = new List<GridViewColumn>();
                    foreach (GridViewColumn c in g.Columns)
                    {
                        // Written as !(>= 0) so NaN, which fails every comparison, counts as a
                        // stretch column.
                        if (!(c.Width >= 0))
                        {
                            //this is fx width column
                            columns.Add(c);
                        }
                        else
                        {
                            //Fixed width column
                            totalWidth += c.ActualWidth;
                        }
                    }
                }
                else
                {
                    // compute dynamically
                    foreach (GridViewColumn c in g.Columns)
                    {
                        // Later runs reuse the cached list, because stretched columns now have
                        // numeric widths and would look fixed.
                        if (!columns.Contains(c))
                        {
                            //Fixed width column
                            totalWidth += c.ActualWidth;
                        }
                    }
                }

                //Number of columns that should fill the space
                int num = columns.Count;

                //Get the remaining width for each column
                foreach (GridViewColumn c in columns)
                {
                    // 18 is held back from the list width before splitting. Example: width 500,
                    // fixed 200, two stretch columns gives (500-18-200)/2 = 141, and each column
                    // is set to 131.
                    double width = (listView.ActualWidth - 18 - totalWidth) / num;
                    // Below 10 the width is left unchanged, so a negative width is never assigned.
                    // With no stretch columns num is 0 and the loop does not run.
                    if (width >= 10)
                    {
                        c.Width = width - 10;
                    }
                }

                // Tag is overwritten with the column list, so a ListView using this cannot use Tag
                // for anything else.
                listView.Tag = columns;
            }
        }
    }
}
