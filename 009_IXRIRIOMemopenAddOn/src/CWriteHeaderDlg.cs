/*
 * Builds the header choice dialog in code. The caller fills choiceList after construction and
 * before showing the window. On load, each visible entry gets a radio button, and each logging
 * entry additionally gets a combo box of its logging entries, enabled only while its radio button
 * is checked. Two dictionaries map entries to their controls so that OK can write the user's
 * choice back into the same entry objects. Cancel closes the dialog without touching the entries.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.MemopenAddOn
{
  /// <summary>
  /// Lets the user choose the status of a pen's header: one radio button per visible choice of
  /// choiceList, and for a logging choice the logging entry. OK stores the choice in the entries
  /// (isSelected, selectedIndex).
  /// </summary>
  internal class CWriteHeaderDlg : Window
  {
    /// <summary>
    /// The list order is the order in which the choices appear on screen.
    /// </summary>
    private readonly List<CHeaderChoiceEntry> m_choiceList = new List<CHeaderChoiceEntry>();
    /// <summary>
    /// Only visible entries get a key here. okButton_Click relies on a missing key to mark hidden
    /// entries as not selected.
    /// </summary>
    private readonly Dictionary<CHeaderChoiceEntry, RadioButton> m_radioButtons = new Dictionary<CHeaderChoiceEntry, RadioButton>();
    /// <summary>
    /// Holds one combo box for each visible logging choice; okButton_Click copies its SelectedIndex
    /// back into the entry.
    /// </summary>
    private readonly Dictionary<CLoggingHeaderChoiceEntry, ComboBox> m_loggingComboBoxes = new Dictionary<CLoggingHeaderChoiceEntry, ComboBox>();
    private readonly StackPanel m_ctrlChoicePanel = new StackPanel() { Margin = new Thickness( 5 ) };

    public CWriteHeaderDlg( CWPFLanguageResourceManager a_rm )
    {
      // Only OK has a click handler. Cancel closes the window through IsCancel and leaves the
      // entries unchanged.
      Button okButton = new Button() { Name = "m_ctrlWriteHeaderOKButton", IsDefault = true, MinWidth = 75, Margin = new Thickness( 5 ) };
      okButton.Click += okButton_Click;
      Button cancelButton = new Button() { Name = "m_ctrlWriteHeaderCancelButton", IsCancel = true, MinWidth = 75, Margin = new Thickness( 5 ) };
      StackPanel buttonPanel = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
      buttonPanel.Children.Add( okButton );
      buttonPanel.Children.Add( cancelButton );

      StackPanel mainPanel = new StackPanel() { Margin = new Thickness( 5 ) };
      mainPanel.Children.Add( new TextBlock() { Name = "m_ctrlWriteHeaderTextBlock", Margin = new Thickness( 5 ), TextWrapping = TextWrapping.Wrap } );
      mainPanel.Children.Add( m_ctrlChoicePanel );
      mainPanel.Children.Add( buttonPanel );
      Content = mainPanel;

      SizeToContent = SizeToContent.WidthAndHeight;
      ResizeMode = ResizeMode.NoResize;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      ShowInTaskbar = false;
      a_rm.translateControl( this );
      // The choices are added by the caller after construction, so the buttons are built on loading.
      Loaded += CWriteHeaderDlg_Loaded;
    }

    public IList<CHeaderChoiceEntry> choiceList
    {
      get { return m_choiceList; }
    }

    private void CWriteHeaderDlg_Loaded( object a_sender, RoutedEventArgs a_args )
    {
      foreach( CHeaderChoiceEntry choiceEntry in m_choiceList )
      {
        if( !choiceEntry.isVisible )
        {
          continue;
        }
        // None of the radio buttons has a GroupName, so WPF groups them by their shared parent
        // panel, and checking one unchecks the others.
        RadioButton radioButton = new RadioButton() { Content = choiceEntry.text, IsChecked = choiceEntry.isSelected, Margin = new Thickness( 5 ) };
        // Dictionary.Add throws if the same entry object appears twice in choiceList.
        m_radioButtons.Add( choiceEntry, radioButton );
        m_ctrlChoicePanel.Children.Add( radioButton );

        CLoggingHeaderChoiceEntry loggingChoiceEntry = choiceEntry as CLoggingHeaderChoiceEntry;
        if( loggingChoiceEntry != null )
        {
          ComboBox comboBox = new ComboBox() { Margin = new Thickness( 25, 0, 5, 5 ) };
          foreach( CLoggingEntry loggingEntry in loggingChoiceEntry.loggingEntries )
          {
            comboBox.Items.Add( loggingEntry.name );
          }
          // The stored index is shown only for the currently selected logging choice; any other
          // logging choice starts with no entry picked (-1).
          comboBox.SelectedIndex = loggingChoiceEntry.isSelected ? loggingChoiceEntry.selectedIndex : -1;
          // The entry can only be picked while its logging choice is checked.
          comboBox.SetBinding( UIElement.IsEnabledProperty, new System.Windows.Data.Binding( "IsChecked" ) { Source = radioButton } );
          m_loggingComboBoxes.Add( loggingChoiceEntry, comboBox );
          m_ctrlChoicePanel.Children.Add( comboBox );
        }
      }
    }

    private void okButton_Click( object a_sender, RoutedEventArgs a_args )
    {
      foreach( CHeaderChoiceEntry choiceEntry in m_choiceList )
      {
        RadioButton radioButton;
        // IsChecked is a nullable bool, so only an explicit true counts. Hidden entries, which
        // have no button, become unselected.
        choiceEntry.isSelected = m_radioButtons.TryGetValue( choiceEntry, out radioButton ) && radioButton.IsChecked == true;
      }
      foreach( KeyValuePair<CLoggingHeaderChoiceEntry, ComboBox> loggingComboBox in m_loggingComboBoxes )
      {
        // The index is stored even when this logging choice is not the checked one, and it is -1
        // when no entry was picked.
        loggingComboBox.Key.selectedIndex = loggingComboBox.Value.SelectedIndex;
      }
      // Setting DialogResult closes the dialog and makes ShowDialog return true.
      DialogResult = true;
    }
  }
}
