using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.LittleTools;
using IXRIRIO.FLoad2SspLib.Properties;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
	/// <summary>
	/// Starts the bootloader checksum calculation for one firmware index, then polls until it is
	/// done and maps the result to success or an error.
	/// </summary>
	public class CSspChecksumCheckingCommand
		: CSspBaseIndexOfCountBootloaderCommand
	{
		private int m_nFirmwareIndex;

		/// <summary>
		/// descriptive text for the action to be performed by the command,
		/// shown immediately before the command execution starts
		/// </summary>
		public override string indexOfCountActionInfoText
		{
			get
			{
				return CSspLibLanguageManager.getString( "strChecksumCheckingAction" );
			}
		}

		/// <summary>
		/// descriptive text for the result of the command execution,
		/// shown immediately after the command is successfully executed
		/// </summary>
		public override string indexOfCountExecutedInfoText
		{
			get
			{
				return CSspLibLanguageManager.getString( "strChecksumCheckingExecuted" );
			}
		}

		/// <summary>
		/// descriptive text for the action being performed by the command,
		/// shown during the command execution
		/// </summary>
		public override string indexOfCountExecutingInfoText
		{
			get
			{
				return CSspLibLanguageManager.getString( "strChecksumCheckingExecuting" );
			}
		}

		public override string id
		{
			get
			{
				return "CSspChecksumCheckingCommand";
			}
		}

		public CSspChecksumCheckingCommand(
			IBootloaderCommandActions a_bootloaderCommandActions,
			int a_nFirmwareIndex,
			int a_nCurrentIndex,
			int a_nTotalCount )
			: base(
			a_bootloaderCommandActions,
			a_nCurrentIndex,
			a_nTotalCount )
		{
			m_nFirmwareIndex = a_nFirmwareIndex;
		}

		protected override void execute()
		{
			// start calculation
			CSspChecksumCalculationStartCommand checksumCalculationStartCommand =
				new CSspChecksumCalculationStartCommand(
					bootloaderCommandActions, m_nFirmwareIndex );

			checksumCalculationStartCommand.process();
			if( checksumCalculationStartCommand.isFailed )
			{
				// A failed start leaves the checksum unverified, so it is reported as an error.
				setError( checksumCalculationStartCommand.errorText );
				return;
			}

			// waiting for checksum status to leave pending (2)
			CSspChecksumCalculationStatusReadingCommand checksumCalculationStatusReadingCommand =
				new CSspChecksumCalculationStatusReadingCommand(
					bootloaderCommandActions );
			// Polls every 100 ms while the status is 2; cancellation ends the wait without setting
			// a checksum error, a failed read ends it with an error.
			do
			{
				if( isCancelled )
				{
					return;
				}

				checksumCalculationStatusReadingCommand.process();
				if( checksumCalculationStatusReadingCommand.isFailed )
				{
					setError( checksumCalculationStatusReadingCommand.errorText );
					return;
				}

				Thread.Sleep( 100 );
			}
			while( checksumCalculationStatusReadingCommand.crcStatus == 2 );

			// OK?
			byte checksumCalculationStatus = checksumCalculationStatusReadingCommand.crcStatus;
			// Status 0 is success, 1 is a checksum error, and any other value is reported as an
			// unknown status.
			switch( checksumCalculationStatus )
			{
				// OK
				case 0:
				{
					break;
				}
				// error
				case 1:
				{
					setError(
						CSspLibLanguageManager.getString( "strChecksumError" ) );
					break;
				}
				// unknown status
				default:
				{
					setError(
						CSspLibLanguageManager.getString( "strUnknownChecksumStatus" ) );
					break;
				}
			}
		}
	}
}
