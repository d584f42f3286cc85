/*
 * Turns a connected pen into a command pen through an asynchronous sequence of steps.
 * writeCommandPen switches to pen communication and starts the connect. processStateMachine then
 * handles each finished step according to m_commandOperationStep. After a successful connect it
 * asks the user and may write the header, and it always disconnects. A failed step or the end of
 * the work leads through finalDisconnect, which restores the original communication.
 */
using System;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.MemopenAddOn
{
  /// <summary>
  /// Makes a pen a command pen: connect, let the user choose the command, write the command-pen
  /// header, then disconnect and restore the communication.
  /// </summary>
  internal class CCommandMemoPenCommand : CMemoPenBaseCommand
  {
    enum TCommandOperationStep
    {
      connect,
      disconnect,
    }

    TCommandOperationStep m_commandOperationStep;

    public CCommandMemoPenCommand( IBaseDatabase a_database, CWPFLanguageResourceManager a_rm ) : base( a_database, a_rm )
    {
    }

    internal void writeCommandPen()
    {
      m_commandOperationStep = TCommandOperationStep.connect;
      switchToMemopenCommunication();
      m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback, false, null );
    }

    protected override void processStateMachine( bool a_bActionSuccessfull )
    {
      // A failed connect goes straight to finalDisconnect. A failed disconnect still reaches the
      // disconnect case below, so the original communication is restored whatever happens.
      if( !a_bActionSuccessfull && m_commandOperationStep != TCommandOperationStep.disconnect )
      {
        finalDisconnect();
        return;
      }

      switch( m_commandOperationStep )
      {
        case TCommandOperationStep.connect:
          {
            m_bConnected = true;
            // The header is written only when the user confirms the dialog. The pen is
            // disconnected in either case.
            if( showWriteHeaderDlg( m_rm.getString( "strCommandPenTitle" ), false ) )
            {
              writeHeader( THeaderType.CommandPen );
            }
            finalDisconnect();
            break;
          }
        case TCommandOperationStep.disconnect:
          {
            m_bConnected = false;
            restoreOriginalCommunication();
            break;
          }
        default:
          throw new Exception( "Unknown TCommandOperationStep!" );
      }
    }

    /// <summary>
    /// The step is set before the disconnect starts, so its completion is handled as the disconnect
    /// case. When no connection was made, there is nothing to disconnect and the communication is
    /// restored at once.
    /// </summary>
    private void finalDisconnect()
    {
      m_commandOperationStep = TCommandOperationStep.disconnect;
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
