using System;
using System.Windows.Controls;
using System.Windows;

using Microsoft.Win32;

namespace IXRIRIO.CommonWPFControls
{
    public static class CTreeViewExtension
    {
        /// <summary>
        /// Selects the item anywhere in the tree, descending only into containers that have already
        /// been generated.
        /// </summary>
        public static bool setSelectedItem(this TreeView a_treeView, Object a_item)
        {
            return setSelected(a_treeView, a_item);
        }

        /// <summary>
        /// Finds a Child of a given item in the item tree and selects it. 
        /// </summary>
        /// <param name="a_parent">A parent of the queried item.</param>
        /// <param name="a_child">The queried item.</param>
        /// <returns>True if the item was found and selected.</returns> 
        static Boolean setSelected(ItemsControl a_parent, Object a_child)
        {
            // Check for valid input 
            if (a_parent == null || a_child == null)
                return false;

            // Try to get the object as a TreeViewItem 
            TreeViewItem _childItem = a_parent.ItemContainerGenerator.ContainerFromItem(a_child) as TreeViewItem;
            // Set the item to selected, set the focus to the item, and return true 
            if (_childItem != null)
            {
                // The first container found for the item is focused and selected; the assignment
                // yields true.
                _childItem.Focus();
                return _childItem.IsSelected = true;
            }

            if(a_parent.Items.Count > 0)
            {
                foreach(Object _item in a_parent.Items)
                {
                    // Items whose container is not yet generated return null and are skipped, so
                    // collapsed or virtualized branches are not searched.
                    if(setSelected(a_parent.ItemContainerGenerator.ContainerFromItem(_item) as ItemsControl, a_child))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
