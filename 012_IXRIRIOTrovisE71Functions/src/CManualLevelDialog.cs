/*
 * A WPF dialog that switches a positioner device into manual levels (rod movement, position
 * feedback, binary output) and drives those levels through an asynchronous communication adapter.
 * Window_Loaded subscribes to the adapter's read, write and error events, issues the first reads
 * and starts a one-second polling timer that keeps re-reading device values. Checking a level's
 * checkbox starts a half-second control timer, which resends the trigger command and pushes slider
 * changes to the device. Every request raises m_nAusstehendeKommunikation and the matching result
 * lowers it, while two lists keep the same read or write command from being queued twice. Closing
 * is deferred while requests are outstanding: Window_Closing cancels and sets
 * m_bFensterSchliessen, and later results or timer ticks call Close again until the count drains,
 * an error arrives or the retry budget runs out.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Threading;
using System.Windows.Media;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.Common.Controls;

namespace IXRIRIO.TrovisE71Functions {
    public partial class CManualLevelDialog : Window {

        /// <summary>
        /// 5000 ms between trigger resends: checkTriggerCommand writes the trigger once
        /// m_nMilliseconds reaches this value, and m_Timer_Tick then resets the counter to 0, so
        /// with 500 ms ticks the trigger goes out on every tenth tick.
        /// </summary>
        protected const int TRIGGER_INTERVAL = 5 * 1000;

        /// <summary>
        /// Interval of m_Timer in milliseconds, and also the step by which m_nMilliseconds and the
        /// three post-activation counters advance on each tick.
        /// </summary>
        protected const int TIMER_DURATION = 500;

        /// <summary>
        /// Interval of m_GeraetewerteTimer, and also the modulus in m_Timer_Tick: with 500 ms
        /// ticks, m_nMilliseconds takes the values 500, 1000, 1500, ..., so slider values are
        /// pushed on every second tick.
        /// </summary>
        protected const int GERAETEWERTE_TIMER_DURATION = 1 * 1000;

        /// <summary>
        /// ON and OFF are the values written for the trigger command and the binary output.
        /// </summary>
        protected const int ON = 1;

        protected const int OFF = 0;

        /// <summary>
        /// Written to the movement, feedback-mode and release commands to switch a function back
        /// off; it has the same numeric value as OFF.
        /// </summary>
        protected const int NOTHING = 0;

        /// <summary>
        /// Rod movement modes written via commandStangenbewegungAusgeben; the three rod buttons
        /// uncheck each other, so each write carries exactly one of these or NOTHING.
        /// </summary>
        protected const int STANGE_EINFAHREN = 1;

        protected const int STANGE_AUSFAHREN = 2;

        protected const int STANGE_NOMINAL = 4;

        /// <summary>
        /// Feedback modes written via commandStellungsmeldungAusgeben; the three feedback buttons
        /// uncheck each other in the same way.
        /// </summary>
        protected const int NORMALIZED_POSITION_FEEDBACK = 1;

        protected const int ABSOLUT_POSITION_FEEDBACK = 2;

        protected const int ISSUE_ERROR_MESSAGE = 4;

        /// <summary>
        /// The six sentinel strings are compared by exact text with the raw read value in the read
        /// handler, so a value formatted any other way is not treated as a sentinel and is shown as
        /// a number.
        /// </summary>
        protected const string TV_SENSORBRUCH = "3000";//für Regelkreis Meldung falce Komunikation mit dem Sensor, hier auch für Int-Werte im Falle eines Sensorbruchs

        protected const string TV_SENSORBRUCH_FLOAT = "300.0";//für Regelkreis Meldung falce Komunikation mit dem Sensor, hier auch für Float-Werte im Falle eines Sensorbruchs

        protected const string TV_SENSORWERT_NICHT_ERFASST = "3001";//für Regelkreis Meldung falce Komunikation mit dem Sensor, hier für Int-Werte wenn der Sensorwert nicht erfasst werden kann

        protected const string TV_SENSORWERT_NICHT_ERFASST_FLOAT = "300.1";//für Regelkreis Meldung falce Komunikation mit dem Sensor, hier für Float-Werte wenn der Sensorwert nicht erfasst werden kann

        protected const string TV_UNDEFINIERT = "3002";//für Regelkreis Meldung falce Komunikation mit dem Sensor, hier auch für Int-Werte im Falle einer undefinierten Positioinierergröße

        protected const string TV_UNDEFINIERT_FLOAT = "300.2";//für Regelkreis Meldung falce Komunikation mit dem Sensor, hier auch für Float-Werte im Falle einer undefinierten Positioinierergröße

        /// <summary>
        /// Decimal places passed to formatString; the read handler uses the percent length for
        /// every displayed value, including the volt reading.
        /// </summary>
        protected const int LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES = 1;

        protected const int LENGTH_BEHIND_COMMA_FOR_MILLI_AMPERE_VALUES = 1;

        protected const int LENGTH_BEHIND_COMMA_FOR_NON_PERCENT_VALUES = 2;

        /// <summary>
        /// Unit labels for the feedback display; the milliampere label replaces the default when
        /// the unit read returns a non-zero integer.
        /// </summary>
        protected const string EINHEIT_VOLT = "V";

        protected const string EINHEIT_MILLI_AMPERE = "mA";

        /// <summary>
        /// Grace period after a checkbox is checked: a release readback that shows the level off
        /// unchecks the box only after more than 2000 ms, so a readback still showing the old state
        /// right after the click does not undo it.
        /// </summary>
        protected const int REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG = 2000;//in Millisekunden

        /// <summary>
        /// Raw strings that the release readbacks are compared with.
        /// </summary>
        protected const string HANDEBENE_DEAKTIVIERT = "0";

        protected const string HANDEBENE_AKTIVIERT = "1";

        /// <summary>
        /// Flags for the operating-level state: the rod checkbox sets
        /// betriebsebeneAktivierungAngefordert, a non-zero status read ORs in
        /// betriebsebeneAktivierungErfolgreich, and the combined value 6 is what the rod release
        /// branch tests for.
        /// </summary>
        [Flags]
        protected enum TStatusBetriebsebene {
            deaktiviert = 1,
            betriebsebeneAktivierungAngefordert = 2,
            betriebsebeneAktivierungErfolgreich = 4,
            betriebsebeneDeaktiviertVonGerät = 8
        } // end of TStatusBetriebsebene

        /// <summary>
        /// Extra close attempts allowed beyond the number of requests outstanding at the first
        /// close attempt before Window_Closing stops waiting.
        /// </summary>
        protected const int BONUS_SCHLIESSVERSUCHE = 20;//anzahl an "Fensterschließungsversuchen" für die jeweils zuvor ausstehenden Kommunikationen

        /// <summary>
        /// Control timer; Window_Loaded does not start it, m_CheckBox_Checked starts it and
        /// m_CheckBox_Unchecked stops it once no level is active.
        /// </summary>
        protected DispatcherTimer m_Timer;

        /// <summary>
        /// Polling timer that re-reads device values every second from Window_Loaded until the
        /// window really closes.
        /// </summary>
        protected DispatcherTimer m_GeraetewerteTimer;

        protected IApplicationInfo m_ApplicationInfo;

        protected IEasyCommunicationAdapter m_CommunicationAdapter;

        protected IMessageBoxProvider m_MessageBoxProvider;

        /// <summary>
        /// Milliseconds accumulated by m_Timer_Tick; it wraps back to 0 once it reaches
        /// TRIGGER_INTERVAL.
        /// </summary>
        protected int m_nMilliseconds;

        /// <summary>
        /// Returned as DialogResult by the close button; it starts true and is set to false by the
        /// error handler.
        /// </summary>
        protected bool m_bReturnCode;

        /// <summary>
        /// Set when a checkbox is checked and cleared when one is unchecked.
        /// </summary>
        protected bool m_bManualLevelActivatedOnClick;//flag das gesetzt wird, wenn die Handebene per Klick freigegeben wird

        /// <summary>
        /// The three per-level active flags are set by the checkbox handlers; istEineHandebeneAktiv
        /// ORs them to decide whether the trigger and the control timer are still needed.
        /// </summary>
        protected bool m_bHandebeneStangenverstellungAktiviert;

        protected bool m_bHandebeneStellungsmeldungAktiviert;

        protected bool m_bHandebeneBinaerausgangAktiviert;

        /// <summary>
        /// Number of requests sent but not yet answered; write results always decrement it, read
        /// results only when the item was in the pending read list, and the error handler resets it
        /// to 0.
        /// </summary>
        protected int m_nAusstehendeKommunikation;

        /// <summary>
        /// Lowest outstanding count seen by Window_Closing; whenever the count falls below it, the
        /// close-attempt counter is reset to 0.
        /// </summary>
        protected int m_nLetzteAusstehendeKommunikation;

        /// <summary>
        /// Set when a close was cancelled because requests were pending; every later result, error
        /// and timer tick calls Close again while it is set.
        /// </summary>
        protected bool m_bFensterSchliessen;//aktiviert, wenn das Fenster geschlossen werden soll

        /// <summary>
        /// Raised around a programmatic slider update from a device read so the value-changed
        /// handler does not mark the slider dirty and echo the device value back.
        /// </summary>
        protected bool m_bDeaktiviereNormierterStellwertBeiSchreibvorgang;

        /// <summary>
        /// Dirty flag set by the slider's value-changed handler and cleared once the value has been
        /// written.
        /// </summary>
        protected bool m_bNormierterStellwertGeaendert;

        /// <summary>
        /// The normalized feedback slider uses the same suppression and dirty pattern as the
        /// normalized positioning slider.
        /// </summary>
        protected bool m_bDeaktiviereNormierteStellungsmeldungBeiSchreibvorgang;

        protected bool m_bNormierteSelltungsmeldungGeaendert;

        /// <summary>
        /// The absolute feedback slider uses the same suppression and dirty pattern.
        /// </summary>
        protected bool m_bDisableAbsolutePositionFeedbackWhileWriting;

        protected bool m_bAbsolutePositionFeebackValueChanged;

        /// <summary>
        /// Pending read and write command names; readAsync and writeAsync return early for a name
        /// already in the list, and the result handlers remove it.
        /// </summary>
        protected List<string> m_ListAusstehendeLeseKommandos;

        protected List<string> m_ListAusstehendeSchreibKommandos;

        /// <summary>
        /// Last slider values written to the device; they start at NaN, and because NaN never
        /// equals any slider value, the first change always counts as different.
        /// </summary>
        protected double m_fLastPositionValue = Double.NaN;

        protected double m_fLastNormalizedPositionFeedbackValue = Double.NaN;

        protected double m_fLastAbsolutePositionFeedbackValue = Double.NaN;

        /// <summary>
        /// Multiplier applied to the absolute feedback slider value before it is written; reads of
        /// the volt value copy m_nStellungsmeldungsMultiplikator into it, and until then it holds
        /// its default 0.
        /// </summary>
        protected int m_nTeilerfaktor;

        /// <summary>
        /// Set by the error handler and cleared by any read or write result; while it is set,
        /// Window_Closing lets the window close despite pending requests.
        /// </summary>
        protected bool m_bKommunikationsfehler;

        /// <summary>
        /// Snapshot of the outstanding count taken at the first close attempt, guarded by the flag
        /// below so later attempts do not overwrite it.
        /// </summary>
        protected int m_nAusstehendeKommunikationenBeiErstenSchliessen;

        protected bool m_bAusstehendenKommunikationenBeiErstemSchliessenGesetzt;

        /// <summary>
        /// Number of cancelled close attempts; closing is forced once it reaches the snapshot plus
        /// BONUS_SCHLIESSVERSUCHE.
        /// </summary>
        protected int m_nZaehlerSchliessversuche;

        /// <summary>
        /// Divisor between raw feedback readings and displayed values: it is 2 by default, so a raw
        /// 10 shows as 5, and 1 once the unit read reports milliampere.
        /// </summary>
        protected int m_nStellungsmeldungsMultiplikator = 2;

        /// <summary>
        /// Last valid positioning value and stroke in percent, stored from the numeric branch of
        /// the read handler.
        /// </summary>
        protected double m_fLetzterStellwertInProzent = Double.NaN;

        protected double m_fLetzerHubInProzent = Double.NaN;

        /// <summary>
        /// Milliseconds since the matching checkbox was checked; -1 means not counting, 0 starts
        /// counting in m_CheckBox_Checked, and m_Timer_Tick adds 500 per tick while the value is 0
        /// or more.
        /// </summary>
        protected int m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;

        protected int m_nMillisekundenNachHandebeneStellungsmeldungAktivierung = -1;

        protected int m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;

        protected CultureInfo m_ParsingCultureInfo = CultureInfo.CreateSpecificCulture("en-GB");

        /// <summary>
        /// Starts as deaktiviert; it is overwritten, not ORed, by the rod checkbox handlers and by
        /// the error handler.
        /// </summary>
        protected TStatusBetriebsebene m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;

        /// <summary>
        /// Display values bound to this window through DataContext; each shows its default "100"
        /// until the first read result replaces it.
        /// </summary>
        public static DependencyProperty valueActuatorTravelProperty =
                                                                               DependencyProperty.Register("valueActuatorTravel", typeof(string), typeof(CManualLevelDialog), new FrameworkPropertyMetadata("100"));

        public static DependencyProperty valueValvePositionFeedbackPercentProperty =
                                                                                             DependencyProperty.Register("valueValvePositionFeedbackPercent", typeof(string), typeof(CManualLevelDialog), new FrameworkPropertyMetadata("100"));

        public static DependencyProperty valueValvePositionFeedbackVoltProperty =
                                                                                           DependencyProperty.Register("valueValvePositionFeedbackVolt", typeof(string), typeof(CManualLevelDialog), new FrameworkPropertyMetadata("100"));

        public string valueActuatorTravel {

            get {
                return (string)GetValue(valueActuatorTravelProperty);
            } // end of getter

            set {
                SetValue(valueActuatorTravelProperty, value);
            } // end of setter
        } // end of valueActuatorTravel

        public string valueValvePositionFeedbackPercent {

            get {
                return (string)GetValue(valueValvePositionFeedbackPercentProperty);
            } // end of getter

            set {
                SetValue(valueValvePositionFeedbackPercentProperty, value);
            } // end of setter
        } // end of valueValvePositionFeedbackPercent

        public string valueValvePositionFeedbackVolt {

            get {
                return (string)GetValue(valueValvePositionFeedbackVoltProperty);
            } // end of getter

            set {
                SetValue(valueValvePositionFeedbackVoltProperty, value);
            } // end of setter
        } // end of valueValvePositionFeedbackVolt

        /// <summary>
        /// Control deviation shown as text, set from the read handler as a formatted number, "---"
        /// or "?".
        /// </summary>
        public static DependencyProperty wertRegelabweichungInProzentProperty =
                                                                                         DependencyProperty.Register("wertRegelabweichungInProzent", typeof(string), typeof(CManualLevelDialog), new FrameworkPropertyMetadata("100"));

        public string wertRegelabweichungInProzent {

            get {
                return (string)GetValue(wertRegelabweichungInProzentProperty);
            } // end of getter

            set {
                SetValue(wertRegelabweichungInProzentProperty, value);
            } // end of setter
        } // end of wertRegelabweichungInProzent

        public static DependencyProperty wertStellwertInProzentProperty =
                                                                                   DependencyProperty.Register("wertStellwertInProzent", typeof(string), typeof(CManualLevelDialog), new FrameworkPropertyMetadata("100"));

        public string wertStellwertInProzent {

            get {
                return (string)GetValue(wertStellwertInProzentProperty);
            } // end of getter

            set {
                SetValue(wertStellwertInProzentProperty, value);
            } // end of setter
        } // end of wertStellwertInProzent

        /// <summary>
        /// The three protected enable flags drive whether each level's controls can be used; they
        /// are set true only when the matching release readback confirms the level is active.
        /// </summary>
        protected static DependencyProperty stangenbewegungControlAktivierungProperty =
                                                                                        DependencyProperty.Register("stangenbewegungControlAktivierung", typeof(bool), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(false));

        protected bool stangenbewegungControlAktivierung {

            get {
                return (bool)GetValue(stangenbewegungControlAktivierungProperty);
            } // end of getter

            set {
                SetValue(stangenbewegungControlAktivierungProperty, value);
            } // end of setter
        } // end of stangenbewegungControlAktivierung

        protected static DependencyProperty stellungsmeldungControlAktivierungProperty =
                                                                                         DependencyProperty.Register("stellungsmeldungControlAktivierung", typeof(bool), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(false));

        protected bool stellungsmeldungControlAktivierung {

            get {
                return (bool)GetValue(stellungsmeldungControlAktivierungProperty);
            } // end of getter

            set {
                SetValue(stellungsmeldungControlAktivierungProperty, value);
            } // end of setter
        } // end of stellungsmeldungControlAktivierung

        protected static DependencyProperty binaerausgangControlAktivierungProperty =
                                                                                      DependencyProperty.Register("binaerausgangControlAktivierung", typeof(bool), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(false));

        protected bool binaerausgangControlAktivierung {

            get {
                return (bool)GetValue(binaerausgangControlAktivierungProperty);
            } // end of getter

            set {
                SetValue(binaerausgangControlAktivierungProperty, value);
            } // end of setter
        } // end of binaerausgangControlAktivierung

        /// <summary>
        /// Image properties for the status icons; the handlers swap in the icon sources the caller
        /// supplies in iconLock, iconActiv and the other icon properties below.
        /// </summary>
        public static DependencyProperty iconFreigabeDerHandebeneImageSourceProperty =
                                                                                               DependencyProperty.Register("iconFreigabeDerHandebeneImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        public ImageSource iconFreigabeDerHandebeneImageSource {

            get {
                return (ImageSource)GetValue(iconFreigabeDerHandebeneImageSourceProperty);
            } // end of getter

            set {
                SetValue(iconFreigabeDerHandebeneImageSourceProperty, value);
            } // end of setter
        } // end of iconFreigabeDerHandebeneImageSource

        public static DependencyProperty iconStangeEinfahrenImageSourceProperty =
                                                                                           DependencyProperty.Register("iconStangeEinfahrenImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        public ImageSource iconStangeEinfahrenImageSource {

            get {
                return (ImageSource)GetValue(iconStangeEinfahrenImageSourceProperty);
            } // end of getter

            set {
                SetValue(iconStangeEinfahrenImageSourceProperty, value);
            } // end of setter
        } // end of iconStangeEinfahrenImageSource

        public static DependencyProperty iconStangeAusfahrenImageSourceProperty =
                                                                                           DependencyProperty.Register("iconStangeAusfahrenImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        public ImageSource iconStangeAusfahrenImageSource {

            get {
                return (ImageSource)GetValue(iconStangeAusfahrenImageSourceProperty);
            } // end of getter

            set {
                SetValue(iconStangeAusfahrenImageSourceProperty, value);
            } // end of setter
        } // end of iconStangeAusfahrenImageSource

        public static DependencyProperty iconNormierterStellwertImageSourceProperty =
                                                                                              DependencyProperty.Register("iconNormierterStellwertImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        public ImageSource iconNormierterStellwertImageSource {

            get {
                return (ImageSource)GetValue(iconNormierterStellwertImageSourceProperty);
            } // end of getter

            set {
                SetValue(iconNormierterStellwertImageSourceProperty, value);
            } // end of setter
        } // end of iconNormierterStellwertImageSource

        public static DependencyProperty iconStellungsmeldungInProzentImageSourceProperty =
                                                                                                     DependencyProperty.Register("iconStellungsmeldungInProzentImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        public ImageSource iconStellungsmeldungInProzentImageSource {

            get {
                return (ImageSource)GetValue(iconStellungsmeldungInProzentImageSourceProperty);
            } // end of getter

            set {
                SetValue(iconStellungsmeldungInProzentImageSourceProperty, value);
            } // end of setter
        } // end of iconStellungsmeldungInProzentImageSource

        public static DependencyProperty iconNormierteStellungsmeldungImageSourceProperty =
                                                                                                     DependencyProperty.Register("iconNormierteStellungsmeldungImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        public ImageSource iconNormierteStellungsmeldungImageSource {

            get {
                return (ImageSource)GetValue(iconNormierteStellungsmeldungImageSourceProperty);
            } // end of getter

            set {
                SetValue(iconNormierteStellungsmeldungImageSourceProperty, value);
            } // end of setter
        } // end of iconNormierteStellungsmeldungImageSource

        public static DependencyProperty iconAbsoluteStellungsmeldungImageSourceProperty =
                                                                                                    DependencyProperty.Register("iconAbsoluteStellungsmeldungImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        public ImageSource iconAbsoluteStellungsmeldungImageSource {

            get {
                return (ImageSource)GetValue(iconAbsoluteStellungsmeldungImageSourceProperty);
            } // end of getter

            set {
                SetValue(iconAbsoluteStellungsmeldungImageSourceProperty, value);
            } // end of setter
        } // end of iconAbsoluteStellungsmeldungImageSource

        public static DependencyProperty iconFehlermeldungAusgebenImageSourceProperty =
                                                                                                 DependencyProperty.Register("iconFehlermeldungAusgebenImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        public ImageSource iconFehlermeldungAusgebenImageSource {

            get {
                return (ImageSource)GetValue(iconFehlermeldungAusgebenImageSourceProperty);
            } // end of getter

            set {
                SetValue(iconFehlermeldungAusgebenImageSourceProperty, value);
            } // end of setter
        } // end of iconFehlermeldungAusgebenImageSource

        public static DependencyProperty iconBinaerausgangImageSourceProperty =
                                                                                         DependencyProperty.Register("iconBinaerausgangImageSource", typeof(ImageSource), typeof(CManualLevelDialog), new FrameworkPropertyMetadata(null));

        public ImageSource iconBinaerausgangImageSource {

            get {
                return (ImageSource)GetValue(iconBinaerausgangImageSourceProperty);
            } // end of getter

            set {
                SetValue(iconBinaerausgangImageSourceProperty, value);
            } // end of setter
        } // end of iconBinaerausgangImageSource

        public string gerät { get; set; }

        /// <summary>
        /// Device item names set by the caller before the dialog is shown; each is passed unchanged
        /// to the adapter, and read results are matched against them by string equality.
        /// </summary>
        public string commandTriggerTestmodus { get; set; }

        public string commandStatusBetriebsebene { get; set; }

        public string commandStellwertInProzent { get; set; }

        public string commandMeasuredValueActuator { get; set; }

        public string commandRegelabweichungInProzent { get; set; }

        public string commandHubAntriebInProzent { get; set; }

        public string commandMeasuredValuePositionNoticeInPercent { get; set; }

        public string commandMeasuredValuePositionNoticeInVolt { get; set; }

        public string commandNormierterHandStellwertInProzent { get; set; }

        public string commandNormierteHandStellungsmeldungInProzent { get; set; }

        public string commandAbsoluteHandStellungsmeldungInVolt { get; set; }

        public string commandEinheitStellungsmeldung { get; set; }

        public string commandFreigabeStangenbewegung { get; set; }

        public string commandFreigabeStellungsmeldung { get; set; }

        public string commandFreigabeBinaerausgang { get; set; }

        public string commandStellungsmeldungAusgeben { get; set; }

        public string commandStangenbewegungAusgeben { get; set; }

        public string commandBinaerausgang { get; set; }

        public string commandLeuchtdiodeBetriebAusgeben { get; set; }

        public string commandLeuchtdiodeFehlerAusgeben { get; set; }

        /// <summary>
        /// Icon sources supplied by the caller; the dialog only copies them into the displayed
        /// image properties and never loads images itself.
        /// </summary>
        public ImageSource iconLock { get; set; }

        public ImageSource iconActiv { get; set; }

        public ImageSource iconInactiv { get; set; }

        public ImageSource iconArrowDown { get; set; }

        public ImageSource iconArrowUPAndDown { get; set; }

        public ImageSource iconArrowUP { get; set; }

        public ImageSource iconSensorBreak { get; set; }

        /// <summary>
        /// Takes the adapter, message box provider and application info from the caller; the
        /// adapter is disposed in Window_Closing, so it belongs to the dialog from then on.
        /// </summary>
        public CManualLevelDialog(
                                 IEasyCommunicationAdapter a_CommunicationAdapter,
                                 IMessageBoxProvider a_MessageBoxProvider,
                                 IApplicationInfo a_ApplicationInfo) {

            InitializeComponent();
            // Reuses the main window's icon, so Application.Current.MainWindow must already exist
            // when the dialog is built.
            Icon = Application.Current.MainWindow.Icon;
            // Binding to the window itself makes the dependency properties above the binding
            // sources.
            DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_ApplicationInfo;
            m_ListAusstehendeLeseKommandos = new List<string>();
            m_ListAusstehendeSchreibKommandos = new List<string>();
            // Both timers are created stopped; their tick handlers share the closing logic, so a
            // deferred close is retried from whichever one fires.
            m_Timer = new DispatcherTimer();
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);

            m_GeraetewerteTimer = new DispatcherTimer();
            m_GeraetewerteTimer.Tick += new EventHandler(m_GeraetewerteTimer_Tick);
            m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);

            //ContextMenus setzten, um contextmenus auf den einzelnen controls zu verhindern
            m_ctrlNumericSliderAbsoluteStellungsmeldung.ContextMenu = new ContextMenu();
            // An empty ContextMenu on each input control, together with
            // m_ctrlTextBox_ContextMenuOpening, stops the default menu from appearing.
            m_ctrlTextBoxHubAntrieb.ContextMenu = new ContextMenu();
            m_ctrlNumericSliderNormierteStellungsmeldung.ContextMenu = new ContextMenu();
            m_ctrlNumericSliderNormierterStellwert.ContextMenu = new ContextMenu();
            m_ctrlTextBoxStellungsmeldungInProzent.ContextMenu = new ContextMenu();
            m_ctrlTextBoxStellungsmeldungInVolt.ContextMenu = new ContextMenu();

            m_bReturnCode = true;
        } // end of CManualLevelDialog

        /// <summary>
        /// Sets the language first, then translates the controls, then overwrites specific captions
        /// by resource key, so the explicit strings win over whatever translateControl assigned.
        /// </summary>
        protected void translateWindow() {

            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlLabelStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellwert");
            m_ctrlLabelRegelabweichung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneRegeldifferenz");
            m_ctrlTextBlockStangenverstellungGroupBoxHeader.Text = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
            m_ctrlLabelHubAntrieb.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
            m_ctrlLabelStangeEinfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
            // Toggle buttons start with the "off" caption; setButtonText switches between the on
            // and off strings later.
            m_ctrlButtonStangeEinfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelStangeAusfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
            m_ctrlButtonStangeAusfahren.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelNormierterStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierterStellwert");
            m_ctrlButtonNormierterStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlTextBlockStellungsmeldungGroupBoxHeader.Text = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
            m_ctrlLabelStellungsmeldungInProzent.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
            m_ctrlLabelStellungsmeldungInVolt.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
            m_ctrlLabelNormierteStellungsmeldung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierteStellungsmeldung");
            m_ctrlButtonNormierteStellungsmeldung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelAbsoluteStellungsmeldung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAbsoluteStellungsmeldung");
            m_ctrlButtonAbsoluteStellungsmeldung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelFehlermeldungAusgeben.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFehlermeldungAusgeben");
            m_ctrlButtonFehlermeldungAusgeben.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlTextBlockAusgaengeGroupBoxHeader.Text = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
            m_ctrlLabelBinaerausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneBinaerausgang");
            m_ctrlButtonBinaerausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        } // end of translateWindow

        /// <summary>
        /// Resets the rod icons to inactive; the rod release branch calls it whenever the level is
        /// seen as off.
        /// </summary>
        protected void setStangenverstellungDefaultImages() {

            iconStangeEinfahrenImageSource = iconInactiv;
            iconStangeAusfahrenImageSource = iconInactiv;
            iconNormierterStellwertImageSource = iconInactiv;
        } // end of setStangenverstellungDefaultImages

        protected void setStellungsmeldungDefaultImages() {

            iconNormierteStellungsmeldungImageSource = iconInactiv;
            iconAbsoluteStellungsmeldungImageSource = iconInactiv;
            iconFehlermeldungAusgebenImageSource = iconInactiv;
        } // end of setStellungsmeldungDefaultImages

        protected void setBinaerausgangDefaultImages() {

            iconBinaerausgangImageSource = iconInactiv;
        } // end of setBinaerausgangDefaultImages

        /// <summary>
        /// Queues a read unless the same command is already pending, so polling every second never
        /// stacks duplicate requests; for example, a slow answer to commandStellwertInProzent makes
        /// the next poll skip that item while still reading the others.
        /// </summary>
        protected void readAsync(string a_strKommando) {

            if (m_ListAusstehendeLeseKommandos.Contains(a_strKommando)) {
                return;
            } // end of if statement

            m_ListAusstehendeLeseKommandos.Add(a_strKommando);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(a_strKommando);
        } // end of readAsync

        /// <summary>
        /// Integer values are routed through the double overload so they share its duplicate check
        /// and pending count.
        /// </summary>
        protected void writeAsync(string a_strKommando, int a_nValue) {

            writeAsync(a_strKommando, (float)a_nValue);
        } // end of writeAsync - Integer

        /// <summary>
        /// Same duplicate guard as readAsync but over the write list; the button and checkbox
        /// handlers call the adapter directly instead, so their writes are counted but not guarded.
        /// </summary>
        protected void writeAsync(string a_strKommando, double a_fValue) {

            if (m_ListAusstehendeSchreibKommandos.Contains(a_strKommando)) {
                return;
            } // end of if statement

            m_ListAusstehendeSchreibKommandos.Add(a_strKommando);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(a_strKommando, a_fValue);
        } // end of writeAsync - Double

        /// <summary>
        /// True while any of the three levels is checked.
        /// </summary>
        protected bool istEineHandebeneAktiv() {

            if (m_bHandebeneStellungsmeldungAktiviert
                    || m_bHandebeneStangenverstellungAktiviert
                    || m_bHandebeneBinaerausgangAktiviert) {
                return true;
            } // end of if statement

            return false;
        } // end of istEineHandebeneAktiv

        /// <summary>
        /// Only runs while a level is active; if the previous trigger write is still pending,
        /// writeAsync drops the new one.
        /// </summary>
        protected void checkTriggerCommand() {
            if (!istEineHandebeneAktiv()) {
                return;
            } // end of if statement

            if (m_nMilliseconds >= TRIGGER_INTERVAL) {
                writeAsync(commandTriggerTestmodus, ON);
            }
        } // end of checkTriggerCommand

        /// <summary>
        /// The unit command is optional: when no name is configured, no unit read is made and the
        /// volt display keeps the default label and the divisor 2.
        /// </summary>
        protected void leseEinheitStellungsmeldung() {

            if (String.IsNullOrEmpty(commandEinheitStellungsmeldung)) {
                return;
            } // end of if statement

            readAsync(commandEinheitStellungsmeldung);
        } // end of leseEinheitStellungsmeldung

        /// <summary>
        /// Polled values and release states read every second; items whose previous read is still
        /// pending are skipped by readAsync.
        /// </summary>
        protected void readDeviceValues() {
            readAsync(commandStellwertInProzent);
            readAsync(commandMeasuredValueActuator);
            readAsync(commandRegelabweichungInProzent);
            readAsync(commandMeasuredValuePositionNoticeInPercent);
            readAsync(commandMeasuredValuePositionNoticeInVolt);
            readAsync(commandFreigabeStangenbewegung);
            readAsync(commandFreigabeStellungsmeldung);
            readAsync(commandFreigabeBinaerausgang);
        } // end of readDeviceValues

        /// <summary>
        /// The manual setpoints read once on load, which initialise the three sliders.
        /// </summary>
        protected void readDeviceParameters() {

            readAsync(commandNormierterHandStellwertInProzent);
            readAsync(commandNormierteHandStellungsmeldungInProzent);
            readAsync(commandAbsoluteHandStellungsmeldungInVolt);
        } // end of readDeviceParameters

        /// <summary>
        /// Truncates or pads a dot-separated number string to the given number of decimals without
        /// rounding: "12.345" with 1 gives "12.3", "12.3" with 2 gives "12.30", and "7" with 1
        /// gives "7.0"; null is returned unchanged, and a leading dot such as ".5" skips truncation
        /// because its index is 0.
        /// </summary>
        protected string formatString(string a_strInputString, int a_nLengthBehindComma) {

            string strReturnValue = a_strInputString;

            if (a_strInputString == null) {
                return strReturnValue;
            }

            if (a_strInputString.Contains(".")) {
                // Nachkommastellen muessen angepasst werden
                int nIndexOfComma = a_strInputString.IndexOf(".");

                // The length test requires at least one digit beyond the wanted precision before
                // cutting: for "12.345" with 1, the index is 2 and the length 6 is at least 5, so
                // the result is Substring(0, 4).
                if (nIndexOfComma > 0
                    && a_strInputString.Length >= nIndexOfComma + a_nLengthBehindComma + 2) {
                    strReturnValue = a_strInputString.Substring(0, nIndexOfComma + a_nLengthBehindComma + 1);
                } // end of if statement

                // Pads with zeros to the dot position plus decimals plus one, so "12.3" with 2
                // grows to length 5.
                while (strReturnValue.Length < nIndexOfComma + a_nLengthBehindComma + 1) {
                    strReturnValue += "0";
                } // end of while loop
            } else {
                // Ohne Nachkommastellen?
                if (a_nLengthBehindComma <= 0) {
                    return strReturnValue;
                } // end of if statement

                strReturnValue += ".";
                for (int i = 0; i < a_nLengthBehindComma; i++) {
                    strReturnValue += "0";
                } // end of for loop
            }

            return strReturnValue;
        } // end of formatString

        /// <summary>
        /// Sends the normalized positioning slider value at most once per second from m_Timer_Tick,
        /// and only when the slider is dirty, differs from the last sent value, its enable button
        /// is checked and no write of that command is pending.
        /// </summary>
        protected void kommuniziereAenderungVonNormierterStellwert() {
            if (m_bDeaktiviereNormierterStellwertBeiSchreibvorgang) {
                return;
            } // end of if statement

            if (m_bNormierterStellwertGeaendert
                    && m_fLastPositionValue != m_ctrlNumericSliderNormierterStellwert.Value) {
                if (m_ctrlButtonNormierterStellwert.IsChecked == true
                        && !m_ListAusstehendeSchreibKommandos.Contains(commandNormierterHandStellwertInProzent)) {
                    // The last sent value and the dirty flag are updated only when the write is
                    // issued, so a skipped send is retried on a later tick.
                    writeAsync(commandNormierterHandStellwertInProzent, m_ctrlNumericSliderNormierterStellwert.Value);
                    m_fLastPositionValue = m_ctrlNumericSliderNormierterStellwert.Value;
                    m_bNormierterStellwertGeaendert = false;
                } // end of if statement
            } // end of if statement
        } // end of kommuniziereAenderungVonNormierterStellwert

        /// <summary>
        /// Same rule as the positioning slider, applied to the normalized feedback slider and its
        /// button.
        /// </summary>
        protected void kommuniziereAenderungNormierteStellungsmeldung() {
            if (m_bDeaktiviereNormierteStellungsmeldungBeiSchreibvorgang) {
                return;
            }

            if (m_bNormierteSelltungsmeldungGeaendert
                    && m_fLastNormalizedPositionFeedbackValue != m_ctrlNumericSliderNormierteStellungsmeldung.Value) {
                if (m_ctrlButtonNormierteStellungsmeldung.IsChecked == true
                        && !m_ListAusstehendeSchreibKommandos.Contains(commandNormierteHandStellungsmeldungInProzent)) {
                    writeAsync(commandNormierteHandStellungsmeldungInProzent, m_ctrlNumericSliderNormierteStellungsmeldung.Value);
                    m_fLastNormalizedPositionFeedbackValue = m_ctrlNumericSliderNormierteStellungsmeldung.Value;
                    m_bNormierteSelltungsmeldungGeaendert = false;
                } // end of if statement
            } // end of if statement
        } // end of kommuniziereAenderungNormierteStellungsmeldung

        /// <summary>
        /// Same rule for the absolute feedback slider, except that the value is scaled before
        /// writing.
        /// </summary>
        protected void communicateAbsolutePositionFeedbackChange() {

            if (m_bDisableAbsolutePositionFeedbackWhileWriting) {
                return;
            } // end of if statement

            if (m_bAbsolutePositionFeebackValueChanged
                    && m_fLastAbsolutePositionFeedbackValue != m_ctrlNumericSliderAbsoluteStellungsmeldung.Value) {
                if (m_ctrlButtonAbsoluteStellungsmeldung.IsChecked == true
                        && !m_ListAusstehendeSchreibKommandos.Contains(commandAbsoluteHandStellungsmeldungInVolt)) {
                    // Scaled by m_nTeilerfaktor: a slider value of 5 with factor 2 sends 10, the
                    // inverse of the division applied when reading.
                    writeAsync(commandAbsoluteHandStellungsmeldungInVolt, m_ctrlNumericSliderAbsoluteStellungsmeldung.Value * m_nTeilerfaktor);
                    m_fLastAbsolutePositionFeedbackValue = m_ctrlNumericSliderAbsoluteStellungsmeldung.Value;
                    m_bAbsolutePositionFeebackValueChanged = false;
                } // end of if statement
            } // end of if statement
        } // end of communicateAbsolutePositionFeedbackChange

        /// <summary>
        /// Changes the button and runs its handler only when the state actually differs, so
        /// handlers can uncheck their siblings without looping back: an already unchecked sibling
        /// is left alone and sends nothing.
        /// </summary>
        protected void simulateButtonClick(ToggleButton a_Button, bool a_bCheckButton) {
            if (a_Button.IsChecked != a_bCheckButton) {
                a_Button.IsChecked = a_bCheckButton;
                onButtonsStateChange(a_Button);
            } // end of if statement
        } // end of simulateButtonClick

        /// <summary>
        /// Dispatches on the control name, so renaming a toggle button without updating these case
        /// labels makes the default branch throw; after the handler, the caption is refreshed to
        /// the new state.
        /// </summary>
        protected void onButtonsStateChange(ToggleButton a_Button) {

            switch (a_Button.Name) {
            case "m_ctrlButtonStangeEinfahren":
                buttonStangeEinfahren_Click();
                break;
            case "m_ctrlButtonStangeAusfahren":
                buttonStangeAusfahren_Click();
                break;
            case "m_ctrlButtonNormierterStellwert":
                buttonNormierterStellwert_Click();
                break;
            case "m_ctrlButtonNormierteStellungsmeldung":
                buttonNormierteStellungsmeldung_Click();
                break;
            case "m_ctrlButtonAbsoluteStellungsmeldung":
                buttonAbsoluteStellungsmeldung_Click();
                break;
            case "m_ctrlButtonFehlermeldungAusgeben":
                buttonFehlermeldungAusgeben_Click();
                break;
            case "m_ctrlButtonBinaerausgang":
                buttonBinaerausgang_Click();
                break;
            default:
                throw new Exception(
                              "Fehler in: " +
                              "IXRIRIO.TrovisE71Functions.CManualLevel.onButtonsStateChange(). " +
                              "Der Button: \"" + a_Button.Name + "\" ist nicht bekannt."
                          );
            } // end of switch statement

            setButtonText(a_Button);
        } // end of onButtonsStateChange

        /// <summary>
        /// Reads IsChecked.Value, which throws when the nullable state is null, so the toggle
        /// buttons must stay two-state.
        /// </summary>
        protected void setButtonText(ToggleButton a_ToggleButton) {

            if (a_ToggleButton.IsChecked.Value) {
                a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAN");
            } else {
                a_ToggleButton.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            } // end of if-else statement
        } // end of setButtonText

        /// <summary>
        /// Siblings are unchecked before the new mode is written, so their NOTHING writes go out
        /// first and the final mode sent is STANGE_EINFAHREN; both branches count the write so the
        /// write-result handler's decrement balances it.
        /// </summary>
        protected void buttonStangeEinfahren_Click() {

            if (m_ctrlButtonStangeEinfahren.IsChecked.Value) {
                simulateButtonClick(m_ctrlButtonStangeAusfahren, false);
                simulateButtonClick(m_ctrlButtonNormierterStellwert, false);

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STANGE_EINFAHREN);
                iconStangeEinfahrenImageSource = iconArrowUP;
            } else {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
                iconStangeEinfahrenImageSource = iconInactiv;
            } // end of if-else statement
        } // end of buttonStangeEinfahren_Click

        protected void buttonStangeAusfahren_Click() {

            if (m_ctrlButtonStangeAusfahren.IsChecked.Value) {
                simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
                simulateButtonClick(m_ctrlButtonNormierterStellwert, false);

                iconStangeAusfahrenImageSource = iconArrowDown;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STANGE_AUSFAHREN);
            } else {
                iconStangeAusfahrenImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
            } // end of if-else statement
        } // end of buttonStangeAusfahren_Click

        /// <summary>
        /// Besides sending STANGE_NOMINAL, it marks the slider dirty and bumps the last sent value
        /// by one, so the next one-second push resends the current slider value: if 40 was last
        /// sent, the stored value becomes 41 and differs from the slider's 40, while a NaN stays
        /// NaN and still differs.
        /// </summary>
        protected void buttonNormierterStellwert_Click() {

            if (m_ctrlButtonNormierterStellwert.IsChecked.Value) {
                simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
                simulateButtonClick(m_ctrlButtonStangeAusfahren, false);

                iconNormierterStellwertImageSource = iconArrowUPAndDown;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STANGE_NOMINAL);
                m_bNormierterStellwertGeaendert = true;
                m_fLastPositionValue++;
            } else {
                iconNormierterStellwertImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
            } // end of if-else statement
        } // end of buttonNormierterStellwert_Click

        /// <summary>
        /// Switching on normalized feedback unchecks the absolute and error-output modes first,
        /// then writes NORMALIZED_POSITION_FEEDBACK and forces a resend of the slider value the
        /// same way as the positioning button.
        /// </summary>
        protected void buttonNormierteStellungsmeldung_Click() {

            if (m_ctrlButtonNormierteStellungsmeldung.IsChecked.Value) {
                simulateButtonClick(m_ctrlButtonAbsoluteStellungsmeldung, false);
                simulateButtonClick(m_ctrlButtonFehlermeldungAusgeben, false);

                iconNormierteStellungsmeldungImageSource = iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, NORMALIZED_POSITION_FEEDBACK);
                m_bNormierteSelltungsmeldungGeaendert = true;
                m_fLastNormalizedPositionFeedbackValue++;
            } else {
                iconNormierteStellungsmeldungImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, NOTHING);
            } // end of if-else statement
        } // end of buttonNormierteStellungsmeldung_Click

        /// <summary>
        /// Absolute feedback follows the same pattern with ABSOLUT_POSITION_FEEDBACK and the
        /// absolute slider.
        /// </summary>
        protected void buttonAbsoluteStellungsmeldung_Click() {

            if (m_ctrlButtonAbsoluteStellungsmeldung.IsChecked.Value) {
                simulateButtonClick(m_ctrlButtonNormierteStellungsmeldung, false);
                simulateButtonClick(m_ctrlButtonFehlermeldungAusgeben, false);

                iconAbsoluteStellungsmeldungImageSource = iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, ABSOLUT_POSITION_FEEDBACK);
                m_bAbsolutePositionFeebackValueChanged = true;
                m_fLastAbsolutePositionFeedbackValue++;
            } else {
                iconAbsoluteStellungsmeldungImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, NOTHING);
            } // end of if-else statement
        } // end of buttonAbsoluteStellungsmeldung_Click

        /// <summary>
        /// The error-output mode only writes ISSUE_ERROR_MESSAGE; it has no slider value to resend.
        /// </summary>
        protected void buttonFehlermeldungAusgeben_Click() {

            if (m_ctrlButtonFehlermeldungAusgeben.IsChecked.Value) {
                simulateButtonClick(m_ctrlButtonNormierteStellungsmeldung, false);
                simulateButtonClick(m_ctrlButtonAbsoluteStellungsmeldung, false);

                iconFehlermeldungAusgebenImageSource = iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, ISSUE_ERROR_MESSAGE);
            } else {
                iconFehlermeldungAusgebenImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStellungsmeldungAusgeben, NOTHING);
            } // end of if-else statement
        } // end of buttonFehlermeldungAusgeben_Click

        /// <summary>
        /// The binary output has no sibling buttons and writes ON or OFF directly.
        /// </summary>
        protected void buttonBinaerausgang_Click() {

            if (m_ctrlButtonBinaerausgang.IsChecked.Value) {
                iconBinaerausgangImageSource = iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgang, ON);
            } else {
                iconBinaerausgangImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgang, OFF);
            } // end of if-else statement
        } // end of buttonBinaerausgang_Click

        /// <summary>
        /// True when every character is a digit, so an empty string gives true, while "-1" and
        /// "1.5" give false; char.IsDigit also accepts Unicode decimal digits.
        /// </summary>
        protected bool istTextDezimalzahl(string a_strText) {
            for (int i = 0; i < a_strText.Length; i++) {
                if (!char.IsDigit(a_strText[i])) {
                    return false;
                } // end of if statement
            } // end of for loop

            return true;
        } // end of istTextDezimalzahl

        /// <summary>
        /// Translation and default icons come first so the window looks correct before any result
        /// arrives; the event handlers are attached before the first reads are sent so no result
        /// can arrive unhandled.
        /// </summary>
        protected void Window_Loaded(object sender, RoutedEventArgs e) {
            translateWindow();
            setStangenverstellungDefaultImages();
            setStellungsmeldungDefaultImages();
            setBinaerausgangDefaultImages();
            stangenbewegungControlAktivierung = false;
            stellungsmeldungControlAktivierung = false;
            binaerausgangControlAktivierung = false;

            //bind window as InvokeObject to CommunicationAdapter
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;

            //EventHandler hinzufügen
            m_CommunicationAdapter.readAsyncResultEvent += new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            // The same handler instances are detached in Window_Closing; removal with a new
            // delegate works because delegates compare equal by target and method.
            m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);

            // The test group is always hidden in this dialog.
            m_ctrlGroupBoxTest.Visibility = Visibility.Collapsed;

            // The unit read is sent before the value reads, but results may arrive in any order,
            // so the first volt display can still use the default divisor 2.
            leseEinheitStellungsmeldung();
            readDeviceValues();
            readDeviceParameters();

            // The three release reads repeat ones already queued by readDeviceValues and are
            // dropped as duplicates while those are pending; only the status read is new here.
            readAsync(commandStatusBetriebsebene);
            readAsync(commandFreigabeStangenbewegung);
            readAsync(commandFreigabeStellungsmeldung);
            readAsync(commandFreigabeBinaerausgang);

            // Only polling starts on load; the control timer waits for a checkbox to be checked.
            m_GeraetewerteTimer.Start();
        } // end of Window_Loaded

        /// <summary>
        /// Runs on every close attempt, including the repeated ones from result handlers and ticks.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            if (!m_bAusstehendenKommunikationenBeiErstemSchliessenGesetzt) {
                m_nAusstehendeKommunikationenBeiErstenSchliessen = m_nAusstehendeKommunikation;
                m_bAusstehendenKommunikationenBeiErstemSchliessenGesetzt = true;
            } // end of if statement

            if (m_nAusstehendeKommunikation < m_nLetzteAusstehendeKommunikation) {
                m_nLetzteAusstehendeKommunikation = m_nAusstehendeKommunikation;
                m_nZaehlerSchliessversuche = 0;
            } // end of if statement

            //trigger-command wird auch abgefragt, da dieses vom Client aktiv gesendet wird und die Kommunikation somit nicht einfach so resettet werden kann
            if ((m_nAusstehendeKommunikation > 0 || m_ListAusstehendeSchreibKommandos.Contains(commandTriggerTestmodus))
                    && !(m_bKommunikationsfehler
                         || (m_nAusstehendeKommunikationenBeiErstenSchliessen + BONUS_SCHLIESSVERSUCHE) <= m_nZaehlerSchliessversuche)) {

                // Defers the close while requests are pending or a trigger write is queued, unless
                // an error occurred or the attempts are used up: with 3 requests outstanding at
                // the first attempt, closing is forced after 23 cancelled attempts.
                m_bFensterSchliessen = true;
                m_nZaehlerSchliessversuche++;
                e.Cancel = true;
                return;
            } // end of if statement

            //timer stopen
            m_GeraetewerteTimer.Stop();
            m_Timer.Stop();

            //handebene wieder deaktivieren
            m_nAusstehendeKommunikation++;
            // The final trigger OFF is sent just before the handlers are detached, so its result
            // is not processed by this dialog.
            m_CommunicationAdapter.writeAsync(commandTriggerTestmodus, OFF);

            //EventHandler wieder entfernen
            m_CommunicationAdapter.readAsyncResultEvent -= new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            // After detaching, the invokeObject is cleared and the adapter disposed; the tick
            // handlers and the error handler read a null invokeObject as a sign that teardown has
            // already happened and do not repeat it.
            m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent -= new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);

            //invokeObject wird wieder rausgenommen
            m_CommunicationAdapter.invokeObject = null;
            ((IDisposable)m_CommunicationAdapter).Dispose();
        } // end of Window_Closing

        /// <summary>
        /// A communication error abandons all bookkeeping (count to 0, both pending lists cleared)
        /// and sets the error flag; if a close is pending, Close is called again and Window_Closing
        /// now proceeds because of that flag.
        /// </summary>
        protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs) {

            // issue an error message

            m_nAusstehendeKommunikation = 0;
            m_bKommunikationsfehler = true;
            m_ListAusstehendeLeseKommandos.Clear();
            m_ListAusstehendeSchreibKommandos.Clear();

            if (m_bFensterSchliessen && m_CommunicationAdapter.invokeObject != null) {
                Close();
                return;
            } // end of if statement

            // Splits the message at the first carriage return: "A\r\nB" gives "A" as the first
            // line and "\r\nB" as the second, which the provider receives as text and caption.
            int nLineBreakPos = a_EventArgs.error.IndexOf("\r", 0);
            const string CAPTION = "";

            if (nLineBreakPos == -1) {
                // Nur eine Zeile Text, kein zweiter Zeilenumbruch gefunden
                m_MessageBoxProvider.Show(
                    a_EventArgs.error,
                    CAPTION,
                    CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Error,
                    ProviderMessageBoxDefaultButton.Button1);
            } else {
                //2 zeilige Fehlermeldung
                string strLine1 = a_EventArgs.error.Substring(0, nLineBreakPos);
                string strLine2 = a_EventArgs.error.Substring(nLineBreakPos, a_EventArgs.error.Length - nLineBreakPos);

                m_MessageBoxProvider.Show(
                    strLine1,
                    strLine2,
                    CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Error,
                    ProviderMessageBoxDefaultButton.Button1);
            } // end of if-else statement

            // After the message, all levels are shown as off and their controls disabled, and the
            // dialog result becomes false.
            m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
            m_ctrlCheckBoxStellungsmeldungAktiv.IsChecked = false;
            m_ctrlCheckBoxAusgaengeAktiv.IsChecked = false;
            stangenbewegungControlAktivierung = false;
            stellungsmeldungControlAktivierung = false;
            binaerausgangControlAktivierung = false;
            m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;
            m_bReturnCode = false;
        } // end of m_CommunicationAdapter_errorResultEvent

        /// <summary>
        /// A write result always lowers the count, whether or not it came through the guarded
        /// writeAsync, and then retries a pending close.
        /// </summary>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs) {

            // remove controller from "working through list"
            m_nAusstehendeKommunikation--;
            m_bKommunikationsfehler = false;

            if (m_ListAusstehendeSchreibKommandos.Contains(a_EventArgs.item)) {
                m_ListAusstehendeSchreibKommandos.Remove(a_EventArgs.item);
            } // end of if statement
            if (m_bFensterSchliessen) {
                Close();
            }
        } // end of m_CommunicationAdapter_writeAsyncResultEvent

        /// <summary>
        /// A read result lowers the count only for a tracked read; the error flag is cleared and a
        /// pending close retried before the value is applied, so a read can still update controls
        /// while the window is closing.
        /// </summary>
        protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs) {
            m_bKommunikationsfehler = false;
            if (m_ListAusstehendeLeseKommandos.Contains(a_ReadEventArgs.item)) {
                m_nAusstehendeKommunikation--;
                m_ListAusstehendeLeseKommandos.Remove(a_ReadEventArgs.item);
            }
            if (m_bFensterSchliessen) {
                Close();
            }

            // Each item is compared with every command name in turn rather than through else-if,
            // so one result can update several fields when two command names are the same string.
            if (a_ReadEventArgs.item == commandStellwertInProzent) {
                //Stellwert (Regeldifferenzbeispiel)
                switch (a_ReadEventArgs.Value) {
                // Sentinel strings show "---" or "?"; only the numeric default branch formats the
                // value and stores it as the last valid value.
                case TV_SENSORBRUCH:
                case TV_SENSORBRUCH_FLOAT:
                case TV_SENSORWERT_NICHT_ERFASST:
                case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                    wertStellwertInProzent = "---";
                    break;
                case TV_UNDEFINIERT:
                case TV_UNDEFINIERT_FLOAT:
                    wertStellwertInProzent = "?";
                    break;
                default:
                    // keine Messbereichsueberschreitung
                    wertStellwertInProzent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                    // Stored as the parsed double from the adapter, not the truncated display
                    // string.
                    m_fLetzterStellwertInProzent = a_ReadEventArgs.doubleValue;
                    break;
                } // end of switch statement
            } // end of if statement

            if (a_ReadEventArgs.item == commandMeasuredValueActuator) {
                //Hub (Regeldifferenzbeispiel sowohl IRT_Hub_Anzeige als auch IRT_Hub_Strom_mA)
                switch (a_ReadEventArgs.Value) {
                case TV_SENSORBRUCH:
                case TV_SENSORBRUCH_FLOAT:
                case TV_SENSORWERT_NICHT_ERFASST:
                case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                    valueActuatorTravel = "---";
                    break;
                case TV_UNDEFINIERT:
                case TV_UNDEFINIERT_FLOAT:
                    valueActuatorTravel = "?";
                    break;
                default:
                    // keine Messbereichsueberschreitung
                    valueActuatorTravel = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                    m_fLetzerHubInProzent = a_ReadEventArgs.doubleValue;
                    break;
                } // end of switch statement
            } // end of if statement

            if (a_ReadEventArgs.item == commandRegelabweichungInProzent) {
                //Regelabweichung (Regeldifferenzbeispiel)
                switch (a_ReadEventArgs.Value) {
                case TV_SENSORBRUCH:
                case TV_SENSORBRUCH_FLOAT:
                case TV_SENSORWERT_NICHT_ERFASST:
                case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                    wertRegelabweichungInProzent = "---";
                    break;
                case TV_UNDEFINIERT:
                case TV_UNDEFINIERT_FLOAT:
                    wertRegelabweichungInProzent = "?";
                    break;
                default:
                    // keine Messbereichsueberschreitung
                    wertRegelabweichungInProzent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                    break;
                } // end of switch statement
            } // end of if statement

            // The feedback percent value shows the sensor-break icon only for the break sentinels;
            // a valid value clears the icon to null, and the other sentinels leave it unchanged.
            if (a_ReadEventArgs.item == commandMeasuredValuePositionNoticeInPercent) {

                switch (a_ReadEventArgs.Value) {
                case TV_SENSORBRUCH:
                case TV_SENSORBRUCH_FLOAT:
                    valueValvePositionFeedbackPercent = "---";
                    iconStellungsmeldungInProzentImageSource = iconSensorBreak;
                    break;
                case TV_SENSORWERT_NICHT_ERFASST:
                case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                    valueValvePositionFeedbackPercent = "---";
                    break;
                case TV_UNDEFINIERT:
                case TV_UNDEFINIERT_FLOAT:
                    valueValvePositionFeedbackPercent = "?";
                    break;
                default:
                    // keine Messbereichsueberschreitung
                    valueValvePositionFeedbackPercent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                    iconStellungsmeldungInProzentImageSource = null;
                    break;
                } // end of switch statement
            } // end of if statement

            if (a_ReadEventArgs.item == commandMeasuredValuePositionNoticeInVolt) {
                m_nTeilerfaktor = m_nStellungsmeldungsMultiplikator;
                // Divides by the current multiplier, and InvariantCulture guarantees the dot
                // separator that formatString looks for: a raw 10.0 with divisor 2 becomes "5",
                // which is then padded to "5.0".
                double fValue = a_ReadEventArgs.doubleValue / m_nStellungsmeldungsMultiplikator;
                string strValue = fValue.ToString(CultureInfo.InvariantCulture);
                valueValvePositionFeedbackVolt = formatString(strValue, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
            } // end of if statement

            if (a_ReadEventArgs.item == commandStatusBetriebsebene) {
                // Any non-zero status ORs in the success flag, which combined with the request
                // flag from the rod checkbox gives the value the rod release branch tests; a raw
                // value of exactly "2" also disables the normalized positioning controls.
                if (!(a_ReadEventArgs.intValue == 0)) {
                    m_StatusBetriebsebene |= TStatusBetriebsebene.betriebsebeneAktivierungErfolgreich;

                    if (a_ReadEventArgs.Value == "2") {
                        m_ctrlLabelNormierterStellwert.IsEnabled = false;
                        m_ctrlNumericSliderNormierterStellwert.IsEnabled = false;
                        m_ctrlButtonNormierterStellwert.IsEnabled = false;
                    } // end of if statement
                } // end of if statement
            } // end of if statement

            if (a_ReadEventArgs.item == commandNormierterHandStellwertInProzent) {
                // The suppression flag is raised only around the assignment, so the slider's
                // value-changed handler sees it and does not mark the device value as a user
                // change.
                m_bDeaktiviereNormierterStellwertBeiSchreibvorgang = true;
                m_ctrlNumericSliderNormierterStellwert.Value = a_ReadEventArgs.doubleValue;
                m_bDeaktiviereNormierterStellwertBeiSchreibvorgang = false;
            } // end of if statement

            if (a_ReadEventArgs.item == commandNormierteHandStellungsmeldungInProzent) {
                m_bDeaktiviereNormierteStellungsmeldungBeiSchreibvorgang = true;
                m_ctrlNumericSliderNormierteStellungsmeldung.Value = a_ReadEventArgs.doubleValue;
                m_bDeaktiviereNormierteStellungsmeldungBeiSchreibvorgang = false;
            } // end of if statement

            if (a_ReadEventArgs.item == commandAbsoluteHandStellungsmeldungInVolt) {
                m_bDisableAbsolutePositionFeedbackWhileWriting = true;
                // The multiplier is captured before dividing, so later writes of the absolute
                // slider scale back by the same factor.
                m_nTeilerfaktor = m_nStellungsmeldungsMultiplikator;
                m_ctrlNumericSliderAbsoluteStellungsmeldung.Value = a_ReadEventArgs.doubleValue / m_nStellungsmeldungsMultiplikator;
                m_bDisableAbsolutePositionFeedbackWhileWriting = false;
            } // end of if statement

            if (a_ReadEventArgs.item == commandEinheitStellungsmeldung) {
                int nTemp = 0;
                // A non-numeric answer is ignored; a non-zero integer switches the labels to
                // milliampere, sets the divisor to 1 and doubles the absolute slider's maximum.
                if (int.TryParse(a_ReadEventArgs.Value, out nTemp)) {
                    if (nTemp != 0) {
                        m_ctrlLabelAbsoluteStellungsmelungEinheit.Content = EINHEIT_MILLI_AMPERE;
                        m_ctrlLabelStellungsmeldungEinheit.Content = EINHEIT_MILLI_AMPERE;
                        m_nStellungsmeldungsMultiplikator = 1;
                        m_ctrlNumericSliderAbsoluteStellungsmeldung.Maximum *= 2;
                    } // end of if statement
                } // end of if statement
            } // end of if statement

            // Compares the rod release readback with the local active flag: when either says off,
            // the controls are disabled, and the checkbox is cleared only after the grace period;
            // when both say on, the controls are enabled and the grace counter stops.
            if (a_ReadEventArgs.item == commandFreigabeStangenbewegung) {

                bool bDialogEingeschaltetDurchBenutzer = false;

                if (m_nMillisekundenNachHandebeneStangenverstellungAktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG) {
                    bDialogEingeschaltetDurchBenutzer = true;
                } // end of if statement

                if (a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT || !m_bHandebeneStangenverstellungAktiviert) {
                    if (bDialogEingeschaltetDurchBenutzer) {
                        m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
                    } // end of if statement

                    stangenbewegungControlAktivierung = false;
                    iconFreigabeDerHandebeneImageSource = iconLock;
                    setStangenverstellungDefaultImages();
                }

                if (a_ReadEventArgs.Value == HANDEBENE_AKTIVIERT && m_bHandebeneStangenverstellungAktiviert) {
                    iconFreigabeDerHandebeneImageSource = iconActiv;
                    stangenbewegungControlAktivierung = true;
                    m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
                } // end of if statement

                // Covers the device turning the level off after a confirmed activation: the
                // checkbox is cleared with its Unchecked handler detached, and the buttons are
                // unchecked directly rather than through simulateButtonClick, so no release-off or
                // movement writes are sent back.
                if (a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT &&
                        m_StatusBetriebsebene == (TStatusBetriebsebene.betriebsebeneAktivierungAngefordert | TStatusBetriebsebene.betriebsebeneAktivierungErfolgreich)) {
                    setStangenverstellungDefaultImages();
                    m_ctrlCheckBoxStangenverstellungAktiv.Unchecked -= new RoutedEventHandler(this.m_CheckBox_Unchecked);
                    m_ctrlCheckBoxStangenverstellungAktiv.IsChecked = false;
                    m_ctrlCheckBoxStangenverstellungAktiv.Unchecked += new RoutedEventHandler(this.m_CheckBox_Unchecked);
                    stangenbewegungControlAktivierung = false;
                    m_bHandebeneStangenverstellungAktiviert = false;
                    m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;
                    m_ctrlButtonStangeEinfahren.IsChecked = false;
                    m_ctrlButtonStangeAusfahren.IsChecked = false;
                    m_ctrlButtonNormierterStellwert.IsChecked = false;
                    setButtonText(m_ctrlButtonStangeEinfahren);
                    setButtonText(m_ctrlButtonStangeAusfahren);
                    setButtonText(m_ctrlButtonNormierterStellwert);
                } // end of if statement
            } // end of if statement

            // The feedback release readback follows the same rules as the rod release, without the
            // device-deactivation branch.
            if (a_ReadEventArgs.item == commandFreigabeStellungsmeldung) {

                bool bDialogEingeschaltetDurchBenutzer = false;

                if (m_nMillisekundenNachHandebeneStellungsmeldungAktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG) {
                    bDialogEingeschaltetDurchBenutzer = true;
                } // end of if statement

                if (a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT || !m_bHandebeneStellungsmeldungAktiviert) {
                    if (bDialogEingeschaltetDurchBenutzer) {
                        m_ctrlCheckBoxStellungsmeldungAktiv.IsChecked = false;
                    } // end of if statement

                    stellungsmeldungControlAktivierung = false;
                    iconFreigabeDerHandebeneImageSource = iconLock;
                    setStellungsmeldungDefaultImages();
                } // end of if statement

                if (a_ReadEventArgs.Value == HANDEBENE_AKTIVIERT && m_bHandebeneStellungsmeldungAktiviert) {
                    iconFreigabeDerHandebeneImageSource = iconActiv;
                    stellungsmeldungControlAktivierung = true;
                    m_nMillisekundenNachHandebeneStellungsmeldungAktivierung = -1;
                }
            }

            // The binary output release readback follows the same rules as well.
            if (a_ReadEventArgs.item == commandFreigabeBinaerausgang) {

                bool bDialogEingeschaltetDurchBenutzer = false;

                if (m_nMillisekundenNachHandebeneAusgaengeAktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG) {
                    bDialogEingeschaltetDurchBenutzer = true;
                } // end of if statement

                if (a_ReadEventArgs.Value == HANDEBENE_DEAKTIVIERT || !m_bHandebeneBinaerausgangAktiviert) {

                    if (bDialogEingeschaltetDurchBenutzer) {
                        m_ctrlCheckBoxAusgaengeAktiv.IsChecked = false;
                    } // end of if statement

                    binaerausgangControlAktivierung = false;
                    iconFreigabeDerHandebeneImageSource = iconLock;
                    setBinaerausgangDefaultImages();
                } // end of if statement
                if (a_ReadEventArgs.Value == HANDEBENE_AKTIVIERT && m_bHandebeneBinaerausgangAktiviert) {
                    iconFreigabeDerHandebeneImageSource = iconActiv;
                    binaerausgangControlAktivierung = true;
                    m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;
                } // end of if statement
            } // end of if statement
        } // end of m_CommunicationAdapter_readAsyncResultEvent

        /// <summary>
        /// Shared click handler for all toggle buttons; the sender must be a ToggleButton whose
        /// name onButtonsStateChange knows.
        /// </summary>
        protected void button_Click(object a_oSender, RoutedEventArgs a_EventArgs) {

            onButtonsStateChange((ToggleButton)a_oSender);
        } // end of button_Click

        protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes the dialog, which runs Window_Closing and may be
            // deferred there.
            DialogResult = m_bReturnCode;
        } // end of m_ctrlButtonClose_Click

        /// <summary>
        /// A pending close is retried first; once teardown has cleared the invokeObject, the tick
        /// stops here.
        /// </summary>
        protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs) {

            if (m_bFensterSchliessen) {
                Close();
                if (m_CommunicationAdapter.invokeObject == null) {
                    return;
                } // end of if statement
            } // end of if statement

            // The post-activation counters only advance while they are 0 or more, so -1 keeps them
            // idle.
            m_nMilliseconds += TIMER_DURATION;

            if (m_nMillisekundenNachHandebeneStangenverstellungAktivierung >= 0) {
                m_nMillisekundenNachHandebeneStangenverstellungAktivierung += TIMER_DURATION;
            } // end of if statement

            if (m_nMillisekundenNachHandebeneStellungsmeldungAktivierung >= 0) {
                m_nMillisekundenNachHandebeneStellungsmeldungAktivierung += TIMER_DURATION;
            } // end of if statement

            if (m_nMillisekundenNachHandebeneAusgaengeAktivierung >= 0) {
                m_nMillisekundenNachHandebeneAusgaengeAktivierung += TIMER_DURATION;
            } // end of if statement

            checkTriggerCommand();
            // With 500 ms ticks this is true at 1000, 2000, 3000, 4000 and 5000, after which
            // m_nMilliseconds wraps to 0.
            if (m_nMilliseconds % GERAETEWERTE_TIMER_DURATION == 0) { // jede Sekunde einen Befehl absetzen

                kommuniziereAenderungVonNormierterStellwert();
                kommuniziereAenderungNormierteStellungsmeldung();
                communicateAbsolutePositionFeedbackChange();
            } // end of if statement

            // Resets after the trigger check so the trigger check sees the full interval first.
            if (m_nMilliseconds >= TRIGGER_INTERVAL)
                m_nMilliseconds = 0;
        } // end of m_Timer_Tick

        /// <summary>
        /// Polling only re-reads values; pending duplicates are skipped by readAsync.
        /// </summary>
        protected void m_GeraetewerteTimer_Tick(object sender, EventArgs e) {

            if (m_bFensterSchliessen) {
                Close();
                if (m_CommunicationAdapter.invokeObject == null) {
                    return;
                } // end of if statement
            } // end of if statement

            readDeviceValues();
        } // end of m_GeraetewerteTimer_Tick

        /// <summary>
        /// Marks the slider dirty only for a valid value and only when the change did not come from
        /// a device read.
        /// </summary>
        protected void m_ctrlNumericSliderNormalizedPositioningValue_valueChangedEvent(object sender, EventArgs e) {

            if (m_ctrlNumericSliderNormierterStellwert.hasValidValue && !m_bDeaktiviereNormierterStellwertBeiSchreibvorgang) {
                m_bNormierterStellwertGeaendert = true;
            } // end of if statement
        } // end of m_ctrlNumericSliderNormalizedPositioningValue_valueChangedEvent

        protected void m_ctrlNumericSliderNormalizedPositionFeedback_valueChangedEvent(object sender, EventArgs e) {

            if (m_ctrlNumericSliderNormierteStellungsmeldung.hasValidValue && !m_bDeaktiviereNormierteStellungsmeldungBeiSchreibvorgang) {
                m_bNormierteSelltungsmeldungGeaendert = true;
            } // end of if statement
        } // end of m_ctrlNumericSliderNormalizedPositionFeedback_valueChangedEvent

        protected void m_ctrlNumericSlicerAbsolutePositionFeedback_valueChangedEvent(object sender, EventArgs e) {

            if (m_ctrlNumericSliderAbsoluteStellungsmeldung.hasValidValue && !m_bDisableAbsolutePositionFeedbackWhileWriting) {
                m_bAbsolutePositionFeebackValueChanged = true;
            } // end of if statement
        } // end of m_ctrlNumericSlicerAbsolutePositionFeedback_valueChangedEvent

        /// <summary>
        /// Marks the event handled and forces any menu shut; the sender is cast to TextBox, so only
        /// text boxes may be wired to this handler.
        /// </summary>
        protected void m_ctrlTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e) {

            e.Handled = true;

            var ContextSender = (TextBox)sender;
            if (ContextSender.ContextMenu != null) {
                ContextSender.ContextMenu.IsOpen = false;
            } // end of if statement
        } // end of m_ctrlTextBox_ContextMenuOpening

        /// <summary>
        /// Checking a level sends the trigger ON and the release ON unguarded, then queues reads of
        /// the status and release so the readback can enable the controls, and starts the control
        /// timer.
        /// </summary>
        protected void m_CheckBox_Checked(object a_oSender, RoutedEventArgs a_RoutedEventArgs) {

            CheckBox checkBoxSender = (CheckBox)a_oSender;
            string strHandebeneFreigabeString = null;
            m_bManualLevelActivatedOnClick = true;

            switch (checkBoxSender.Name) {
            case "m_ctrlCheckBoxStangenverstellungAktiv":
                m_nMillisekundenNachHandebeneStangenverstellungAktivierung = 0;
                strHandebeneFreigabeString = commandFreigabeStangenbewegung;
                m_bHandebeneStangenverstellungAktiviert = true;
                // Only the rod level records the activation request in the status, and it
                // overwrites any earlier flags.
                m_StatusBetriebsebene = TStatusBetriebsebene.betriebsebeneAktivierungAngefordert;
                break;
            case "m_ctrlCheckBoxStellungsmeldungAktiv":
                m_nMillisekundenNachHandebeneStellungsmeldungAktivierung = 0;
                strHandebeneFreigabeString = commandFreigabeStellungsmeldung;
                m_bHandebeneStellungsmeldungAktiviert = true;
                break;
            case "m_ctrlCheckBoxAusgaengeAktiv":
                m_nMillisekundenNachHandebeneAusgaengeAktivierung = 0;
                strHandebeneFreigabeString = commandFreigabeBinaerausgang;
                m_bHandebeneBinaerausgangAktiviert = true;
                break;
            default:
                throw new Exception(
                            "Fehler in " +
                            "IXRIRIO.TrovisE71Functions.CManualLevel.m_CheckBox_Click(). " +
                            "Die CheckBox \"" + checkBoxSender.Name + "\" exisitert nicht im Formular!"
                         );
            } // end of switch statement

            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(commandTriggerTestmodus, ON);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(strHandebeneFreigabeString, ON);
            readAsync(commandStatusBetriebsebene);
            readAsync(strHandebeneFreigabeString);
            m_Timer.Start();
        } // end of m_CheckBox_Checked

        /// <summary>
        /// Unchecking a level first unchecks its buttons through simulateButtonClick so the device
        /// receives NOTHING for each active mode, then writes the release off and locks the icon.
        /// </summary>
        protected void m_CheckBox_Unchecked(object a_oSender, RoutedEventArgs a_RoutedEventArgs) {

            CheckBox checkBoxSender = (CheckBox)a_oSender;
            string strHandebeneFreigabeString = null;

            switch (checkBoxSender.Name) {
            case "m_ctrlCheckBoxStangenverstellungAktiv":
                m_nMillisekundenNachHandebeneStangenverstellungAktivierung = -1;
                strHandebeneFreigabeString = commandFreigabeStangenbewegung;
                m_bHandebeneStangenverstellungAktiviert = false;
                m_StatusBetriebsebene = TStatusBetriebsebene.deaktiviert;
                simulateButtonClick(m_ctrlButtonStangeEinfahren, false);
                simulateButtonClick(m_ctrlButtonStangeAusfahren, false);
                simulateButtonClick(m_ctrlButtonNormierterStellwert, false);
                break;
            case "m_ctrlCheckBoxStellungsmeldungAktiv":
                m_nMillisekundenNachHandebeneStellungsmeldungAktivierung = -1;
                strHandebeneFreigabeString = commandFreigabeStellungsmeldung;
                m_bHandebeneStellungsmeldungAktiviert = false;
                simulateButtonClick(m_ctrlButtonNormierteStellungsmeldung, false);
                simulateButtonClick(m_ctrlButtonAbsoluteStellungsmeldung, false);
                simulateButtonClick(m_ctrlButtonFehlermeldungAusgeben, false);
                break;
            case "m_ctrlCheckBoxAusgaengeAktiv":
                m_nMillisekundenNachHandebeneAusgaengeAktivierung = -1;
                strHandebeneFreigabeString = commandFreigabeBinaerausgang;
                m_bHandebeneBinaerausgangAktiviert = false;
                simulateButtonClick(m_ctrlButtonBinaerausgang, false);
                break;
            default:
                throw new Exception(
                            "Fehler in " +
                            "IXRIRIO.TrovisE71Functions.CManualLevel.m_CheckBox_Click(). " +
                            "Die CheckBox \"" + checkBoxSender.Name + "\" exisitert nicht im Formular!"
                         );
            } // end of switch statement

            iconFreigabeDerHandebeneImageSource = iconLock;
            m_bManualLevelActivatedOnClick = false;
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync(strHandebeneFreigabeString, NOTHING);

            // The local flag has already been cleared, so the trigger is switched off only when
            // this was the last active level.
            if (!istEineHandebeneAktiv()) {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandTriggerTestmodus, NOTHING);
            } // end of if statement

            readAsync(commandStatusBetriebsebene);
            readAsync(strHandebeneFreigabeString);

            // The control timer stops only when no level remains, so the other levels keep their
            // trigger resends.
            if (!istEineHandebeneAktiv()) {
                m_Timer.Stop();
            } // end of if statement
        } // end of m_CheckBox_Unchecked
    } // end of CManualLevelDialog

} // end of namespace
