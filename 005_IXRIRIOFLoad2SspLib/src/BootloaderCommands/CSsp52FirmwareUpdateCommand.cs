/*
 * Gives the firmware update command its files from a firmware file storage and decides which
 * firmware index each file goes to. When the storage supports multiple processors, the index comes
 * from the file's own description index metadata. Otherwise the default index passed in is
 * returned unchanged. The storage is read each time the files are requested.
 */
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.LittleTools;
using IXRIRIO.FLoad2SspLib.Properties;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
	/// <summary>
	/// Updates from a firmware storage; files of a multi processor storage name their firmware
	/// description index themselves (FW_DESC_INDEX).
	/// </summary>
	public class CSsp52FirmwareUpdateCommand : CSspFirmwareUpdateCommand
	{
		private CFirmwareFileStorage m_firmwareFileStorage;
		private List<CSspBaseBootloaderCommand> m_subCommandsList =
			new List<CSspBaseBootloaderCommand>();

		public CSsp52FirmwareUpdateCommand(
			IBootloaderCommandActions a_bootloaderCommandActions,
			CFirmwareFileStorage a_firmwareFileStorage )
			: base( a_bootloaderCommandActions )
		{
			m_firmwareFileStorage = a_firmwareFileStorage;
		}

		public override string id
		{
			get
			{
				return "CSsp52FirmwareUpdateCommand";
			}
		}

		protected override CBaseHexFile[] firmwareFiles
		{
			get
			{
				return m_firmwareFileStorage.firmwareFiles;
			}
		}

		protected override int getFirmwareIndex( CBaseHexFile a_firmwareFile, int a_nDefaultFirmwareIndex )
		{
			if( m_firmwareFileStorage.isMultiProcessorSupporting )
			{
				// Expects every file of such a storage to carry the description index item under
				// its key, stored as that metadata type; the default index is ignored here.
				return ( (CFirmwareDescriptionIndexMetaDataItem)a_firmwareFile.metaDataDic[ CFirmwareDescriptionIndexMetaDataItem.ITEM_KEY ] ).value;
			}
			return a_nDefaultFirmwareIndex;
		}
	}
}
