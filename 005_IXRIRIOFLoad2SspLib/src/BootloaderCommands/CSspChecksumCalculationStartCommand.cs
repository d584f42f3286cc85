/*
 * Tells the bootloader to start calculating the checksum of the firmware whose index was given at
 * construction. Only the write itself is checked; this command neither waits for the calculation
 * nor reads its result.
 */
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
  public class CSspChecksumCalculationStartCommand : CSspBaseBootloaderCommand
  {
    private int m_nFirmwareIndex;

    public CSspChecksumCalculationStartCommand( IBootloaderCommandActions a_bootloaderCommandActions, int a_nFirmwareIndex ) : base( a_bootloaderCommandActions )
    {
      m_nFirmwareIndex  = a_nFirmwareIndex;
    }

    public override string actionInfoText { get { return CSspLibLanguageManager.getString( "strChecksumCalculationStartAction" ); } }
    public override string executedInfoText { get { return CSspLibLanguageManager.getString( "strChecksumCalculationStartExecuted" ); } }
    public override string executingInfoText { get { return CSspLibLanguageManager.getString( "strChecksumCalculationStartExecuting" ); } }
    public override string id { get { return "CSspChecksumCalculationStartCommand"; } }

    protected override void execute()
    {
      CReadWriteParameter rwStartChecksumCalculation  = new CReadWriteParameter(); 
      rwStartChecksumCalculation.id                   = "$$BOOTLOADER_219_START_FIRMWARE_CRC";
      // The index is sent as decimal text, so index 2 becomes "2".
      rwStartChecksumCalculation.data                 = m_nFirmwareIndex.ToString();
      bootloaderCommandActions.writeParameters( new List<CReadWriteParameter>() { rwStartChecksumCalculation } );

      // A refused or timed-out write fails the command through handleParameterError.
      if( rwStartChecksumCalculation.errorEnum != RWParameterErrorEnum.NoError )
      {
        handleParameterError( rwStartChecksumCalculation );
      }
    }
  }
}
