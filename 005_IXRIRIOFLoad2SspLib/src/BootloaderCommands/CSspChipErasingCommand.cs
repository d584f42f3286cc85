/*
 * Erases the whole chip by writing the clear-all parameter. It then rereads all firmware
 * descriptions from the device, stores them in the first bootloader info of the shared bootloader
 * data and announces the change. A failed write instead becomes the command's error.
 */
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
  public class CSspChipErasingCommand : CSspBaseBootloaderCommand
  {
    public CSspChipErasingCommand( IBootloaderCommandActions a_bootloaderCommandActions ) : base( a_bootloaderCommandActions )
    {}

    public override string actionInfoText { get { return CSspLibLanguageManager.getString( "strChipErasingAction" ); } }
    public override string executedInfoText { get { return CSspLibLanguageManager.getString( "strChipErasingExecuted" ); } }
    public override string executingInfoText { get { return CSspLibLanguageManager.getString( "strChipErasingExecuting" ); } }
    public override string id { get { return "CSspChipErasingCommand"; } }

    protected override void execute()
    {
      CTracer.traceMethodBegin( "CSspChipErasingCommand.execute" );

      try
      {
        CReadWriteParameter rwClearAll = new CReadWriteParameter();
        rwClearAll.id                        = "$$BOOTLOADER_216_CLEAR_ALL";
        bootloaderCommandActions.writeParameters( new List<CReadWriteParameter>() { rwClearAll } );

        if( rwClearAll.errorEnum == RWParameterErrorEnum.NoError )
        {
          // Created with the same command actions, so it reads from the same device.
          CSspEntireFirmwareDescriptionsReadingCommand entireFirmwareDescriptionsReadingCommand = new CSspEntireFirmwareDescriptionsReadingCommand( bootloaderCommandActions );
          // The reading command is not registered as a sub-command, so its progress and errors are
          // not reported by this command; the read descriptions replace those of the main bootloader.
          entireFirmwareDescriptionsReadingCommand.process();
          // Only the first bootloader info gets the new repository, and only when the data contain
          // the info entry; otherwise the reread descriptions are dropped.
          Dictionary<string, object> bootloaderData = bootloaderCommandActions.getBootloaderData( CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG );
          if( bootloaderData != null && bootloaderData.ContainsKey( CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG ) )
          {
            ( (CSspBootloaderInfo[])bootloaderData[ CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG ] )[ 0 ].firmwareDescriptionsRepository = entireFirmwareDescriptionsReadingCommand.firmwareDescriptionsRepository;
            // Raised after the swap, so listeners can pick up the replaced descriptions.
            bootloaderCommandActions.onBootloaderDataChanged();
          }
          // Success returns here; the finally block still traces the end.
          return;
        }
        
        handleParameterError( rwClearAll );
      }
      finally
      {
        CTracer.traceMethodEnd( "CSspChipErasingCommand.execute" );
      }
    }
  }
}
