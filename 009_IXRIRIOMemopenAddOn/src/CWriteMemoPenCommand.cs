/*
 * Writes the host's parameters and then the header to a pen through an asynchronous sequence of
 * steps. write starts the connect. processStateMachine moves from connect to write to disconnect
 * according to m_writeOperationStep. A failure in any step before the disconnect, or a cancelled
 * header dialog, leads to finalDisconnect. finalDisconnect restores the original communication
 * either directly or after the disconnect completes.
 */
using System;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.MemopenAddOn
{
  /// <summary>
  /// Writes the host's parameters to a pen: connect, check the pen, ask for the header, write the
  /// device, write the header, then disconnect and restore the communication.
  /// </summary>
  internal class CWriteMemoPenCommand : CMemoPenBaseCommand
  {
    enum TWriteOperationStep
    {
      connect,
      write,
      disconnect,
    }

    TWriteOperationStep m_writeOperationStep;

    public CWriteMemoPenCommand( IBaseDatabase a_database, CWPFLanguageResourceManager a_rm ) : base( a_database, a_rm )
    {
    }

    internal void write()
    {
      m_writeOperationStep = TWriteOperationStep.connect;
      switchToMemopenCommunication();
      m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback, false, null );
    }

    protected override void processStateMachine( bool a_bActionSuccessfull )
    {
      // A failed disconnect still falls through to the disconnect case, so the communication is
      // always restored.
      if( !a_bActionSuccessfull && m_writeOperationStep != TWriteOperationStep.disconnect )
      {
        finalDisconnect();
        return;
      }

      switch( m_writeOperationStep )
      {
        case TWriteOperationStep.connect:
          {
            m_bConnected = true;
            // Because of short-circuit evaluation, the header dialog appears only if the pen check
            // passes. Cancelling the dialog ends the command without writing anything.
            if( !checkLargeMempenForParameters() || !showWriteHeaderDlg( m_rm.getString( "strWritePenTitle" ), isLoggingSupported ) )
            {
              finalDisconnect();
              return;
            }
            // If the parameter is empty, m_nAdditionalDeviceData keeps its current value.
            // Byte.Parse throws for text that is not a number between 0 and 255.
            string strAdditionalDeviceData = m_applicationRemoteControl.getCommunicationParamameter( "AdditionalDeviceData" );
            if( !String.IsNullOrEmpty( strAdditionalDeviceData ) )
            {
              m_nAdditionalDeviceData = Byte.Parse( strAdditionalDeviceData );
            }
            // The step is set before the write starts, so its completion is handled as the write
            // case.
            m_writeOperationStep = TWriteOperationStep.write;
            m_applicationRemoteControl.beginWriteCompleteDevice( actionCompletedCallback, null, false );
            break;
          }
        case TWriteOperationStep.write:
          {
            // This case is reached only after the device write reported success, so the header
            // always follows the written parameters.
            writeHeader( THeaderType.Device );
            finalDisconnect();
            break;
          }
        case TWriteOperationStep.disconnect:
          {
            m_bConnected = false;
            restoreOriginalCommunication();
            break;
          }
        default:
          throw new Exception( "Unknown TWriteOperationStep!" );
      }
    }

    private void finalDisconnect()
    {
      m_writeOperationStep = TWriteOperationStep.disconnect;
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
