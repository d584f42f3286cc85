/*
 * Reads the checksum calculation status from the bootloader as a single byte into crcStatus. A
 * read error becomes the command's error and leaves crcStatus unchanged.
 */
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
  public class CSspChecksumCalculationStatusReadingCommand : CSspBaseBootloaderCommand
  {
    public CSspChecksumCalculationStatusReadingCommand( IBootloaderCommandActions a_bootloaderCommandActions ) : base( a_bootloaderCommandActions )
    {}

    /// <summary>
    /// Stays 0 on a new command until a read succeeds.
    /// </summary>
    public byte crcStatus { get; private set; }
    public override string actionInfoText { get { return CSspLibLanguageManager.getString( "strChecksumCalculationStatusReadingAction" ); } }
    public override string executedInfoText { get { return CSspLibLanguageManager.getString( "strChecksumCalculationStatusReadingExecuted" ); } }
    public override string executingInfoText { get { return CSspLibLanguageManager.getString( "strChecksumCalculationStatusReadingExecuting" ); } }
    public override string id { get { return "CSspChecksumCalculationStatusReadingCommand"; } }

    protected override void execute()
    {
      CReadWriteParameter rwCrcStatus = new CReadWriteParameter(); 
      rwCrcStatus.id                        = "$$BOOTLOADER_219_CRC_STATUS";
      bootloaderCommandActions.readParameters( new List<CReadWriteParameter>() { rwCrcStatus } );

      if( rwCrcStatus.errorEnum == RWParameterErrorEnum.NoError )
      {
        // byte.Parse accepts only decimal text from 0 to 255. Anything else throws, and process()
        // turns that into a failure of the command.
        crcStatus = byte.Parse( rwCrcStatus.data );
        return;
      }

      handleParameterError( rwCrcStatus );
    }
  }
}
