/*
 * Swaps the database's active SDC protocol to the one whose library is SdcMemoryPenGUI, talks to
 * the pen through the easy-communication adapter that the switch provides, and later restores the
 * previous protocol. Asynchronous results land in actionCompletedCallback, which moves them onto
 * the UI thread into processStateMachine, and each concrete command overrides that method. The
 * check helpers read pen fields, show a message box on a mismatch and return false so the caller
 * can abort. showWriteHeaderDlg sets m_nStatusActionByte and m_nLoggingData, which writeHeader
 * then sends. Any helper that uses m_easyCommAdapter needs switchToMemopenCommunication to have
 * run first.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfacesAndTypes;
using System.Windows;
using IXRIRIO.BaseResourceManager;
using System.Threading;

namespace IXRIRIO.MemopenAddOn
{
  public class CMemoPenBaseCommand
  {
    /// <summary>
    /// Matches processStateMachine, so actionCompletedCallback can hand it to the invoker with the
    /// success flag as its single argument.
    /// </summary>
    private delegate void processStatMachineDelegate(bool a_bSuccessful);
    /// <summary>
    /// Selects what writeHeader puts in its first field. Device sends the configured DeviceType,
    /// Empty sends "0" and CommandPen sends "1", the same values checkTypeOfMempen reports as an
    /// empty pen and a command pen.
    /// </summary>
    protected enum THeaderType
    {
      Device,
      Empty,
      CommandPen,
    }

    protected IApplicationRemoteControl m_applicationRemoteControl;
    protected IEasyCommunicationAdapter m_easyCommAdapter;
    /// <summary>
    /// One identifier per command instance, passed to both the connect and the disconnect request
    /// so both refer to the same connection.
    /// </summary>
    protected readonly Guid m_connectionGUID = Guid.NewGuid();
    /// <summary>
    /// Derived commands set and clear this as their connect and disconnect steps complete; it
    /// decides whether a disconnect request is needed.
    /// </summary>
    protected bool m_bConnected;

    /// <summary>
    /// Holds the nodes that adjustReadability subscribed to the readability override, so
    /// restoreReadability can unsubscribe exactly those.
    /// </summary>
    protected List<IBaseTreeNode> m_unreadableMarkedTreeNodes = new List<IBaseTreeNode>();

    private CWPFInvokeWrapper m_invoker;
    protected CWPFLanguageResourceManager m_rm;
    protected IMessageBoxProvider m_messageBoxProvider;
    protected string m_strModuleDirectory;

    /// <summary>
    /// A separate resource file that maps device type strings to display names; translateDeviceType
    /// matches its language to m_rm before every lookup.
    /// </summary>
    CWPFLanguageResourceManager m_deviceTranslationRm = new CWPFLanguageResourceManager("MemopenAddOn_DeviceTranslation.xml");
    /// <summary>
    /// The protocol index that was active before switchToMemopenCommunication;
    /// restoreOriginalCommunication puts it back.
    /// </summary>
    int m_nLastCommunicationIndex;

    /// <summary>
    /// The header choice made in showWriteHeaderDlg and written by writeHeader. 0xff matches none
    /// of the dialog's entries, so nothing is preselected until a choice has been made.
    /// </summary>
    protected byte m_nStatusActionByte = 0xff;
    protected byte m_nAdditionalDeviceData = 0x00;
    /// <summary>
    /// Raw value of the logging option chosen under a logging header choice; it is reset to zero
    /// when such a choice is confirmed without a selected option.
    /// </summary>
    protected uint m_nLoggingData = 0x00000000;

    /// <summary>
    /// When false, adapter error events are swallowed instead of shown.
    /// </summary>
    protected bool m_bShowErrors = true;

    protected IBaseDatabase m_database;

    /// <summary>
    /// Set by readToolID when the pen reports "1" in its tool id field; it makes adjustReadability
    /// hide read-only parameters.
    /// </summary>
    bool m_bToolIDIsTV;

    public CMemoPenBaseCommand( IBaseDatabase a_database, CWPFLanguageResourceManager a_rm )
    {
      m_invoker = new CWPFInvokeWrapper( Application.Current ); // has to be created in UI thread
      m_database = a_database;
      // The collaborators are looked up among the database's additional values by key; these
      // direct casts throw if a value of another type is stored under that key.
      m_applicationRemoteControl = (IApplicationRemoteControl) m_database.getAdditionalValue( "ApplicationRemoteControl" );
      m_messageBoxProvider = (IMessageBoxProvider) m_database.getAdditionalValue( "MessageBoxProvider" );
      m_strModuleDirectory = m_database.getAdditionalValue( "ModuleDirectory" ) as string;
      m_rm = a_rm;
    }

    /// <summary>
    /// Schreibt den Header in den Mempen
    /// </summary>
    protected bool writeHeader( THeaderType a_headerType)
    {
      // Requires switchToMemopenCommunication to have set m_easyCommAdapter.
      IClientDeviceCommunication comm = m_easyCommAdapter.getClientDeviceCommunication();
      // Field ids are passed to the adapter as they stand. The first field starts as the
      // configured DeviceType and is overridden for the two special header kinds.
      CReadWriteParameter p1 = new CReadWriteParameter() { id = "s0;2", data = m_applicationRemoteControl.getCommunicationParamameter( "DeviceType" ) };
      if( a_headerType == THeaderType.Empty )
      {
        p1.data = "0";
      }
      if( a_headerType == THeaderType.CommandPen )
      {
        p1.data = "1";
      }
      CReadWriteParameter p2 = new CReadWriteParameter() { id = "s2;2", data = m_applicationRemoteControl.getCommunicationParamameter( "DeviceVersion" ) };
      CReadWriteParameter p3 = new CReadWriteParameter() { id = "s4;1", data = m_nAdditionalDeviceData.ToString() };
      CReadWriteParameter p4 = new CReadWriteParameter() { id = "s5;1", data = m_nStatusActionByte.ToString() };
      List<CReadWriteParameter> headerList = new List<CReadWriteParameter>() { p1, p2, p3, p4 };

      CReadWriteParameter p5 = new CReadWriteParameter() { id = "s8;11", data = m_nLoggingData.ToString() };
      CReadWriteParameter p6 = new CReadWriteParameter() { id = "s12;1", data = "0" };
      CReadWriteParameter p7 = new CReadWriteParameter() { id = "s13;1", data = "1" };
      headerList.Add( p5 );
      headerList.Add( p6 );
      headerList.Add( p7 );

      // Starts the write as a named group; the polling loop below waits for it before the group is
      // cleared.
      comm.writeGroupAsync( "HeaderWriteGroup", headerList );

      RWParameterErrorEnum errorEnum;
      byte error;
      // Polls the group state and sleeps 100 ms after each poll until the reported byte is 100 or
      // more. The error state from the last poll decides the result, and the calling thread is
      // blocked for the whole write.
      do
      {
        comm.getAsyncGroupState( "HeaderWriteGroup", out errorEnum, out error );
        Thread.Sleep( 100 );
      }
      while( error < 100 );
      comm.clearGroup( "HeaderWriteGroup" );

      // On a group failure the method shows the error of the first parameter that carries its own
      // error, then returns false.
      if( errorEnum != RWParameterErrorEnum.okay )
      {
        foreach( CReadWriteParameter p in headerList )
        {
          if( p.errorEnum != RWParameterErrorEnum.okay )
          {
            string strError = m_easyCommAdapter.getParameterErrorText( p );
            m_messageBoxProvider.Show( strError, m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning );
            return false;
          }
        }
      }
      return true;
    }

    protected bool readToolID()
    {
      // Reset first, so a pen without a tool id, or UseToolID set to false, leaves readability
      // untouched.
      m_bToolIDIsTV = false;
      // bool.Parse accepts only "true" or "false" in any letter case and throws on null or any
      // other text.
      if( bool.Parse( m_applicationRemoteControl.getCommunicationParamameter( "UseToolID" ) ) )
      {
        // A null read means the read failed, and the method returns false; writeHeader writes "1"
        // into this same field id.
        string strToolID = m_easyCommAdapter.readSyncWithMessageQueue( "s13;1" );
        if( strToolID == null )
        {
          return false;
        }
        if( strToolID == "1" )
        {
          m_bToolIDIsTV = true;
        }
      }
      return true;
    }

    protected void adjustReadability()
    {
      // Acts only when the tool id was reported as "1"; otherwise nothing is subscribed and
      // restoreReadability has nothing to undo.
      if( m_bToolIDIsTV )
      {
        m_unreadableMarkedTreeNodes.Clear();
        foreach( ITV4TreeNode treeNode in m_database.currentTreeTable.nodeList )
        {
          // Targets parameters that are readable but not writeable; while subscribed, the override
          // handler forces their readability to false.
          if( treeNode.treeItemType == TTreeItemTypes.parameter &&
            treeNode.isItemWriteable == false &&
            treeNode.isItemReadable == true )
          {
            treeNode.isItemReadableOverrideEvent += treeNode_isItemReadableOverrideEvent;
            m_unreadableMarkedTreeNodes.Add( treeNode );
          }
        }
      }
    }

    void treeNode_isItemReadableOverrideEvent( object sender, CIsItemOverrideEventArgs e )
    {
      e.result = false;
    }

    protected void restoreReadability()
    {
      // Unsubscribes each node recorded by adjustReadability and then forgets them, so a second
      // call finds an empty list and does nothing.
      foreach( IBaseTreeNode treeNode in m_unreadableMarkedTreeNodes )
      {
        ((ITV4TreeNode) treeNode).isItemReadableOverrideEvent -= treeNode_isItemReadableOverrideEvent;
      }
      m_unreadableMarkedTreeNodes.Clear();
    }

    /// <summary>
    /// Pr体ft ob Struct und Mempenheader 端bereinstimmen
    /// </summary>
    protected bool checkTypeOfMempen()
    {
      string strExpectedDevice = m_applicationRemoteControl.getCommunicationParamameter( "DeviceType" );
      // This flag is compared with the exact string "true", so "True" leaves the extra check off.
      bool bUseAdditionalDeviceData = m_applicationRemoteControl.getCommunicationParamameter( "CheckAdditionalDeviceData" ) == "true";
      if( bUseAdditionalDeviceData )
      {
        // Example: DeviceType "7" with AdditionalDeviceData "2" gives an expected "7_2". A pen
        // that reports "7" with the byte "3" yields "7_3" and fails.
        strExpectedDevice = strExpectedDevice + "_" + m_applicationRemoteControl.getCommunicationParamameter( "AdditionalDeviceData" );
      }
      string strExpectedDeviceTranslated = translateDeviceType( strExpectedDevice );

      // Both reads must succeed before any comparison; a null from either returns false without a
      // message.
      string strReadedDevice = m_easyCommAdapter.readSyncWithMessageQueue("s0;10");
      if( strReadedDevice == null )
      {
        return false;
      }
      string strAdditionalDeviceByte = m_easyCommAdapter.readSyncWithMessageQueue("s4;1");
      if( strAdditionalDeviceByte == null )
      {
        return false;
      }

      string strDevice = strReadedDevice;
      if( bUseAdditionalDeviceData )
      {
        strDevice = strDevice + "_" + strAdditionalDeviceByte;
      }

      if( strDevice != strExpectedDevice )
      {
        // The raw device field, not the combined string, picks the message: "1" and "0" are the
        // values writeHeader uses for command and empty headers.
        if( strReadedDevice == "1" )
        {
          m_messageBoxProvider.Show( m_rm.getString( "strCommandPenError" ), m_rm.getString( "strCommandPenErrorDesc" ).Replace( "$EXPECTED_DEVICE$", strExpectedDeviceTranslated ), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1 );
        }
        else if( strReadedDevice == "0" )
        {
          m_messageBoxProvider.Show( m_rm.getString( "strEmptyPenError" ), m_rm.getString( "strEmptyPenErrorDesc" ), m_rm.getString( "strError" ), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1 );
        }
        else
        {
          // Tries the plain device name first, then the name with the additional byte appended,
          // and falls back to the unknown-device message if neither translates.
          string strReadedDeviceTranslated = translateDeviceType( strReadedDevice );
          if( String.IsNullOrEmpty( strReadedDeviceTranslated) )
          {
            strReadedDeviceTranslated = translateDeviceType( strReadedDevice + "_" + strAdditionalDeviceByte );
          }
          if( String.IsNullOrEmpty( strReadedDeviceTranslated ) )
          {
            m_messageBoxProvider.Show( m_rm.getString( "strWrongDevice" ), m_rm.getString( "strUnknownDeviceDesc" ).Replace( "$EXPECTED_DEVICE$", strExpectedDeviceTranslated ), m_rm.getString( "strError" ), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1 );
          }
          else
          {
            m_messageBoxProvider.Show( m_rm.getString( "strWrongDevice" ), m_rm.getString( "strWrongDeviceDesc").Replace( "$EXPECTED_DEVICE$", strExpectedDeviceTranslated ).Replace( "$READED_DEVICE$", strReadedDeviceTranslated ), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1 );
          }
        }
        // Every mismatch ends here after exactly one message box.
        return false;
      }
      return true;
    }

    protected bool checkLargeMempenForParameters()
    {
      // The pen is asked whether it is large only when ParametersInLargeMempen is true; otherwise
      // the check passes.
      bool bCheckLargeMempen = bool.Parse( m_applicationRemoteControl.getCommunicationParamameter( "ParametersInLargeMempen" ) );
      if( bCheckLargeMempen )
      {
        string strIsLargeMempen = m_easyCommAdapter.readSyncWithMessageQueue( "isLargeMempen" );
        if( strIsLargeMempen == null )
        {
          return false;
        }
        // Boolean.Parse throws if the adapter returns text other than a boolean literal.
        bool bIsLargeMempen = Boolean.Parse( strIsLargeMempen );
        if( !bIsLargeMempen )
        {
          m_messageBoxProvider.Show( m_rm.getString( "strNotLargePenError" ), m_rm.getString( "strNotLargePenErrorDesc" ), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1 );
        }
        return bIsLargeMempen;
      }
      return true;
    }

    /// <summary>
    /// Builds the header choice list, preselects the current values and shows the list modally over
    /// the main window. On OK it copies the selection back into m_nStatusActionByte and
    /// m_nLoggingData; on cancel it returns false and leaves both fields unchanged.
    /// </summary>
    protected bool showWriteHeaderDlg(string a_strDlgTitle, bool a_bLogging)
    {
      CWriteHeaderDlg dlg = new CWriteHeaderDlg(m_rm);
      dlg.Title = a_strDlgTitle;

      // The five fixed choices have the raw values 0x00 to 0x04, and each is shown only when its
      // parameter is exactly "true".
      dlg.choiceList.Add( new CHeaderChoiceEntry()
      {
        rawValue = 0x00,
        text = m_rm.getString( "strHeaderChoiceEntry_rwPossible" ),
        isVisible = (m_applicationRemoteControl.getCommunicationParamameter( "HEADER_CHOICE_ENTRY_RW_POSSIBLE" ) == "true")
      }
      );
      dlg.choiceList.Add( new CHeaderChoiceEntry()
      {
        rawValue = 0x01,
        text = m_rm.getString( "strHeaderChoiceEntry_readOnly" ),
        isVisible = (m_applicationRemoteControl.getCommunicationParamameter( "HEADER_CHOICE_ENTRY_READ_ONLY" ) == "true")
      }
      );
      dlg.choiceList.Add( new CHeaderChoiceEntry()
      {
        rawValue = 0x02,
        text = m_rm.getString( "strHeaderChoiceEntry_writeOnly" ),
        isVisible = (m_applicationRemoteControl.getCommunicationParamameter( "HEADER_CHOICE_ENTRY_WRITE_ONLY" ) == "true")
      }
      );
      dlg.choiceList.Add( new CHeaderChoiceEntry()
      {
        rawValue = 0x03,
        text = m_rm.getString( "strHeaderChoiceEntry_readAutomatic" ),
        isVisible = (m_applicationRemoteControl.getCommunicationParamameter( "HEADER_CHOICE_ENTRY_READ_AUTOMATIC" ) == "true")
      }
      );
      dlg.choiceList.Add( new CHeaderChoiceEntry()
      {
        rawValue = 0x04,
        text = m_rm.getString( "strHeaderChoiceEntry_writeAutomatic" ),
        isVisible = (m_applicationRemoteControl.getCommunicationParamameter( "HEADER_CHOICE_ENTRY_WRITE_AUTOMATIC" ) == "true")
      }
      );

      if( a_bLogging )
      {
        CLoggingHeaderChoiceEntry choiceEntryTimeLogging = null;
        CLoggingHeaderChoiceEntry choiceEntryEventLogging = null;
        // Logging options come from parameter names prefixed with TimeLogging: or EventLogging:
        // and are grouped under one entry per prefix, with raw values 0x10 and 0x11. An entry is
        // added only if at least one matching name exists.
        foreach( string key in m_applicationRemoteControl.getCommunicationParameterNames() )
        {
          if( key.StartsWith( "TimeLogging:" ) ||
              key.StartsWith( "EventLogging:") )
          {
            CLoggingHeaderChoiceEntry choiceEntry;
            if( key.StartsWith( "TimeLogging:" ) )
            {
              if( choiceEntryTimeLogging == null )
              {
                choiceEntryTimeLogging = new CLoggingHeaderChoiceEntry()
                {
                  rawValue = 0x10,
                  text = m_rm.getString( "strHeaderChoiceEntry_timeLogging" ),
                  isVisible = true
                };
              }
              choiceEntry = choiceEntryTimeLogging;
            }
            else
            {
              if( choiceEntryEventLogging == null )
              {
                choiceEntryEventLogging = new CLoggingHeaderChoiceEntry()
                {
                  rawValue = 0x11,
                  text = m_rm.getString( "strHeaderChoiceEntry_eventLogging" ),
                  isVisible = true
                };
              }
              choiceEntry = choiceEntryEventLogging;
            }
            // The parameter value becomes the option's display name, and the text after the first
            // colon becomes its raw value. For example, a key TimeLogging:60 gives raw value 60;
            // UInt32.Parse throws if that suffix is not a number.
            choiceEntry.loggingEntries.Add( new CLoggingEntry()
            {
              name = m_applicationRemoteControl.getCommunicationParamameter( key ),
              rawValue = UInt32.Parse( key.Substring( key.IndexOf(':') + 1) ),
            }
            );
          }
        }

        if( choiceEntryTimeLogging != null )
        {
          dlg.choiceList.Add( choiceEntryTimeLogging );
        }
        if( choiceEntryEventLogging != null )
        {
          dlg.choiceList.Add( choiceEntryEventLogging );
        }
      }

      // Preselects the entry whose raw value equals the current status byte. For a logging entry
      // it also selects the option that matches m_nLoggingData, or none (-1) when no option
      // matches.
      for( byte i = 0; i < dlg.choiceList.Count; i++ )
      {
        dlg.choiceList[i].isSelected = (m_nStatusActionByte == dlg.choiceList[i].rawValue );
        if( dlg.choiceList[i].isSelected && dlg.choiceList[i] is CLoggingHeaderChoiceEntry )
        {
          CLoggingHeaderChoiceEntry lhce = (CLoggingHeaderChoiceEntry)dlg.choiceList[i];
          lhce.selectedIndex = -1;
          for( int j = 0; j < lhce.loggingEntries.Count; j++ )
          {
            if( lhce.loggingEntries[j].rawValue == m_nLoggingData )
            {
              lhce.selectedIndex = j;
              break;
            }
          }
        }
      }

      dlg.Owner = Application.Current.MainWindow;
      if( dlg.ShowDialog() == true )
      {
        // Reset first, so confirming with nothing selected stores 0xff; only the first selected
        // entry is used.
        m_nStatusActionByte = 0xff;
        for( byte i = 0; i < dlg.choiceList.Count; i++ )
        {
          if( dlg.choiceList[i].isSelected )
          {
            m_nStatusActionByte = dlg.choiceList[i].rawValue;
            if( dlg.choiceList[i] is CLoggingHeaderChoiceEntry )
            {
              // A logging choice confirmed without a selected option leaves the logging data at
              // zero.
              m_nLoggingData = 0x00000000;
              CLoggingHeaderChoiceEntry lhce = (CLoggingHeaderChoiceEntry)dlg.choiceList[i];
              if( lhce.selectedIndex < 0 )
              {
                break;
              }
              m_nLoggingData = lhce.loggingEntries[lhce.selectedIndex].rawValue;
            }
            break;
          }
        }
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Matches the prefixes without the colon, so it is true for any name that starts with
    /// TimeLogging or EventLogging, a wider test than the dialog's.
    /// </summary>
    protected bool isLoggingSupported
    {
      get
      {
        foreach( string key in m_applicationRemoteControl.getCommunicationParameterNames() )
        {
          if( key.StartsWith( "TimeLogging" ) ||
              key.StartsWith( "EventLogging" ) )
          {
            return true;
          }
        }
        return false;
      }
    }



    /// <summary>
    /// Called on the UI thread with each asynchronous result. Every command that starts a
    /// connection must override it, because the base version throws.
    /// </summary>
    protected virtual void processStateMachine( bool a_bActionSuccessfull )
    {
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Shows adapter errors as warnings unless a command has turned m_bShowErrors off.
    /// </summary>
    void easyCommAdapter_errorResultEvent( object a_Sender, IErrorEventArg a_EventArgs )
    {
      if( m_bShowErrors )
      {
        m_messageBoxProvider.Show( a_EventArgs.error, m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1 );
      }
    }

    /// <summary>
    /// Returns null when the resource file has no entry for the key; callers test for this with
    /// String.IsNullOrEmpty.
    /// </summary>
    protected string translateDeviceType( string a_strDeviceType )
    {
      m_deviceTranslationRm.setLanguage( m_rm.currentLanguage );
      if( m_deviceTranslationRm.containsString( a_strDeviceType ) )
      {
        return m_deviceTranslationRm.getString( a_strDeviceType );
      }
      else
      {
        return null;
      }
    }

    protected void actionCompletedCallback( bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag )
    {
      IOperatingMode operatingMode = (IOperatingMode) m_database.getAdditionalValue( "OperatingMode" );
      // A user abort counts as a failure, whatever the success flag says.
      if( a_bAbortedByUser )
        a_bSuccessful = false;

      // A version-converted result is dropped without advancing the state machine.
      if( a_bVersionConverted )
        return;

      // Runs processStateMachine through the UI-thread invoker created in the constructor.
      m_invoker.invoke( new processStatMachineDelegate( processStateMachine ), new object[] { a_bSuccessful } );
    }

    /// <summary>
    /// Undoes switchToMemopenCommunication: it detaches the error handler, disposes the adapter and
    /// restores the earlier protocol index. It needs a preceding switch, because it uses both the
    /// adapter and the saved index.
    /// </summary>
    protected void restoreOriginalCommunication()
    {
      m_easyCommAdapter.errorResultEvent -= easyCommAdapter_errorResultEvent;
      m_easyCommAdapter.Dispose();
      m_easyCommAdapter = null;
      m_database.currentMainTable.sdcCurrentProtocolIndex = m_nLastCommunicationIndex;
    }

    protected void switchToMemopenCommunication()
    {
      int sdcTableIndex = 0;
      bool bFounded = false;
      // Finds the position of the first SDC table whose library is SdcMemoryPenGUI; that position
      // becomes the new protocol index.
      foreach( IBaseSdcTable sdcTable in m_database.currentMainTable.sdcProtcolTables )
      {
        if( sdcTable.library == "SdcMemoryPenGUI" )
        {
          bFounded = true;
          break;
        }
        ++sdcTableIndex;
      }

      if( !bFounded )
      {
        throw new Exception( "Unable to find the _SDC Communication with the SdcMemoryPenGUI Communication");
      }

      // The previous index is saved before it is replaced, so restoreOriginalCommunication can put
      // it back.
      m_nLastCommunicationIndex = m_database.currentMainTable.sdcCurrentProtocolIndex;
      m_database.currentMainTable.sdcCurrentProtocolIndex = sdcTableIndex;

      // The adapter is fetched only after the index change, and its invoke object is set to a new
      // UI-thread invoker.
      m_easyCommAdapter = (IEasyCommunicationAdapter) m_database.getAdditionalValue( "EasyCommunicationAdapter" );
      m_easyCommAdapter.errorResultEvent += easyCommAdapter_errorResultEvent;
      m_easyCommAdapter.invokeObject = (IInvokeObject) new CWPFInvokeWrapper( Application.Current );
    }

    internal void showConnectionDlg()
    {
      switchToMemopenCommunication();
      // Once the dialog finishes, the callback restores the original communication whatever the
      // outcome.
      m_applicationRemoteControl.beginShowConnectionDialog( new asyncCommunicationDelegate( restoreCommunicationCallback ), null );
    }

    void restoreCommunicationCallback( bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag )
    {
      restoreOriginalCommunication();
    }

  }
}
