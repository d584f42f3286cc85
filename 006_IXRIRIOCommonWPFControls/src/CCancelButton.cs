using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// A cancel button with a cancel text.
  /// </summary>
  public class CCancelButton : Button
  {
    /// <summary>
    /// initializes the cancel button
    /// </summary>
    public CCancelButton()
    {
      // IsCancel lets Escape trigger this button.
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
      Content = new TextBlock { Text = CWPFCommonLanguages.rm.getString("strCancelButton") };
    }
  }
}
