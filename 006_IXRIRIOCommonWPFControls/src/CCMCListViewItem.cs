using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// an item in the settings window. A double click on it will only start the extra page when the item is already selected
  /// by orginal code the item always handles the double clicks even sometimes when it is not selected.
  /// </summary>
  public class CCMCListViewItem : ListViewItem
  {
    /// <summary>
    /// marks if the user already clicked this item once
    /// </summary>
    private bool m_bDelayed;

    /// <summary>
    /// Invoked when an unhandled MouseLeftButtonDown routed event is raised on this element.
    /// </summary>
    /// <param name="e">The MouseButtonEventArgs that contains the event data.</param>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      // A click on an unselected item is handled at once; a click on a selected item waits for the
      // button release.
      if (!IsSelected)
      {
        //if the item is not selected, do whatever the user sent to do
        base.OnMouseLeftButtonDown(e);
        // Resetting the flag keeps a later release from repeating a press that was already
        // handled.
        m_bDelayed = false;
      }
      else
      {
        //if the item is already selected, delay the action. The next MouseLeftButtonUp event will end this action.
        m_bDelayed = true;
      }
    }

    /// <summary>
    /// Invoked when an unhandled MouseLeftButtonUp routed event is raised on this element.
    /// </summary>
    /// <param name="e">The MouseButtonEventArgs that contains the event data.</param>
    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      // The withheld press is replayed before the release so the base class sees press and release
      // in order.
      if (m_bDelayed)
      {
        //repeat the delayed action
        base.OnMouseLeftButtonDown(e);
        // The replayed press may mark the event handled; clearing it lets the release logic below
        // still run.
        e.Handled = false;
      }
      //do the original actions that where delayed
      base.OnMouseLeftButtonUp(e);
    }
  }
}
