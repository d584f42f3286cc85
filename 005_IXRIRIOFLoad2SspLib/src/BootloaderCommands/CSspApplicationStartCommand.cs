/*
 * Asks the bootloader to start the application by writing a single parameter through the shared
 * command actions. A failed write becomes the command's error; otherwise the run simply ends as
 * executed.
 */
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
  public class CSspApplicationStartCommand : CSspBaseBootloaderCommand
  {
    public CSspApplicationStartCommand( IBootloaderCommandActions a_bootloaderCommandActions ) : base( a_bootloaderCommandActions )
    {}

    public override string actionInfoText { get { return CSspLibLanguageManager.getString( "strApplicationStartAction" ); } }
    public override string executedInfoText { get { return CSspLibLanguageManager.getString( "strApplicationStartExecuted" ); } }
    public override string executingInfoText { get { return CSspLibLanguageManager.getString( "strApplicationStartExecuting" ); } }
    public override string id { get { return "CSspApplicationStartCommand"; } }

    protected override void execute()
    {
      // No data is set, so writing this id is the whole request. The outcome is read back from the
      // errorEnum of the same parameter object.
      CReadWriteParameter rwStartApp = new CReadWriteParameter();
      rwStartApp.id                        = "$$BOOTLOADER_215_START_APP";
      bootloaderCommandActions.writeParameters( new List<CReadWriteParameter>() { rwStartApp } );

      if( rwStartApp.errorEnum != RWParameterErrorEnum.NoError )
      {
        handleParameterError( rwStartApp );
      }
    }
  }
}
