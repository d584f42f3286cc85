using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// a ComboBox that is bound to an enum.
  /// the content of the items will be the enum values
  /// due to a bug in databinding and enum to string conversion the ItemSource has to be defined in the source code.
  /// so all enum combo boxes are defined using an user interface class or the <see cref="CSettingsWindow"/> class.
  /// </summary>
  public class CEnumComboBox : ComboBox
  {
    /// <summary>
    /// Gets or sets the enum used as ItemSource for this combo box.
    /// </summary>
    public Type enumType
    {
      // The items are set in code, because binding an enum's values from XAML is described as
      // unreliable here.
      get
      {
        return (Type)GetValue(enumTypeProperty);
      }
      // Setting this property replaces ItemsSource with every value of the enum type.
      set
      {
        SetValue(enumTypeProperty, value);
      }
    }

    /// <summary>
    /// Dependency property for the enum type.
    /// </summary>
    public static readonly DependencyProperty enumTypeProperty = DependencyProperty.Register("enumType", typeof(Type), typeof(CEnumComboBox),new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, enumTypePropertyChanged));

    /// <summary>
    /// called when the value of the enumType property has changed
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void enumTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((CEnumComboBox)d).onEnumTypeChanged();
    }

    /// <summary>
    /// called when the enumType property is changed
    /// </summary>
    private void onEnumTypeChanged()
    {
      // Enum.GetValues throws for a null type or a type that is not an enum, so enumType must be
      // an enum.
      this.ItemsSource = Enum.GetValues(enumType);
    }
  }
}
