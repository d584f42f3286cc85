/*
 * Runs a WPF dialog that lets the user put a connected device into two manual levels, one for stem
 * adjustment and one for a binary output, shows live percent values, and sends the manual
 * commands. All device traffic goes through the injected IEasyCommunicationAdapter. Calls are
 * counted in m_nAusstehendeKommunikation, and the readAsync/writeAsync wrappers also de-duplicate
 * them per command name in two pending lists, which the adapter's result and error events drain. A
 * one-second timer started on Loaded polls the displayed values. A half-second timer, which runs
 * only while a level checkbox is checked, sends a keep-alive trigger every five seconds, pushes
 * slider changes and measures the activation timeout. The command name properties must be set
 * before the window loads, because Loaded already issues reads with them, and closing is deferred
 * until pending communication has answered.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using System.Windows.Controls.Primitives;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisE71Functions
{
	public partial class CDialogHandebene5724 : System.Windows.Window
	{
		#region DependencyProperties

		/// <summary>
		/// Display texts for the three percent values, bound through DataContext = this. They start
		/// as "100" until the first read result replaces them with formatted text, "---" or "?".
		/// </summary>
		public static DependencyProperty wertHubAntriebInProzentProperty = DependencyProperty.Register("wertHubAntriebInProzent", typeof(string), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata("100"));
		public static DependencyProperty wertRegelabweichungInProzentProperty = DependencyProperty.Register("wertRegelabweichungInProzent", typeof(string), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata("100"));
		public static DependencyProperty wertStellwertInProzentProperty = DependencyProperty.Register("wertStellwertInProzent", typeof(string), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata("100"));
		/// <summary>
		/// Flags that enable the stem-adjustment and binary-output controls. They become true only
		/// after the device confirms the matching release read, and false on error, device-side
		/// deactivation or an unconfirmed release.
		/// </summary>
		protected static DependencyProperty stangenbewegungControlAktivierungProperty = DependencyProperty.Register("stangenbewegungControlAktivierung", typeof(bool), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(false));
		protected static DependencyProperty binaerausgangControlAktivierungProperty = DependencyProperty.Register("binaerausgangControlAktivierung", typeof(bool), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(false));

		public string wertHubAntriebInProzent
		{
			get { return (string)GetValue(wertHubAntriebInProzentProperty); }
			set { SetValue(wertHubAntriebInProzentProperty, value); }
		}

		public string wertRegelabweichungInProzent
		{
			get { return (string)GetValue(wertRegelabweichungInProzentProperty); }
			set { SetValue(wertRegelabweichungInProzentProperty, value); }
		}

		public string wertStellwertInProzent
		{
			get { return (string)GetValue(wertStellwertInProzentProperty); }
			set { SetValue(wertStellwertInProzentProperty, value); }
		}

		protected bool stangenbewegungControlAktivierung
		{
			get { return (bool)GetValue(stangenbewegungControlAktivierungProperty); }
			set { SetValue(stangenbewegungControlAktivierungProperty, value); }
		}

		protected bool binaerausgangControlAktivierung
		{
			get { return (bool)GetValue(binaerausgangControlAktivierungProperty); }
			set { SetValue(binaerausgangControlAktivierungProperty, value); }
		}

		/// <summary>
		/// Bound icon slots, each filled from the plain icon properties below (iconLock, iconActiv,
		/// iconInactiv and the arrows), so those must be assigned before Loaded or the images stay
		/// null. iconFreigabeDerHandebeneImageSource is shared by both manual levels, so whichever
		/// release read arrives last decides it.
		/// </summary>
		public static DependencyProperty iconFreigabeDerHandebeneImageSourceProperty = DependencyProperty.Register("iconFreigabeDerHandebeneImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
		public static DependencyProperty iconStangeEinfahrenImageSourceProperty = DependencyProperty.Register("iconStangeEinfahrenImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
		public static DependencyProperty iconStangeAusfahrenImageSourceProperty = DependencyProperty.Register("iconStangeAusfahrenImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
		public static DependencyProperty iconNormierterStellwertImageSourceProperty = DependencyProperty.Register("iconNormierterStellwertImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
		public static DependencyProperty iconStellungsmeldungInProzentImageSourceProperty = DependencyProperty.Register("iconStellungsmeldungInProzentImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
		public static DependencyProperty iconNormierteStellungsmeldungImageSourceProperty = DependencyProperty.Register("iconNormierteStellungsmeldungImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
		public static DependencyProperty iconAbsoluteStellungsmeldungImageSourceProperty = DependencyProperty.Register("iconAbsoluteStellungsmeldungImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
		public static DependencyProperty iconFehlermeldungAusgebenImageSourceProperty = DependencyProperty.Register("iconFehlermeldungAusgebenImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));
		public static DependencyProperty iconBinaerausgangImageSourceProperty = DependencyProperty.Register("iconBinaerausgangImageSource", typeof(ImageSource), typeof(CDialogHandebene5724), new FrameworkPropertyMetadata(null));

		public ImageSource iconFreigabeDerHandebeneImageSource
		{
			get { return (ImageSource)GetValue(iconFreigabeDerHandebeneImageSourceProperty); }
			set { SetValue(iconFreigabeDerHandebeneImageSourceProperty, value); }
		}

		public ImageSource iconStangeEinfahrenImageSource
		{
			get { return (ImageSource)GetValue(iconStangeEinfahrenImageSourceProperty); }
			set { SetValue(iconStangeEinfahrenImageSourceProperty, value); }
		}

		public ImageSource iconStangeAusfahrenImageSource
		{
			get { return (ImageSource)GetValue(iconStangeAusfahrenImageSourceProperty); }
			set { SetValue(iconStangeAusfahrenImageSourceProperty, value); }
		}

		public ImageSource iconNormierterStellwertImageSource
		{
			get { return (ImageSource)GetValue(iconNormierterStellwertImageSourceProperty); }
			set { SetValue(iconNormierterStellwertImageSourceProperty, value); }
		}

		public ImageSource iconStellungsmeldungInProzentImageSource
		{
			get { return (ImageSource)GetValue(iconStellungsmeldungInProzentImageSourceProperty); }
			set { SetValue(iconStellungsmeldungInProzentImageSourceProperty, value); }
		}

		public ImageSource iconNormierteStellungsmeldungImageSource
		{
			get { return (ImageSource)GetValue(iconNormierteStellungsmeldungImageSourceProperty); }
			set { SetValue(iconNormierteStellungsmeldungImageSourceProperty, value); }
		}

		public ImageSource iconAbsoluteStellungsmeldungImageSource
		{
			get { return (ImageSource)GetValue(iconAbsoluteStellungsmeldungImageSourceProperty); }
			set { SetValue(iconAbsoluteStellungsmeldungImageSourceProperty, value); }
		}

		public ImageSource iconFehlermeldungAusgebenImageSource
		{
			get { return (ImageSource)GetValue(iconFehlermeldungAusgebenImageSourceProperty); }
			set { SetValue(iconFehlermeldungAusgebenImageSourceProperty, value); }
		}

		public ImageSource iconBinaerausgangImageSource
		{
			get { return (ImageSource)GetValue(iconBinaerausgangImageSourceProperty); }
			set { SetValue(iconBinaerausgangImageSourceProperty, value); }
		}

		#endregion

		#region Enums

		/// <summary>
		/// Flag state of the stem-adjustment level. Checking its checkbox sets exactly
		/// betriebsebeneAktivierungAngefordert (2), and a nonzero status read ORs in
		/// betriebsebeneAktivierungErfolgreich (4), giving 6, the only value at which a device-side
		/// "0" release resets the level. A status read that arrives while the state is deaktiviert
		/// gives 1 | 4 = 5, and that reset does not fire.
		/// </summary>
		[Flags]
		protected enum TStatusBetriebsebene : int
		{
			deaktiviert = 1,
			betriebsebeneAktivierungAngefordert = 2,
			betriebsebeneAktivierungErfolgreich = 4,
			betriebsebeneDeaktiviertVonGerät = 8,
		}

		#endregion

		#region Properties

		/// <summary>
		/// Command names used as adapter item keys. Results are matched to them by string equality,
		/// so if two names were equal, a single result would run every matching branch in the read
		/// handler.
		/// </summary>
		public string					gerät { get; set; }
		public string					commandTriggerTestmodus { get; set; }
		public string					commandStatusHubverstellung { get; set; }
		public string					commandStellwertInProzent { get; set; }
		public string					commandHubAntriebInProzent { get; set; }
		public string					commandRegelabweichungInProzent { get; set; }
		public string					commandNormierterHandStellwertInProzent { get; set; }
		public string					commandZustandStangenbewegung { get; set; }
		public string					commandFreigabeBinaerausgang { get; set; }
		public string					commandZustandBinaerausgang { get; set; }
		public string					commandFreigabeHubverstellung { get; set; }
		/// <summary>
		/// Source images that the handlers copy into the bound icon slots.
		/// </summary>
		public System.Windows.Media.ImageSource iconLock { get; set; }
		public System.Windows.Media.ImageSource iconActiv { get; set; }
		public System.Windows.Media.ImageSource iconInactiv { get; set; }
		public System.Windows.Media.ImageSource iconArrowDown { get; set; }
		public System.Windows.Media.ImageSource iconArrowUPAndDown { get; set; }
		public System.Windows.Media.ImageSource iconArrowUP { get; set; }
		public System.Windows.Media.ImageSource iconSensorBreak { get; set; }

		#endregion

		#region Fields

		/// <summary>
		/// Last slider value sent to the device. It is NaN until the first write, and NaN compares
		/// unequal to every value, so the first change check passes.
		/// </summary>
		protected double					m_fLastPositionValue = double.NaN;
		/// <summary>
		/// Last numeric set point and stem percentages, stored only from reads that were not one of
		/// the special TV codes.
		/// </summary>
		protected double					m_fLetzterStellwertInProzent = double.NaN;
		protected double					m_fLetzerHubInProzent = double.NaN;
		/// <summary>
		/// Milliseconds since a level was checked, or -1 when no activation is being watched.
		/// m_Timer_Tick adds 500 only while the value is at least 0, and the release read treats
		/// more than 2000 as an unconfirmed activation.
		/// </summary>
		protected int						m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
		protected int						m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;
		/// <summary>
		/// en-GB culture, whose decimal separator is '.'.
		/// </summary>
		protected System.Globalization.CultureInfo m_ParsingCultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
		protected TStatusBetriebsebene		m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;

		#endregion

		#region Constants

		/// <summary>
		/// The keep-alive trigger goes out once the m_Timer ticks have added up to TRIGGER_INTERVAL
		/// ms. Each tick adds TIMER_DURATION, and the slider is pushed on ticks whose running total
		/// is a multiple of GERAETEWERTE_TIMER_DURATION, which is also the poll period.
		/// </summary>
		protected const int                 TRIGGER_INTERVAL = 5000;
		protected const int                 TIMER_DURATION = 500;
		protected const int                 GERAETEWERTE_TIMER_DURATION = 1000;

		protected const int                 ON = 1;
		protected const int                 OFF = 0;

		// Button-Commands
		protected const int					NOTHING = 0;
		/// <summary>
		/// Values written to the stem-movement command. NOTHING stops any movement or normalized
		/// positioning.
		/// </summary>
		protected const int				    STANGE_EINFAHREN = 1;
		protected const int				    STANGE_AUSFAHREN = 2;
		protected const int                 STANGE_NOMINAL = 4;
		protected const int                 NORMALIZED_POSITION_FEEDBACK = 1;
		protected const int                 ABSOLUT_POSITION_FEEDBACK = 2;
		protected const int                 ISSUE_ERROR_MESSAGE = 4;

		// TV-Änderung für V2.7 (4.2.1.0):
		// Geräte mit einer kleineren Software-Version senden noch Werte ohne Nachkommastelle. Deshalb zuerst die Werte abfangen, die das Gerät
		// auch dann verschickt, wenn auf einer V2.7 angeschlossen wurde (siehe DBSW 3.0).
		protected const string 				TV_SENSORBRUCH = "3000";
		/// <summary>
		/// Matched as exact strings against the read Value, so both the integer form and the
		/// one-decimal form must be listed. Any other text goes to formatString.
		/// </summary>
		protected const string 				TV_SENSORBRUCH_FLOAT = "300.0";
		protected const string 				TV_SENSORWERT_NICHT_ERFASST = "3001";
		protected const string 				TV_SENSORWERT_NICHT_ERFASST_FLOAT = "300.1";
		protected const string 				TV_UNDEFINIERT = "3002";
		protected const string 				TV_UNDEFINIERT_FLOAT = "300.2";
		/// <summary>
		/// Decimal places handed to formatString; the three percent displays use one.
		/// </summary>
		protected const int					LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES = 1;
		protected const int					LENGTH_BEHIND_COMMA_FOR_MILLI_AMPERE_VALUES = 1;
		protected const int					LENGTH_BEHIND_COMMA_FOR_NON_PERCENT_VALUES = 2;
		protected const string				EINHEIT_VOLT = "V";
		protected const string				EINHEIT_MILLI_AMPERE = "mA";
		/// <summary>
		/// Grace time in ms after a level is checked. With 500 ms ticks the counter reads 2000
		/// after four ticks, which is still accepted, and 2500 after the fifth, the first value
		/// treated as a timeout.
		/// </summary>
		protected const int                 REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG = 2000;
		/// <summary>
		/// Text values of the release reads, compared to Value as strings, so for example "1.0"
		/// would match neither.
		/// </summary>
		protected const string				HANDEBENE_DEAKTIVIERT = "0";
		protected const string				HANDEBENE_AKTIVIERT = "1";
		protected const string				GERAET_5724_8 = "5724-8";

		#endregion

		#region Class-Attributes

		/// <summary>
		/// m_Timer drives the keep-alive, slider writes and timeout counting while a level is
		/// checked. m_GeraetewerteTimer polls the displayed values from Loaded until closing
		/// starts.
		/// </summary>
		protected DispatcherTimer           m_Timer;
		protected DispatcherTimer			m_GeraetewerteTimer;
		protected IApplicationInfo			m_ApplicationInfo;
		protected IEasyCommunicationAdapter m_CommunicationAdapter;
		protected IMessageBoxProvider		m_MessageBoxProvider;

		/// <summary>
		/// Milliseconds in the current trigger cycle, from 0 to 5000, reset to 0 on the tick that
		/// reaches TRIGGER_INTERVAL.
		/// </summary>
		protected int						m_nMilliseconds;
		/// <summary>
		/// Handed back as DialogResult by the close button; the error handler sets it to false.
		/// </summary>
		protected bool						m_bReturnCode;
		protected bool						m_bManualLevelActivatedOnClick;
		protected bool						m_bHandebeneStangenverstellungAktiviert;
		protected bool						m_bHandebeneBinaerausgangAktiviert;
		/// <summary>
		/// Number of adapter calls still awaiting a result. Every direct adapter write raises it,
		/// and the wrappers raise it only when they actually send. The write result handler lowers
		/// it for every result, the read handler only for listed reads, and the error handler sets
		/// it to 0.
		/// </summary>
		protected int					    m_nAusstehendeKommunikation;
		/// <summary>
		/// Set when a close was deferred. The result handlers then call Close again, so the close
		/// is retried after each answer.
		/// </summary>
		protected bool						m_bFensterSchliessen;
		/// <summary>
		/// True only while a read result is being copied into the slider, so that change is neither
		/// flagged as a user change nor written back.
		/// </summary>
		protected bool						m_bDeaktiviereNormierterStellwertBeiSchreibvorgang;
		/// <summary>
		/// Set by a valid slider change or by turning on the normalized button, and cleared once
		/// the value has been written.
		/// </summary>
		protected bool						m_bNormierterStellwertGeaendert;
		/// <summary>
		/// Commands pending through readAsync/writeAsync. A command in a list is not sent again
		/// until its result removes it.
		/// </summary>
		protected List<string>				m_ListAusstehendeLeseKommandos;
		protected List<string>				m_ListAusstehendeSchreibKommandos;

		#endregion

		#region Event-Methods

		public CDialogHandebene5724(IEasyCommunicationAdapter a_CommunicationAdapter, IMessageBoxProvider a_MessageBoxProvider, IApplicationInfo a_ApplicationInfo)
		{
			// InitializeComponent must run first because the code below uses XAML-named controls.
			InitializeComponent();
			// Takes the main window's icon, so Application.Current.MainWindow must be set when
			// this dialog is constructed.
			this.Icon = System.Windows.Application.Current.MainWindow.Icon;

			// XAML bindings resolve against this window's own dependency properties.
			this.DataContext = this;

			m_CommunicationAdapter = a_CommunicationAdapter;
			m_MessageBoxProvider = a_MessageBoxProvider;

			m_ApplicationInfo = a_ApplicationInfo;
			m_ListAusstehendeLeseKommandos = new List<string>();
			m_ListAusstehendeSchreibKommandos = new List<string>();
			
			// Both timers are only created here: m_GeraetewerteTimer starts in Window_Loaded, and
			// m_Timer starts when a level checkbox is checked.
			m_Timer = new DispatcherTimer();
			m_Timer.Tick += new EventHandler(m_Timer_Tick);
			m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);

			m_GeraetewerteTimer = new DispatcherTimer();
			m_GeraetewerteTimer.Tick += new EventHandler(m_GeraetewerteTimer_Tick);
			m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);

	        // Replaces the default context menus of these two controls with empty ones.
	        m_ctrlTextBoxHubAntrieb.ContextMenu = new ContextMenu();
			m_ctrlNumericSliderNormierterStellwert.ContextMenu = new ContextMenu();
		}

		/// <summary>
		/// Sets the application's language on the resource manager, translates the whole window,
		/// then sets the title, labels and headers explicitly by resource key. Every toggle button
		/// starts with the "AUS" text, matching its unchecked state.
		/// </summary>
		protected void translateWindow()
		{
			CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
			CTrovisE71LanguageManager.ressourceManager.translateControl(this);

			this.Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
			m_ctrlLabelStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellwert");
			m_ctrlLabelRegelabweichung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneRegeldifferenz");
			m_ctrlTextBlockStangenverstellungGroupBoxHeader.Text = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
			m_ctrlLabelHubAntrieb.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
			m_ctrlLabelStangeEinfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
			m_ctrlButtonStangeEinfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
			m_ctrlLabelStangeAusfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
			m_ctrlButtonStangeAusfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
			m_ctrlLabelNormierterStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierterStellwert");
			m_ctrlButtonNormierterStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
			m_ctrlTextBlockAusgaengeGroupBoxHeader.Text = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
			m_ctrlLabelBinaerausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strSchaltausgang");
			m_ctrlButtonBinaerausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
		}
		
		/// <summary>
		/// Per-group icon reset helpers, reused on deactivation so that each group can be reset on
		/// its own.
		/// </summary>
		protected void setStangenverstellungDefaultImages()
		{
			this.iconStangeEinfahrenImageSource = this.iconInactiv;
			this.iconStangeAusfahrenImageSource = this.iconInactiv;
			this.iconNormierterStellwertImageSource = this.iconInactiv;
		}

		protected void setStellungsmeldungDefaultImages()
		{
			this.iconNormierteStellungsmeldungImageSource = this.iconInactiv;
			this.iconAbsoluteStellungsmeldungImageSource = this.iconInactiv;
			this.iconFehlermeldungAusgebenImageSource = this.iconInactiv;
		}

		protected void setBinaerausgangDefaultImages()
		{
			this.iconBinaerausgangImageSource = this.iconInactiv;
		}

		/// <summary>
		/// Sends a read only if the same command is not already pending, so the one-second poll
		/// cannot pile up reads on a slow device. The counter is raised only for a read that is
		/// actually sent, which keeps it in step with the read handler, since that handler counts
		/// down only listed commands.
		/// </summary>
		protected void readAsync(string a_strKommando)
		{
			if (m_ListAusstehendeLeseKommandos.Contains(a_strKommando))
			{
			    return;
			}

            m_ListAusstehendeLeseKommandos.Add(a_strKommando);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(a_strKommando);
		}

		/// <summary>
		/// Widens the value to double for the adapter call; for example, ON becomes 1.0.
		/// </summary>
		protected void writeAsync(string a_strKommando, int a_nValue)
		{
			writeAsync(a_strKommando, (double)a_nValue);
		}

		/// <summary>
		/// Same de-duplication as readAsync, keyed by command name only, so a second write of the
		/// same command with a different value is dropped while the first is pending.
		/// </summary>
		protected void writeAsync(string a_strKommando, double a_fValue)
		{
			if (m_ListAusstehendeSchreibKommandos.Contains(a_strKommando))
			{
			    return;
			}

            m_ListAusstehendeSchreibKommandos.Add(a_strKommando);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(a_strKommando, a_fValue);
		}

		/// <summary>
		/// Gibt true zurück, wenn eine der Handebenen aktiv ist, ansonsten false.
		/// </summary>
		/// <returns>Status der Handebenen</returns>
		protected bool istEineHandebeneAktiv()
		{
			// True if either local level flag is set. These flags follow the checkboxes, not the
			// device's confirmation.
			if (m_bHandebeneStangenverstellungAktiviert || m_bHandebeneBinaerausgangAktiviert)
			{
			    return true;
			}
		        
			return false;
		}

		/// <summary>
		/// Sofern mindestens eine Handebene im Formular aktiv ist, müssen die GET- und SET-Kommandos innerhalb eines bestimmten Zeitintervalls 
		/// (“triggeringTime”) ausgeführt sein, ansonsten wird die aktive Handebene im Gerät vorsorglich deaktiviert!
		/// </summary>
		protected void checkTriggerCommand()
		{
			// No keep-alive is sent while no level is checked.
			if (!istEineHandebeneAktiv())
			{
			    return;
			}

			// Called on every tick, but only the tick on which the counter reached 5000 sends,
			// because m_Timer_Tick resets the counter right afterwards. The call goes through
			// writeAsync, so a trigger that is still pending is not sent twice.
			if (m_nMilliseconds >= TRIGGER_INTERVAL)
			{
                writeAsync(this.commandTriggerTestmodus, ON);
			}
		}

		/// <summary>
		/// Poll set for the one-second timer: the three percent values and both release states.
		/// </summary>
		protected void readDeviceValues()
		{
			readAsync(this.commandStellwertInProzent);
			readAsync(this.commandHubAntriebInProzent);
			readAsync(this.commandRegelabweichungInProzent);
			readAsync(this.commandFreigabeHubverstellung);
			readAsync(this.commandFreigabeBinaerausgang);
		}

		/// <summary>
		/// Read once on Loaded. The result sets the slider without marking it as changed.
		/// </summary>
		protected void readDeviceParameters()
		{
			readAsync(this.commandNormierterHandStellwertInProzent);
		}
		
		/// <summary>
		/// TV-Änderung für V2.7 (4.2.1.0): Kürzen bzw. Auffüllen von Werten auf die angegebene Anzahl Nachkommastellen
		/// </summary>
		/// <param name="a_strInputString"></param>
		/// <param name="a_nLengthBehindComma"></param>
		/// <returns></returns>
		protected string formatString(string a_strInputString, int a_nLengthBehindComma)
		{
			// A null input comes back as null. No rounding is done: surplus digits are cut off.
			string strOutputString = a_strInputString;
			if (a_strInputString != null && a_strInputString.Contains("."))
			{
				int nIndex = a_strInputString.IndexOf(".");
				// Enough digits to cut. For example, "12.345" with 1 gives index 2 and length 6 >=
				// 5, so the result is "12.3". A leading "." (index 0) goes to the padding branch
				// instead.
				if (nIndex > 0 && a_strInputString.Length >= nIndex + (a_nLengthBehindComma + 2))
				{
					strOutputString = a_strInputString.Substring(0, nIndex + (a_nLengthBehindComma + 1));
				}
				else
				{
					// Pads with zeros up to the wanted digit count, e.g. "12.3" with 2 gives
					// "12.30" and "12." with 1 gives "12.0".
					while (strOutputString.Length < nIndex + a_nLengthBehindComma + 1)
					{
					    strOutputString += "0";
					}
				}
			}
			else if (a_strInputString != null)
			{
				// No decimal point: appends one plus the zeros, so "7" with 1 gives "7.0". With 0
				// decimal places the text is returned unchanged.
				if (a_nLengthBehindComma > 0)
				{
					strOutputString = strOutputString + ".";
					for (int i = 0; i < a_nLengthBehindComma; ++i)
					{
					    strOutputString += "0";
					}
				}
			}

			return strOutputString;
		}

		protected void kommuniziereAenderungVonNormierterStellwert()
		{
			// Skipped while a read result is being copied into the slider.
			if (m_bDeaktiviereNormierterStellwertBeiSchreibvorgang)
			{
                return;
			}

		    // Writes only when a change is flagged and the slider differs from the last sent
		    // value. If the normalized button is off, or a write of this command is still pending,
		    // the flag stays set and the next one-second check tries again.
		    if (m_bNormierterStellwertGeaendert && m_fLastPositionValue != m_ctrlNumericSliderNormierterStellwert.Value)
		    {
                if (m_ctrlButtonNormierterStellwert.IsChecked == true && !m_ListAusstehendeSchreibKommandos.Contains(this.commandNormierterHandStellwertInProzent))
		        {
		            writeAsync(this.commandNormierterHandStellwertInProzent, m_ctrlNumericSliderNormierterStellwert.Value);
                    // Recorded before the result arrives, so the same value is not queued again.
                    m_fLastPositionValue = m_ctrlNumericSliderNormierterStellwert.Value;
		            m_bNormierterStellwertGeaendert = false;
		        }
		    }
		}

		/// <summary>
		/// Methode dient zum manuellen ändern des gedrückten Zustands eines Buttons.
		/// Hierfür wird die Methode onButtonsStateChange() verwendet. Diese wird ansonsten über das Ereignis Button.Click aufgerufen.
		/// </summary>
		/// <param name="a_Button"></param>
		/// <param name="a_bCheckButton"></param>
		protected void simulateButtonClick(ToggleButton a_Button, bool a_bCheckButton)
		{
			// Acts only on a real state change. Unchecking a button that is already unchecked
			// therefore does nothing and sends nothing, which keeps the buttons' mutual unchecking
			// from recursing.
			if (a_Button.IsChecked != a_bCheckButton)
			{
			    a_Button.IsChecked = a_bCheckButton;
			    this.onButtonsStateChange(a_Button);
			}
		}

		protected void onButtonsStateChange(ToggleButton a_Button)
		{
			// Dispatches by XAML control name. Any other toggle button throws, so a new button
			// needs its own case here.
			switch (a_Button.Name)
			{
				case "m_ctrlButtonStangeEinfahren":
					buttonStangeEinfahren_Click();
					break;

				case "m_ctrlButtonStangeAusfahren":
					buttonStangeAusfahren_Click();
					break;

				case "m_ctrlButtonNormierterStellwert":
					buttonNormierterStellwert_Click();
					break;

				case "m_ctrlButtonBinaerausgang":
					buttonBinaerausgang_Click();
					break;

				default:
					throw new Exception("Fehler in: IXRIRIO.TrovisE71Functions.CManualLevel.onButtonsStateChange(). Der Button: \"" + a_Button.Name + "\" ist nicht bekannt.");
			}

			// The button text follows the state left after the handler ran.
			this.setButtonText(a_Button);
		}

		protected void setButtonText(ToggleButton a_ToggleButton)
		{
			// IsChecked.Value throws for a null (indeterminate) state, so these buttons must stay
			// two-state.
			if (a_ToggleButton.IsChecked.Value)
			{
				a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAN");
			}
			else
			{
				a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
			}
		}

		protected void buttonStangeEinfahren_Click()
		{
			// When checked, the other two stem buttons are unchecked first; each one that was on
			// sends NOTHING, so the move-in command is the last one issued.
			if (m_ctrlButtonStangeEinfahren.IsChecked.Value)
			{
                // andere Buttons deaktivieren:
				simulateButtonClick(m_ctrlButtonStangeAusfahren, false);
				simulateButtonClick(m_ctrlButtonNormierterStellwert, false);
			    m_nAusstehendeKommunikation++;
				// Direct adapter write that bypasses the pending-list check, so every click is
				// sent. The counter is still raised so it matches the write result handler.
				m_CommunicationAdapter.writeAsync(this.commandZustandStangenbewegung, STANGE_EINFAHREN);
				this.iconStangeEinfahrenImageSource = iconArrowUP;
			}
			else
			{
                m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(this.commandZustandStangenbewegung, NOTHING);
				this.iconStangeEinfahrenImageSource = iconInactiv;
			}
		}

		/// <summary>
		/// Same as buttonStangeEinfahren_Click, but for moving out with STANGE_AUSFAHREN.
		/// </summary>
		protected void buttonStangeAusfahren_Click()
		{
			if (m_ctrlButtonStangeAusfahren.IsChecked.Value)
			{
                // andere Buttons deaktivieren:
				simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
				simulateButtonClick(m_ctrlButtonNormierterStellwert, false);
				this.iconStangeAusfahrenImageSource = iconArrowDown;
			    m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(this.commandZustandStangenbewegung, STANGE_AUSFAHREN);
			}
			else
			{
				this.iconStangeAusfahrenImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(this.commandZustandStangenbewegung, NOTHING);
			}
		}

		/// <summary>
		/// Selects normalized positioning and lets the slider value go out on the next one-second
		/// check.
		/// </summary>
		protected void buttonNormierterStellwert_Click()
		{
			if (m_ctrlButtonNormierterStellwert.IsChecked.Value)
			{
                // andere Buttons deaktivieren:
				simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
				simulateButtonClick(m_ctrlButtonStangeAusfahren, false);
				this.iconNormierterStellwertImageSource = iconArrowUPAndDown;
			    m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(this.commandZustandStangenbewegung, STANGE_NOMINAL);
                m_bNormierterStellwertGeaendert = true;
                // Moves the last-sent value away from the slider so the check sees a difference
                // and resends the current value even if it is unchanged. For example, last 40 and
                // slider 40 gives 41 != 40; NaN stays NaN, which also compares unequal.
                m_fLastPositionValue = m_fLastPositionValue + 1;
			}
			else
			{
				this.iconNormierterStellwertImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(this.commandZustandStangenbewegung, NOTHING);
			}
		}

		protected void buttonBinaerausgang_Click()
		{
			// The binary output does not depend on the stem buttons, so no other button is
			// unchecked here.
			if (m_ctrlButtonBinaerausgang.IsChecked.Value)
			{
				this.iconBinaerausgangImageSource = iconActiv;
			    m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(this.commandZustandBinaerausgang, ON);
			}
			else
			{
				this.iconBinaerausgangImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(this.commandZustandBinaerausgang, OFF);
			}
		}

		protected bool istTextDezimalzahl(string a_strText)
		{
            // Accepts only characters for which Char.IsDigit is true: "12" passes, while "-1",
            // "1.5" and " 1" fail. An empty string returns true.
            for (int i = 0; i < a_strText.Length; ++i)
            {
                if (!Char.IsDigit(a_strText[i]))
                {
                    return false;
                }
            }

		    return true;
		}

		/// <summary>
		/// Wird gesendet wenn Fenster vollständig geladen ist (nach Constructor)
		/// </summary>
		protected void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Translation and default icons come first. Both groups start disabled until a release
			// read confirms their level.
			this.translateWindow();
			this.setStangenverstellungDefaultImages();
			this.setStellungsmeldungDefaultImages();
			this.setBinaerausgangDefaultImages();
		
			this.stangenbewegungControlAktivierung = false;
			this.binaerausgangControlAktivierung = false;

			// The window becomes the adapter's invoke object and receives its result events. The
			// error handler later checks invokeObject for null to tell whether closing has already
			// detached.
			m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
			m_CommunicationAdapter.readAsyncResultEvent += new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
			m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
			m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);

			// Beim Versuch eines SET-Kommandos auf das Gerätesoft-SET-Kommando: "Testmodus/System/HandebeneMonitorfunktion" wird mit einer
			// Fehlermeldung reagiert, da nur TV-Kommandos freigegeben sind. Bei einem GET wird der Wert zurückgegeben.
			m_ctrlGroupBoxTest.Visibility = Visibility.Collapsed;

			// readDeviceValues already queues both release reads, so the two extra release reads
			// below return early in readAsync; only the status read is new.
			this.readDeviceValues();
			this.readDeviceParameters();
			this.readAsync(this.commandStatusHubverstellung);
			this.readAsync(this.commandFreigabeHubverstellung);
			this.readAsync(this.commandFreigabeBinaerausgang);
			// Polling starts here; m_Timer stays stopped until a level checkbox is checked.
			m_GeraetewerteTimer.Start();
		}

		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Polling stops on every close attempt, including attempts that are then cancelled.
			m_GeraetewerteTimer.Stop();

            // Closing waits while any communication or keep-alive write is pending. The result
            // handlers see m_bFensterSchliessen and call Close again, so this check repeats until
            // nothing is pending.
            if ((m_nAusstehendeKommunikation > 0) || (m_ListAusstehendeSchreibKommandos.Contains(this.commandTriggerTestmodus)))
			{
			    m_bFensterSchliessen = true;
				e.Cancel = true;
				return;
			}

			// Final path: stop the tick timer, switch test mode off with a direct write, then
			// detach from the adapter and dispose it. The result of this last write is no longer
			// handled by this window.
			m_Timer.Stop();						
			
			m_nAusstehendeKommunikation++;
			m_CommunicationAdapter.writeAsync(this.commandTriggerTestmodus, OFF);

			// Event abmelden
			m_CommunicationAdapter.readAsyncResultEvent -= new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
			m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
			m_CommunicationAdapter.errorResultEvent -= new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
			// Set to null before Dispose. The error handler reads a null invokeObject as the sign
			// that closing has completed.
			m_CommunicationAdapter.invokeObject = null;

			m_CommunicationAdapter.Dispose();
		}

		protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
		{
			// Any error abandons all pending communication: the counter and both lists are reset,
			// so later results for those commands no longer match the lists.
			m_nAusstehendeKommunikation = 0;
			m_ListAusstehendeLeseKommandos.Clear();
			m_ListAusstehendeSchreibKommandos.Clear();

			// A deferred close is completed now instead of showing the error.
			if (m_bFensterSchliessen && m_CommunicationAdapter.invokeObject != null)
			{
			    this.Close();
			    return;
			}

            // Splits the error text at its first carriage return. "Timeout\r\nDetail" shows
            // "Timeout" as the message and "\r\nDetail", line break kept, as the detail. Without
            // "\r" the whole text is the message.
            int nIndexFirstLineFeed = a_EventArgs.error.IndexOf("\r", 0);
		    if (nIndexFirstLineFeed == -1)
		    {
		        m_MessageBoxProvider.Show(a_EventArgs.error, "", CTrovisE71LanguageManager.ressourceManager.getString("strFehler"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
		    }
            else
            {
                string strMessage = a_EventArgs.error.Substring(0, nIndexFirstLineFeed);
                string strDetail = a_EventArgs.error.Substring(nIndexFirstLineFeed, a_EventArgs.error.Length - nIndexFirstLineFeed);
                m_MessageBoxProvider.Show(strMessage, strDetail, CTrovisE71LanguageManager.ressourceManager.getString("strFehler"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }

			// After an error both levels are shown as off with their controls disabled. Unchecking
			// a checkbox that was checked raises Unchecked, which runs m_CheckBox_Unchecked where
			// it is attached.
			m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
			m_ctrlCheckBoxAusgaengeAktiv.IsChecked = false;
			this.stangenbewegungControlAktivierung = false;
			this.binaerausgangControlAktivierung = false;
			m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;
			m_bReturnCode = false;
		}

        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
		{
            // Counts down for every write result, because direct adapter writes raise the counter
            // without being listed.
            m_nAusstehendeKommunikation--;

            // Only wrapper writes are listed; removing the entry frees the command for the next
            // writeAsync.
            if (m_ListAusstehendeSchreibKommandos.Contains(a_EventArgs.item))
            {
                m_ListAusstehendeSchreibKommandos.Remove(a_EventArgs.item);
            }

		    // Retries a deferred close after each write result.
		    if (m_bFensterSchliessen)
		    {
		        this.Close();
		    }
		}

		protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
		{
			// Only reads sent through readAsync are counted down; other read results are still
			// shown below.
			if (m_ListAusstehendeLeseKommandos.Contains(a_ReadEventArgs.item))
			{
                m_nAusstehendeKommunikation--;
                m_ListAusstehendeLeseKommandos.Remove(a_ReadEventArgs.item);
			}

		    // Close is retried first, and the display update below still runs for this result.
		    if (m_bFensterSchliessen)
		    {
		        this.Close();
		    }

			// Each percent read maps the two groups of special codes to "---" and "?" and formats
			// anything else to one decimal place, so "45.67" becomes "45.6".
			if (a_ReadEventArgs.item == this.commandStellwertInProzent)
			{
				switch (a_ReadEventArgs.Value)
				{
					case TV_SENSORBRUCH:
					case TV_SENSORBRUCH_FLOAT:
					case TV_SENSORWERT_NICHT_ERFASST:
					case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
						this.wertStellwertInProzent = "---";
						break;

					case TV_UNDEFINIERT:
					case TV_UNDEFINIERT_FLOAT:
						this.wertStellwertInProzent = "?";
						break;

					default: // TV-Änderung für V2.7 (4.2.1.0)
						this.wertStellwertInProzent = this.formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
						// doubleValue is kept only for real values, so a special code never
						// overwrites the stored number.
						m_fLetzterStellwertInProzent = a_ReadEventArgs.doubleValue;
						break;
				}
			}

			if (a_ReadEventArgs.item == this.commandHubAntriebInProzent)
			{
				switch (a_ReadEventArgs.Value)
				{
					case TV_SENSORBRUCH:
					case TV_SENSORBRUCH_FLOAT:
					case TV_SENSORWERT_NICHT_ERFASST:
					case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
						this.wertHubAntriebInProzent = "---";
						break;

					case TV_UNDEFINIERT:
					case TV_UNDEFINIERT_FLOAT:
						this.wertHubAntriebInProzent = "?";
						break;

					default: // TV-Änderung für V2.7 (4.2.1.0)
						this.wertHubAntriebInProzent = this.formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
						m_fLetzerHubInProzent = a_ReadEventArgs.doubleValue;
						break;
				}
			}
			
			if (a_ReadEventArgs.item == this.commandRegelabweichungInProzent)
			{
				switch (a_ReadEventArgs.Value)
				{
					case TV_SENSORBRUCH:
					case TV_SENSORBRUCH_FLOAT:
					case TV_SENSORWERT_NICHT_ERFASST:
					case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
						this.wertRegelabweichungInProzent = "---";
						break;

					case TV_UNDEFINIERT:
					case TV_UNDEFINIERT_FLOAT:
						this.wertRegelabweichungInProzent = "?";
						break;

					default: // TV-Änderung für V2.7 (4.2.1.0)
						this.wertRegelabweichungInProzent = this.formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
						break;
				}
			}
			
			// Any nonzero status marks the activation as confirmed by ORing in the success flag;
			// the value "2" also disables the normalized-position controls.
			if (a_ReadEventArgs.item == this.commandStatusHubverstellung && a_ReadEventArgs.intValue != OFF)
			{
				m_StatusBetriebsebene = m_StatusBetriebsebene | TStatusBetriebsebene.betriebsebeneAktivierungErfolgreich;
				if (a_ReadEventArgs.Value == "2")
				{
					// der EXTERN-Modus ist aktiv, dann ist das Anfahren der Normierten-Stellung nicht möglich
					m_ctrlLabelNormierterStellwert.IsEnabled = false;
					m_ctrlNumericSliderNormierterStellwert.IsEnabled = false;
					m_ctrlButtonNormierterStellwert.IsEnabled = false;
				}
			}
			
			if (a_ReadEventArgs.item == this.commandNormierterHandStellwertInProzent)
			{
				// The guard keeps the slider change caused by the device value from being flagged
				// as a user change or written back.
				m_bDeaktiviereNormierterStellwertBeiSchreibvorgang = true;
				m_ctrlNumericSliderNormierterStellwert.Value = a_ReadEventArgs.doubleValue;
				m_bDeaktiviereNormierterStellwertBeiSchreibvorgang = false;
			}

			// Release state of stem adjustment. bError becomes true once more than 2000 ms have
			// passed since checking without a confirmed release.
			if (a_ReadEventArgs.item == this.commandFreigabeHubverstellung)
			{
				bool bError = false;
				if (m_nMillisekundenNachHandebeneStangenverstellungAktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG)
				{
					bError = true;
				}
				// If the device reports off, or the level is not requested locally, the controls
				// are disabled and the icons reset. The checkbox is unchecked only on timeout, so
				// a "0" arriving right after checking does not undo the request.
				if (a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT || !m_bHandebeneStangenverstellungAktiviert)
				{
				    if (bError)
				    {
                        m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
				    }

				    this.stangenbewegungControlAktivierung = false;
					this.iconFreigabeDerHandebeneImageSource = iconLock;
					this.setStangenverstellungDefaultImages();
				}

				// The device confirms while the level is requested locally: the controls are
				// enabled, and -1 ends the timeout watch, which also stops m_Timer_Tick counting
				// it.
				if (a_ReadEventArgs.Value == HANDEBENE_AKTIVIERT && m_bHandebeneStangenverstellungAktiviert)
				{
					this.iconFreigabeDerHandebeneImageSource = iconActiv;
					this.stangenbewegungControlAktivierung = true;

					// Fehlerüberprüfung nach akt. der Handebene ist abgeschlossen.
					m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
				}

				// The device dropped the level after it was requested and confirmed (state exactly
				// 6), so everything is reset locally without sending anything. The Unchecked
				// handler is detached around the checkbox change so it writes no OFF commands, and
				// the buttons are set directly instead of through simulateButtonClick for the same
				// reason.
				if (a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT && m_StatusBetriebsebene == (TStatusBetriebsebene.betriebsebeneAktivierungAngefordert | TStatusBetriebsebene.betriebsebeneAktivierungErfolgreich))
				{
					this.setStangenverstellungDefaultImages();

					m_ctrlCheckBoxStangenverstellungAktiv.Unchecked -= new RoutedEventHandler(m_CheckBox_Unchecked);
					m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
					m_ctrlCheckBoxStangenverstellungAktiv.Unchecked += new RoutedEventHandler(m_CheckBox_Unchecked);
					this.stangenbewegungControlAktivierung = false;
					m_bHandebeneStangenverstellungAktiviert = false;
					m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;
					m_ctrlButtonStangeEinfahren.IsChecked = false;
					m_ctrlButtonStangeAusfahren.IsChecked = false;
					m_ctrlButtonNormierterStellwert.IsChecked = false;
					this.setButtonText(m_ctrlButtonStangeEinfahren);
					this.setButtonText(m_ctrlButtonStangeAusfahren);
					this.setButtonText(m_ctrlButtonNormierterStellwert);
				}
			}

			// Same release handling for the binary output, but without the device-side reset
			// branch and without touching m_StatusBetriebsebene.
			if (a_ReadEventArgs.item == this.commandFreigabeBinaerausgang)
			{
				bool bError = false;
				if (m_nMillisekundenNachHandebeneAusgaengeAktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG)
				{
					bError = true;
				}
				if (a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT || !m_bHandebeneBinaerausgangAktiviert)
				{
				    if (bError)
				    {
					    m_ctrlCheckBoxAusgaengeAktiv.IsChecked = false;
				    }

					this.binaerausgangControlAktivierung = false;
					this.iconFreigabeDerHandebeneImageSource = this.iconLock;
					this.setBinaerausgangDefaultImages();
				}

				if (a_ReadEventArgs.Value == HANDEBENE_AKTIVIERT && m_bHandebeneBinaerausgangAktiviert)
				{
					this.iconFreigabeDerHandebeneImageSource = iconActiv;
					this.binaerausgangControlAktivierung = true;
				
					// Fehlerüberprüfung nach akt. der Handebene ist abgeschlossen.
					m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;
				}
			}		
		}

        /// <summary>
        /// Shared Click handler for the four toggle buttons. By the time Click is raised, IsChecked
        /// already holds the new state.
        /// </summary>
        protected void button_Click(object a_oSender, RoutedEventArgs a_EventArgs)
		{
			this.onButtonsStateChange((ToggleButton)a_oSender);
		}

	    protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
		{
			// Assigning DialogResult closes a window shown with ShowDialog, which runs
			// Window_Closing and may defer the close.
			DialogResult = m_bReturnCode;
		}

		protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
		{
			// Example: the ticks add 500 each up to 5000. On the 5000 tick the trigger is sent and
			// the counter returns to 0.
			m_nMilliseconds += TIMER_DURATION;
            // The activation counters advance only while armed, that is, at 0 or above.
            if (m_nMillisekundenNachHandebeneStangenverstellungAktivierung >= 0)
            {
                m_nMillisekundenNachHandebeneStangenverstellungAktivierung += TIMER_DURATION;
            }

            if (m_nMillisekundenNachHandebeneAusgaengeAktivierung >= 0)
            {
                m_nMillisekundenNachHandebeneAusgaengeAktivierung += TIMER_DURATION;
            }

            checkTriggerCommand();

			// Every second tick (1000, 2000, ... 5000) checks whether a slider change needs
			// sending.
			if (m_nMilliseconds % GERAETEWERTE_TIMER_DURATION == 0)
			{
				this.kommuniziereAenderungVonNormierterStellwert();
			}

			// The reset comes after checkTriggerCommand, so the 5000 tick is seen exactly once per
			// cycle.
			if (m_nMilliseconds >= TRIGGER_INTERVAL)
			{
			    m_nMilliseconds = 0;
			}
		}

		/// <summary>
		/// Polls the displayed values once per second; readAsync skips any read that is still
		/// pending.
		/// </summary>
		protected void m_GeraetewerteTimer_Tick(object sender, EventArgs e)
		{
			this.readDeviceValues();
		}

		protected void m_ctrlNumericSliderNormalizedPositioningValue_valueChangedEvent(object sender, EventArgs e)
		{
            // Ignores invalid slider input and changes made while a device value is being copied
            // in.
            if (m_ctrlNumericSliderNormierterStellwert.hasValidValue && !m_bDeaktiviereNormierterStellwertBeiSchreibvorgang)
            {
                m_bNormierterStellwertGeaendert = true;
            }
		}

	    protected void m_ctrlTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
	    {
	        // Marks the event handled and closes any menu, so no context menu appears.
	        e.Handled = true;
	        if (((TextBox)(sender)).ContextMenu != null)
	        {
                ((TextBox)(sender)).ContextMenu.IsOpen = false;
	        }
	    }

	    /// <summary>
	    /// Starts a manual level. It arms the level's timeout counter, sets its local flag, and
	    /// sends test-mode trigger ON and release ON as direct writes, then reads status and
	    /// release to learn whether the device accepted it.
	    /// </summary>
	    protected void m_CheckBox_Checked(object a_oSender, RoutedEventArgs a_RoutedEventArgs)
		{
            CheckBox csender = (CheckBox)a_oSender;
            string strFreigabe = null;

			m_bManualLevelActivatedOnClick = true;

			switch (csender.Name)
			{
				case "m_ctrlCheckBoxStangenverstellungAktiv":
					m_nMillisekundenNachHandebeneStangenverstellungAktivierung = 0;
					strFreigabe = this.commandFreigabeHubverstellung;
					m_bHandebeneStangenverstellungAktiviert = true;
					// Only the stem level tracks this state, and this overwrites any earlier flags
					// with exactly 2.
					m_StatusBetriebsebene = TStatusBetriebsebene.betriebsebeneAktivierungAngefordert;
					break;

				case "m_ctrlCheckBoxAusgaengeAktiv":
					m_nMillisekundenNachHandebeneAusgaengeAktivierung = 0;
					strFreigabe = this.commandFreigabeBinaerausgang;
					m_bHandebeneBinaerausgangAktiviert = true;
					break;

				default:
					throw new Exception("Fehler in IXRIRIO.TrovisE71Functions.CManualLevel.m_CheckBox_Click(). Die CheckBox \"" + csender.Name + "\" exisitert nicht im Formular!");
			}
			
            m_nAusstehendeKommunikation++;
			m_CommunicationAdapter.writeAsync(this.commandTriggerTestmodus, ON);
            m_nAusstehendeKommunikation++;
			m_CommunicationAdapter.writeAsync(strFreigabe, ON);
			this.readAsync(this.commandStatusHubverstellung);
			this.readAsync(strFreigabe);
			
			// m_Timer starts keep-alive and timeout counting; m_nMilliseconds keeps the value it
			// had when the timer last stopped.
			m_Timer.Start();
		}

	    /// <summary>
	    /// Ends a manual level. It disarms the timeout, clears the local flag, and unchecks the
	    /// level's buttons through simulateButtonClick, so each button that was on sends its stop
	    /// or OFF write first.
	    /// </summary>
	    protected void m_CheckBox_Unchecked(object a_oSender, RoutedEventArgs a_RoutedEventArgs)
		{
            CheckBox csender = (CheckBox)a_oSender;
            string strFreigabe = null;
			switch (csender.Name)
			{
				case "m_ctrlCheckBoxStangenverstellungAktiv":
					m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
					strFreigabe = this.commandFreigabeHubverstellung;
					m_bHandebeneStangenverstellungAktiviert = false;
					m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;
					this.simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
					this.simulateButtonClick(m_ctrlButtonStangeAusfahren, false);
					this.simulateButtonClick(m_ctrlButtonNormierterStellwert, false);
					break;

				case "m_ctrlCheckBoxAusgaengeAktiv":
					m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;
					strFreigabe = this.commandFreigabeBinaerausgang;
					m_bHandebeneBinaerausgangAktiviert = false;
					this.simulateButtonClick(m_ctrlButtonBinaerausgang, false);
					break;

				default:
					throw new Exception("Fehler in IXRIRIO.TrovisE71Functions.CManualLevel.m_CheckBox_Click(). Die CheckBox \"" + csender.Name + "\" exisitert nicht im Formular!");
			}

			// The shared release icon is locked even if the other level stays on.
			this.iconFreigabeDerHandebeneImageSource = iconLock;
			
			m_bManualLevelActivatedOnClick = false;
            m_nAusstehendeKommunikation++;
			// Release OFF goes out as a direct write; test-mode trigger OFF is sent only when
			// neither level is still checked.
			m_CommunicationAdapter.writeAsync(strFreigabe, OFF);
			if (!this.istEineHandebeneAktiv())
			{
                m_nAusstehendeKommunikation++;
				m_CommunicationAdapter.writeAsync(this.commandTriggerTestmodus, OFF);
			}
			// Re-reading status and release lets the display follow the device's answer.
			this.readAsync(this.commandStatusHubverstellung);
			this.readAsync(strFreigabe);

			// m_Timer stops only when no level remains, so a level that is still active keeps its
			// keep-alive.
			if (!this.istEineHandebeneAktiv())
			{
			    m_Timer.Stop();
			}
		}
		
		#endregion
	}
}
