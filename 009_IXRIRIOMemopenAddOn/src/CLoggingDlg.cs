/*
 * Builds a two-column logging window entirely in code. The constructor fills the first rows from
 * the logging header. When the window loads, every parameter of the logging database is read
 * synchronously through the adapter and added as a row. While the reads run, an error handler
 * keeps the adapter's most recent error message, which is shown once after all reads have
 * finished. Each row is a string array with the parameter label at index 0 and the value at index
 * 1.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.MemopenAddOn;
using IXRIRIO.TV4Interfaces;

namespace MemopenAddOn
{
  /// <summary>
  /// Shows the logging data of a large pen: its logging header, and each parameter of the logging
  /// database read from the pen through the adapter.
  /// </summary>
  internal class CLoggingDlg : Window
  {
    private readonly CWPFLanguageResourceManager m_rm;
    private readonly CMempenLoggingDatabase m_loggingDatabase;
    private readonly IEasyCommunicationAdapter m_adapter;
    private readonly IMessageBoxProvider m_messageBoxProvider;
    /// <summary>
    /// Holds one string array per row; the grid view columns below bind to its elements.
    /// </summary>
    private readonly ListView m_ctrlLoggingListView = new ListView() { Margin = new Thickness( 5 ), MinHeight = 200 };
    private string m_strLastError;

    public CLoggingDlg( CWPFLanguageResourceManager a_rm, TLoggingHeader a_loggingHeader, CMempenLoggingDatabase a_loggingDatabase, IEasyCommunicationAdapter a_adapter, IApplicationRemoteControl a_remoteControl, IMessageBoxProvider a_messageBoxProvider, IBaseDatabase a_database )
    {
      m_rm = a_rm;
      m_loggingDatabase = a_loggingDatabase;
      m_adapter = a_adapter;
      m_messageBoxProvider = a_messageBoxProvider;

      GridView gridView = new GridView();
      // The binding path "[0]" indexes into the row's string array, so this column shows the label
      // and the next column shows element 1.
      gridView.Columns.Add( new GridViewColumn() { Header = m_rm.getString( "strLoggingParameter" ), DisplayMemberBinding = new System.Windows.Data.Binding( "[0]" ) } );
      gridView.Columns.Add( new GridViewColumn() { Header = m_rm.getString( "strLoggingValue" ), DisplayMemberBinding = new System.Windows.Data.Binding( "[1]" ) } );
      m_ctrlLoggingListView.View = gridView;
      m_ctrlLoggingListView.Items.Add( new string[] { m_rm.getString( "strLoggingSerialNumber" ), a_loggingHeader.nSerialNumber.ToString() } );
      m_ctrlLoggingListView.Items.Add( new string[] { m_rm.getString( "strLoggingVersion" ), a_loggingHeader.nVersion.ToString() } );
      m_ctrlLoggingListView.Items.Add( new string[] { m_rm.getString( "strLoggingBeginTime" ), a_loggingHeader.nBeginTime.ToString() } );

      // The single button is both the cancel and the default button, so Escape and Enter both
      // trigger it.
      Button closeButton = new Button() { Name = "m_ctrlLoggingCloseButton", IsCancel = true, IsDefault = true, MinWidth = 75, Margin = new Thickness( 5 ), HorizontalAlignment = HorizontalAlignment.Right };
      DockPanel mainPanel = new DockPanel() { Margin = new Thickness( 5 ) };
      // The button is docked to the bottom before it is added. The list view is added last, so it
      // fills the remaining space.
      DockPanel.SetDock( closeButton, Dock.Bottom );
      mainPanel.Children.Add( closeButton );
      mainPanel.Children.Add( m_ctrlLoggingListView );
      Content = mainPanel;

      Name = "CLoggingDlg";
      Width = 500;
      Height = 400;
      WindowStartupLocation = WindowStartupLocation.CenterOwner;
      ShowInTaskbar = false;
      m_rm.translateControl( this );
      Loaded += CLoggingDlg_Loaded;
    }

    /// <summary>
    /// Reads the logged parameters once the window is shown; a parameter that cannot be read is
    /// listed without value and its error is shown once at the end.
    /// </summary>
    private void CLoggingDlg_Loaded( object a_sender, RoutedEventArgs a_args )
    {
      // The handler is attached only for the duration of these reads and is detached in finally,
      // even if a read throws. Errors that the adapter raises at other times therefore do not
      // reach this window.
      m_adapter.errorResultEvent += adapter_errorResultEvent;
      try
      {
        foreach( var parameter in m_loggingDatabase.parameters )
        {
          // The read blocks the UI thread until it returns. A failed read returns null and appears
          // as an empty value.
          string strValue = m_adapter.readSyncWithMessageQueue( parameter.id );
          // The parameter name is shown when its text is null or empty.
          m_ctrlLoggingListView.Items.Add( new string[] { string.IsNullOrEmpty( parameter.text ) ? parameter.name : parameter.text, strValue ?? "" } );
        }
      }
      finally
      {
        m_adapter.errorResultEvent -= adapter_errorResultEvent;
      }
      // Several failed reads still produce a single message box, showing only the last error.
      if( m_strLastError != null )
      {
        m_messageBoxProvider.Show( m_strLastError, m_rm.getString( "strError" ), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning );
      }
    }

    private void adapter_errorResultEvent( object a_sender, IErrorEventArg a_args )
    {
      // Each error overwrites the previous one, so only the latest message survives.
      m_strLastError = a_args.error;
    }
  }
}
