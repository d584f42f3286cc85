/*
 * Base class of the SSP bootloader commands run by the processing queue. process() resets the run
 * state and initializes the command and its registered sub-commands, depth first. It then raises
 * Executing, calls the derived execute(), marks the command executed, reports 100 and raises
 * Executed. Progress is computed from step counts: a parent adds its own progressStepsCount to
 * those of its sub-commands and turns finished steps into a percentage. Errors are recorded
 * through setError, and exceptions from initialize or execute end up there as well.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.LittleTools;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;

using IXRIRIO.Common.Diagnostics;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
  public abstract class CSspBaseBootloaderCommand : IAsyncProcessingQueueCommand
  {
    /// <summary>
    /// These are flags so that states can combine: a failed run ends as Failed|Executed, a
    /// cancelled one as Cancelled|Executed.
    /// </summary>
    [Flags]
    private enum ECommandStates
    {
      NotExecuted = 0,
      Executing = 1 << 0,
      Executed = 1 << 1,
      Cancelled = 1 << 2,
      Failed = 1 << 3
    }

    /// <summary>
    /// These hold the last values sent through ProgressChanged. The -1 never matches a valid
    /// progress, so the first report of a run is always raised.
    /// </summary>
    private int m_nLastProgress = -1;
    private string m_strLastActionText = string.Empty;
    private bool m_bLastIsError = false;
    private int m_nFinishedProgressStepsCount;
    /// <summary>
    /// Sum of progressStepsCount over the sub-commands that have already reported progress above
    /// 99.
    /// </summary>
    private int m_nFinishedProgressStepsIncludingSubCommandsCount;
    private int m_nProgress = 0;
    /// <summary>
    /// Total steps of this command plus all of its registered sub-commands, counted recursively.
    /// While it is zero, finished steps produce no percentage.
    /// </summary>
    private int m_nProgressStepsIncludingSubCommandsCount;
    private ECommandStates m_state;
    private List<CSspBaseBootloaderCommand> m_subCommandsList = new List<CSspBaseBootloaderCommand>();

    public abstract string actionInfoText { get; }
    public abstract string executedInfoText { get; }
    public abstract string executingInfoText { get; }
    public abstract string id { get; }

    protected abstract void execute();
    
    public event EventHandler Executed;
    public event EventHandler Executing;
    public event EventHandler<CProgressChangedEventArgs> ProgressChanged;


    /// <summary>
    /// currentSubCommand starts out pointing at the command itself, and a forwarding cancel skips
    /// it while it does.
    /// </summary>
    public CSspBaseBootloaderCommand( IBootloaderCommandActions a_bootloaderCommandActions )
    {
      bootloaderCommandActions      = a_bootloaderCommandActions;
      isAsync                       = true;
      currentSubCommand             = this;
    }


    protected IBootloaderCommandActions bootloaderCommandActions { get; private set; }
    public string cancelledInfoText { get { return actionInfoText + CSspLibLanguageManager.getString( "strCancelledSuffix" ); } }
    public CSspBaseBootloaderCommand currentSubCommand { get; protected set; }
    public string errorText { get; private set; }
    public string failedInfoText { get { return actionInfoText + CSspLibLanguageManager.getString( "strFailedSuffix" ); } }
    
    public int finishedProgressStepsCount 
    {
      get { return m_nFinishedProgressStepsCount; }
      set
      {
        m_nFinishedProgressStepsCount = value;

        if( m_nProgressStepsIncludingSubCommandsCount == 0 )
        {
          return;
        }

        // The percentage is capped at 99, so 100 comes only from the end of process(), from
        // setError or from a cancel. For example, 3 of 8 steps gives 37.
        int nProgress = (int)( 100.0 * m_nFinishedProgressStepsCount / m_nProgressStepsIncludingSubCommandsCount );
        onProgressChanged( nProgress > 99 ? 99 : nProgress );
      }
    }
    
    public bool isExecuted { get { return ( m_state & ECommandStates.Executed ) == ECommandStates.Executed; } }
    public bool isExecuting { get { return ( m_state & ECommandStates.Executing ) == ECommandStates.Executing; } }
    public bool isFailed { get { return ( m_state & ECommandStates.Failed ) == ECommandStates.Failed; } }
    public int progress { get { return m_nProgress; } }
    /// <summary>
    /// One step by default; commands that report finer progress override this.
    /// </summary>
    public virtual int progressStepsCount { get { return 1; } }
    public CSspBaseBootloaderCommand[] progressAffectingSubCommands { get { return m_subCommandsList.ToArray(); } }

#region IAsyncProcessingQueueCommand Members
  
    public int asyncDelay { get; set; }
    public bool isAsync { get; set; }
    
    public virtual bool isCancelled
    {
      get { return ( m_state & ECommandStates.Cancelled ) == ECommandStates.Cancelled; }
      set
      {
        // Setting false is ignored. Only the next process() clears a cancellation, because it
        // resets the state.
        if( value == false )
        {
          return;
        }

        // This replaces all other flags, so Executing and Failed are dropped. Progress then jumps
        // straight to 100 with the cancelled text.
        m_state      = ECommandStates.Cancelled;
        m_nProgress  = 100;
        onProgressChanged( m_nProgress, cancelledInfoText, false );
        
        CTracer.traceInfo( "CSspBaseBootloaderCommand.isCancelled", "Command \"" + id + "\" was cancelled" );
      }
    }
    
    public void process()
    {
      // Each run starts from fresh state, which also clears a cancel or failure left over from an
      // earlier run.
      m_bLastIsError              = false;
      m_nFinishedProgressStepsCount = 0;
      m_nLastProgress             = -1;
      m_state                     = ECommandStates.Executing;
      m_strLastActionText         = string.Empty;
      errorText                   = null;

      try
      {
        // A failure in initialization is recorded, but Executing is still raised; only execute()
        // is skipped.
        try
        {
          baseInitializeCommand( this );
        }
        catch( Exception exc )
        {
          setError( exc.Message );
        }

        if( Executing != null )
        {
          Executing( this, EventArgs.Empty );
        }

        // The steps are counted only now, because initialize() may have registered sub-commands.
        if( isCancelled == false && isFailed == false )
        {
          recalculateProgressStepsIncludingSubCommandsCount();
          onProgressChanged( 0 );

          execute();
        }
      }
      catch( Exception exc )
      {
        // An exception from execute() or from an Executing handler becomes an ordinary failure
        // carrying the exception message.
        CTracer.traceException( "CSspBaseBootloaderCommand.process", exc, id );
        setError( exc.Message );
      }
      
      // Executing is cleared and Executed is set whatever the outcome; Failed and Cancelled stay
      // set.
      m_state = m_state & ~ECommandStates.Executing;
      m_state = m_state | ECommandStates.Executed;
      
      // A failure or cancel has already reported 100 with its own text. Otherwise this reports
      // 100, which picks the executed text.
      if( m_nProgress != 100 )
      {
        onProgressChanged( 100 );
      }

      if( Executed != null )
      {
        Executed( this, EventArgs.Empty );
      }
    }
#endregion

    /// <summary>
    /// The command's own initialize() runs first. Its sub-commands, possibly just registered by
    /// that call, are visited only if it neither failed nor was cancelled.
    /// </summary>
    private void baseInitializeCommand( CSspBaseBootloaderCommand a_command )
    {
      a_command.initialize();

      if( a_command.isFailed || a_command.isCancelled )
      {
        return;
      }

      foreach( CSspBaseBootloaderCommand subCommand in a_command.progressAffectingSubCommands )
      {
        baseInitializeCommand( subCommand );
      }
    }

    /// <summary>
    /// Adds a command's own steps to those of its sub-commands, recursively, and keeps the total in
    /// this command's field. For example, 0 own steps plus sub-commands of 1, 16 and 1 steps gives
    /// 18.
    /// </summary>
    private int getProgressStepsIncludingSubCommandsCount( CSspBaseBootloaderCommand a_command )
    {
      m_nProgressStepsIncludingSubCommandsCount = a_command.progressStepsCount;

      foreach( CSspBaseBootloaderCommand subCommand in a_command.progressAffectingSubCommands )
      {
        m_nProgressStepsIncludingSubCommandsCount += getProgressStepsIncludingSubCommandsCount( subCommand );
      }

      return m_nProgressStepsIncludingSubCommandsCount;
    }

    protected virtual void initialize()
    {}

    /// <summary>
    /// NoError does nothing. Timeout gets the localized timeout text. Any other error gets the
    /// communication error text with its placeholder replaced by the parameter's errorText.
    /// </summary>
    protected void handleParameterError( CReadWriteParameter a_parameter )
    {
      switch( a_parameter.errorEnum )
      {
        case RWParameterErrorEnum.NoError:

          break;

        case RWParameterErrorEnum.Timeout:

          setError( CSspLibLanguageManager.getString( "strTimeoutText" ) );
          break;

        default:

          string strMessage  = CSspLibLanguageManager.getString( "strCommunicationErrorText" );
          strMessage         = strMessage.Replace( "$CommunicationErrorDetails$", a_parameter.errorText );
          
          setError( strMessage );
          break;
      }
    }
    
    /// <summary>
    /// Below 100 the executing text is shown, and at 100 the executed text.
    /// </summary>
    private void onProgressChanged( int a_nProgress )
    {
      m_nProgress = a_nProgress;
      onProgressChanged( m_nProgress, m_nProgress < 100 ? executingInfoText : executedInfoText, false );
    }

    private void onProgressChanged( int a_nProgress, string a_strActionText, bool a_bIsError )
    {
      // Values out of range are traced and dropped, not clamped.
      if( a_nProgress < 0 || a_nProgress > 100 )
      {
        CTracer.traceError( "CSspBaseBootloaderCommand.onProgressChanged", "The progress value (" + a_nProgress + ") is out of bounds" );
        return;
      }

      // An unchanged progress, text and error flag is not raised again, so step updates that round
      // to the same percentage stay silent.
      if( a_nProgress == m_nLastProgress && a_strActionText == m_strLastActionText && a_bIsError == m_bLastIsError )
      {
        return;
      }

      m_bLastIsError      = a_bIsError;
      m_nLastProgress     = a_nProgress;
      m_strLastActionText = a_strActionText;

      if( ProgressChanged != null )
      {
        ProgressChanged( this, new CProgressChangedEventArgs( a_nProgress, a_strActionText, a_bIsError ) );
      }
    }

    protected void recalculateProgressStepsIncludingSubCommandsCount()
    {
      getProgressStepsIncludingSubCommandsCount( this );
    }

    /// <summary>
    /// Null is ignored. There is no duplicate check, so registering a command twice counts its
    /// steps twice.
    /// </summary>
    public void registerProgressAffectingSubCommand( CSspBaseBootloaderCommand a_subCommand )
    {
      if( a_subCommand == null )
      {
        return;
      }

      m_subCommandsList.Add( a_subCommand );
      a_subCommand.ProgressChanged += subCommand_ProgressChanged;
    }
  
    protected void setError( string a_strErrorMessage )
    {
      // errorText falls back to the failed text when the message is empty. The progress event
      // always carries the failed text with isError set.
      errorText = string.IsNullOrEmpty( a_strErrorMessage ) ? failedInfoText : a_strErrorMessage;
      m_state   = m_state | ECommandStates.Failed;
      m_nProgress = 100;
      onProgressChanged( m_nProgress, failedInfoText, true );

      CTracer.traceError( "CSspBaseBootloaderCommand.setError", "Error Source: \"" + id + "\" - Error Message: \"" + a_strErrorMessage + "\"" );  
    }

    private void subCommand_ProgressChanged( object a_sender, CProgressChangedEventArgs a_progressChangedEventArgs )
    {
      // Once this command is cancelled, late reports from sub-commands no longer move its
      // progress.
      if( isCancelled )
      {
        return;
      }

      CSspBaseBootloaderCommand subCommand  = (CSspBaseBootloaderCommand)a_sender;
      // Combines completed sub-commands, the reporting sub-command's finished steps and this
      // command's own steps. For example, 4 completed, 3 current and 0 own out of 10 gives 70,
      // shown with the sub-command's text and error flag.
      m_nProgress                           = (int)( 100.0 * ( m_nFinishedProgressStepsIncludingSubCommandsCount + subCommand.finishedProgressStepsCount + finishedProgressStepsCount )
                                                             / m_nProgressStepsIncludingSubCommandsCount );
      onProgressChanged( m_nProgress > 99 ? 99 : m_nProgress, a_progressChangedEventArgs.actionText, a_progressChangedEventArgs.isError );

      // A sub-command reporting above 99 has finished, failed or been cancelled, so its full step
      // count now counts as done for the later ones.
      if( a_progressChangedEventArgs.progress > 99 )
      {
        m_nFinishedProgressStepsIncludingSubCommandsCount += subCommand.progressStepsCount;
      }
    }
  }
}
