/*
 * Reads back from the device every firmware region listed in the connected bootloader's
 * descriptions. initialize() takes the description repository from the shared bootloader data.
 * execute() then walks each region chunk by chunk: it writes the address parameter, reads the data
 * parameter, and repeats until the region's length is covered. Each region becomes one
 * CHexDataBlock at its start address, and readHexDataBlocks is assigned only after all regions
 * were read.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
  public class CSspFirmwareDataReadingCommand : CSspBaseBootloaderCommand
  {
    /// <summary>
    /// int.MaxValue marks the step count as unknown, so progress stays near 0 until the first chunk
    /// arrives.
    /// </summary>
    private int m_nProgressStepsCount             = int.MaxValue;
    private CSspFirmwareDescriptionsRepository  m_firmwareDescriptionsRepository;

    public CSspFirmwareDataReadingCommand( IBootloaderCommandActions a_bootloaderCommandActions ) : base( a_bootloaderCommandActions )
    {}


    public CHexDataBlock[] readHexDataBlocks { get; private set; }
    public override string actionInfoText { get { return CSspLibLanguageManager.getString( "strFirmwareDataReadingAction" ); } }
    public override string executedInfoText { get { return CSspLibLanguageManager.getString( "strFirmwareDataReadingExecuted" ); } }
    public override string executingInfoText { get { return CSspLibLanguageManager.getString( "strFirmwareDataReadingExecuting" ); } }
    public override int progressStepsCount { get { return m_nProgressStepsCount; } }
    public override string id { get { return "CSspFirmwareDataReadingCommand"; } }

    protected override void execute()
    {
      // An empty repository is a failure, not an empty result.
      if( m_firmwareDescriptionsRepository.count == 0 )
      {
        setError( CSspLibLanguageManager.getString( "strNoFirmwareAvailable" ) );
        return;
      }

      int nMaximumNumberOfBytesToRead  = 0;

      // Total bytes of all regions; it is used only to estimate the step count.
      foreach( CSspFirmwareDescription firmwareDescription in m_firmwareDescriptionsRepository )
      {
        nMaximumNumberOfBytesToRead += (int)firmwareDescription.length;
      }

      List<CHexDataBlock> readHexDataBlockList  = new List<CHexDataBlock>( m_firmwareDescriptionsRepository.count );
      uint nFirmwareRegionNextStartAddress      = 0;
      int nRemainingFirmwareRegionSize        = 0;
      byte[] arrayReadFirmwareRegionBytes       = null;
      List<byte> readFirmwareRegionByteList     = null;

      foreach( CSspFirmwareDescription firmwareDescription in m_firmwareDescriptionsRepository )
      {
        nFirmwareRegionNextStartAddress   = firmwareDescription.startAddress;
        nRemainingFirmwareRegionSize    = (int)firmwareDescription.length;
        readFirmwareRegionByteList        = new List<byte>( nRemainingFirmwareRegionSize );

        while( nRemainingFirmwareRegionSize > 0 )
        {
          if( isCancelled )
          {
            return;
          }

          // The address is written first and the data read only if that write succeeded. Either
          // failure ends up in rwAddr and ends the read without assigning readHexDataBlocks.
          CReadWriteParameter rwAddr = new CReadWriteParameter();
          rwAddr.id                        = "$$BOOTLOADER_218_ADDR";
          rwAddr.data                      = nFirmwareRegionNextStartAddress.ToString();
          bootloaderCommandActions.writeParameters( new List<CReadWriteParameter>() { rwAddr } );

          if( rwAddr.errorEnum == RWParameterErrorEnum.NoError )
          {
            rwAddr    = new CReadWriteParameter();
            rwAddr.id = "$$BOOTLOADER_218_RW_FIRMWARE_DATA";
            bootloaderCommandActions.readParameters( new List<CReadWriteParameter>() { rwAddr } );
          }

          if( rwAddr.errorEnum != RWParameterErrorEnum.NoError )
          {
            handleParameterError( rwAddr );
            return ;
          }

          arrayReadFirmwareRegionBytes  = CHexEncoding.getBytes( rwAddr.data );

          // A chunk longer than what remains of the region is cut down. For example, 256 bytes
          // read with 100 remaining keeps the first 100.
          if( arrayReadFirmwareRegionBytes.Length > nRemainingFirmwareRegionSize )
          {
            byte[] newReadFirmwareRegionBytes = new byte[ nRemainingFirmwareRegionSize ];
            Array.Copy( arrayReadFirmwareRegionBytes, 0, newReadFirmwareRegionBytes, 0, nRemainingFirmwareRegionSize );

            arrayReadFirmwareRegionBytes      = newReadFirmwareRegionBytes;
          }
          
          readFirmwareRegionByteList.AddRange( arrayReadFirmwareRegionBytes );
          nFirmwareRegionNextStartAddress  += (uint)arrayReadFirmwareRegionBytes.Length;
          nRemainingFirmwareRegionSize   -= arrayReadFirmwareRegionBytes.Length;

          if( progressStepsCount == int.MaxValue )
          {
            // The step count is set once, from the first chunk: total length divided by chunk
            // length. For example, 4096 bytes in 256-byte chunks gives 16 steps. If later chunks
            // are shorter, the extra steps only hit the 99 cap.
            m_nProgressStepsCount = nMaximumNumberOfBytesToRead / arrayReadFirmwareRegionBytes.Length;
            recalculateProgressStepsIncludingSubCommandsCount();
          }
          
          finishedProgressStepsCount++;
        }
        
        readHexDataBlockList.Add( new CHexDataBlock( firmwareDescription.startAddress, readFirmwareRegionByteList.ToArray() ) );
      }

      readHexDataBlocks = readHexDataBlockList.ToArray();
    }

    /// <summary>
    /// A missing "SSPBootloaderInfo" entry makes the indexer throw, which process() records as a
    /// failure. Null data or a null repository fail with their own texts.
    /// </summary>
    protected override void initialize()
    {
      Dictionary<string, object> bootloaderData   = bootloaderCommandActions.getBootloaderData( new string[] { "SSPBootloaderInfo" } );

      if( bootloaderData == null )
      {
        setError( CSspLibLanguageManager.getString( "strBootloaderNotConnected" ) );
        return;
      }

      m_firmwareDescriptionsRepository  = ((CSspBootloaderInfo[])bootloaderData[ "SSPBootloaderInfo" ])[ 0 ].firmwareDescriptionsRepository;

      if( m_firmwareDescriptionsRepository == null )
      {
        setError( CSspLibLanguageManager.getString( "strNoFirmwareToRead" ) );
        return;
      }
    }
  }
}
