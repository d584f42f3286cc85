using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
  /// <summary>
  /// Runs the added sub-commands in order, then refreshes the firmware descriptions in the shared
  /// bootloader data.
  /// </summary>
  public class CSspFirmwareUpdateCommand : CSspBaseBootloaderCommand
  {
    private CBaseHexFile[]               m_firmwareFiles;
    private List<CSspBaseBootloaderCommand>  m_subCommandsList  = new List<CSspBaseBootloaderCommand>();

    public CSspFirmwareUpdateCommand( IBootloaderCommandActions a_bootloaderCommandActions, CBaseHexFile[] a_firmwareFiles ) : base( a_bootloaderCommandActions )
    {
      m_firmwareFiles       = a_firmwareFiles;
    }

    protected CSspFirmwareUpdateCommand( IBootloaderCommandActions a_bootloaderCommandActions ) : base( a_bootloaderCommandActions )
    {}

    public override string actionInfoText { get { return CSspLibLanguageManager.getString( "strFirmwareUpdateAction" ); } }
    public override string executedInfoText { get { return CSspLibLanguageManager.getString( "strFirmwareUpdateExecuted" ); } }
    public override string executingInfoText { get { return CSspLibLanguageManager.getString( "strFirmwareUpdateExecuting" ); } }
    /// <summary>
    /// Contributes no steps of its own, so progress comes only from the sub-commands.
    /// </summary>
    public override int progressStepsCount { get { return 0; } }
    public override string id { get { return "CSspFirmwareUpdateCommand"; } }

    public override bool isCancelled
    {
      get { return base.isCancelled; }
      set
      {
        base.isCancelled                     = value;

        // Passes a cancel on to the sub-command that is running. This is skipped when no
        // sub-command is running.
        if( currentSubCommand != null && currentSubCommand != this )
        {
          currentSubCommand.isCancelled         = true;
        }
      }
    }

    protected override void execute()
    {
      foreach( CSspBaseBootloaderCommand subCommand in m_subCommandsList )
      {
        currentSubCommand                         = subCommand;
        subCommand.process();
        
        // Stops at the first failed sub-command and takes its error as this command's error.
        if( subCommand.isFailed )
        {
          setError( subCommand.errorText );
          break;
        }

        if( subCommand.isCancelled )
        {
          // Uses the base setter so the cancel is not passed on again to a sub-command that is
          // already cancelled.
          base.isCancelled                        = true;
          break;
        }
      }
      
      currentSubCommand                             = null;

      //Bootloaderdaten aktualisieren
      Dictionary<string, object> dictionary = bootloaderCommandActions.getBootloaderData( new string[] { "SSPBootloaderInfo" } );

      // The refresh also runs after a failure or cancel, so the stored descriptions follow the
      // device's current contents.
      if( dictionary != null)
      {
        CSspBootloaderInfo bootloaderInfo = ((CSspBootloaderInfo[])dictionary[ "SSPBootloaderInfo" ])[ 0 ];
        CSspEntireFirmwareDescriptionsReadingCommand entireFirmwareDescriptionsReadingCommand = new CSspEntireFirmwareDescriptionsReadingCommand( bootloaderCommandActions );
        entireFirmwareDescriptionsReadingCommand.process();
        bootloaderInfo.firmwareDescriptionsRepository = entireFirmwareDescriptionsReadingCommand.firmwareDescriptionsRepository;
        bootloaderCommandActions.onBootloaderDataChanged();
      }
    }

    /// <summary>
    /// The sub-command is both run in order and counted for progress.
    /// </summary>
    protected void addSubCommand( CSspBaseBootloaderCommand a_subCommand )
    {
      m_subCommandsList.Add( a_subCommand );
      registerProgressAffectingSubCommand( a_subCommand );
    }
  }
}
