using System;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.MemopenAddOn
{
  /// <summary>
  /// Reads the parameters of a pen into the host: connect, check the pen, read the device, then
  /// disconnect and restore the communication.
  /// </summary>
  internal class CReadMemoPenCommand : CMemoPenBaseCommand
  {
    enum TReadOperationStep
    {
      connect,
      read,
      disconnect,
    }

    TReadOperationStep m_readOperationStep;

    public CReadMemoPenCommand( IBaseDatabase a_database, CWPFLanguageResourceManager a_rm ) : base( a_database, a_rm )
    {
    }

    internal void read()
    {
      m_readOperationStep = TReadOperationStep.connect;
      switchToMemopenCommunication();
      m_applicationRemoteControl.beginConnectToDevice( m_connectionGUID, actionCompletedCallback, false, null );
    }

    protected override void processStateMachine( bool a_bActionSuccessfull )
    {
      // A failed disconnect still ends in the cleanup of the disconnect step.
      if( !a_bActionSuccessfull && m_readOperationStep != TReadOperationStep.disconnect )
      {
        finalDisconnect();
        return;
      }

      switch( m_readOperationStep )
      {
        case TReadOperationStep.connect:
          {
            m_bConnected = true;
            if( !checkTypeOfMempen() || !checkLargeMempenForParameters() || !readToolID() )
            {
              finalDisconnect();
              return;
            }
            // Parameters that a pen of this tool does not hold are not read.
            adjustReadability();
            m_readOperationStep = TReadOperationStep.read;
            m_applicationRemoteControl.beginReadCompleteDevice( actionCompletedCallback, null );
            break;
          }
        case TReadOperationStep.read:
          {
            finalDisconnect();
            break;
          }
        case TReadOperationStep.disconnect:
          {
            m_bConnected = false;
            restoreReadability();
            restoreOriginalCommunication();
            break;
          }
        default:
          throw new Exception( "Unknown TReadOperationStep!" );
      }
    }

    private void finalDisconnect()
    {
      m_readOperationStep = TReadOperationStep.disconnect;
      if( m_bConnected )
      {
        m_applicationRemoteControl.beginDisconnectFromDevice( m_connectionGUID, actionCompletedCallback, null );
      }
      else
      {
        restoreReadability();
        restoreOriginalCommunication();
      }
    }
  }
}
