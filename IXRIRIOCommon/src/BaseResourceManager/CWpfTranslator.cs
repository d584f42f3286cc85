/*
 * Sets texts on WPF objects from a CBaseLanguageResourceManager. translate first applies keys
 * built from the root's type name and property paths, including the items of items controls. It
 * then walks the logical tree and applies keys built from each named element's Name. Each lookup
 * asks getString for null on a missing key, so only keys in the table change anything. Properties
 * are found by name through reflection and are written only when they are settable and accept a
 * string.
 */
using System.Reflection;
using System.Windows;

namespace IXRIRIO.BaseResourceManager
{
    /// <summary>
    /// The WPF part of CBaseLanguageResourceManager.translateObject, kept in its own class so that
    /// non-WPF callers of the manager never load WPF.
    /// </summary>
    internal static class CWpfTranslator
    {
        /// <summary>
        /// Tried in this order; for a bare-name key, translateElement uses the first of these that
        /// the element has.
        /// </summary>
        private static readonly string[] TEXT_PROPERTIES = { "Title", "Header", "Text", "Content" };

        public static void translate(CBaseLanguageResourceManager a_rm, object a_object)
        {
            if (a_object != null)
            {
                // The root's class name starts the path, so a root of class MainWindow gives keys
                // such as "MainWindow.Title".
                translatePath(a_rm, a_object, a_object.GetType().Name);
            }
            // This also runs for null; translateTree then returns at once because null is not a
            // DependencyObject.
            translateTree(a_rm, a_object);
        }

        /// <summary>
        /// Keys that name the root by its type and a property path, e.g. "MenuItem.Header" and
        /// "MenuItem.Items[3].Header" for the items of an items control.
        /// </summary>
        private static void translatePath(CBaseLanguageResourceManager a_rm, object a_object, string a_strPath)
        {
            foreach (string strProperty in TEXT_PROPERTIES)
            {
                string strText = a_rm.getString(a_strPath + "." + strProperty, true);
                PropertyInfo property = a_object.GetType().GetProperty(strProperty);
                // A key with no writable, string-compatible property of that name is skipped
                // without error.
                if (strText != null && isTextProperty(property))
                {
                    property.SetValue(a_object, strText, null);
                }
            }
            System.Windows.Controls.ItemsControl itemsControl = a_object as System.Windows.Controls.ItemsControl;
            // Item paths nest, so a submenu item's key reads "Menu.Items[0].Items[2].Header";
            // items can be plain data objects, which GetProperty handles too.
            for (int i = 0; itemsControl != null && i < itemsControl.Items.Count; i++)
            {
                translatePath(a_rm, itemsControl.Items[i], a_strPath + ".Items[" + i + "]");
            }
        }

        private static void translateTree(CBaseLanguageResourceManager a_rm, object a_object)
        {
            // Logical children that are not dependency objects, such as plain string content, end
            // the walk on that branch.
            DependencyObject element = a_object as DependencyObject;
            if (element == null)
            {
                return;
            }
            FrameworkElement frameworkElement = element as FrameworkElement;
            // An unnamed element is not translated, but its children still are.
            if (frameworkElement != null && !string.IsNullOrEmpty(frameworkElement.Name))
            {
                translateElement(a_rm, frameworkElement);
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                translateTree(a_rm, child);
            }
        }

        /// <summary>
        /// Key "Name" sets the first of Title/Header/Text/Content the element has (Content only
        /// while it holds text); "Name.Property" sets that property.
        /// </summary>
        private static void translateElement(CBaseLanguageResourceManager a_rm, FrameworkElement a_element)
        {
            string strText = a_rm.getString(a_element.Name, true);
            if (strText != null)
            {
                foreach (string strProperty in TEXT_PROPERTIES)
                {
                    PropertyInfo property = a_element.GetType().GetProperty(strProperty);
                    if (isTextProperty(property))
                    {
                        object value = property.GetValue(a_element, null);
                        // When Content holds a non-string object, such as a nested panel, the loop
                        // stops without setting anything, so the child content is kept. A Button
                        // whose Content is "OK" gets the text; a Button holding a StackPanel does
                        // not.
                        if (strProperty == "Content" && value != null && !(value is string))
                        {
                            break;
                        }
                        property.SetValue(a_element, strText, null);
                        // Only the first suitable property takes the bare-name text.
                        break;
                    }
                }
            }
            // This runs after the bare-name step, so a "Name.Property" key overrides whatever that
            // step set on the same property.
            foreach (string strProperty in TEXT_PROPERTIES)
            {
                strText = a_rm.getString(a_element.Name + "." + strProperty, true);
                PropertyInfo property = a_element.GetType().GetProperty(strProperty);
                if (strText != null && isTextProperty(property))
                {
                    property.SetValue(a_element, strText, null);
                }
            }
        }

        private static bool isTextProperty(PropertyInfo a_property)
        {
            // IsAssignableFrom(string) accepts properties of type string and of type object, so
            // Title, Text, Header and Content all qualify, while an int property does not.
            return a_property != null && a_property.CanWrite && a_property.PropertyType.IsAssignableFrom(typeof(string));
        }
    }
}
