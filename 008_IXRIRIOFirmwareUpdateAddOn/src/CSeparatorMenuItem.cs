using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.FirmwareUpdateAddOn
{
    using IXRIRIO.TV4Interfaces;

    /// <summary>
    /// Represents a add-on menu item with a separator follows this menu item.
    /// </summary>
    class CSeparatorMenuItem : IAddOnMenuItem
    {
        /// <summary>
        /// Menu item with a separator
        /// </summary>
        private Separator m_separator = new Separator() { Name = "m_ctrlFirmwareUpdateSeperatorMenuItem" };

        /// <summary>
        /// Provides the parent menu item name
        /// </summary>
        public string parentMenuItemName
        {
            // The separator goes into the device menu.
            get { return "m_ctrlDeviceMenuItem"; }
        }

        /// <summary>
        /// Provides the next menu item name
        /// </summary>
        public string nextName
        {
            get { return null; }
        }

        /// <summary>
        /// Provides the next menu item offset
        /// </summary>
        public int nextOffset
        {
            get { return 0; }
        }

        /// <summary>
        /// Provides the menu item order
        /// With this number the menu item is sorted and insert it int the parent menu item.
        /// </summary>
        public int order
        {
            // Sort key within the parent menu; items with a lower number come first.
            get { return 4000; }
        }

        /// <summary>
        /// Provides the menu item
        /// </summary>
        public FrameworkElement menuItem
        {
            get { return this.m_separator; }
        }
    }
}
