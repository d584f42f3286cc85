using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.LittleTools;
using IXRIRIO.FLoad2SspLib.Properties;
using IXRIRIO.Common;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
	public class CSspTargetIdListReadingCommand : CSspBaseBootloaderCommand
	{
		public byte[] targetIDs
		{
			get;
			private set;
		}

		public CSspTargetIdListReadingCommand(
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
				return CSspLibLanguageManager.getString( "TargetIdListReadingAction" );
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
				return CSspLibLanguageManager.getString( "TargetIdListReadingExecuted" );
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
				return CSspLibLanguageManager.getString( "TargetIdListReadingExecuting" );
			}
		}

		public override string id
		{
			get
			{
				return "CSspTargetIdListReadingCommand";
			}
		}

		protected override void execute()
		{
			CTracer.traceMethodBegin( "CSspTargetIdListReadingCommand.execute" );
			try
			{
				CReadWriteParameter targetIdListParameter =
					new CReadWriteParameter()
					{
						id = "$$BOOTLOADER_222_TARGET_ID_LIST"
					};

				bootloaderCommandActions.readParameters(
					new List<CReadWriteParameter>()
					{
						targetIdListParameter
					} );

				if( targetIdListParameter.errorEnum == RWParameterErrorEnum.NONE )
				{
					// The parameter data is hex text turned into one byte per target id.
					targetIDs = CHexEncoding.getBytes( targetIdListParameter.data );
				}
				else
				{
					// On a read error targetIDs keeps its previous value, which is null if no read
					// has succeeded yet.
					handleParameterError( targetIdListParameter );
				}
			}
			finally
			{
				CTracer.traceMethodEnd( "CSspTargetIdListReadingCommand.execute" );
			}
		}
	}
}
