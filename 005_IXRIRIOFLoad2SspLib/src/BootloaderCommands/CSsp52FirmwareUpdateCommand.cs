using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.LittleTools;
using IXRIRIO.FLoad2SspLib.Properties;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
	/// <summary>
	/// Keeps the firmware storage and an empty sub-command list; no update steps are added here
	/// beyond what the base command does.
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
	}
}
