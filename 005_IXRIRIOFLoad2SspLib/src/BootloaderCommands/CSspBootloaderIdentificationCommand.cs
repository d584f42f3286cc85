using System;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib;
using System.Threading;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.LittleTools;
using IXRIRIO.FLoad2SspLib.Properties;

namespace IXRIRIO.FLoad2SspLib.BootloaderCommands
{
	public class CSspBootloaderIdentificationCommand : CSspBaseBootloaderCommand
	{
		public const string SSP_BOOTLOADER_INFO_TAG = "SSPBootloaderInfo";

		/// <summary>
		/// Last main info seen; a newly read info that equals it is not reported again as a new
		/// connection.
		/// </summary>
		private CSspBootloaderInfo m_lastMainBootloaderInfo;

		public event EventHandler BootloaderConnected;
		public event EventHandler BootloaderDisconnected;

#region Constructor + Init
		public int scanTimeInMs
		{
			get;
			set;
		}

		public CSspBootloaderIdentificationCommand(
			IBootloaderCommandActions a_bootloaderCommandActions )
			: base( a_bootloaderCommandActions )
		{
			// set scanning to endless
			scanTimeInMs = -1;
		}
#endregion

#region CBootloaderBaseCommand specialization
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
				return "CSspBootloaderIdentificationCommand";
			}
		}

		/// <summary>
		/// executes bootloader identification command
		/// this command repeats bootloader info reading and hold the bootloader info comand
		/// running until the timeout occures (scanTimeInMs ellapsed), the command is cancelled
		/// or the bootloader is successfuly identified (actual bootloader info differs from
		/// the last main bootloader info)
		/// </summary>
		protected override void execute()
		{
			CTracer.traceMethodBegin(
				"CSspBootloaderIdentificationCommand.execute" );
			try
			{
				DateTime startTime = DateTime.Now;

				// indicates whether the bootloader is identified
				// so the command could be finished
				bool isBootloaderIdentified = false;

				// commands
				CSspBootloaderInfoReadingCommand sspBootloaderInfoReadingCommand =
					new CSspBootloaderInfoReadingCommand( bootloaderCommandActions );
				CSspBootloaderVersionReadingCommand sspBootloaderVersionReadingCommand =
					new CSspBootloaderVersionReadingCommand( bootloaderCommandActions );
				
				CSspEntireFirmwareDescriptionsReadingCommand sspEntireFirmwareDescriptionsReadingCommand =
					new CSspEntireFirmwareDescriptionsReadingCommand( bootloaderCommandActions );
				
				CSspEntireFirmwareDescriptionsReadingCommand dauFirmwareDescriptionsReadingCommand;

				CSspTargetIdListReadingCommand sspTargetIdListReadingCommand =
					new CSspTargetIdListReadingCommand( bootloaderCommandActions );

				// Holds the main info first, then one info per extra target; its first element is
				// what initialize reads back.
				List<CSspBootloaderInfo> bootloaderInfos =
					new List<CSspBootloaderInfo>( 3 );

				// repeat for scanTimeInMs ms or till the command is cancelled
				while( !isCancelled && !isBootloaderIdentified )
				{
					// actual bootloader info read
					sspBootloaderInfoReadingCommand.process();

					if( sspBootloaderInfoReadingCommand.bootloaderInfo != null )
					{
						// current bootloader info is same as the last main one
						// so there is no need to post bootloader identified event,
						// repeat reading
						if( sspBootloaderInfoReadingCommand.bootloaderInfo.Equals( m_lastMainBootloaderInfo ) )
						{
							isBootloaderIdentified = scanTimeInMs > 0 ?
								(DateTime.Now - startTime).TotalMilliseconds > scanTimeInMs :
								false;
							Thread.Sleep( 100 );
							continue;
						}

						// Stored before the extra reads so a later pass sees it as known even if
						// this pass is cancelled.
						m_lastMainBootloaderInfo =
							sspBootloaderInfoReadingCommand.bootloaderInfo;

						if( isCancelled )
						{
							return;
						}

						// read second instance firmware descriptions
						sspEntireFirmwareDescriptionsReadingCommand.process();

						// assign firmware description repository
						m_lastMainBootloaderInfo.firmwareDescriptionsRepository =
							sspEntireFirmwareDescriptionsReadingCommand.firmwareDescriptionsRepository;

						if( isCancelled )
						{
							return;
						}

						sspBootloaderVersionReadingCommand.process();
						m_lastMainBootloaderInfo.bootloaderVersion =
							sspBootloaderVersionReadingCommand.bootloaderVersion;

						bootloaderInfos.Add( m_lastMainBootloaderInfo );

						// read target ID list
						sspTargetIdListReadingCommand.process();
						if( !sspTargetIdListReadingCommand.isFailed )
						{
							foreach( byte targetId in sspTargetIdListReadingCommand.targetIDs )
							{
								// skip the first master firmware
								// description in target ID list
								if( targetId != 1 )
								{
									if( isCancelled )
									{
										return;
									}

									// read main firmware descriptions
									dauFirmwareDescriptionsReadingCommand =
										 new CSspEntireFirmwareDescriptionsReadingCommand( bootloaderCommandActions,
										 								targetId);
									dauFirmwareDescriptionsReadingCommand.process();

									if( isCancelled )
									{
										return;
									}
									
									// Info is read again for this target; a null result stops the
									// target loop but still stores what was collected.
									sspBootloaderInfoReadingCommand.process();
									// assign firmware description repository
									if(sspBootloaderInfoReadingCommand.bootloaderInfo == null)break;
									sspBootloaderInfoReadingCommand.bootloaderInfo.firmwareDescriptionsRepository =
										dauFirmwareDescriptionsReadingCommand.firmwareDescriptionsRepository;

									if( isCancelled )
									{
										return;
									}

									sspBootloaderVersionReadingCommand.process();
									sspBootloaderInfoReadingCommand.bootloaderInfo.bootloaderVersion =
										sspBootloaderVersionReadingCommand.bootloaderVersion;

									bootloaderInfos.Add( sspBootloaderInfoReadingCommand.bootloaderInfo );
								}
							}
							// Reads descriptions from index 1 again after the other targets, with
							// the result discarded.
							CSspEntireFirmwareDescriptionsReadingCommand firstTargetDescriptionsReadingCommand =
										 new CSspEntireFirmwareDescriptionsReadingCommand( bootloaderCommandActions,1);
							firstTargetDescriptionsReadingCommand.process();
						}

						// The stored array is what initialize restores on a later run.
						bootloaderCommandActions.initBootloaderDataStorage(
							new Dictionary<string, object>()
							{
								{
									SSP_BOOTLOADER_INFO_TAG,
									bootloaderInfos.ToArray()
								}
							} );
						bootloaderCommandActions.queueEvent(
							new CEventHandlerEvent( this, BootloaderConnected, "BootloaderConnected_EventHandlerEvent" ) );
						return;
					}
					else
					{
						// if bootloader is disconnected during
						// communication, post device disconnected event
						if( m_lastMainBootloaderInfo != null )
						{
							if( isCancelled )
							{
								return;
							}

							m_lastMainBootloaderInfo = null;
							bootloaderCommandActions.resetBootloaderDataStorage();
							bootloaderCommandActions.queueEvent(
								new CEventHandlerEvent( this, BootloaderDisconnected, "BootloaderDisconnected_EventHandlerEvent" ) );
						}

						// Ending after the timeout sets this flag even though nothing was
						// identified.
						isBootloaderIdentified = scanTimeInMs > 0 ?
							(DateTime.Now - startTime).TotalMilliseconds > scanTimeInMs :
							false;
					}

					Thread.Sleep( 100 );
				}
			}
			finally
			{
				CTracer.traceMethodEnd(
					"CSspBootloaderIdentificationCommand.execute" );
			}
		}

		/// <summary>
		/// Restores the last known main info from stored bootloader data, so a command restarted
		/// while the same bootloader is connected raises no new connected event.
		/// </summary>
		protected override void initialize()
		{
			m_lastMainBootloaderInfo = null;

			if( bootloaderCommandActions.isBootloaderDataAvailable )
			{
				Dictionary<string, object> bootloaderData =
					bootloaderCommandActions.getBootloaderData( SSP_BOOTLOADER_INFO_TAG );

				if( bootloaderData.ContainsKey( SSP_BOOTLOADER_INFO_TAG ) )
				{
					CSspBootloaderInfo[] bootloaderInfos =
						(CSspBootloaderInfo[])bootloaderData[SSP_BOOTLOADER_INFO_TAG];
					// The first element is always the main bootloader info, as stored by execute.
					m_lastMainBootloaderInfo = bootloaderInfos[0];
				}
			}
		}
#endregion
	}
}
