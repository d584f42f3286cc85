/*
 * Collects all firmware descriptions of one target into a repository, starting at a given
 * description index, which is 1 unless another is passed. The first description read there gives
 * the area count. When that count is between 1 and 254, the following indices are read one by one
 * and added in order. A failed follow-up read or any exception marks the repository invalid and
 * stops, keeping the descriptions already added. A first count outside that range leaves the
 * repository empty but valid as far as this code goes.
 */
using System;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.LittleTools;
using IXRIRIO.FLoad2SspLib.Properties;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
	public class CSspEntireFirmwareDescriptionsReadingCommand : CSspBaseBootloaderCommand
	{
		public CSspFirmwareDescriptionsRepository firmwareDescriptionsRepository
		{
			get;
			private set;
		}
		
		public CSspEntireFirmwareDescriptionsReadingCommand(
			IBootloaderCommandActions a_bootloaderCommandActions )
			: this( a_bootloaderCommandActions, 1 )
		{
		}
		
		/// <summary>
		/// Index of the first description read; the identification command passes a target id here
		/// and otherwise gets 1.
		/// </summary>
		int m_nStartingIndex = 1;
		public CSspEntireFirmwareDescriptionsReadingCommand( IBootloaderCommandActions a_bootloaderCommandActions ,
		                                                    Int32 a_nStartingIndex)
			: base( a_bootloaderCommandActions )
		{
			m_nStartingIndex = a_nStartingIndex; 
		}


		public override string actionInfoText
		{
			get
			{
				return CSspLibLanguageManager.getString( "strEntireFirmwareDescriptionsReadingAction" );
			}
		}

		public override string executedInfoText
		{
			get
			{
				return CSspLibLanguageManager.getString( "strEntireFirmwareDescriptionsReadingExecuted" );
			}
		}

		public override string executingInfoText
		{
			get
			{
				return CSspLibLanguageManager.getString( "strEntireFirmwareDescriptionsReadingExecuting" );
			}
		}

		public override int progressStepsCount
		{
			get
			{
				return 0;
			}
		}

		public override string id
		{
			get
			{
				return "CSspEntireFirmwareDescriptionsReadingCommand";
			}
		}

		protected override void execute()
		{
			CTracer.traceMethodBegin( "CSspEntireFirmwareDescriptionsReadingCommand.execute" );

			// A new repository is made on every run before the try, so even a run that throws
			// leaves a non-null repository for the caller.
			firmwareDescriptionsRepository = new CSspFirmwareDescriptionsRepository();
			try
			{
				// first firmware description
				CSspFirmwareDescriptionReadingCommand dauFirmwareDescription =
					new CSspFirmwareDescriptionReadingCommand( bootloaderCommandActions, m_nStartingIndex );
				dauFirmwareDescription.process();

				CSspFirmwareDescription firstFirmwareDescription = dauFirmwareDescription.readFirmwareDescription;

				// valid first firmware description?
				if( firstFirmwareDescription.areasCount > 0 &&
					firstFirmwareDescription.areasCount < 255 )
				{
					// add DAU description
					firmwareDescriptionsRepository.add( firstFirmwareDescription );

					// iterate remaining firmware descriptions
					for( Int32 i = m_nStartingIndex; i < m_nStartingIndex - 1 + firstFirmwareDescription.areasCount; i++ )
					{
						// The loop reads indices start+1 through start+areasCount-1. For example,
						// start 1 with areasCount 3 reads 2 and 3, giving three descriptions
						// together with the first.
						dauFirmwareDescription =
							new CSspFirmwareDescriptionReadingCommand( bootloaderCommandActions, i + 1 );
						dauFirmwareDescription.process();

						// A failed read marks the repository invalid, like an exception, and adds no
						// empty description.
						if( dauFirmwareDescription.isFailed )
						{
							firmwareDescriptionsRepository.isValid = false;
							break;
						}

						firmwareDescriptionsRepository.add( dauFirmwareDescription.readFirmwareDescription );
					}
				}
			}
			catch( Exception ex )
			{
				CTracer.traceException( "CSspBootloaderManager.readFirmwareDescriptions", ex );
				firmwareDescriptionsRepository.isValid = false;
			}
			finally
			{
				CTracer.traceMethodEnd( "CSspEntireFirmwareDescriptionsReadingCommand.execute" );
			}
		}
	}
}
