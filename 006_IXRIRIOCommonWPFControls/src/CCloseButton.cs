using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// A close button with a close text
  /// </summary>
  public class CCloseButton : Button
  {
    /// <summary>
    /// initializes the close button
    /// </summary>
    public CCloseButton()
    {
      // Being both default and cancel, Enter and Escape both trigger this button.
      IsDefault = true;
      IsCancel = true;
      translate();
      MinWidth = 100;
    }

    /// <summary>
    /// translates the Content to the currently selected language.
    /// </summary>
    public void translate()
    {
      // A new TextBlock is built on each call, so calling translate again picks up a changed
      // language.
      Content = new TextBlock { Text = CWPFCommonLanguages.rm.getString("strCloseButton") };
    }
  }
}
