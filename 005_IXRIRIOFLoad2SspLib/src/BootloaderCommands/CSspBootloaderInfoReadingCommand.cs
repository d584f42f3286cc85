/*
 * Reads the bootloader's ten identity parameters in one request and turns them into a
 * CSspBootloaderInfo, or leaves the result null when the device type is missing or comes back with
 * an error. The parameter list is built once and reused. On later runs each slot gets a fresh
 * parameter carrying only its id, so data or error states from the previous read cannot leak into
 * the next. The index constants must match the list order, which sorts the parameters
 * alphabetically by name. The identification loop calls process repeatedly on one instance and
 * treats a null result as no bootloader present.
 */
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.LittleTools;
using IXRIRIO.FLoad2SspLib.Properties;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
	public class CSspBootloaderInfoReadingCommand : CSspBaseBootloaderCommand
	{
		public const string SSP_DEVICE_TYPE_TAG = "SSPDeviceType";
		public const string DEVICE_MODEL_TAG = "DeviceModel";
		public const string CPU_TYPE_TAG = "CPUType";
		public const string DEVICE_TYPE_TAG = "DeviceType";
		public const string START_ADDRESS_TAG = "StartAddress";
		public const string END_ADDRESS_TAG = "EndAddress";
		public const string PAGE_SIZE_TAG = "PageSize";
		public const string SSP_DATA_LENGTH_TAG = "SSPDataLength";
		public const string ENCRYPTION_TAG = "Encryption";
		public const string CRC_ALGORITHM_TAG = "CRCAlgorithm";

		/// <summary>
		/// Positions in m_readWriteParameters that both the first-call list and the cyclic
		/// replacements depend on. Adding a parameter means extending both places and keeping the
		/// numbering contiguous from 0.
		/// </summary>
		private const int CPU_TYPE_INDEX = 0;
		private const int CRC_ALGORITHM_INDEX = 1;
		private const int DEVICE_MODEL_INDEX = 2;
		private const int DEVICE_TYPE_INDEX = 3;
		private const int ENCRYPTION_INDEX = 4;
		private const int END_ADDRESS_INDEX = 5;
		private const int PAGE_SIZE_INDEX = 6;
		private const int SSP_DATA_LENGTH_INDEX = 7;
		private const int SSP_DEVICE_TYPE_INDEX = 8;
		private const int START_ADDRESS_INDEX = 9;

		/// <summary>
		/// Null until the first execution creates the list; afterwards its ten slots are
		/// overwritten in place on each run.
		/// </summary>
		private List<CReadWriteParameter> m_readWriteParameters = null;

		/// <summary>
		/// Null after any run whose device type read failed or came back empty; it is only set
		/// inside execute.
		/// </summary>
		public CSspBootloaderInfo bootloaderInfo
		{
			get;
			private set;
		}

		public CSspBootloaderInfoReadingCommand(
			IBootloaderCommandActions a_bootloaderCommandActions )
			: base( a_bootloaderCommandActions )
		{
		}

		/// <summary>
		/// descriptive text for the action to be performed by the command,
		/// shown immediately before the command execution starts
		/// </summary>
		public override string actionInfoText
		{
			get
			{
				return CSspLibLanguageManager.getString( "strBootloaderIdentificationAction" );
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
				return CSspLibLanguageManager.getString( "strBootloaderIdentificationExecuted" );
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
				return CSspLibLanguageManager.getString( "strBootloaderIdentificationExecuting" );
			}
		}

		public override string id
		{
			get
			{
				return "CSspBootloaderInfoReadingCommand";
			}
		}

		/// <summary>
		/// executes bootloader info reading command
		/// </summary>
		protected override void execute()
		{
			CTracer.traceMethodBegin( "CSspBootloaderInfoReadingCommand.execute" );
			try
			{
				// Cleared first, so a run that ends early through a failed read or a parse
				// exception leaves no result from an earlier run.
				bootloaderInfo = null;

				// first call
				if( m_readWriteParameters == null )
				{
					m_readWriteParameters = new List<CReadWriteParameter>()
					{
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_CPU_TYPE",
						},
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_CRC_ALGORITHM",
						},
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_DEVICE_MODEL",
						},
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_DEVICE_TYPE",
						},
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_ENCRYPTION",
						},
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_END_ADDR",
						},
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_PAGE_SIZE",
						},
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_SSP_DATA_LENGTH",
						},
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_SSP_DEVICE_TYPE",
						},
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_START_ADDR",
						},
					};
				}
				// cyclic call
				else
				{
					// Replacing each element rather than building a new list keeps the same list
					// instance and order for readParameters on every cycle.
					m_readWriteParameters[CPU_TYPE_INDEX] =
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_CPU_TYPE",
						};
					m_readWriteParameters[CRC_ALGORITHM_INDEX] =
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_CRC_ALGORITHM",
						};
					m_readWriteParameters[DEVICE_MODEL_INDEX] =
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_DEVICE_MODEL",
						};
					m_readWriteParameters[DEVICE_TYPE_INDEX] =
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_DEVICE_TYPE",
						};
					m_readWriteParameters[ENCRYPTION_INDEX] =
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_ENCRYPTION",
						};
					m_readWriteParameters[END_ADDRESS_INDEX] =
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_END_ADDR",
						};
					m_readWriteParameters[PAGE_SIZE_INDEX] =
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_PAGE_SIZE",
						};
					m_readWriteParameters[SSP_DATA_LENGTH_INDEX] =
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_SSP_DATA_LENGTH",
						};
					m_readWriteParameters[SSP_DEVICE_TYPE_INDEX] =
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_SSP_DEVICE_TYPE",
						};
					m_readWriteParameters[START_ADDRESS_INDEX] =
						new CReadWriteParameter()
						{
							id = "$$BOOTLOADER_216_START_ADDR",
						};
				}

				// Fills data and errorEnum of each parameter in the list; only the device type
				// entry is checked afterwards.
				bootloaderCommandActions.readParameters( m_readWriteParameters );

				// The device type doubles as the bootloader id and is the only validity check, so
				// an error on any other parameter is not detected here.
				CReadWriteParameter deviceTypeParameter =
					m_readWriteParameters[DEVICE_TYPE_INDEX];

				// valid info available?
				if( deviceTypeParameter.errorEnum == RWParameterErrorEnum.NONE &&
					!string.IsNullOrEmpty( deviceTypeParameter.data ) )
				{
					// int.Parse and uint.Parse expect decimal integer text and throw otherwise, so
					// a valid device type with an unreadable address, size or length ends the run
					// with an exception instead of a null result.
					bootloaderInfo =
						new CSspBootloaderInfo(
							deviceTypeParameter.data,
							m_readWriteParameters[CPU_TYPE_INDEX].data,
							uint.Parse( m_readWriteParameters[START_ADDRESS_INDEX].data ),
							uint.Parse( m_readWriteParameters[END_ADDRESS_INDEX].data ),
							m_readWriteParameters[SSP_DEVICE_TYPE_INDEX].data,
							int.Parse( m_readWriteParameters[SSP_DATA_LENGTH_INDEX].data ),
							int.Parse( m_readWriteParameters[PAGE_SIZE_INDEX].data ),
							m_readWriteParameters[DEVICE_MODEL_INDEX].data,
							m_readWriteParameters[CRC_ALGORITHM_INDEX].data,
							m_readWriteParameters[ENCRYPTION_INDEX].data );
				}
			}
			finally
			{
				CTracer.traceMethodEnd( "CSspBootloaderInfoReadingCommand.execute" );
			}
		}
	}
}
