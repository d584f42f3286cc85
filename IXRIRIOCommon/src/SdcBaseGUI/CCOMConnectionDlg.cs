/*
 * A dialog built in code that lets the user choose a connection. It lists the fixed and the
 * additional connections and preselects the entry whose value equals the connection's current
 * value. On OK it writes the chosen value back into the IClientConnection. Controls carry names
 * and are translated once the window is built. The window sets only DialogResult, so the caller
 * learns the outcome from ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.SdcBaseGUI
{
    /// <summary>
    /// Lets the user pick the connection of a client connection. The first a_nConnectionCount entries of
    /// a_strConnectionNames are shown with a_strConnectionValues as the values set into the connection;
    /// the first a_nAdditionalCount entries of a_strAdditionalConnections follow them (name = value).
    /// With a_bEditable the user may also type a connection that is not listed.
    /// Texts come from the language table (keys of SdcBaseGUILanguages.xml).
    /// </summary>
    public class CCOMConnectionDlg : Window
    {
        private readonly IClientConnection m_connection;
        private readonly ComboBox m_ctrlConnectionComboBox = new ComboBox() { Name = "m_ctrlConnectionComboBox", Margin = new Thickness(5), MinWidth = 200 };
        /// <summary>
        /// Runs parallel to the combo items: item i shows a name, and m_strValues[i] is what gets
        /// written to the connection.
        /// </summary>
        private readonly string[] m_strValues;

        public CCOMConnectionDlg(IClientConnection a_connection, CBaseLanguageResourceManager a_rm, string[] a_strConnectionNames, string[] a_strConnectionValues, int a_nConnectionCount, bool a_bEditable, string[] a_strAdditionalConnections, int a_nAdditionalCount)
        {
            m_connection = a_connection;
            // Example: 3 connections and 2 additional give 5 entries; indices 3 and 4 come from
            // a_strAdditionalConnections[0] and [1]. Shorter arrays throw
            // IndexOutOfRangeException.
            m_strValues = new string[a_nConnectionCount + a_nAdditionalCount];
            for (int i = 0; i < m_strValues.Length; i++)
            {
                bool bAdditional = i >= a_nConnectionCount;
                m_strValues[i] = bAdditional ? a_strAdditionalConnections[i - a_nConnectionCount] : a_strConnectionValues[i];
                m_ctrlConnectionComboBox.Items.Add(bAdditional ? m_strValues[i] : a_strConnectionNames[i]);
                // If several values match, the last match stays selected because SelectedIndex is
                // overwritten.
                if (m_strValues[i] == a_connection.connection)
                {
                    m_ctrlConnectionComboBox.SelectedIndex = i;
                }
            }
            m_ctrlConnectionComboBox.IsEditable = a_bEditable;
            // The current connection is not listed, so it is shown as typed text; OK then writes
            // it back unchanged.
            if (a_bEditable && m_ctrlConnectionComboBox.SelectedIndex < 0)
            {
                m_ctrlConnectionComboBox.Text = a_connection.connection;
            }

            Button okButton = new Button() { Name = "m_ctrlOKButton", IsDefault = true, MinWidth = 75, Margin = new Thickness(5) };
            okButton.Click += okButton_Click;
            Button cancelButton = new Button() { Name = "m_ctrlCancelButton", IsCancel = true, MinWidth = 75, Margin = new Thickness(5) };
            StackPanel buttonPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttonPanel.Children.Add(okButton);
            buttonPanel.Children.Add(cancelButton);

            StackPanel mainPanel = new StackPanel() { Margin = new Thickness(5) };
            mainPanel.Children.Add(new TextBlock() { Name = "m_ctrlConnectionTextBlock", Margin = new Thickness(5) });
            mainPanel.Children.Add(m_ctrlConnectionComboBox);
            mainPanel.Children.Add(buttonPanel);

            Name = "CCOMConnectionDlg";
            Content = mainPanel;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            // Called after every control is added, so the whole tree is translated.
            a_rm.translateObject(this);
        }

        private void okButton_Click(object a_sender, RoutedEventArgs a_args)
        {
            int nIndex = m_ctrlConnectionComboBox.SelectedIndex;
            // The typed text is used only when no list entry is selected, and it is trimmed of
            // spaces.
            string strConnection = nIndex >= 0 ? m_strValues[nIndex] : m_ctrlConnectionComboBox.Text.Trim();
            // An empty choice leaves the connection unchanged, yet the dialog still closes with
            // true.
            if (strConnection.Length > 0)
            {
                m_connection.connection = strConnection;
            }
            // Setting DialogResult closes a window shown with ShowDialog.
            DialogResult = true;
        }
    }
}
