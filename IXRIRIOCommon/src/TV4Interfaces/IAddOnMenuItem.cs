/*
 * Menu entry an add-on supplies: a WPF element plus the parent name, neighbour name, offset and
 * order it carries.
 */
using System.Windows;

namespace IXRIRIO.TV4Interfaces
{
    public interface IAddOnMenuItem
    {
        string parentMenuItemName { get; }
        string nextName { get; }
        int nextOffset { get; }
        int order { get; }
        FrameworkElement menuItem { get; }
    }
}
