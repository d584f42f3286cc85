using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

[assembly: AssemblyTitle("CommonWPFControls")]
[assembly: AssemblyProduct("CommonWPFControls")]
[assembly: ComVisible(false)]

// No theme-specific dictionaries; the generic dictionary (Themes/Generic.xaml) is in this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
