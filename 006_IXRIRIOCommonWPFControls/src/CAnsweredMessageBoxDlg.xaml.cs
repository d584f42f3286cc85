using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// Interaction logic for CAnsweredMessageBoxDlg.xaml
  /// </summary>
  public partial class CAnsweredMessageBoxDlg : Window
  {
    /// <summary>
    /// Sets the list of currently to be shown answered messages
    /// </summary>
    /// <param name="a_list"></param>
    public void setAnsweredList(IList<CAnsweredMessageBoxEntry> a_list)
    {
      // Entries are copied one by one so the ListBox keeps its bound ObservableCollection
      // instance; replacing m_list would detach it from ItemsSource.
      m_list.Clear();
      foreach (CAnsweredMessageBoxEntry entry in a_list)
      {
        m_list.Add(entry);
      }
    }

    /// <summary>
    /// The list of currently shown answered messages
    /// </summary>
    private ObservableCollection<CAnsweredMessageBoxEntry>  m_list=new ObservableCollection<CAnsweredMessageBoxEntry>();

    /// <summary>
    /// The list with all messages that the user selected for deletion
    /// </summary>
    private List<string> m_strDeleteList = new List<string>();

    /// <summary>
    /// Binding and translation run after InitializeComponent because the named controls exist only
    /// after it.
    /// </summary>
    public CAnsweredMessageBoxDlg()
    {
      InitializeComponent();
      m_ctrlListBox.ItemsSource = m_list;
      CWPFCommonLanguages.rm.translateControl(this);
      this.Title = CWPFCommonLanguages.rm.getString("CAnsweredMessageBoxDlg.Title");
    }

    private void m_ctrlListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // The delete button is enabled only while at least one entry is selected; the XAML starts it
      // disabled.
      m_ctrlDeleteMessageBoxAnswerButton.IsEnabled = m_ctrlListBox.SelectedItems.Count>0;
    }

    private void m_ctrlDeleteMessageBoxAnswerButton_Click(object sender, RoutedEventArgs e)
    {
      // move all messages from the selection into the list of to be deleted messages
      foreach (CAnsweredMessageBoxEntry entry in m_ctrlListBox.SelectedItems)
      {
        // Only the description texts are remembered; saved answers are deleted later by that text,
        // not by entry.
        m_strDeleteList.Add(entry.strDescText);
      }

      // remove the selected messages from the visual shown content
      while (m_ctrlListBox.SelectedItems.Count>0)
      {
        // Removing an item from the source also drops it from SelectedItems, so index 0 is re-read
        // each pass until the selection is empty.
        m_list.Remove(m_ctrlListBox.SelectedItems[0] as CAnsweredMessageBoxEntry);
      }
    }

    private void m_ctrlOKBtn(object sender, RoutedEventArgs e)
    {
      // remove all messages in the delete list
      foreach (string strMessage in m_strDeleteList)
      {
        // Saved answers are deleted only here, so entries removed from the list stay saved unless
        // this handler runs.
        CMessageBox.deleteSavedAnswer(strMessage);
      }
    }
  }
}
