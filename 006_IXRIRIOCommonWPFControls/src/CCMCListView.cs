using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// special list view to be used in the settings window
  /// </summary>
  public class CCMCListView : ListView
  {
    /// <summary>
    /// check if the item is a special list view item
    /// </summary>
    /// <param name="item">parameter to be tested</param>
    /// <returns>true when item is special list view</returns>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      // Items that are already CCMCListViewItem are used as their own containers instead of being
      // wrapped.
      return (item is CCMCListViewItem);
    }

    /// <summary>
    /// returns a new special list view item
    /// </summary>
    /// <returns>a new DependencyObject</returns>
    protected override DependencyObject GetContainerForItemOverride()
    {
      // Generated containers are CCMCListViewItem so every row gets its delayed click handling.
      return new CCMCListViewItem();
    }
  }
}
