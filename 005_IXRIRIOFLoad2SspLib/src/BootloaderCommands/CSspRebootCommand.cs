/*
 * Reboots the device and waits for its bootloader to be found again, using an identification
 * command passed in from outside. The reboot write is retried while it times out. Then the
 * identification command scans for up to the given time while a one-second timer advances
 * progress, and a connecting bootloader ends the scan early.
 */
using System;
using System.Collections.Generic;
using System.Timers;

using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
  public class CSspRebootCommand : CSspBaseBootloaderCommand
  {
    private CSspBootloaderIdentificationCommand  m_bootloaderIdentificationCommand;
    private int                                  m_nScanTimeInSeconds;
    private Timer                                m_timer;


    public CSspRebootCommand( IBootloaderCommandActions a_bootloaderCommandActions, CSspBootloaderIdentificationCommand a_bootloaderIdentificationCommand, int a_nScanTimeInSeconds ) : base( a_bootloaderCommandActions )
    {
      m_bootloaderIdentificationCommand   = a_bootloaderIdentificationCommand;
      m_nScanTimeInSeconds                = a_nScanTimeInSeconds;
    }

    /// <summary>
    /// Ends the scan as soon as a bootloader connects, so the wait is not always the full scan
    /// time.
    /// </summary>
    private void m_bootloaderIdentificationCommand_BootloaderConnected( object a_sender, EventArgs e )
    {
      m_bootloaderIdentificationCommand.isCancelled   = true;
    }

    /// <summary>
    /// Raised on a thread-pool thread once per second; each tick is one step of the scan share.
    /// </summary>
    private void m_timer_Elapsed( object a_sender, ElapsedEventArgs a_elapsedEventArgs )
    {
      finishedProgressStepsCount++;
    }


    public bool isTimeout { get; private set; }
    public override string actionInfoText { get { return CSspLibLanguageManager.getString( "strRebootAction" ); } }
    public override string executedInfoText { get { return CSspLibLanguageManager.getString( "strRebootExecuted" ); } }
    public override string executingInfoText { get { return CSspLibLanguageManager.getString( "strRebootExecuting" ); } }
    /// <summary>
    /// For example, a 30 s scan gives 36 steps.
    /// </summary>
    public override int progressStepsCount { get { return 6 + m_nScanTimeInSeconds; } }
    public override string id { get { return "CSspRebootCommand"; } }

    public override bool isCancelled
    {
      get { return base.isCancelled; }
      set
      {
        base.isCancelled                       = value;
        // Both values are passed on, so a running scan follows this command's cancellation.
        m_bootloaderIdentificationCommand.isCancelled  = value;
      }
    }

    protected override void execute()
    {
      CTracer.traceMethodBegin( "CSspRebootCommand.execute" );

      try
      {
        // With bootloader data already present nothing is written, and process() reports 100.
        if( bootloaderCommandActions.isBootloaderDataAvailable )
        {
          return;
        }

        DateTime         startTime               = DateTime.Now;
        CReadWriteParameter  rebootParameter;
        TimeSpan         timeSpanDifference;
        // Any result other than Timeout ends the loop at once, and so does an elapsed Seconds
        // value above 5. Each attempt counts one step.
        do
        {
          if( isCancelled )
          {
            return;
          }

          finishedProgressStepsCount++;
          rebootParameter                              = new CReadWriteParameter(); 
          rebootParameter.id                           = "$$BOOTLOADER_220_REBOOT_DEVICE";
          bootloaderCommandActions.writeParameters( new List<CReadWriteParameter>() { rebootParameter } );
          timeSpanDifference                  = DateTime.Now - startTime;
        }
        while( timeSpanDifference.Seconds <= 5 && rebootParameter.errorEnum == RWParameterErrorEnum.Timeout );

        if( rebootParameter.errorEnum == RWParameterErrorEnum.NoError )
        {
          //Reboot durchführen

          int nOneProgressStepDesignatedToBeReboot  = 600 / progressStepsCount;
          
          // 600 / progressStepsCount is the percentage that six steps make, for example 600 / 36 =
          // 16. Steps are added until progress reaches it.
          while( progress < nOneProgressStepDesignatedToBeReboot )
          {
            if( isCancelled )
            {
              return;
            }
            
            finishedProgressStepsCount++;
          }

          // process() of the identification command blocks here, while the timer ticks advance
          // progress.
          m_timer = new Timer(1000);
          m_timer.Elapsed += m_timer_Elapsed;
          m_bootloaderIdentificationCommand.BootloaderConnected += m_bootloaderIdentificationCommand_BootloaderConnected;
          // The scan time is given in milliseconds. It is reset to 0, and the handler removed,
          // after the scan.
          m_bootloaderIdentificationCommand.scanTimeInMs = m_nScanTimeInSeconds * 1000;
          
          m_timer.Start();
          m_bootloaderIdentificationCommand.process();
          m_timer.Stop();

          m_bootloaderIdentificationCommand.BootloaderConnected -= m_bootloaderIdentificationCommand_BootloaderConnected;
          m_bootloaderIdentificationCommand.scanTimeInMs = 0;

          // Success is judged by the bootloader data after the scan, not by how the scan ended.
          if( !bootloaderCommandActions.isBootloaderDataAvailable )
          {
            setError( CSspLibLanguageManager.getString( "strBootloaderNotConnected" ) );
            return;
          }
        }
        else
        {
          // isTimeout is true only when the last attempt timed out.
          isTimeout = rebootParameter.errorEnum == RWParameterErrorEnum.Timeout;
          handleParameterError( rebootParameter );
        }
      }
      finally
      {
        CTracer.traceMethodEnd( "CSspRebootCommand.execute" );
      }
    }
  }
}
