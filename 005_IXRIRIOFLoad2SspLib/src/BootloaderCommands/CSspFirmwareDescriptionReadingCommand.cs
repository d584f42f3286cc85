/*
 * Reads one firmware description from the bootloader in two steps. It first writes the wanted
 * firmware index, then reads eight description parameters in one request. The raw text values go
 * to CSspFirmwareDescription.parse. If either step reports an error, readFirmwareDescription
 * becomes the Empty description and the failing parameter is passed to handleParameterError. Each
 * run creates fresh parameter objects, so nothing carries over between runs.
 */
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.LittleTools;
using IXRIRIO.FLoad2SspLib.Properties;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
	public class CSspFirmwareDescriptionReadingCommand : CSspBaseBootloaderCommand
	{
		/// <summary>
		/// Sent as its ToString text through the index parameter; an instance keeps the same index
		/// for its whole life.
		/// </summary>
		private int m_nFirmwareIndex;

		public CSspFirmwareDescription readFirmwareDescription
		{
			get;
			private set;
		}

		public CSspFirmwareDescriptionReadingCommand(
			IBootloaderCommandActions a_bootloaderCommandActions,
			int a_nFirmwareIndex )
			: base( a_bootloaderCommandActions )
		{
			m_nFirmwareIndex = a_nFirmwareIndex;
		}

		/// <summary>
		/// descriptive text for the action to be performed by the command,
		/// shown immediately before the command execution starts
		/// </summary>
		public override string actionInfoText
		{
			get
			{
				return CSspLibLanguageManager.getString( "strFirmwareDescriptionReadingAction" );
			}
		}

		/// <summary>
		/// descriptive text for the result of the command execution,
		/// shown immediately after the command is successfully executed
		/// </summary>
		public override string executedInfoText
		{
			get
			{
				return CSspLibLanguageManager.getString( "strFirmwareDescriptionReadingExecuted" );
			}
		}

		/// <summary>
		/// descriptive text for the action being performed by the command,
		/// shown during the command execution
		/// </summary>
		public override string executingInfoText
		{
			get
			{
				return CSspLibLanguageManager.getString( "strFirmwareDescriptionReadingExecuting" );
			}
		}

		public override string id
		{
			get
			{
				return "CSspFirmwareDescriptionReadingCommand";
			}
		}

		protected override void execute()
		{
			CTracer.traceMethodBegin( "CSspFirmwareDescriptionReadingCommand.execute" );

			try
			{
				CReadWriteParameter firmwareCountParameter =
					new CReadWriteParameter()
					{
						id = "$$BOOTLOADER_217_FIRMWARE_COUNT"
					};

				CReadWriteParameter firmwareVersionParameter =
					new CReadWriteParameter()
					{
						id = "$$BOOTLOADER_217_FIRMWARE_VERSION"
					};

				CReadWriteParameter firmwareStartAddrParameter =
					new CReadWriteParameter()
					{
						id = "$$BOOTLOADER_217_FIRMWARE_STARTADDR"
					};

				CReadWriteParameter firmwareLengthParameter =
					new CReadWriteParameter()
					{
						id = "$$BOOTLOADER_217_FIRMWARE_LENGTH"
					};

				CReadWriteParameter firmwareCRCParameter =
					new CReadWriteParameter()
					{
						id = "$$BOOTLOADER_217_FIRMWARE_CRC"
					};

				CReadWriteParameter firmwareStateParameter =
					new CReadWriteParameter()
					{
						id = "$$BOOTLOADER_217_FIRMWARE_STATE"
					};

				CReadWriteParameter firmwareMinutesParameter =
					new CReadWriteParameter()
					{
						id = "$$BOOTLOADER_217_FIRMWARE_MINUTES_SINCE_1_1_2000"
					};

				CReadWriteParameter firmwareUpdateCounterParameter =
					new CReadWriteParameter()
					{
						id = "$$BOOTLOADER_217_FIRMWARE_UPDATE_COUNTER"
					};

				CReadWriteParameter firmwareIndexParameter =
					new CReadWriteParameter()
					{
						id = "$$BOOTLOADER_217_FIRMWARE_INDEX",
						data = m_nFirmwareIndex.ToString()
					};

				// The read below is issued only when this write reports no error, so a failed
				// index selection never leads to a parameter read.
				bootloaderCommandActions.writeParameters(
					new List<CReadWriteParameter>()
					{
						firmwareIndexParameter
					} );

				if( firmwareIndexParameter.errorEnum == RWParameterErrorEnum.NONE )
				{
					// Reuses the variable to point at the count parameter. The check below and
					// handleParameterError therefore see the write result when the write failed,
					// and the count read otherwise. Errors on the other seven read parameters are
					// not examined here.
					firmwareIndexParameter = firmwareCountParameter;

					bootloaderCommandActions.readParameters(
						new List<CReadWriteParameter>()
						{
							firmwareCountParameter,
							firmwareVersionParameter,
							firmwareStartAddrParameter,
							firmwareLengthParameter,
							firmwareCRCParameter,
							firmwareStateParameter,
							firmwareMinutesParameter,
							firmwareUpdateCounterParameter
						} );
				}

				if( firmwareIndexParameter.errorEnum == RWParameterErrorEnum.NONE )
				{
					// The values are handed over as unchecked text; how they are converted is left
					// to parse.
					readFirmwareDescription =
						CSspFirmwareDescription.parse(
							firmwareCountParameter.data,
							firmwareVersionParameter.data,
							firmwareStartAddrParameter.data,
							firmwareLengthParameter.data,
							firmwareCRCParameter.data,
							firmwareStateParameter.data,
							firmwareMinutesParameter.data,
							firmwareUpdateCounterParameter.data );
				}
				else
				{
					// Empty keeps the property non-null after a failure, so the
					// entire-descriptions reader relies on isFailed to tell such a result from a
					// real one.
					readFirmwareDescription = CSspFirmwareDescription.Empty;
					handleParameterError( firmwareIndexParameter );
				}
			}
			finally
			{
				CTracer.traceMethodEnd( "CSspFirmwareDescriptionReadingCommand.execute" );
			}
		}
	}
}
