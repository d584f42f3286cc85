using System.Linq;
using System.Windows;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Window around the district-heating manual level panel: CEdit.EditDistrictHeatingManualLevel
    /// puts the panel it builds into m_ctrlManualLevelMainBorder, sets the title and shows the
    /// window modally; the device is driven while it is open, the close button ends it.
    /// </summary>
    public partial class CDistrictHeatingManualLevelDialog : Window
    {
        public CDistrictHeatingManualLevelDialog()
        {
            InitializeComponent();
            // like the other dialogs of CEdit: owned by the active window of the host
            Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);
        }
    }
}
