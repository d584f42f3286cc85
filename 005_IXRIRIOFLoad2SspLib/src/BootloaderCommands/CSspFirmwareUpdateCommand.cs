/*
 * Writes a set of firmware files to the connected bootloaders as a chain of sub-commands. On the
 * first initialize(), the files are matched to the bootloaders, each bootloader's first firmware
 * index is looked up, and four sub-commands are queued per file. execute() runs them in order and
 * stops at the first failure or cancellation. After that, whatever the outcome, it rereads the
 * firmware descriptions into the first bootloader info. A cancel is forwarded to the sub-command
 * that is running.
 */
using System;
using System.Collections.Generic;
using System.IO;

using IXRIRIO.Common;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;


namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
  public class CSspFirmwareUpdateCommand : CSspBaseBootloaderCommand
  {
    private CBaseHexFile[]               m_firmwareFiles;
    /// <summary>
    /// Kept beside the base class's private list so that execute() can run the sub-commands in the
    /// order they were added; addSubCommand fills both lists.
    /// </summary>
    private List<CSspBaseBootloaderCommand>  m_subCommandsList  = new List<CSspBaseBootloaderCommand>();

    public CSspFirmwareUpdateCommand( IBootloaderCommandActions a_bootloaderCommandActions, CBaseHexFile[] a_firmwareFiles ) : base( a_bootloaderCommandActions )
    {
      m_firmwareFiles       = a_firmwareFiles;
    }

    /// <summary>
    /// With this constructor the file field stays null, so the files can come only from an override
    /// of firmwareFiles.
    /// </summary>
    protected CSspFirmwareUpdateCommand( IBootloaderCommandActions a_bootloaderCommandActions ) : base( a_bootloaderCommandActions )
    {}

    public override string actionInfoText { get { return CSspLibLanguageManager.getString( "strFirmwareUpdateAction" ); } }
    public override string executedInfoText { get { return CSspLibLanguageManager.getString( "strFirmwareUpdateExecuted" ); } }
    public override string executingInfoText { get { return CSspLibLanguageManager.getString( "strFirmwareUpdateExecuting" ); } }
    /// <summary>
    /// No steps of its own, so progress is just the sum of the sub-commands' steps.
    /// </summary>
    public override int progressStepsCount { get { return 0; } }
    public override string id { get { return "CSspFirmwareUpdateCommand"; } }

    public override bool isCancelled
    {
      get { return base.isCancelled; }
      set
      {
        // currentSubCommand, when it is neither null nor this command itself, is then set to
        // cancelled as well.
        base.isCancelled                     = value;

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
        // currentSubCommand is set before the synchronous run, so a cancel arriving in the
        // meantime reaches the sub-command that is running.
        subCommand.process();
        
        if( subCommand.isFailed )
        {
          // The sub-command's error text becomes this command's, and the remaining sub-commands
          // are skipped.
          setError( subCommand.errorText );
          break;
        }

        if( subCommand.isCancelled )
        {
          // Goes through the base setter, so only this command's flag and progress change.
          base.isCancelled                        = true;
          break;
        }
      }
      
      currentSubCommand                             = null;

      //Bootloaderdaten aktualisieren
      Dictionary<string, object> dictionary = bootloaderCommandActions.getBootloaderData( new string[] { "SSPBootloaderInfo" } );

      // The descriptions are reread after success, failure and cancel alike. A missing
      // "SSPBootloaderInfo" entry makes the indexer throw, which process() records as a failure.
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
    /// Both steps are needed: without the first the sub-command would not run, and without the
    /// second it would not count toward progress.
    /// </summary>
    protected void addSubCommand( CSspBaseBootloaderCommand a_subCommand )
    {
      m_subCommandsList.Add( a_subCommand );
      registerProgressAffectingSubCommand( a_subCommand );
    }

    /// <summary>
    /// The firmware files to write.
    /// </summary>
    protected virtual CBaseHexFile[] firmwareFiles { get { return m_firmwareFiles; } }

    /// <summary>
    /// Gets the index of the firmware description that the file is written to; by default the
    /// files of a bootloader take the descriptions from its first index on, in address order.
    /// </summary>
    protected virtual int getFirmwareIndex( CBaseHexFile a_firmwareFile, int a_nDefaultFirmwareIndex )
    {
      return a_nDefaultFirmwareIndex;
    }

    /// <summary>
    /// Composes the sub-commands on the first run: the files are assigned to the connected
    /// bootloaders, and for each file the description is written as flashing, the data are
    /// written, the description is written with its CRC as valid, and the checksum is checked.
    /// </summary>
    protected override void initialize()
    {
      // The sub-commands are built only once, so a later process() reruns the same ones with the
      // first run's assignment and indexes.
      if( m_subCommandsList.Count > 0 )
      {
        return;
      }

      Dictionary<string, object> bootloaderData = bootloaderCommandActions.getBootloaderData( CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG );
      if( bootloaderData == null || !bootloaderData.ContainsKey( CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG ) )
      {
        setError( CSspLibLanguageManager.getString( "strBootloaderNotConnected" ) );
        return;
      }
      CSspBootloaderInfo[] bootloaderInfos = (CSspBootloaderInfo[])bootloaderData[ CSspBootloaderIdentificationCommand.SSP_BOOTLOADER_INFO_TAG ];

      CSspBootloaderInfoToFirmwareFileAssignment assignment = CSspBootloaderInfoToFirmwareFileAssignment.create( bootloaderInfos, firmwareFiles );
      // A file that fits no bootloader stops the update before anything is written. Only the first
      // such file is named, by file name without its folder.
      if( assignment.unassignedFirmwareFiles.Length > 0 )
      {
        setError( CSspLibLanguageManager.getString( "strFirmwareFileNotAssignable" ).Replace( "$FileName$", Path.GetFileName( assignment.unassignedFirmwareFiles[ 0 ].fileName ) ) );
        return;
      }

      int[] firstFirmwareIndexes = readFirstFirmwareIndexes( bootloaderInfos.Length );
      if( firstFirmwareIndexes == null )
      {
        return;
      }

      int nTotalCount   = assignment.assignedFirmwareFilesCount;
      int nCurrentIndex = 0;
      // Looping over bootloaderInfos fixes the bootloader order of the queued commands; assignment
      // entries are matched by reference.
      for( int nBootloader = 0; nBootloader < bootloaderInfos.Length; nBootloader++ )
      {
        foreach( KeyValuePair<CSspBootloaderInfo, CBaseHexFile[]> pair in assignment )
        {
          if( !ReferenceEquals( pair.Key, bootloaderInfos[ nBootloader ] ) )
          {
            continue;
          }

          for( int nFile = 0; nFile < pair.Value.Length; nFile++ )
          {
            nCurrentIndex++;
            // For example, a main bootloader with two files and a second bootloader with first
            // index 5 and one file give indexes 1, 2 and 5. These files sit at positions 1, 2 and
            // 3 of 3, and get area counts 2, 2 and 1.
            addFirmwareFileSubCommands( pair.Key, pair.Value[ nFile ], (byte)pair.Value.Length, getFirmwareIndex( pair.Value[ nFile ], firstFirmwareIndexes[ nBootloader ] + nFile ), nCurrentIndex, nTotalCount );
          }
        }
      }
    }

    private void addFirmwareFileSubCommands( CSspBootloaderInfo a_bootloaderInfo, CBaseHexFile a_firmwareFile, byte a_nAreasCount, int a_nFirmwareIndex, int a_nCurrentIndex, int a_nTotalCount )
    {
      uint nStartAddress = a_firmwareFile.range.startAddress;
      // The range end is inclusive, so 0x1000 to 0x1FFF gives a length of 0x1000 bytes.
      uint nLength       = a_firmwareFile.range.endAddress - nStartAddress + 1;
      ushort nVersion    = 0;
      if( a_firmwareFile.metaDataDic.ContainsKey( CVersionMetaDataItem.ITEM_KEY ) )
      {
        nVersion = ( (CVersionMetaDataItem)a_firmwareFile.metaDataDic[ CVersionMetaDataItem.ITEM_KEY ] ).value;
      }

      // One more than the update count of the description already at the same start address,
      // wrapping from 255 to 0. It is 1 when there is no such description or no repository.
      byte nUpdateCount = 1;
      if( a_bootloaderInfo.firmwareDescriptionsRepository != null )
      {
        CSspFirmwareDescription oldDescription = a_bootloaderInfo.firmwareDescriptionsRepository.findByStartAddress( nStartAddress );
        if( !oldDescription.isEmpty )
        {
          nUpdateCount = unchecked( (byte)( oldDescription.updateCount + 1 ) );
        }
      }

      // the image of the firmware area as the device holds it after writing (gaps are erased flash)
      byte[] areaData = new byte[ nLength ];
      for( int i = 0; i < areaData.Length; i++ )
      {
        areaData[ i ] = 0xFF;
      }
      foreach( CHexDataBlock hexDataBlock in a_firmwareFile.hexDataBlocks )
      {
        // Each block is copied to its offset from the area start. A block outside the range makes
        // Array.Copy throw, which process() records as a failure.
        Array.Copy( hexDataBlock.data, 0, areaData, hexDataBlock.startAddress - nStartAddress, hexDataBlock.data.Length );
      }
      uint nCrc = CSspCrc32.calculate( areaData );

      // the description constructor turns the CRC into the byte order of the device
      CSspFirmwareDescription flashingDescription = new CSspFirmwareDescription( a_nAreasCount, nVersion, nStartAddress, nLength, new byte[ 4 ], 2, DateTime.Now, nUpdateCount );
      // The two descriptions differ only in the CRC bytes and in the value 2 or 1 after them. The
      // CRC bytes are given most significant first, and are all zero in the flashing description.
      CSspFirmwareDescription validDescription    = new CSspFirmwareDescription( a_nAreasCount, nVersion, nStartAddress, nLength,
                                                                                 new byte[] { (byte)( nCrc >> 24 ), (byte)( nCrc >> 16 ), (byte)( nCrc >> 8 ), (byte)nCrc },
                                                                                 1, DateTime.Now, nUpdateCount );

      // Because execute() stops at the first failure, the valid description with its CRC is
      // written only when the data write has succeeded.
      addSubCommand( new CSspFirmwareDescriptionWritingCommand( bootloaderCommandActions, a_nFirmwareIndex, flashingDescription, a_nCurrentIndex, a_nTotalCount ) );
      addSubCommand( new CSspFirmwareDataWritingCommand( bootloaderCommandActions, a_bootloaderInfo, a_firmwareFile, a_nFirmwareIndex, a_nCurrentIndex, a_nTotalCount ) );
      addSubCommand( new CSspFirmwareDescriptionWritingCommand( bootloaderCommandActions, a_nFirmwareIndex, validDescription, a_nCurrentIndex, a_nTotalCount ) );
      addSubCommand( new CSspChecksumCheckingCommand( bootloaderCommandActions, a_nFirmwareIndex, a_nCurrentIndex, a_nTotalCount ) );
    }

    /// <summary>
    /// Gets the first firmware description index of each bootloader: 1 for the main bootloader,
    /// and the target IDs after it for the further ones (the order in which the identification
    /// stored them). Null after an error.
    /// </summary>
    private int[] readFirstFirmwareIndexes( int a_nBootloadersCount )
    {
      int[] firstFirmwareIndexes = new int[ a_nBootloadersCount ];
      firstFirmwareIndexes[ 0 ] = 1;
      if( a_nBootloadersCount == 1 )
      {
        return firstFirmwareIndexes;
      }

      CSspTargetIdListReadingCommand targetIdListReadingCommand = new CSspTargetIdListReadingCommand( bootloaderCommandActions );
      targetIdListReadingCommand.process();
      if( targetIdListReadingCommand.isFailed )
      {
        setError( targetIdListReadingCommand.errorText );
        return null;
      }

      int nBootloader = 1;
      foreach( byte nTargetId in targetIdListReadingCommand.targetIDs )
      {
        // Target ID 1 is skipped, and IDs beyond the bootloader count are ignored. For example,
        // three bootloaders and IDs 1, 4, 7 give 1, 4, 7; if there are too few IDs, the rest stay
        // 0.
        if( nTargetId != 1 && nBootloader < a_nBootloadersCount )
        {
          firstFirmwareIndexes[ nBootloader++ ] = nTargetId;
        }
      }
      return firstFirmwareIndexes;
    }
  }
}
