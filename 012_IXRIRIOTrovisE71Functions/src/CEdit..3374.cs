/*
 * Static entry points that the parameter tree calls with a positional list of ITreeItem. Most of
 * them open a modal WPF dialog filled from the items in a fixed order and return whether it was
 * confirmed or changed data; others convert values between a packed form and separate items. The
 * communication adapter, message box provider and module directory come from the application info
 * by key, icon names are resolved against the module directory through getImageSource, and each
 * dialog is owned by the active window. Several methods set static members on dialog or control
 * classes before creating them, so those settings are shared by every instance. The time-program
 * and special-use-time helpers work in pairs, converting a combined string into separate items and
 * back, in the formats the edit dialogs read and write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.IO;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisE71Functions.Allgemein;

using System.Collections;
using System.Timers;

namespace IXRIRIO.TrovisE71Functions
{
	/// <summary>
	/// Legt die statischen GUI-Dialoge und Editdialoge für den Fernbetrieb der Meßwertverwaltung fest
	/// </summary>
	public class CEdit
	{
		#region Statische Klassenmethoden

		#region Methoden 

		/// <summary>
		/// Dialog für die Anzeige der Potentiometerkalibrierung
		/// </summary>
		/// <param name="a_Data">Die Editparameter</param>
		/// <param name="a_ApplicationInfo">Die allgemeine Applicationinfo</param>
		/// <returns>Wahr, wenn im veränderbaren Tree Änderungen vorliegen.</returns>
		public static bool EditPotentiometerkalibrierung( IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo )
		{
			// Each service is fetched from the application info by key and cast directly, so a
			// missing entry or a wrong type fails here before any dialog exists.
			IEasyCommunicationAdapter	EasyCommunicationAdapter	= (IEasyCommunicationAdapter)( a_ApplicationInfo.getAdditionalValue("EasyCommunicationAdapter"));
			IMessageBoxProvider			MessageBoxProvider			= (IMessageBoxProvider)(	   a_ApplicationInfo.getAdditionalValue("MessageBoxProvider")			);
			String						strModuleDirectory			= (String)(					   a_ApplicationInfo.getAdditionalValue("ModuleDirectory")				);

			// The dialog receives the communication adapter and message provider so it can use the
			// command strings assigned below on its own.
			CDialogPotentiometerkalibrierung3374 l_objDlg = new CDialogPotentiometerkalibrierung3374 ( EasyCommunicationAdapter, MessageBoxProvider, a_ApplicationInfo );
			{
				// The list is read strictly by position: seven items, with commands at indices 0
				// to 4 and icon file names at 5 and 6. The caller's item order must match these
				// assignments exactly.
				int		l_nIndex;
				l_nIndex = 0;

				l_objDlg.kommandoTestmodusTriggern = a_Data[l_nIndex].Value;l_nIndex++;
				l_objDlg.kommandoPotentiometerKalibrierungStatusSchreiben = a_Data[l_nIndex].Value;l_nIndex++;
				l_objDlg.kommandoPotentiometerKalibrierungStatusLesen = a_Data[l_nIndex].Value;l_nIndex++;
				l_objDlg.KommandoEndschalterStangeEingefahren = a_Data[l_nIndex].Value;l_nIndex++;
				l_objDlg.kommandoEndschalterStangeAusgefahren = a_Data[l_nIndex].Value;l_nIndex++;
				// Icon items hold file names relative to the module directory, and getImageSource
				// turns them into image sources.
				l_objDlg.iconError = getImageSource( strModuleDirectory, a_Data[l_nIndex].Value );l_nIndex++;
				l_objDlg.iconOK = getImageSource( strModuleDirectory, a_Data[l_nIndex].Value );
				
				// The owner is whichever application window is currently active, or null if none
				// is, so the modal dialog is tied to the window that opened it.
				l_objDlg.Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);

				// ShowDialog returns a nullable bool, and the cast turns the dialog's result into
				// the return value.
				return ( bool )( l_objDlg.ShowDialog() );
			}
		}

		/// <summary>
		/// LCD-Test
		/// </summary>
		/// <param name="a_Data"></param>
		/// <param name="a_ApplicationInfo"></param>
		/// <returns></returns>
		public static bool EditLCDTest( IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo )
		{
			IEasyCommunicationAdapter	EasyCommunicationAdapter	= (IEasyCommunicationAdapter)( a_ApplicationInfo.getAdditionalValue("EasyCommunicationAdapter"));
			IMessageBoxProvider			MessageBoxProvider			= (IMessageBoxProvider)(	  a_ApplicationInfo.getAdditionalValue("MessageBoxProvider")		);
			String						strModuleDirectory			= (String)(					  a_ApplicationInfo.getAdditionalValue("ModuleDirectory")			);			

			bool		bRetValue			= false;			

			int			nIndex;

			nIndex = 0;

			string gerät;

			// Item 0 names the device type and chooses the dialog class. Items after it are read
			// from index 1 on, and how many are read depends on that choice.
			gerät = a_Data[nIndex].Value;
			++nIndex;

			// Only the exact strings "3374" and "3375" take this branch. Every other value,
			// including null or an unlisted type, falls into the else branch.
			if(gerät == "3374" || gerät == "3375") //für Trovis 3374-x und 3375-x
			{
				CDialogLCDTest3374 l_objDlg = new CDialogLCDTest3374(EasyCommunicationAdapter, MessageBoxProvider, a_ApplicationInfo);
				{
					// This variant reads one further item: the segment test command at index 1.
					l_objDlg.kommandoLCDSegmenttest = a_Data[nIndex].Value;
					l_objDlg.Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);

					bRetValue = (bool)(l_objDlg.ShowDialog());
				}
			}
			else //für Trovis 5824-8 und Trovis 5724-x(EB 5876)
			{
				CDialogLCDTest5824_8 l_objDlg = new CDialogLCDTest5824_8(EasyCommunicationAdapter, MessageBoxProvider, a_ApplicationInfo);
				{
					// This variant reads two further items: the segment test command at index 1
					// and the test-mode trigger command at index 2.
					l_objDlg.kommandoLCDSegmenttest = a_Data[nIndex].Value;
					++nIndex;
					l_objDlg.kommandoTestmodusTriggern = a_Data[nIndex].Value;
					l_objDlg.Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);
					
					bRetValue = (bool)(l_objDlg.ShowDialog());
				}
			}

			return bRetValue;
		}

		/// <summary>
		/// Dialog für die Stellzeit-Ermittlung. E71 v.1.90 und neuer
		/// </summary>
		/// <param name="a_data">Alle Parameter als List<ITreeItem></param>
		/// <param name="a_applicationInfo">IXRIRIO Kommunikationsobject (nicht benutzt)</param>
		/// <returns>True OK; False Abbruch</returns>
		public static bool EditTravelTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			IEasyCommunicationAdapter	easyCommunicationAdapter	= (IEasyCommunicationAdapter)	(	a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter"	)	);
			IMessageBoxProvider			messageBoxProvider			= (IMessageBoxProvider)			(	a_applicationInfo.getAdditionalValue("MessageBoxProvider"		)	);

			CTravelTimeDlg l_objTravelTimeDlg = new CTravelTimeDlg(easyCommunicationAdapter, messageBoxProvider, a_applicationInfo);
			{
				// Four items in fixed order: trigger, start, status and adopt command.
				int index = 0;

				l_objTravelTimeDlg.commandTrigger					= a_data[index].Value; ++index;
				l_objTravelTimeDlg.commandStart						= a_data[index].Value; ++index;
				l_objTravelTimeDlg.commandStatus					= a_data[index].Value; ++index;
				l_objTravelTimeDlg.commandAdopt						= a_data[index].Value;
				// The index was not advanced after the adopt command, so this tests the same item.
				// An empty or null adopt command hides the take button and any other value shows
				// it; Hidden still reserves the button's layout space.
				l_objTravelTimeDlg.takeButtonVisibility				= (string.IsNullOrEmpty(a_data[index].Value) == true) ? 
																			(Visibility.Hidden) : 
																			(Visibility.Visible);
            
				l_objTravelTimeDlg.Owner							= System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);

				return (bool)(l_objTravelTimeDlg.ShowDialog());
			}
		}

		/// <summary>
		/// Dialog Handebene
		/// </summary>
		/// <param name="a_Data"></param>
		/// <param name="a_ApplicationInfo"></param>
		/// <returns></returns>
		public static bool EditManualLevel( IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo )
		{
			IEasyCommunicationAdapter	EasyCommunicationAdapter	= (IEasyCommunicationAdapter)( a_ApplicationInfo.getAdditionalValue("EasyCommunicationAdapter"));
			IMessageBoxProvider			MessageBoxProvider			= (IMessageBoxProvider)(	   a_ApplicationInfo.getAdditionalValue("MessageBoxProvider")			);
			String						strModuleDirectory			= (String)(					   a_ApplicationInfo.getAdditionalValue("ModuleDirectory")				);
			
			bool		bRetValue			= false;			

			int			nIndex;

			nIndex = 0;
			
			// The switch key is item 0. Since nIndex is still 0 when each case starts, item 0 is
			// also the first value assigned (gerät), and each case then walks the rest of the list
			// with its own length and order.
			switch( a_Data[nIndex].Value )
			{
				// This layout spans 19 items: the device type, ten commands at 1 to 10, one item
				// at 11 that is stepped over, and seven icons at 12 to 18.
				case "5724-8":	//Handebene für Trovis E71
					CDialogHandebene5724 uObjDialogHandebene5724 = new CDialogHandebene5724( EasyCommunicationAdapter, MessageBoxProvider, a_ApplicationInfo );
					{
						uObjDialogHandebene5724.gerät = a_Data[nIndex].Value; ++nIndex;
						uObjDialogHandebene5724.commandTriggerTestmodus = a_Data[nIndex].Value; ++nIndex;
						uObjDialogHandebene5724.commandStatusHubverstellung = a_Data[nIndex].Value; ++nIndex;
						uObjDialogHandebene5724.commandStellwertInProzent = a_Data[nIndex].Value; ++nIndex;
						uObjDialogHandebene5724.commandHubAntriebInProzent = a_Data[nIndex].Value; ++nIndex;
						uObjDialogHandebene5724.commandRegelabweichungInProzent = a_Data[nIndex].Value; ++nIndex;
						uObjDialogHandebene5724.commandNormierterHandStellwertInProzent = a_Data[nIndex].Value; ++nIndex;
						uObjDialogHandebene5724.commandZustandStangenbewegung = a_Data[nIndex].Value; ++nIndex;
						uObjDialogHandebene5724.commandFreigabeBinaerausgang = a_Data[nIndex].Value; ++nIndex;
						uObjDialogHandebene5724.commandZustandBinaerausgang = a_Data[nIndex].Value; ++nIndex;
						uObjDialogHandebene5724.commandFreigabeHubverstellung = a_Data[nIndex].Value; ++nIndex;
						// Item 11 is passed without being read, which keeps the icon items that
						// follow at indices 12 to 18.
						++nIndex;//Handebene
						uObjDialogHandebene5724.iconLock = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						uObjDialogHandebene5724.iconActiv = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						uObjDialogHandebene5724.iconInactiv = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						uObjDialogHandebene5724.iconArrowDown = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						uObjDialogHandebene5724.iconArrowUPAndDown = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						uObjDialogHandebene5724.iconArrowUP = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						uObjDialogHandebene5724.iconSensorBreak = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						
						uObjDialogHandebene5724.Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);

						bRetValue = (bool)(uObjDialogHandebene5724.ShowDialog());
					}
					break;

				case "5824":	//Handebene für Trovis E71

					// This layout spans 21 items: the device type, fourteen commands at 1 to 14
					// and six icons at 15 to 20. Unlike the 5724-8 layout it has no lock icon and
					// no skipped item.
					CDialogHandebene5824 l_objDialogHandebene5824 = new CDialogHandebene5824( EasyCommunicationAdapter, MessageBoxProvider, a_ApplicationInfo );
					{	
						l_objDialogHandebene5824.gerät = a_Data[nIndex].Value; ++nIndex;//gerät
						l_objDialogHandebene5824.commandTriggerTestMode = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandStatusWorkingLevel = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandStellwertInProzent = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandMeasuredValueActuator = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandMeasuredValuePositionNoticeInPercent = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandMeasuredValuePositionNoticeInVolt = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandParameterNorminalHandMeasuredValueInPercent = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandParameterNorminalHandNotificationInPercent = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandAbsoluteHandMeasuredValueInVolt = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandSwitchHandMode = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandSwitchGivePositionNotice = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandSwitchStackMovement = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandSwitchGiveLEDOperating = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.commandSwitchGivLEDError = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5824.iconActiv = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5824.iconInactiv = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5824.iconArrowDown = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5824.iconArrowUPAndDown = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5824.iconArrowUP = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5824.iconSensorBreak = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;

						l_objDialogHandebene5824.Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);

						bRetValue = (bool)(l_objDialogHandebene5824.ShowDialog());
					}
					break;

				case "3374":	//Handebene für Trovis 3374-x und 3375-x
				case "3375":

					// 3374 and 3375 share one dialog class and a 25-item layout: the device type,
					// seventeen commands at 1 to 17, and seven icons at 18 to 24 with the lock
					// icon first.
					CManualLevelDialog l_objManualLevelDlg = new CManualLevelDialog( EasyCommunicationAdapter, MessageBoxProvider, a_ApplicationInfo );
					{
						l_objManualLevelDlg.gerät = a_Data[nIndex].Value; ++nIndex;//gerät
						l_objManualLevelDlg.commandTriggerTestmodus = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandStatusBetriebsebene = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandStellwertInProzent = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandMeasuredValueActuator = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandRegelabweichungInProzent = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandMeasuredValuePositionNoticeInPercent = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandMeasuredValuePositionNoticeInVolt = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandNormierterHandStellwertInProzent = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandNormierteHandStellungsmeldungInProzent = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandAbsoluteHandStellungsmeldungInVolt = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandEinheitStellungsmeldung =  a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandStangenbewegungAusgeben = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandStellungsmeldungAusgeben = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandBinaerausgang = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandFreigabeBinaerausgang = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandFreigabeStellungsmeldung = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.commandFreigabeStangenbewegung = a_Data[nIndex].Value; ++nIndex;
						l_objManualLevelDlg.iconLock = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objManualLevelDlg.iconActiv = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objManualLevelDlg.iconInactiv = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objManualLevelDlg.iconArrowDown = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objManualLevelDlg.iconArrowUPAndDown = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objManualLevelDlg.iconArrowUP = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objManualLevelDlg.iconSensorBreak = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						
						l_objManualLevelDlg.Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);
						
						bRetValue = (bool)(l_objManualLevelDlg.ShowDialog());
					}
					break;

				case "5724-3V100":	//Handebene für Trovis 5724-3 v100 und 5757-3 v100
				case "5757-3V100":

					// 5724-3V100 and 5757-3V100 share a 10-item layout: the device type, three
					// commands at 1 to 3 and six icons at 4 to 9.
					CDialogHandebene5724_3_5757_3_v1 l_objDialogHandebene5724_3_5757_3_v1 = 
					   new CDialogHandebene5724_3_5757_3_v1( EasyCommunicationAdapter, MessageBoxProvider, a_ApplicationInfo );
					{
						l_objDialogHandebene5724_3_5757_3_v1.gerät = a_Data[nIndex].Value; ++nIndex;//gerät
						l_objDialogHandebene5724_3_5757_3_v1.commandTestmodusTriggern = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v1.commandBerechneterHubAntrieb = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v1.commandBinaerausgaengeSchreiben = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v1.iconActiv = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v1.iconInactiv = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v1.iconArrowDown = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v1.iconArrowUPAndDown = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v1.iconArrowUP = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v1.iconSensorBreak = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;

						l_objDialogHandebene5724_3_5757_3_v1.Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);
						
						bRetValue = (bool)(l_objDialogHandebene5724_3_5757_3_v1.ShowDialog());
					}
					break;

				case "5724-3V200":	//Handebene für Trovis 5724-3 v200 und 5757-3 v200
				case "5757-3V200":

					// Both V200 variants share a 14-item layout: the device type, seven commands
					// at 1 to 7 and six icons at 8 to 13.
					CDialogHandebene5724_3_5757_3_v2 l_objDialogHandebene5724_3_5757_3_v2 = 
					   new CDialogHandebene5724_3_5757_3_v2( EasyCommunicationAdapter, MessageBoxProvider, a_ApplicationInfo );
					{
						l_objDialogHandebene5724_3_5757_3_v2.gerät = a_Data[nIndex].Value; ++nIndex;//gerät
						l_objDialogHandebene5724_3_5757_3_v2.commandTestmodusTriggern = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.commandStatusHubverstellung = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.commandBerechneterHubAntrieb = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.commandParameterNormierterHandStellwertInProzent = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.commandStangenbewegungAusgeben = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.commandSchaltausgang = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.commandFreigabeDerHandebene = a_Data[nIndex].Value; ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.iconActiv = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.iconInactiv = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.iconArrowDown = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.iconArrowUPAndDown = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.iconArrowUP = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;
						l_objDialogHandebene5724_3_5757_3_v2.iconSensorBreak = getImageSource(strModuleDirectory, a_Data[nIndex].Value); ++nIndex;

						l_objDialogHandebene5724_3_5757_3_v2.Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive);
						
						bRetValue = (bool)(l_objDialogHandebene5724_3_5757_3_v2.ShowDialog());
					}
					break;

				default:
					// Any unlisted device string ends here. The message names the value of item 0,
					// its caption text comes from the language resource "strFehler", and false is
					// returned so nothing is written back.
					MessageBoxProvider.Show( "Dialog Handebene",
											 "Für den Handebenendialog des Geräts " + a_Data[nIndex].Value + " existiert keine Edit-Methode in IXRIRIO.TrovisE71Functtions.CEdit.EditManualLevel",
											 ((CBaseLanguageResourceManager)(CTrovisE71LanguageManager.ressourceManager)).getString("strFehler"),
											 ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1 );
					bRetValue = false;
					break;
			}			

			return bRetValue;
		}

		/// <summary>
		/// Aufruf des Editierdialogs der Uhrzeit.
		/// </summary>
		/// <param name="a_data">Alle Parameter als List<ITreeItem></param>
		/// <param name="a_applicationInfo">IXRIRIO Kommunikationsobject (nicht benutzt)</param>
		/// <returns>True für OK; False für Abbruch</returns>
		public static bool EditTime( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			// A null list yields false without showing anything. An empty list is not checked and
			// fails at the index access below.
			if ( a_data == null )
			{
				return false;
			}
			
			// den Zeitbox-Dialog anlegen
			CEditTimeDialog l_objTimeBoxDialog = new CEditTimeDialog()
			{
				Icon = System.Windows.Application.Current.MainWindow.Icon,
				Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive),
				parameterName = a_data[0].name
			};

			
			// Item 0 packs the time into one integer, with hours above the low byte and minutes in
			// the low byte. For example, 3614 is 14 << 8 plus 30, which gives 14:30.
			int l_nTime = a_data[0].intValue;
			
			int l_nHours = l_nTime >> 8;
			int l_nMinutes = l_nTime & 0xFF;

			// The TimeSpan constructor carries minutes above 59 into hours, so a packed minute
			// byte of 90 shows as one extra hour and 30 minutes.
			l_objTimeBoxDialog.timeBox.timeSpan = new TimeSpan( l_nHours, l_nMinutes, 0);
			
			// Cancelling or closing the dialog leaves the item unchanged and returns false.
			if ( l_objTimeBoxDialog.ShowDialog() == true )
			{
				// The value is repacked with the same layout as Hours * 256 + Minutes, so 14:30
				// becomes 3614. TimeSpan.Hours only covers 0 to 23, so any whole days in the span
				// are not part of the stored value.
				TimeSpan l_objTimeSpan = l_objTimeBoxDialog.timeBox.timeSpan;

				// und die Daten entsprechend den Anforderungen setzen
				a_data[0].intValue = ( l_objTimeSpan.Hours << 8 ) + l_objTimeSpan.Minutes ;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Aufruf des Editierdialogs für die Handebene.
		/// </summary>
		/// <param name="a_data">Alle Parameter als List<ITreeItem></param>
		/// <param name="a_applicationInfo">IXRIRIO Kommunikationsobject (nicht benutzt)</param>
		/// <returns>zum schreiben der changedData immer false</returns>
		public static bool EditDistrictHeatingManualLevel( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			CDistrictHeatingManualLevelDialog	l_objDialog									= new CDistrictHeatingManualLevelDialog();
			l_objDialog.Icon = System.Windows.Application.Current.MainWindow.Icon;
			// The using block disposes the communication adapter when the method leaves, which is
			// after the modal dialog has closed. The dialog itself is built empty, and its content
			// is assembled in code below from the item list.
			using ( IEasyCommunicationAdapter easyCommunicationAdapter = (IEasyCommunicationAdapter)(a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter")) ) 
			{
				// The adapter gets an invoke wrapper around the dialog before any reading or
				// registration happens.
				easyCommunicationAdapter.invokeObject = new CWPFInvokeWrapper( l_objDialog );
				bool			result = false;
				// All device reads and control registrations below go through this wrapper around
				// the adapter.
				CAlmostEasyCommunicationAdapter	communicationAdapter						= new CAlmostEasyCommunicationAdapter(easyCommunicationAdapter);
				IMessageBoxProvider				messageBoxProvider							= (IMessageBoxProvider)(a_applicationInfo.getAdditionalValue("MessageBoxProvider"));
				string							strModuleDirectory							= (String)(a_applicationInfo.getAdditionalValue("ModuleDirectory"));
				
				int l_nDataindex;
				l_nDataindex = 0;

				//imagesource der LED-Symbole
				CControlLoopManualLevelControl.inactiveSymbolSource							= getImageSource(strModuleDirectory, a_data[l_nDataindex].Value);++l_nDataindex;
				// These images, tooltips and texts are static members of the control classes, so
				// they apply to every control instance and are set before any control is created
				// below. Both output types reuse the inactive symbol from item 0 and share the
				// active symbol from item 1.
				CBinaryOutputManualLevelControl.inactiveSymbolSource						= CControlLoopManualLevelControl.inactiveSymbolSource;
				CBinaryOutputManualLevelControl.activeSymbolSource							= getImageSource(strModuleDirectory, a_data[l_nDataindex].Value);++l_nDataindex;
				CAnalogOutputManualLevelControl.inactiveSymbolSource						= CControlLoopManualLevelControl.inactiveSymbolSource;
				CAnalogOutputManualLevelControl.activeSymbolSource							= CBinaryOutputManualLevelControl.activeSymbolSource;
				//Updateintervall (nicht benutzt)
				++l_nDataindex;
				//Kommando zum updaten der Handebene (nicht benutzt)
				++l_nDataindex;
				//Titel des Fensters		
				l_objDialog.Title									= a_data[l_nDataindex].Value;++l_nDataindex;
				//Tooltip der Checkboxen
				CControlLoopManualLevelControl.checkBoxToolTip								= a_data[l_nDataindex].Value;
				// The tooltip item at index 5 is shared by all three control types. Items 2 and 3
				// were skipped and item 4 set the window title.
				CBinaryOutputManualLevelControl.checkBoxToolTip								= a_data[l_nDataindex].Value;
				CAnalogOutputManualLevelControl.checkBoxToolTip								= a_data[l_nDataindex].Value;++l_nDataindex;
				//Beschriftung des Toggle-Knopfes "move down"
				CControlLoopManualLevelControl.moveDownToggleButtonText						= a_data[l_nDataindex].Value;++l_nDataindex;
				//Beschriftung des Toggle-Knopfes "move up"
				CControlLoopManualLevelControl.moveUpToggleButtonText						= a_data[l_nDataindex].Value;++l_nDataindex;
				//Beschriftung der LED-Symbol-Control "aktiv"
				CBinaryOutputManualLevelControl.binaryOutputActiveText						= a_data[l_nDataindex].Value;
				// Items 8 and 9 label the active and inactive states, alike for binary and analog
				// outputs.
				CAnalogOutputManualLevelControl.analogOutputActiveText						= a_data[l_nDataindex].Value;++l_nDataindex;
				//Beschriftung der LED-Symbol-Control "inaktiv"
				CBinaryOutputManualLevelControl.binaryOutputInactiveText					= a_data[l_nDataindex].Value;
				CAnalogOutputManualLevelControl.analogOutputInactiveText					= a_data[l_nDataindex].Value;++l_nDataindex;

				
				//***************************aufbau des Fensters***********************

				//Stackpanel für die Dialogelemente
				StackPanel		stackPanelDialog												= new StackPanel();

				//Regelkreise
				GroupBox groupBoxControlLoop												= new GroupBox();
				// With the ten leading items consumed, the control-loop group starts at index 10
				// with its header, then a count at index 11, then that many seven-item records.
				groupBoxControlLoop.Header													= a_data[l_nDataindex].Value;++l_nDataindex;
				groupBoxControlLoop.Margin													= new Thickness( 5.0 );
				StackPanel		stackPanelControlLoop										= new StackPanel();

				//anzahl Regelkreise
				int nControlLoopCount = a_data[l_nDataindex].intValue; ++l_nDataindex;
				//Regelkreise in der Gruppe anlegen

				for (int i = 0; i < nControlLoopCount; i++)
				{
					//hole Wert ausarbeitung
					if ( communicationAdapter.readItemAsInt( a_data[l_nDataindex+1].Value ) != 0 )
					{
						// A record starting at r holds the label at r and, at r+1, the name of a
						// device item that is read first. Only a non-zero reading builds a
						// control, labelled from r and registered with the items at r+2, r+4, r+5
						// and r+6; the item at r+3 is not passed on. Either way the index ends at
						// r+7.
						CControlLoopManualLevelControl	controlLoopControl						= new CControlLoopManualLevelControl();
						//Beschriftung
						controlLoopControl.m_ctrlControlLoopNameLabel.Content					= a_data[l_nDataindex].Value; l_nDataindex += 2;
						//Registrierung den Regelkreis
						communicationAdapter.registerManualLevelControl( controlLoopControl, a_data[l_nDataindex].Value, a_data[l_nDataindex+2].Value, a_data[l_nDataindex+3].Value, a_data[l_nDataindex+4].Value );  l_nDataindex += 5;
						//dem entsprechenden StackPanel hinzufügen	
						stackPanelControlLoop.Children.Add( controlLoopControl );
					}
					//hole Wert ausarbeitung war 0 also übergehen
					else
					{
						// A zero reading omits the entry but still skips all seven of its items,
						// so the records after it stay aligned. Every record costs one device read
						// while the dialog is being built.
						l_nDataindex += 7;
					}
					
				}
				// The group is added even when no loop had a non-zero reading, so an empty group
				// box with its header still appears.
				groupBoxControlLoop.Content													= stackPanelControlLoop;
				//Gruppe in das Dialog-Stackpanel einfügen
				stackPanelDialog.Children.Add( groupBoxControlLoop );
				
				//Binärausgänge
				GroupBox groupBoxBinaryOutput												= new GroupBox();
				// Binary outputs follow directly after the last control-loop record and use the
				// same header, count and seven-item record layout.
				groupBoxBinaryOutput.Header													= a_data[l_nDataindex].Value;++l_nDataindex;
				groupBoxBinaryOutput.Margin													= new Thickness( 5.0 );
				StackPanel		stackPanelBinaryOutput										= new StackPanel();

				//anzahl Binärausgänge
				int nBinaryOutputCount = a_data[l_nDataindex].intValue; ++l_nDataindex;
				//Binärausgänge in der Gruppe anlegen
				
				for (int i = 0; i < nBinaryOutputCount; i++)
				{
					//hole Wert ausarbeitung
					if ( communicationAdapter.readItemAsInt( a_data[l_nDataindex+1].Value ) != 0 )
					{

						// Same record layout as the control loops: label at r, the item to check
						// at r+1, and registration items at r+2, r+4, r+5 and r+6.
						CBinaryOutputManualLevelControl	binaryOutputControl							= new CBinaryOutputManualLevelControl();
						//Beschriftung
						binaryOutputControl.m_ctrlBinaryOutputNameLabel.Content					= a_data[l_nDataindex].Value;l_nDataindex += 2; 
						//Registrierung der Steuerung 
						communicationAdapter.registerManualLevelControl( binaryOutputControl, a_data[l_nDataindex].Value, a_data[l_nDataindex+2].Value, a_data[l_nDataindex+3].Value, a_data[l_nDataindex+4].Value );l_nDataindex += 5;
						//dem entsprechenden StackPanel hinzufügen
						stackPanelBinaryOutput.Children.Add( binaryOutputControl );
					}
					//hole Wert ausarbeitung war 0 also übergehen
					else
					{
						// A zero reading still consumes the full seven items of this record.
						l_nDataindex += 7;
					}
				}
				// As with the control loops, the binary group is added even if it ended up empty.
				groupBoxBinaryOutput.Content												= stackPanelBinaryOutput;
				//Gruppe in das Dialog-Stackpanel einfügen
				stackPanelDialog.Children.Add( groupBoxBinaryOutput );

				//Analogausgänge
				GroupBox groupBoxAnalogOutput												= new GroupBox();
				// Analog outputs come last, again as header, count and then seven-item records.
				// For example, with two loops and one binary output the analog header sits at
				// index 10 + 2 + 2*7 + 2 + 7 = 35.
				groupBoxAnalogOutput.Header													= a_data[l_nDataindex].Value;l_nDataindex++;
				groupBoxAnalogOutput.Margin													= new Thickness( 5.0 );
				StackPanel		stackPanelAnalogOutput										= new StackPanel();
				
				//anzahl Analogausgänge
				int nAnalogOutputCount = a_data[l_nDataindex].intValue; ++l_nDataindex;

				//Analogausgänge in der Gruppe anlegen
				
				for (int i = 0; i < nAnalogOutputCount; i++)
				{
					//hole Wert ausarbeitung
					if ( communicationAdapter.readItemAsInt( a_data[l_nDataindex+1].Value ) != 0 )
					{
						// Same record layout again: label at r, the item to check at r+1, and
						// registration items at r+2, r+4, r+5 and r+6.
						CAnalogOutputManualLevelControl	analogOutputControl								= new CAnalogOutputManualLevelControl();
						//Beschriftung analog
						analogOutputControl.m_ctrlAnalogOutputNameLabel.Content					= a_data[l_nDataindex].Value; l_nDataindex += 2;
						//Register analog
						communicationAdapter.registerManualLevelControl( analogOutputControl, a_data[l_nDataindex].Value , a_data[l_nDataindex+2].Value, a_data[l_nDataindex+3].Value, a_data[l_nDataindex+4].Value );l_nDataindex += 5;
						//dem entsprechenden StackPanel hinzufügen
						stackPanelAnalogOutput.Children.Add( analogOutputControl );
					}
					//hole Wert ausarbeitung war 0 also übergehen
					else
					{
						// A zero reading skips this record's seven items like the other groups do.
						l_nDataindex += 7;
					}
				}
				// The analog group is placed after the other two, which fixes the top-to-bottom
				// order in the dialog.
				groupBoxAnalogOutput.Content												= stackPanelAnalogOutput;
				//Gruppe in das Dialog-Stackpanel einfügen
				stackPanelDialog.Children.Add( groupBoxAnalogOutput );


				//Cyklisches Lesen der Werte starten
				communicationAdapter.startCyclicReading();
				// Cyclic reading starts only after every control has been registered, so each
				// registered control takes part from the first cycle. The finished panel then
				// becomes the content of the dialog's border.
				l_objDialog.m_ctrlManualLevelMainBorder.Child				= stackPanelDialog;

				// Blocks until the user closes the dialog; its result is not evaluated.
				l_objDialog.ShowDialog();
				return result;
			}
		}

		/// <summary>
		/// Aufruf des Editierdialogs der Sonderbetriebszeiten.
		/// </summary>
		/// <param name="a_data">Alle Parameter als List<ITreeItem></param>
		/// <param name="a_applicationInfo">IXRIRIO Kommunikationsobject (nicht benutzt)</param>
		/// <returns>True für OK; False für Abbruch</returns>
		public static bool EditSpecialUseTimes( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			// Exactly 24 items are required, and any other count or null returns false with no
			// dialog. Item 0 is the packed entry, 1 to 12 are month names, 13 to 21 are labels,
			// and 22 and 23 are the error caption and text.
			if ( a_data == null || a_data.Count != 24 )
			{
				return false;
			}

			// These are static members of the dialog class, shared by every instance, and they are
			// set before the dialog is constructed.
			CEditSpecialUseTimesDialog.errorCaption = a_data[22].Value;
			CEditSpecialUseTimesDialog.errorString = a_data[23].Value;
			// Month numbers 1 to 12 map to the names from items 1 to 12 and a fixed day count.
			// February is always given 28 days.
			CEditSpecialUseTimesDialog.monthDetailsList = new SortedList<int, TMonthDetails>( 12 )
			{

				{ 1 , new TMonthDetails( a_data[1].Value , 31 ) },
				{ 2 , new TMonthDetails( a_data[2].Value , 28 ) },
				{ 3 , new TMonthDetails( a_data[3].Value , 31 ) },
				{ 4 , new TMonthDetails( a_data[4].Value , 30 ) },
				{ 5 , new TMonthDetails( a_data[5].Value , 31 ) },
				{ 6 , new TMonthDetails( a_data[6].Value , 30 ) },
				{ 7 , new TMonthDetails( a_data[7].Value , 31 ) },
				{ 8 , new TMonthDetails( a_data[8].Value , 31 ) },
				{ 9 , new TMonthDetails( a_data[9].Value , 30 ) },
				{ 10 , new TMonthDetails( a_data[10].Value , 31 ) },
				{ 11 , new TMonthDetails( a_data[11].Value , 30 ) },
				{ 12 , new TMonthDetails( a_data[12].Value , 31 ) }
			};
			
			// Item 0 holds seven dot-separated integers: start month, start day, start quarter
			// count, end month, end day, end quarter count and operation mode, for example
			// "3.15.32.3.20.64.1". Fewer than seven parts or a non-numeric part throws during
			// parsing below.
			string[] l_vSplitEntry = a_data[0].Value.Split( new char[] {'.'} );
			
			CEditSpecialUseTimesDialog l_objSpecialUseTimesDialog = new CEditSpecialUseTimesDialog( 
				int.Parse( l_vSplitEntry[0] ), 
				int.Parse( l_vSplitEntry[1] ), 
				int.Parse( l_vSplitEntry[2] ), 
				int.Parse( l_vSplitEntry[3] ), 
				int.Parse( l_vSplitEntry[4] ), 
				int.Parse( l_vSplitEntry[5] ), 
				(CEditSpecialUseTimesDialog.OperationMode) int.Parse( l_vSplitEntry[6] ))
			{
				Icon = System.Windows.Application.Current.MainWindow.Icon,
				Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive),
				Title = a_data[0].name
			};

			// Items 13 to 17 label the operation-mode group and its four radio buttons.
			l_objSpecialUseTimesDialog.m_ctrlGroupBoxOperationMode.Header = a_data[13].Value;
			l_objSpecialUseTimesDialog.m_ctrlOffRadioButton.Content = a_data[14].Value;
			l_objSpecialUseTimesDialog.m_ctrlNominalRadioButton.Content = a_data[15].Value;
			l_objSpecialUseTimesDialog.m_ctrlReducedRadioButton.Content = a_data[16].Value;
			l_objSpecialUseTimesDialog.m_ctrlInactivRadioButton.Content = a_data[17].Value;
			// Items 18 and 19 head the start and end groups.
			l_objSpecialUseTimesDialog.m_ctrlStartGroupBox.Header = a_data[18].Value;
			l_objSpecialUseTimesDialog.m_ctrlEndGroupBox.Header = a_data[19].Value;
			// Items 20 and 21 are each used twice, labelling the date and time fields of both the
			// start group and the end group.
			l_objSpecialUseTimesDialog.m_ctrlStartDateLabel.Content = a_data[20].Value;
			l_objSpecialUseTimesDialog.m_ctrlStartTimeLabel.Content = a_data[21].Value;
			l_objSpecialUseTimesDialog.m_ctrlEndDateLabel.Content = a_data[20].Value;
			l_objSpecialUseTimesDialog.m_ctrlEndTimeLabel.Content = a_data[21].Value;

			bool l_bDataChanged = false;
			if ( l_objSpecialUseTimesDialog.ShowDialog() == true )
			{	
				// Combo box indices are zero-based, so 1 is added to get month and day numbers. In
				// the first term the integer addition happens before any string concatenation
				// because evaluation runs left to right, so index 2 gives "3." and not "21.".
				string l_strResult = l_objSpecialUseTimesDialog.m_ctrlStartMonthComboBox.SelectedIndex + 1 + "." + 
									( l_objSpecialUseTimesDialog.m_ctrlStartDayComboBox.SelectedIndex + 1 ) + "." + 
									l_objSpecialUseTimesDialog.startQuarterCount + "." + 
									( l_objSpecialUseTimesDialog.m_ctrlEndMonthComboBox.SelectedIndex + 1 ) + "." + 
									( l_objSpecialUseTimesDialog.m_ctrlEndDayComboBox.SelectedIndex + 1 ) + "." + 
									l_objSpecialUseTimesDialog.endQuarterCount + "." + 
									(int)l_objSpecialUseTimesDialog.currentOperationMode;
				
				// Only a differing string counts as a change. Confirming without edits returns
				// false, even though item 0 is rewritten with the same text.
				if ( a_data[0].Value != l_strResult )
				{
					l_bDataChanged = true;
				}

				a_data[0].Value = l_strResult;
				
				// When the stored mode was 100 and the user chose InactiveMode, no change is
				// reported, although item 0 already holds the new string.
				if ( int.Parse( l_vSplitEntry[6] ) == 100 && l_objSpecialUseTimesDialog.currentOperationMode == CEditSpecialUseTimesDialog.OperationMode.InactiveMode )
				{
					l_bDataChanged = false;
				}
			}
			return l_bDataChanged;
		}

		/// <summary>
		/// Aufruf des Editierdialogs der Sommerzeit.
		/// </summary>
		/// <param name="a_data">Alle Parameter als List<ITreeItem></param>
		/// <param name="a_applicationInfo">IXRIRIO Kommunikationsobject (nicht benutzt)</param>
		/// <returns>True für OK; False für Abbruch</returns>
		public static bool EditSummerOperation( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			// Exactly one item is required, carrying the packed day and month.
			if ( a_data == null || a_data.Count != 1 )
			{
				return false;
			}
			int nPackedDate = a_data[0].intValue;

			// The packed value holds the day in the high byte and the month in the low byte.
			int nDay = nPackedDate >> 8;
			int nMonth = nPackedDate & 0xFF;

			CSummerOperationDialog l_objDialog = new CSummerOperationDialog(a_data[0].name, nDay, nMonth)
			{
				Icon = System.Windows.Application.Current.MainWindow.Icon,
				Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive)
			};

			if ( l_objDialog.ShowDialog() == true )
			{
				// The value is packed back in the same layout; day 15 and month 3 give 15 << 8
				// plus 3 = 3843.
				a_data[0].intValue = ( l_objDialog.selectedDay << 8 ) + l_objDialog.selectedMonth;
			}
			// The result is true whether the dialog was confirmed or cancelled. On cancel the item
			// keeps its value.
			return true;
		}

		/// <summary>
		/// Aufruf des Editierdialogs der Zeitprogramme
		/// </summary>
		/// <param name="a_data">Alle Parameter als List<ITreeItem></param>
		/// <param name="a_applicationInfo">IXRIRIO Kommunikationsobject (nicht benutzt)</param>
		/// <returns>True für OK; False für Abbruch</returns>
		public static bool EditTimePrograms( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			// Only null is checked. The indices read below reach item 88, so the list needs at
			// least 89 items.
			if ( a_data == null )
			{
				return false;
			}

			// Items 20 to 23 feed static text members of the control and dialog classes. Every
			// instance shares them, so they are set before the dialog is created.
			CTimeProgramControl.markedTimePeriodCountExceededText = a_data[20].Value;
			CTimeProgramControl.noMarkedTimePeriodText = a_data[21].Value;
			CEditTimeProgramDialog.errorCaption = a_data[22].Value;
			CEditTimeProgramDialog.errorString = a_data[23].Value;

			// Item 0 is compared with == against the day items 1 to 7 to find which day opened the
			// dialog. Day item d gives caller index d - 1 (0 to 6), and the index stays -1 when
			// none matches.
			int l_nCaller = -1;
			for (int l_nDay = 1; l_nDay < 8; l_nDay++) {
				if (a_data[0] == a_data[l_nDay]) { l_nCaller = l_nDay - 1; break; }
			}

			// The dialog receives the seven hex-encoded day programs from items 1 to 7 in order,
			// the caller index and the default value of item 1.
			CEditTimeProgramDialog l_objTimeProgramDialog = new CEditTimeProgramDialog( 
					new List<string>(7) { a_data[1].Value,
										a_data[2].Value,
										a_data[3].Value,
										a_data[4].Value,
										a_data[5].Value,
										a_data[6].Value,
										a_data[7].Value },
										l_nCaller,
										a_data[1].defaultValue )
			{
				// The window title comes from item 25.
				Icon = System.Windows.Application.Current.MainWindow.Icon,
				Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive),
				Title = a_data[25].Value
			};

			// Items 8 to 14 name the seven day controls in the same order as the programs. Items
			// 15 to 19 label the quick-selection buttons, and item 24 heads their group.
			l_objTimeProgramDialog.m_ctrlTimeProgramControl1.weekDayNameString = a_data[8].Value;
			l_objTimeProgramDialog.m_ctrlTimeProgramControl2.weekDayNameString = a_data[9].Value;
			l_objTimeProgramDialog.m_ctrlTimeProgramControl3.weekDayNameString = a_data[10].Value;
			l_objTimeProgramDialog.m_ctrlTimeProgramControl4.weekDayNameString = a_data[11].Value;
			l_objTimeProgramDialog.m_ctrlTimeProgramControl5.weekDayNameString = a_data[12].Value;
			l_objTimeProgramDialog.m_ctrlTimeProgramControl6.weekDayNameString = a_data[13].Value;
			l_objTimeProgramDialog.m_ctrlTimeProgramControl7.weekDayNameString = a_data[14].Value;
			l_objTimeProgramDialog.m_ctrlDefaultValueButton.Content = a_data[15].Value;
			l_objTimeProgramDialog.m_ctrlMoToFrButton.Content = a_data[16].Value;
			l_objTimeProgramDialog.m_ctrlMoToSuButton.Content = a_data[17].Value;
			l_objTimeProgramDialog.m_ctrlSaToSuButton.Content = a_data[18].Value;
			l_objTimeProgramDialog.m_ctrlResetButton.Content = a_data[19].Value;
			l_objTimeProgramDialog.m_ctrlQuickSelectionGroupBox.Header = a_data[24].Value;

			// After confirmation, each day whose hex string changed is written back and then
			// mirrored into that day's switch-point items. Unchanged days and a cancelled dialog
			// leave the items untouched.
			if ( l_objTimeProgramDialog.ShowDialog() == true )
			{
				if ( a_data[1].Value != l_objTimeProgramDialog.m_ctrlTimeProgramControl1.hexEncodedString )
				{
					a_data[1].Value = l_objTimeProgramDialog.m_ctrlTimeProgramControl1.hexEncodedString;
					// The per-day blocks are nine items long and start at 26, 35, 44 and so on up
					// to 80. Each holds the source item, the offset at +1, an item at +2 not read
					// here, and three on/off pairs at +3 to +8.
					CopyWeekdayToOnOffSwitchPoints( a_data[26], a_data[27].intValue, a_data[29], a_data[30],a_data[31], a_data[32],a_data[33], a_data[34] );
				}
				if ( a_data[2].Value != l_objTimeProgramDialog.m_ctrlTimeProgramControl2.hexEncodedString )
				{
					a_data[2].Value = l_objTimeProgramDialog.m_ctrlTimeProgramControl2.hexEncodedString;
					CopyWeekdayToOnOffSwitchPoints( a_data[35], a_data[36].intValue, a_data[38], a_data[39],a_data[40], a_data[41],a_data[42], a_data[43] );
				}
				if ( a_data[3].Value != l_objTimeProgramDialog.m_ctrlTimeProgramControl3.hexEncodedString ) 
				{
					a_data[3].Value = l_objTimeProgramDialog.m_ctrlTimeProgramControl3.hexEncodedString;
					CopyWeekdayToOnOffSwitchPoints( a_data[44], a_data[45].intValue , a_data[47], a_data[48],a_data[49], a_data[50],a_data[51], a_data[52] );
				}
				if ( a_data[4].Value != l_objTimeProgramDialog.m_ctrlTimeProgramControl4.hexEncodedString ) 
				{ 
					a_data[4].Value = l_objTimeProgramDialog.m_ctrlTimeProgramControl4.hexEncodedString;
					CopyWeekdayToOnOffSwitchPoints( a_data[53], a_data[54].intValue , a_data[56], a_data[57],a_data[58], a_data[59],a_data[60], a_data[61] );
				}
				if ( a_data[5].Value != l_objTimeProgramDialog.m_ctrlTimeProgramControl5.hexEncodedString ) 
				{ 
					a_data[5].Value = l_objTimeProgramDialog.m_ctrlTimeProgramControl5.hexEncodedString; 
					CopyWeekdayToOnOffSwitchPoints( a_data[62], a_data[63].intValue , a_data[65], a_data[66],a_data[67], a_data[68],a_data[69], a_data[70] );
				}
				if ( a_data[6].Value != l_objTimeProgramDialog.m_ctrlTimeProgramControl6.hexEncodedString ) 
				{ 
					a_data[6].Value = l_objTimeProgramDialog.m_ctrlTimeProgramControl6.hexEncodedString;
					CopyWeekdayToOnOffSwitchPoints( a_data[71], a_data[72].intValue, a_data[74], a_data[75],a_data[76], a_data[77],a_data[78], a_data[79] );
				}
				if ( a_data[7].Value != l_objTimeProgramDialog.m_ctrlTimeProgramControl7.hexEncodedString ) 
				{ 
					a_data[7].Value = l_objTimeProgramDialog.m_ctrlTimeProgramControl7.hexEncodedString;
					CopyWeekdayToOnOffSwitchPoints( a_data[80], a_data[81].intValue , a_data[83], a_data[84],a_data[85], a_data[86],a_data[87], a_data[88] );
				}
			}
			// Returns true whenever the list is non-null, whether the dialog was confirmed or not.
			return true;
		}

		/// <summary>
		/// Gibt die Zeit aus dem Edit für die Alarmmeldung zurück
		/// </summary>
		/// <param name="a_Daten"></param>
		/// <param name="a_ApplicationInfo"></param>
		/// <returns></returns>
		public static String LiefereZeit( IList<ITreeItem> a_Daten, IApplicationInfo a_ApplicationInfo )
		{
			String				l_strRückgabe;

			// Item 0 is a template, and a null or empty template gives an empty string.
			l_strRückgabe = a_Daten[0].Value;
			if (String.IsNullOrEmpty(l_strRückgabe) == true)
			{
				return "";
			}
			IEasyCommunicationAdapter	l_easyCommunicationAdapter = 
				(IEasyCommunicationAdapter)(a_ApplicationInfo.getAdditionalValue("EasyCommunicationAdapter"));
			// All fields come from one DateTime.Now value, so they describe the same instant.
			DateTime valueOfTime = DateTime.Now;

			// Placeholders are replaced in order and case-sensitively, so "MM" (month) and "mm"
			// (minute) stay apart. Numbers are not zero-padded, so month 3 becomes "3" and minute
			// 7 becomes "7". The digits inserted here cannot match later placeholders, which are
			// letters.
			l_strRückgabe = l_strRückgabe.Replace( "JJJJ" , valueOfTime.Year.ToString());
			l_strRückgabe = l_strRückgabe.Replace( "MM" , valueOfTime.Month.ToString());
			l_strRückgabe = l_strRückgabe.Replace( "TT" , valueOfTime.Day.ToString());
			l_strRückgabe = l_strRückgabe.Replace( "hh" , valueOfTime.Hour.ToString());
			l_strRückgabe = l_strRückgabe.Replace( "mm" , valueOfTime.Minute.ToString());
			l_strRückgabe = l_strRückgabe.Replace( "ss" , valueOfTime.Second.ToString());
		
			return l_strRückgabe;
		}

		/// <summary>
		/// Kopiert einen ON/OFF-Parameter aus dem Wochentag-Editdialog in einen Kanal des Zeitprogramms
		/// </summary>
		/// <param name="a_data">Alle Parameter als List</param>
		/// <param name="a_applicationInfo">IXRIRIO Kommunikationsobject (nicht benutzt)</param>
		/// <returns>True für erfolgreiche Kopie, falsch im Fehlerfall.</returns>
		public static bool CopyOnOffSwitchPointsToWeekday( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			// Exactly nine items are required. Item 0 receives the hex string, item 1 is an
			// offset, item 2 is the number of pairs to read, and items 3 to 8 hold up to three
			// on/off pairs.
			if ( a_data == null || a_data.Count != 9 )
			{
				return false;
			}

			int l_nCounter;

			l_nCounter = 1;
			int l_nOffset = a_data[l_nCounter].intValue;
			++l_nCounter;

			int l_nMaxTimeJump = a_data[l_nCounter].intValue;
			++l_nCounter;
			// With a pair count of 3 the end index is 3 + 6 = 9, the list length. The loop header
			// and the increment in the body each advance once per pass, so each pass consumes one
			// pair. The count must be between 0 and 3 to stay within the nine items.
			int l_nEndIndex = l_nCounter + l_nMaxTimeJump * 2; 
			SortedList<int, int> l_objMarkedItems = new SortedList<int, int>(l_nMaxTimeJump);
			for (; l_nCounter < l_nEndIndex; l_nCounter++) {
				int l_nFirstTimeJump = a_data[l_nCounter].intValue - l_nOffset;
				++l_nCounter;
				int l_nSecondTimeJump = a_data[l_nCounter].intValue - l_nOffset;
				// The offset is subtracted from both points. A pair with equal on and off points
				// is dropped as empty, and when a start point repeats only the first pair is kept.
				// Example: offset 0 and pairs (6,22), (0,0), (6,10) leave only 6 to 22.
				if ( l_nFirstTimeJump != l_nSecondTimeJump && !l_objMarkedItems.ContainsKey(l_nFirstTimeJump) )
				{
					l_objMarkedItems.Add(l_nFirstTimeJump, l_nSecondTimeJump );	
				}
			}
			// The periods become a bool list and then the hex string form that the time-program
			// dialog edits.
			String l_strResult = CTimeProgramCodec.convertBoolListToHexString( CTimeProgramCodec.convertOnOffSwitchPointsToBoolList( l_objMarkedItems ) );
			a_data[0].Value = l_strResult;
			
			return true;
		}
		#region Hilfsmethoden
		/// <summary>
		/// Kopiert einen Kanal des Zeitprogramms in die ON/OFF-Parameter des Wochentag-Editdialogs
		/// </summary>
		/// <param name="a_caller"></param>
		/// <param name="a_nOffset"></param>
		/// <param name="a_onSwitchPoint1"></param>
		/// <param name="a_offSwitchPoint1"></param>
		/// <param name="a_onSwitchPoint2"></param>
		/// <param name="a_offSwitchPoint2"></param>
		/// <param name="a_onSwitchPoint3"></param>
		/// <param name="a_offSwitchPoint3"></param>
		private static void CopyWeekdayToOnOffSwitchPoints( ITreeItem a_caller, int a_nOffset,
														ITreeItem a_onSwitchPoint1, ITreeItem a_offSwitchPoint1, 
														ITreeItem a_onSwitchPoint2, ITreeItem a_offSwitchPoint2,
														ITreeItem a_onSwitchPoint3, ITreeItem a_offSwitchPoint3)
		{
			// This is the reverse of CopyOnOffSwitchPointsToWeekday: the hex string is decoded
			// into start-to-end periods sorted by start point.
			SortedList<int, int> l_objMarkedItems = CTimeProgramCodec.convertBoolListToOnOffSwitchPoints( 
				CTimeProgramCodec.convertHexStringToBoolList( a_caller.Value  ) );
			int l_nCounter = 0;
			//Standardwerte:
			a_onSwitchPoint1.intValue = 0;
			// All six points are zeroed first, so slots without a period end up as 0 and 0.
			a_offSwitchPoint1.intValue = 0;
			a_onSwitchPoint2.intValue = 0;
			a_offSwitchPoint2.intValue = 0;
			a_onSwitchPoint3.intValue = 0;
			a_offSwitchPoint3.intValue = 0;

			// Periods are visited in ascending start order. The first two fill slots 1 and 2, and
			// every later one overwrites slot 3, so with four periods slot 3 holds the fourth. The
			// offset is added back: offset 10 and period 6 to 22 give 16 and 32.
			foreach( KeyValuePair<int , int> l_objPeriod in l_objMarkedItems )
			{
				if ( l_nCounter == 0 )
				{
					a_onSwitchPoint1.intValue = l_objPeriod.Key	+ a_nOffset;
					a_offSwitchPoint1.intValue = l_objPeriod.Value	+ a_nOffset;
				}
				else if ( l_nCounter == 1 )
				{
					a_onSwitchPoint2.intValue = l_objPeriod.Key	+ a_nOffset;
					a_offSwitchPoint2.intValue = l_objPeriod.Value	+ a_nOffset;
				}
				else 
				{
					a_onSwitchPoint3.intValue = l_objPeriod.Key	+ a_nOffset;
					a_offSwitchPoint3.intValue = l_objPeriod.Value	+ a_nOffset;
				}
				++l_nCounter;
			}
		}

		/// <summary>
		/// Kopiert die Sonderbetriebszeit in die Editdialog-Parameter für eine Sonderbetriebszeit
		/// </summary>
		/// <param name="a_data">Alle Parameter als List</param>
		/// <param name="a_applicationInfo">IXRIRIO Kommunikationsobject (nicht benutzt)</param>
		/// <returns>True für erfolgreiche Kopie, falsch im Fehlerfall.</returns>
		public static bool CopySingleSpecialUseTimeParametersToSpecialUseTime( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			// Exactly eight items are required. Item 0 receives items 1 to 7 joined with dots, the
			// format that EditSpecialUseTimes parses.
			if ( a_data == null || a_data.Count != 8 )
			{
				return false;
			}
			a_data[0].Value =	a_data[1].Value + "." +
								a_data[2].Value + "." +
								a_data[3].Value + "." +
								a_data[4].Value + "." +
								a_data[5].Value + "." +
								a_data[6].Value + "." +
								a_data[7].Value ;
			
			return true;
		}

		/// <summary>
		/// Kopiert die Editdialog-Parameter für eine Sonderbetriebszeit in die Sonderbetriebszeit
		/// </summary>
		/// <param name="a_data">Alle Parameter als List</param>
		/// <param name="a_applicationInfo">IXRIRIO Kommunikationsobject (nicht benutzt)</param>
		/// <returns>True für erfolgreiche Kopie, falsch im Fehlerfall.</returns>
		public static bool CopySpecialUseTimeToSingleSpecialUseTimeParameters( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo )
		{
			if ( a_data == null || a_data.Count != 8 )
			{
				return false;
			}

			// Item 0 is split at dots into items 1 to 7. Fewer than seven parts throws an index
			// exception, and extra parts are ignored.
			String[] l_vSplitEntry = a_data[0].Value.Split( new char[] {'.'} );
			a_data[1].Value = l_vSplitEntry[0];
			a_data[2].Value = l_vSplitEntry[1];
			a_data[3].Value = l_vSplitEntry[2];
			a_data[4].Value = l_vSplitEntry[3];
			a_data[5].Value = l_vSplitEntry[4];
			a_data[6].Value = l_vSplitEntry[5];
			a_data[7].Value = l_vSplitEntry[6];

			return true;
		}

		/// <summary>
		/// Liefert die Bildquelle zu einem Bild im angegebenen Verzeichnis.
		/// </summary>
		/// <param name="a_strApplicationPath">Das Verzeichnis des Bildes</param>
		/// <param name="a_strImageName">Der Name des Bildes</param>
		/// <returns>Die Bildquelle</returns>
		protected static ImageSource getImageSource( string a_strApplicationPath, string a_strImageName )
		{
			// Combining and then splitting again lets the image name carry a subfolder:
			// "icons\ok.png" becomes file "ok.png" in the icons folder under the module directory.
			// An absolute image name makes Path.Combine ignore the module directory.
			string l_strFullPath = Path.Combine( a_strApplicationPath, a_strImageName );
			return CIconManager.getImage( Path.GetFileName( l_strFullPath ), Path.GetDirectoryName( l_strFullPath ) );
		}
		#endregion

		#region Rechenmethoden

		/// <summary>
		/// Berechnet die eingestellte Stellzeit basierend auf der Nennstellzeit und den eingestellten Nenn-/Sollwert-Parametern.
		/// </summary>
		/// <param name="a_Data">Die Parameter für die Berechnung</param>
		/// <param name="a_ApplicationInfo">IXRIRIO Kommunikationsobject (nicht benutzt)</param>
		/// <returns>true wenn alles ok.</returns>
		public static bool StellzeitBerechnen( IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo  )
		{
			// Item 0 receives the result and items 1 to 4 supply the inputs.
			double	l_dStellzeitNennwert;		// Nennstellzeit aus Anlage
			double	l_dSollwertNennwert;		// Sollwert-Nennwert aus Anlage
			double	l_dSollwertParameter;		// Sollwert-Parameter
			double	l_dNennauslenkung;			// Nennstellhub aus Anlage

			// Parameter lesen
			l_dStellzeitNennwert	= a_Data[1].doubleValue;
			l_dSollwertNennwert		= a_Data[2].doubleValue;

			// The result is Nennstellzeit * Sollwert-Nennwert / 100 / Sollwert-Parameter *
			// Nennauslenkung. For example, 60, 100, 50 and 2 give 60 * 100 / 100 = 60, then 60 /
			// 50 = 1.2, then 1.2 * 2 = 2.4.
			l_dSollwertParameter	= a_Data[3].doubleValue;
			l_dNennauslenkung		= a_Data[4].doubleValue;

			// Division durch Null verhindern
			if ( l_dSollwertParameter == 0.0 )
			{
				// A zero setpoint parameter writes 0 and still reports success.
				a_Data[0].doubleValue	= 0.0;
				return true;
			}

			// Nennweitenfaktor berechnen
			double l_dFactor = (l_dStellzeitNennwert * l_dSollwertNennwert) / 100.0 / l_dSollwertParameter;

			// Rückgabewert berechnen
			a_Data[0].doubleValue =	l_dFactor * l_dNennauslenkung;

			// Every path that reaches here or the zero check returns true.
			return true;
		}

		/// <summary>
		/// Dialog Anlage
		/// </summary>
		/// <param name="a_Data"></param>
		/// <param name="a_ApplicationInfo"></param>
		/// <returns></returns>
		public static bool EditAnlage( IList<ITreeItem> a_Data, IApplicationInfo a_ApplicationInfo )
		{
			//Item laden
			if (a_Data.Count < 6)
			{
				// Fewer than six items returns false before anything is read.
				return false;
			}
			// Further down, the shared language resource manager is switched to the application's
			// language before the dialog is built.
			IMessageBoxProvider MessageBoxProvider = (IMessageBoxProvider)(a_ApplicationInfo.getAdditionalValue("MessageBoxProvider"));
			List<Tuple<int, string, Brush>> facilityCategoryData = new List<Tuple<int, string, Brush>>();
			List<CDialogAnlagenauswahl.TFacilityData> facilityData = new List<CDialogAnlagenauswahl.TFacilityData>();
			((CBaseLanguageResourceManager)(CTrovisE71LanguageManager.ressourceManager)).setLanguage(a_ApplicationInfo.language);

			// Layout: item 0 is unused. Item 1 is the current facility item, whose intValue
			// preselects the facility and which receives the result. Items 2 and 3 are the VDI and
			// VDE flags, item 4 is the category count N, then come N triples, one skipped count,
			// the record size M and the facility records.
			int index = 0;
			//erster Eintrag wird nicht benutzt
			++index;

			ITreeItem currentFacilityItem = a_Data[index];
			++index;

			// Convert.ToBoolean accepts "True" or "False" in any case, and a null string gives
			// false. Other text throws a FormatException, which is not caught here.
			bool showVDIFacilities = Convert.ToBoolean(a_Data[index].Value);
			++index;

			bool showVDEFacilities = Convert.ToBoolean(a_Data[index].Value);
			++index;

			int facilityCategoryDataCount = a_Data[index].intValue;
			++index;

			// Each category triple holds the name at i, a number at i+1 and the brush text at i+2.
			// With N = 2 the loop reads items 5 to 7 and 8 to 10.
			for (int i = index; i < facilityCategoryDataCount * 3 + index; i += 3)
			{
				try {
				facilityCategoryData.Add( new Tuple<int, string, Brush>(
							a_Data[i + 1].intValue,
							a_Data[i].Value,
							(Brush)(new BrushConverter().ConvertFromString(a_Data[i + 2].Value))
						));
				}
				catch(FormatException except)
				{
					// Brush text that cannot be parsed is shown together with the exception, and
					// the method returns false before any dialog opens.
					MessageBoxProvider.Show( a_Data[i+2].Value, except);
					return false;
				}	
			}
			index += facilityCategoryDataCount * 3;
			
			//Anzahl der Anlagendaten, wird derzeit nicht benutzt
			++index;
			
			// Continuing the example, index 11 is the skipped count, M sits at 12 and the records
			// start at 13.
			int facilityDataMemberCount = a_Data[index].intValue;
			++index;
			
			// Records run to the end of the list, each M items long with only the first five read.
			// M must be at least 1 for the loop to advance, and the remaining items must form
			// whole records of at least five items.
			for (int i = index; i < a_Data.Count; ) {
				facilityData.Add( new CDialogAnlagenauswahl.TFacilityData(
							a_Data[i].intValue,
							a_Data[i+1].Value.ToString(),
							(CDialogAnlagenauswahl.EFacilityCategories)a_Data[i+2].intValue,
							a_Data[i+3].Value.ToString(),
							a_Data[i+4].Value.ToString()
						));
				i = i + facilityDataMemberCount;
			}
			
			// The current facility's intValue tells the dialog which facility to preselect.
			CDialogAnlagenauswahl dialog = new CDialogAnlagenauswahl( currentFacilityItem.intValue, facilityData, a_ApplicationInfo )
				{
					Icon = System.Windows.Application.Current.MainWindow.Icon,
					Owner = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.IsActive)
				};
			// init receives the VDI and VDE filter flags and the category list before the dialog
			// is shown.
			dialog.init( showVDIFacilities, showVDEFacilities, facilityCategoryData );
			bool result = false;

			if ( dialog.ShowDialog() == true )
			{
				// On confirmation the chosen facility id is written as text into item 1. A
				// cancelled dialog leaves the item alone and returns false.
				currentFacilityItem.Value = ( dialog.currentFacility.id.ToString() );
				result = true;
			}
            
			return result;
		}
		#endregion

		#endregion

		#endregion
	}
}
