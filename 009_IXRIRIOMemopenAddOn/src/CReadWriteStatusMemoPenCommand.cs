using System;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.MemopenAddOn
{
  /// <summary>
  /// Changes the status byte and the logging data of a pen: connect, check the pen, read its header,
  /// let the user choose the new status, write the header, then disconnect and restore the
  /// communication.
  /// </summary>
  internal class CReadWriteStatusMemoPenCommand : CMemoPenBaseCommand
  {
    enum TStatusOperationStep
    {
      connect,
      disconnect,
    }

    TStatusOperationStep m_statusOperationStep;

    public CReadWriteStatusMemoPenCommand( IBaseDatabase a_database, CWPFLanguageResourceManager a_rm ) : base( a_database, a_rm )
    {
    }

    internal void readWriteStatus()
    {
      m_statusOperationStep = TStatusOperationStep.connect;
      switchToMemopenCommunication();
      m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback, false, null );
    }

    protected override void processStateMachine( bool a_bActionSuccessfull )
    {
      if( !a_bActionSuccessfull && m_statusOperationStep != TStatusOperationStep.disconnect )
      {
        finalDisconnect();
        return;
      }

      switch( m_statusOperationStep )
      {
        case TStatusOperationStep.connect:
          {
            m_bConnected = true;
            if( checkTypeOfMempen() && readStatus() && showWriteHeaderDlg( m_rm.getString( "strChangeStatusTitle" ), isLoggingSupported ) )
            {
              writeHeader( THeaderType.Device );
            }
            finalDisconnect();
            break;
          }
        case TStatusOperationStep.disconnect:
          {
            m_bConnected = false;
            restoreOriginalCommunication();
            break;
          }
        default:
          throw new Exception( "Unknown TStatusOperationStep!" );
      }
    }

    /// <summary>
    /// Reads the additional device byte, the status byte and the logging data of the pen's header.
    /// </summary>
    private bool readStatus()
    {
      string strAdditionalDeviceData = m_easyCommAdapter.readSyncWithMessageQueue( "s4;1" );
      string strStatus = strAdditionalDeviceData == null ? null : m_easyCommAdapter.readSyncWithMessageQueue( "s5;1" );
      string strLoggingData = strStatus == null ? null : m_easyCommAdapter.readSyncWithMessageQueue( "s8;11" );
      if( strLoggingData == null )
      {
        return false;
      }
      m_nAdditionalDeviceData = Byte.Parse( strAdditionalDeviceData );
      m_nStatusActionByte = Byte.Parse( strStatus );
      m_nLoggingData = UInt32.Parse( strLoggingData );
      return true;
    }

    private void finalDisconnect()
    {
      m_statusOperationStep = TStatusOperationStep.disconnect;
      if( m_bConnected )
      {
        m_applicationRemoteControl.beginDisconnectFromDevice( m_connectionGUID, actionCompletedCallback, null );
      }
      else
      {
        restoreOriginalCommunication();
      }
    }
  }
}
