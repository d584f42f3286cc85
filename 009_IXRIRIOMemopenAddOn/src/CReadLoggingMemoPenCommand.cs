/*
 * Reads the logging area of a memory pen. readLogging switches to memory-pen communication, sets
 * the CRC_LARGE_HEADER communication parameter, loads the logging database XML from the module
 * directory and starts an asynchronous connect. Each result comes back through
 * actionCompletedCallback into processStateMachine, which uses m_readLoggingOperationStep to tell
 * the connect result from the disconnect result. After connecting, it checks the pen, reads the
 * logging header and shows the logging dialog. Every path then goes through finalDisconnect, and
 * the disconnect step restores the original communication.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;
using MemopenAddOn;
using System.Windows;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.MemopenAddOn
{
  internal class CReadLoggingMemoPenCommand : CMemoPenBaseCommand
  {
    /// <summary>
    /// There are two steps: the result of the connect request and the result of the disconnect
    /// request.
    /// </summary>
    enum TReadLoggingOperationStep
    {
      connect,
      disconnect,
    }


    TReadLoggingOperationStep m_readLoggingOperationStep;

    /// <summary>
    /// Filled from XML in readLogging and handed to the logging dialog.
    /// </summary>
    CMempenLoggingDatabase m_loggingDatabase = new CMempenLoggingDatabase();

    public CReadLoggingMemoPenCommand( IBaseDatabase a_database, CWPFLanguageResourceManager a_rm ) : base( a_database, a_rm )
    {

    }

    internal void readLogging()
    {
      m_readLoggingOperationStep = TReadLoggingOperationStep.connect;
      // Cleared so that no nodes from an earlier run are kept.
      m_unreadableMarkedTreeNodes.Clear();

      switchToMemopenCommunication();

      SortedList<string, string> commParamList = new SortedList<string, string>();
      commParamList.Add( "CRC_LARGE_HEADER", "l14=0:13" );
      m_applicationRemoteControl.setCommunicationParams( commParamList );

      // The file name comes from the LoggingDatabase parameter and is resolved against the module
      // directory.
      m_loggingDatabase.loadXML( System.IO.Path.Combine( m_strModuleDirectory, m_applicationRemoteControl.getCommunicationParamameter( "LoggingDatabase" ) ) );

      // Completion is reported to actionCompletedCallback and reaches processStateMachine on the
      // UI thread while the step is still connect.
      m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback, false, null );
    }


    protected override void processStateMachine( bool a_bActionSuccessfull )
    {
      // A failed disconnect still ends in the cleanup of the disconnect step.
      if( !a_bActionSuccessfull && m_readLoggingOperationStep != TReadLoggingOperationStep.disconnect )
      {
        finalDisconnect();
        return;
      }

      switch( m_readLoggingOperationStep )
      {
        case TReadLoggingOperationStep.connect:
          {
            // Marked as connected first, so every failure below also sends a disconnect request.
            m_bConnected = true;

            // The checks run in order: large pen, then device type, then header. The first failure
            // disconnects without running the rest.
            if( !checkForLoggingPen() )
            {
              finalDisconnect();
              return;
            }

            if( !checkTypeOfMempenForLogging() )
            {
              finalDisconnect();
              return;
            }

            TLoggingHeader lh;
            if( !readLoggingHeader( out lh ) )
            {
              finalDisconnect();
              return;
            }

            // Error message boxes are suppressed while the dialog uses the adapter and re-enabled
            // afterwards; the dialog's result does not change what follows.
            m_bShowErrors = false;
            CLoggingDlg dlg = new CLoggingDlg( m_rm, lh, m_loggingDatabase, m_easyCommAdapter, m_applicationRemoteControl, m_messageBoxProvider, m_database );
            dlg.Owner = Application.Current.MainWindow;
            bool res = dlg.ShowDialog() == true;
            m_bShowErrors = true;

            finalDisconnect();

            break;
          }
        case TReadLoggingOperationStep.disconnect:
          {
            // Reached once the disconnect request completes, whether it succeeded or not.
            m_bConnected = false;
            cleanup();
            break;
          }
        default:
          throw new Exception( "Unknown TReadLoggingOperationStep!" );
      }
    }

    private bool readLoggingHeader( out TLoggingHeader a_loggingHeader )
    {
      // Each field is read synchronously. A null read returns false and leaves the header partly
      // filled, and the Parse calls throw on non-numeric text.
      a_loggingHeader = new TLoggingHeader();
      string strSerialNumber = m_easyCommAdapter.readSyncWithMessageQueue( "l2;3" );
      if( strSerialNumber == null )
      {
        return false;
      }
      a_loggingHeader.nSerialNumber = Int32.Parse( strSerialNumber );

      string strVersion = m_easyCommAdapter.readSyncWithMessageQueue( "l6;10" );
      if( strVersion == null )
      {
        return false;
      }
      a_loggingHeader.nVersion = UInt16.Parse( strVersion );

      string strBeginTime = m_easyCommAdapter.readSyncWithMessageQueue( "l8;11" );
      if( strBeginTime == null )
      {
        return false;
      }
      a_loggingHeader.nBeginTime = UInt32.Parse( strBeginTime );

      return true;
    }

    private bool checkTypeOfMempenForLogging()
    {
      string strExpectedDevice = m_applicationRemoteControl.getCommunicationParamameter( "DeviceType" );
      string strExpectedDeviceTranslated = translateDeviceType( strExpectedDevice );

      // Unlike checkTypeOfMempen, this compares only the device field, without the additional
      // device data and without the special empty-pen and command-pen messages.
      string strDevice = m_easyCommAdapter.readSyncWithMessageQueue( "l0;10" );
      if( strDevice == null )
      {
        return false;
      }

      if( strDevice != strExpectedDevice )
      {
        string strReadedDeviceTranslated = translateDeviceType( strDevice );
        if( String.IsNullOrEmpty( strReadedDeviceTranslated ) )
        {
          m_messageBoxProvider.Show( m_rm.getString( "strWrongDevice" ), m_rm.getString( "strUnknownDeviceDesc" ).Replace( "$EXPECTED_DEVICE$", strExpectedDeviceTranslated ), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1 );
        }
        else
        {
          m_messageBoxProvider.Show( m_rm.getString( "strWrongDevice" ), m_rm.getString( "strWrongDeviceDesc" ).Replace( "$EXPECTED_DEVICE$", strExpectedDeviceTranslated ).Replace( "$READED_DEVICE$", strReadedDeviceTranslated ), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1 );
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Uses the same isLargeMempen query as the parameter check, but with logging-pen messages.
    /// </summary>
    private bool checkForLoggingPen()
    {
      string strIsLargeMempen = m_easyCommAdapter.readSyncWithMessageQueue( "isLargeMempen" );
      if( strIsLargeMempen == null )
      {
        return false;
      }
      bool bIsLargeMempen = Boolean.Parse( strIsLargeMempen );
      if( !bIsLargeMempen )
      {
        m_messageBoxProvider.Show( m_rm.getString( "strNotLoggingPenError" ), m_rm.getString( "strNotLoggingPenErrorDesc" ), m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Warning, ProviderMessageBoxDefaultButton.Button1 );
      }
      return bIsLargeMempen;
    }

    /// <summary>
    /// Disconnected das MemoPen
    /// </summary>
    private void finalDisconnect()
    {
      // Set before the request, so the disconnect callback lands in the disconnect step.
      m_readLoggingOperationStep = TReadLoggingOperationStep.disconnect;
      if( m_bConnected )
      {
        m_applicationRemoteControl.beginDisconnectFromDevice( m_connectionGUID, actionCompletedCallback, null );
      }
      else
      {
        // Without a connection there is nothing to disconnect, so communication is restored
        // directly.
        cleanup();
      }
    }


    private void cleanup()
    {
      restoreOriginalCommunication();
    }

  }
}
