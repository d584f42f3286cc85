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
        private static readonly string[] TEXT_PROPERTIES = { "Title", "Header", "Text", "Content" };

        public static void translate(CBaseLanguageResourceManager a_rm, object a_object)
        {
            DependencyObject element = a_object as DependencyObject;
            if (element == null)
            {
                return;
            }
            FrameworkElement frameworkElement = element as FrameworkElement;
            if (frameworkElement != null && !string.IsNullOrEmpty(frameworkElement.Name))
            {
                translateElement(a_rm, frameworkElement);
            }
            foreach (object child in LogicalTreeHelper.GetChildren(element))
            {
                translate(a_rm, child);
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
                        if (strProperty == "Content" && value != null && !(value is string))
                        {
                            break;
                        }
                        property.SetValue(a_element, strText, null);
                        break;
                    }
                }
            }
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
            return a_property != null && a_property.CanWrite && a_property.PropertyType.IsAssignableFrom(typeof(string));
        }
    }
}
