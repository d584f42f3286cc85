/*
 * Reads the bootloader version parameter and stores it as a number in bootloaderVersion; a read
 * error becomes the command's error. The begin and end of execute() are traced even on an early
 * return or an exception.
 */
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
  public class CSspBootloaderVersionReadingCommand : CSspBaseBootloaderCommand
  {
    public CSspBootloaderVersionReadingCommand( IBootloaderCommandActions a_bootloaderCommandActions ) : base( a_bootloaderCommandActions )
    {}

    public ushort bootloaderVersion { get; private set; }
    public override string actionInfoText { get { return CSspLibLanguageManager.getString( "strBootloaderVersionReadingAction" ); } }
    public override string executedInfoText { get { return CSspLibLanguageManager.getString( "strBootloaderVersionReadingExecuted" ); } }
    public override string executingInfoText { get { return CSspLibLanguageManager.getString( "strBootloaderVersionReadingExecuting" ); } }
    public override string id { get { return "CSspBootloaderVersionReadingCommand"; } }

    protected override void execute()
    {
      CTracer.traceMethodBegin( "CSspBootloaderVersionReadingCommand.execute" );

      try
      {
        CReadWriteParameter rwVersion  = new CReadWriteParameter(); 
        rwVersion.id                   = "$$BOOTLOADER_213_BOOTLOADER_VERSION";
        // The read result comes back in the same parameter object.
        bootloaderCommandActions.readParameters( new List<CReadWriteParameter>() { rwVersion } );
        
        if( rwVersion.errorEnum == RWParameterErrorEnum.NoError )
        {
          // ushort.Parse throws on null, non-numeric or above-65535 data. process() then fails the
          // command with the exception message, and bootloaderVersion keeps its earlier value.
          bootloaderVersion = ushort.Parse( rwVersion.data );
          return;
        }

        handleParameterError( rwVersion );
      }
      finally
      {
        CTracer.traceMethodEnd( "CSspBootloaderVersionReadingCommand.execute" );
      }
    }
  }
}
