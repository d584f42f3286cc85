using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.PureBaseTools;
using System.Globalization;

namespace IXRIRIO.TrovisE71Functions
{
    public partial class CDialogHandebene5824
    {
        #region Members
        /// <summary>
        /// Milliseconds m_Timer accumulates before the trigger command is rewritten and
        /// m_nMilliseconds wraps to zero; with 500 ms ticks this is every tenth tick.
        /// </summary>
        protected const int TRIGGER_INTERVAL = 5000;
        /// <summary>
        /// Tick period of m_Timer; both m_nMilliseconds and
        /// m_nMillisekundenNachHandebenenaktivierung advance by this amount on each tick.
        /// </summary>
        protected const int TIMER_DURATION = 500;
        /// <summary>
        /// Period of m_GeraetewerteTimer, and also the spacing of slider flushes in m_Timer_Tick,
        /// which happen when m_nMilliseconds is a multiple of it, i.e. on every second 500 ms tick.
        /// </summary>
        protected const int GERAETEWERTE_TIMER_DURATION = 1000;

        /// <summary>
        /// Values written to the on/off commands: trigger, hand mode, binary output and both LEDs.
        /// </summary>
        protected const int ON = 1;
        protected const int OFF = 0;

        /// <summary>
        /// Values written to commandSwitchGivePositionNotice by the three stem buttons; NOTHING is
        /// written whenever one of them is switched off, and the handlers keep at most one of the
        /// three checked.
        /// </summary>
        protected const int NOTHING = 0;
        protected const int STEM_RETRACT = 1;
        protected const int STEM_EXTEND = 2;
        protected const int STEM_NORMINAL = 4;

        /// <summary>
        /// Values written to commandSwitchStackMovement by the three mutually exclusive feedback
        /// buttons; NOTHING (0) is written when one is switched off.
        /// </summary>
        protected const int NORMALIZED_POSITION_FEEDBACK = 1;
        protected const int ABSOLUT_POSITION_FEEDBACK = 2;
        protected const int ISSUE_ERROR_MESSAGE = 4;

        /// <summary>
        /// Special read values compared as strings in the read handler, each code in an integer
        /// spelling and a decimal spelling; the first two pairs are shown as "---" and the
        /// undefined pair as "?", and no numeric value is stored for any of them.
        /// </summary>
        protected const string TV_SENSORBRUCH = "3000";
        protected const string TV_SENSORBRUCH_FLOAT = "300.0";
        protected const string TV_SENSORWERT_NICHT_ERFASST = "3001";
        protected const string TV_SENSORWERT_NICHT_ERFASST_FLOAT = "300.1";
        protected const string TV_UNDEFINIERT = "3002";
        protected const string TV_UNDEFINIERT_FLOAT = "300.2";

        /// <summary>
        /// Decimal places passed to formatString: one for percent readings, two for the volt
        /// position feedback.
        /// </summary>
        protected const int LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES = 1;
        protected const int LENGTH_BEHIND_COMMA_FOR_NON_PERCENT_VALUES = 2;
        /// <summary>
        /// Unit captions; this class only ever assigns the mA caption, when the unit read returns a
        /// nonzero integer.
        /// </summary>
        protected const string EINHEIT_VOLT = "V";
        protected const string EINHEIT_MILLI_AMPERE = "mA";

        /// <summary>
        /// Compared with gerät to choose which output controls are visible and whether the control
        /// deviation is read from the device or computed locally.
        /// </summary>
        protected const string GERAET_3374 = "3374";
        protected const string GERAET_5824 = "5824";

        /// <summary>
        /// Milliseconds after the manual level was switched on before a status value of "0" may
        /// switch it off again; the test is strictly greater, so with 500 ms ticks the first
        /// qualifying value is 2500, reached after five ticks.
        /// </summary>
        protected const int REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG = 2000;

        /// <summary>
        /// Started when the manual level is switched on, stopped when it is switched off or when
        /// the window really closes.
        /// </summary>
        protected System.Windows.Threading.DispatcherTimer m_Timer;
        /// <summary>
        /// Polls the live device values once per second from Window_Loaded until Window_Closing
        /// stops it.
        /// </summary>
        protected System.Windows.Threading.DispatcherTimer m_GeraetewerteTimer;
        protected IApplicationInfo m_ApplicationInfo;
        protected IEasyCommunicationAdapter m_CommunicationAdapter;
        protected IMessageBoxProvider m_MessageBoxProvider;
        /// <summary>
        /// Milliseconds counted by m_Timer, kept between 0 and TRIGGER_INTERVAL by the wrap at the
        /// end of m_Timer_Tick.
        /// </summary>
        protected int m_nMilliseconds = 0;
        /// <summary>
        /// Returned as DialogResult by the close button; within this class it is only ever set to
        /// false.
        /// </summary>
        protected bool m_bReturnCode = false;
        /// <summary>
        /// True from switching the manual level on until switching it off; it selects the branch in
        /// buttonEnableManualLevel_Click, gates checkTriggerCommand and forces the status read to
        /// report "off" while false.
        /// </summary>
        protected bool m_bManualLevelActivatedOnClick = false;
        /// <summary>
        /// Number of adapter requests issued and not yet answered; closing waits until it is zero.
        /// </summary>
        protected int m_nAusstehendeKommunikation = 0;
        /// <summary>
        /// Set when Window_Closing cancelled a close because requests were pending; each result
        /// handler then calls Close again, which re-runs that check.
        /// </summary>
        protected bool m_bFensterSchliessen = false;
        /// <summary>
        /// For each of the three sliders there is a last value sent (NaN at start, so the first
        /// comparison with any slider value is unequal), a flag that suppresses change tracking
        /// while a read result is written into the slider, and a dirty flag set by the slider's
        /// change event.
        /// </summary>
        protected double m_fLastPositionValue = double.NaN;
        protected bool m_bDisableNominalPositionValueEventWhileWriting = false;
        protected bool m_bNominalPositionValueEventValueChanged = false;
        protected double m_fLastNormalizedPositionFeedbackValue = double.NaN;
        protected bool m_bDisableNormalizedPositionFeedbackValueWhileWriting = false;
        protected bool m_bNormalizedPositionFeedbackValueChanged = false;
        protected double m_fLastAbsolutePositionFeedbackValue = double.NaN;
        protected bool m_bDisableAbsolutePositionFeedbackWhileWriting = false;
        protected bool m_bAbsolutePositionFeebackValueChanged = false;
        /// <summary>
        /// Divisor for the absolute position feedback: 1 by default, 2 once the unit read returns
        /// nonzero; the slider value is multiplied by it before writing and the read value divided
        /// by it.
        /// </summary>
        protected int m_nStellungsmeldungsTeiler = 1;
        /// <summary>
        /// Last numeric setpoint and stroke in percent; they stay NaN until the first ordinary
        /// reading, and the local deviation calculation does nothing while either is NaN.
        /// </summary>
        protected double m_fLetzterStellwertInProzent = double.NaN;
        protected double m_fLetzerHubInProzent = double.NaN;
        /// <summary>
        /// Commands with a read or write in flight; entries are added just before the adapter call,
        /// removed by the matching result handler and cleared all at once by the error handler.
        /// </summary>
        protected List<string> m_ListAusstehendeLeseKommandos;
        protected List<string> m_ListAusstehendeSchreibKommandos;
        /// <summary>
        /// -1 while the manual level is off; otherwise the milliseconds since it was switched on,
        /// counted by m_Timer.
        /// </summary>
        protected int m_nMillisekundenNachHandebenenaktivierung = -1;
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Text shown in the number fields; DataContext is the window itself, so these are reached
        /// by name, and "100" stays visible until the first read result replaces it.
        /// </summary>
        public static DependencyProperty valueActuatorTravelProperty = DependencyProperty.Register("valueActuatorTravel", typeof(string), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata("100"));
        public static DependencyProperty valueValvePositionFeedbackPercentProperty = DependencyProperty.Register("valueValvePositionFeedbackPercent", typeof(string), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata("100"));
        public static DependencyProperty valueValvePositionFeedbackVoltProperty = DependencyProperty.Register("valueValvePositionFeedbackVolt", typeof(string), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata("100"));
        public static DependencyProperty wertRegelabweichungInProzentProperty = DependencyProperty.Register("wertRegelabweichungInProzent", typeof(string), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata("100"));
        public static DependencyProperty wertStellwertInProzentProperty = DependencyProperty.Register("wertStellwertInProzent", typeof(string), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata("100"));
        /// <summary>
        /// Set true when a status read confirms the manual level, false on load, on a status read
        /// that reports it off, and after an error.
        /// </summary>
        protected static DependencyProperty controlAktivierungProperty = DependencyProperty.Register("controlAktivierung", typeof(bool), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Icons of the toggle rows; setDefaultImages and the click handlers fill them from
        /// iconActiv, iconInactiv and the arrow icons.
        /// </summary>
        public static DependencyProperty iconEnableManualLevelImageSourceProperty = DependencyProperty.Register("iconEnableManualLevelImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconActuatorStemRetractsImageSourceProperty = DependencyProperty.Register("iconActuatorStemRetractsImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconActuatorStemExtendsImageSourceProperty = DependencyProperty.Register("iconActuatorStemExtendsImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconNormalizedPositioningValueImageSourceProperty = DependencyProperty.Register("iconNormalizedPositioningValueImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconValvePositionFeedbackPercentImageSourceProperty = DependencyProperty.Register("iconValvePositionFeedbackPercentImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconNormalizedPositionFeedbackImageSourceProperty = DependencyProperty.Register("iconNormalizedPositionFeedbackImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconAbsolutePositionFeedbackImageSourceProperty = DependencyProperty.Register("iconAbsolutePositionFeedbackImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconIssueErrorMessageImageSourceProperty = DependencyProperty.Register("iconIssueErrorMessageImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconBinaerausgangImageSourceProperty = DependencyProperty.Register("iconBinaerausgangImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconLEDYellowImageSourceProperty = DependencyProperty.Register("iconLEDYellowImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public static DependencyProperty iconLEDRedImageSourceProperty = DependencyProperty.Register("iconLEDRedImageSource", typeof(ImageSource), typeof(CDialogHandebene5824), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        #endregion

        //binding for the number fields
        public string valueActuatorTravel
        {
            get { return (string)GetValue(valueActuatorTravelProperty); }
            set { SetValue(valueActuatorTravelProperty, value); }
        }

        public string valueValvePositionFeedbackPercent
        {
            get { return (string)GetValue(valueValvePositionFeedbackPercentProperty); }
            set { SetValue(valueValvePositionFeedbackPercentProperty, value); }
        }

        public string valueValvePositionFeedbackVolt
        {
            get { return (string)GetValue(valueValvePositionFeedbackVoltProperty); }
            set { SetValue(valueValvePositionFeedbackVoltProperty, value); }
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
        
        protected bool controlAktivierung
        {
            get { return (bool)GetValue(controlAktivierungProperty); }
            set { SetValue(controlAktivierungProperty, value); }
        }

        //binding for the images
        public ImageSource iconEnableManualLevelImageSource
        {
            get { return (ImageSource)GetValue(iconEnableManualLevelImageSourceProperty); }
            set { SetValue(iconEnableManualLevelImageSourceProperty, value); }
        }

        public ImageSource iconActuatorStemRetractsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemRetractsImageSourceProperty); }
            set { SetValue(iconActuatorStemRetractsImageSourceProperty, value); }
        }

        public ImageSource iconActuatorStemExtendsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemExtendsImageSourceProperty); }
            set { SetValue(iconActuatorStemExtendsImageSourceProperty, value); }
        }

        public ImageSource iconNormalizedPositioningValueImageSource
        {
            get { return (ImageSource)GetValue(iconNormalizedPositioningValueImageSourceProperty); }
            set { SetValue(iconNormalizedPositioningValueImageSourceProperty, value); }
        }

        public ImageSource iconValvePositionFeedbackPercentImageSource
        {
            get { return (ImageSource)GetValue(iconValvePositionFeedbackPercentImageSourceProperty); }
            set { SetValue(iconValvePositionFeedbackPercentImageSourceProperty, value); }
        }

        public ImageSource iconNormalizedPositionFeedbackImageSource
        {
            get { return (ImageSource)GetValue(iconNormalizedPositionFeedbackImageSourceProperty); }
            set { SetValue(iconNormalizedPositionFeedbackImageSourceProperty, value); }
        }

        public ImageSource iconAbsolutePositionFeedbackImageSource
        {
            get { return (ImageSource)GetValue(iconAbsolutePositionFeedbackImageSourceProperty); }
            set { SetValue(iconAbsolutePositionFeedbackImageSourceProperty, value); }
        }

        public ImageSource iconIssueErrorMessageImageSource
        {
            get { return (ImageSource)GetValue(iconIssueErrorMessageImageSourceProperty); }
            set { SetValue(iconIssueErrorMessageImageSourceProperty, value); }
        }

        public ImageSource iconBinaerausgangImageSource
        {
            get { return (ImageSource)GetValue(iconBinaerausgangImageSourceProperty); }
            set { SetValue(iconBinaerausgangImageSourceProperty, value); }
        }

        public ImageSource iconLEDYellowImageSource
        {
            get { return (ImageSource)GetValue(iconLEDYellowImageSourceProperty); }
            set { SetValue(iconLEDYellowImageSourceProperty, value); }
        }

        public ImageSource iconLEDRedImageSource
        {
            get { return (ImageSource)GetValue(iconLEDRedImageSourceProperty); }
            set { SetValue(iconLEDRedImageSourceProperty, value); }
        }
        
        /// <summary>
        /// Device identifier compared with GERAET_3374 and GERAET_5824; it is read during
        /// Window_Loaded, so it has to be assigned before the window is shown.
        /// </summary>
        public string gerät { get; set; }
        /// <summary>
        /// Command identifiers passed to the adapter; the result handlers tell replies apart by
        /// comparing the returned item with these strings, so two equal identifiers would have one
        /// reply handled by both branches.
        /// </summary>
        public string commandTriggerTestMode { get; set; }
        public string commandStatusWorkingLevel { get; set; }
        public string commandStellwertInProzent { get; set; }
        public string commandMeasuredValueActuator { get; set; }
        public string commandRegelabweichungInProzent { get; set; }
        public string commandHubAntriebInProzent { get; set; }
        public string commandMeasuredValuePositionNoticeInPercent { get; set; }
        public string commandMeasuredValuePositionNoticeInVolt { get; set; }
        public string commandParameterNorminalHandMeasuredValueInPercent { get; set; }
        public string commandParameterNorminalHandNotificationInPercent { get; set; }
        public string commandAbsoluteHandMeasuredValueInVolt { get; set; }
        public string commandEinheitStellungsmeldung { get; set; }
        public string commandSwitchHandMode { get; set; }
        public string commandSwitchStackMovement { get; set; }
        public string commandSwitchGivePositionNotice { get; set; }
        public string commandBinaerausgang { get; set; }
        public string commandSwitchGiveLEDOperating { get; set; }
        public string commandSwitchGivLEDError { get; set; }

        /// <summary>
        /// Icons supplied by the caller; setDefaultImages, the click handlers and the read handler
        /// copy them into the bound icon properties.
        /// </summary>
        public ImageSource iconActiv { get; set; }
        public ImageSource iconInactiv { get; set; }
        public ImageSource iconArrowDown { get; set; }
        public ImageSource iconArrowUPAndDown { get; set; }
        public ImageSource iconArrowUP { get; set; }
        public ImageSource iconSensorBreak { get; set; }

        #region Construction
        /// <summary>
        /// Stores the collaborators, creates the pending lists, and builds both timers without
        /// starting them; they are started in Window_Loaded and buttonEnableManualLevel_Click.
        /// </summary>
        public CDialogHandebene5824(IEasyCommunicationAdapter a_CommunicationAdapter, IMessageBoxProvider a_MessageBoxProvider, IApplicationInfo a_ApplicationInfo)
        {
            InitializeComponent();

            // Copies the icon from the application's main window, so a main window must exist when
            // this dialog is constructed.
            Icon = System.Windows.Application.Current.MainWindow.Icon;

            // Makes the window its own binding source, so the dependency properties below are what
            // the XAML bindings resolve.
            DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_ApplicationInfo;

            m_ListAusstehendeLeseKommandos = new List<string>();
            m_ListAusstehendeSchreibKommandos = new List<string>();

            m_Timer = new System.Windows.Threading.DispatcherTimer();
            m_Timer.Tick += m_Timer_Tick;
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);

            m_GeraetewerteTimer = new System.Windows.Threading.DispatcherTimer();
            m_GeraetewerteTimer.Tick += m_GeraetewerteTimer_Tick;
            m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);

            // Each text box gets an empty menu of its own; m_ctrlTextBox_ContextMenuOpening marks
            // the opening as handled and closes the menu of whichever text box raises it.
            m_ctrlTextBoxAbsolutePositionFeedback.ContextMenu = new ContextMenu();
            m_ctrlTextBoxActuatorTravel.ContextMenu = new ContextMenu();
            m_ctrlTextBoxNormalizedPositionFeedback.ContextMenu = new ContextMenu();
            m_ctrlTextBoxNormalizedPositioningValue.ContextMenu = new ContextMenu();
            m_ctrlTextBoxValvePositionFeedbackPercent.ContextMenu = new ContextMenu();
            m_ctrlTextBoxValvePositionFeedbackVolt.ContextMenu = new ContextMenu();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets the application language on the language manager, lets it translate the window,
        /// then assigns the captions explicitly; every toggle button starts with the "strAUS"
        /// caption, matching its unchecked state.
        /// </summary>
        protected void translateWindow()
        {
            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlGroupBoxEnableManualLevel.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlLabelEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFreigabeDerHandebene");
            m_ctrlButtonEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelStellwert.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellwert");
            m_ctrlLabelRegelabweichung.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneRegeldifferenz");
            m_ctrlGroupBoxStemAdjustment.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
            m_ctrlLabelActuatorTravel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
            m_ctrlLabelActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
            m_ctrlButtonActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
            m_ctrlButtonActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelNormalizedPositioningValue.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierterStellwert");
            m_ctrlButtonNormalizedPositioningValue.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlGroupBoxValvePositionFeedback.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
            m_ctrlLabelValvePositionFeedbackPercent.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
            m_ctrlLabelValvePositionFeedbackVolt.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStellungsmeldung");
            m_ctrlLabelNormalizedPositionFeedback.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierteStellungsmeldung");
            m_ctrlButtonNormalizedPositionFeedback.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelAbsolutePositionFeedback.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAbsoluteStellungsmeldung");
            m_ctrlButtonAbsolutePositionFeedback.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelIssueErrorMessage.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFehlermeldungAusgeben");
            m_ctrlButtonIssueErrorMessage.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlGroupBoxOutputs.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
            m_ctrlLabelBinaerausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneBinaerausgang");
            m_ctrlButtonBinaerausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            // The two LED labels get literal text here instead of a resource lookup.
            m_ctrlLabelLEDYellow.Content = "Gelbe LED an";
            m_ctrlButtonLEDYellow.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelLEDRed.Content = "Rote LED an";
            m_ctrlButtonLEDRed.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        }

        /// <summary>
        /// Resets every toggle icon to inactive; the percent position feedback icon is left alone
        /// because only read results set it.
        /// </summary>
        protected void setDefaultImages()
        {
            iconEnableManualLevelImageSource = iconInactiv;
            iconActuatorStemRetractsImageSource = iconInactiv;
            iconActuatorStemExtendsImageSource = iconInactiv;
            iconNormalizedPositioningValueImageSource = iconInactiv;
            iconNormalizedPositionFeedbackImageSource = iconInactiv;
            iconAbsolutePositionFeedbackImageSource = iconInactiv;
            iconIssueErrorMessageImageSource = iconInactiv;
            iconBinaerausgangImageSource = iconInactiv;
            iconLEDYellowImageSource = iconInactiv;
            iconLEDRedImageSource = iconInactiv;
        }

        /// <summary>
        /// Called on every m_Timer tick; the trigger is rewritten only while the manual level is
        /// on, once 5000 ms have accumulated, and only if the previous periodic trigger write has
        /// not yet been answered. Because m_Timer_Tick resets the counter after this call, the
        /// condition holds exactly on the tick that reaches 5000.
        /// </summary>
        protected void checkTriggerCommand()
        {
            if (!m_bManualLevelActivatedOnClick) { return; }

            // Only trigger writes issued here are recorded in the pending write list, so the
            // trigger check in Window_Closing covers these writes alone.
            if (m_nMilliseconds >= TRIGGER_INTERVAL && !m_ListAusstehendeSchreibKommandos.Contains(commandTriggerTestMode))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeSchreibKommandos.Add(commandTriggerTestMode);
                m_CommunicationAdapter.writeAsync(commandTriggerTestMode, ON);
            }
        }

        /// <summary>
        /// Requests the position feedback unit once at load; an empty command name skips the
        /// request, and the reply sets the mA captions and the divisor.
        /// </summary>
        protected void leseEinheitStellungsmeldung()
        {
            if (string.IsNullOrEmpty(commandEinheitStellungsmeldung)) { return; }

            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandEinheitStellungsmeldung);
        }

        /// <summary>
        /// Runs at load and on every one-second poll; each read is skipped while the previous read
        /// of the same command is still pending, so a slow device never has more than one such read
        /// per command queued from here.
        /// </summary>
        protected void readDeviceValues()
        {
            if (!m_ListAusstehendeLeseKommandos.Contains(commandStellwertInProzent))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandStellwertInProzent);
                m_CommunicationAdapter.readAsync(commandStellwertInProzent);
            }

            if (!m_ListAusstehendeLeseKommandos.Contains(commandMeasuredValueActuator))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandMeasuredValueActuator);
                m_CommunicationAdapter.readAsync(commandMeasuredValueActuator);
            }
            
            // Only for GERAET_3374 is the deviation read from the device; for any other device
            // berechneRegelabweichungInProzentIm5824 alone fills it.
            if (gerät == GERAET_3374) {
                if (!m_ListAusstehendeLeseKommandos.Contains(commandRegelabweichungInProzent))
                {
                    m_nAusstehendeKommunikation++;
                    m_ListAusstehendeLeseKommandos.Add(commandRegelabweichungInProzent);
                    m_CommunicationAdapter.readAsync(commandRegelabweichungInProzent);
                }
            }

            if (!m_ListAusstehendeLeseKommandos.Contains(commandMeasuredValuePositionNoticeInPercent))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandMeasuredValuePositionNoticeInPercent);
                m_CommunicationAdapter.readAsync(commandMeasuredValuePositionNoticeInPercent);
            }

            if (!m_ListAusstehendeLeseKommandos.Contains(commandMeasuredValuePositionNoticeInVolt))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandMeasuredValuePositionNoticeInVolt);
                m_CommunicationAdapter.readAsync(commandMeasuredValuePositionNoticeInVolt);
            }
        }

        /// <summary>
        /// Reads the three slider parameters once at load, without a pending-list check; the
        /// replies fill the sliders with change tracking suppressed.
        /// </summary>
        protected void readDeviceParameters()
        {
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandParameterNorminalHandMeasuredValueInPercent);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandParameterNorminalHandNotificationInPercent);
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandAbsoluteHandMeasuredValueInVolt);
        }

        /// <summary>
        /// Works on the text only: it truncates (never rounds) or pads the part after the first '.'
        /// to exactly the given number of digits, and returns null unchanged. Examples: ("12.345",
        /// 1) has the dot at 2 and length 6 ≥ 5, so it becomes "12.3"; ("12.3", 2) is too short to
        /// cut and is padded to "12.30"; ("7", 1) has no dot and becomes "7.0". Only '.' is
        /// recognised as the decimal separator.
        /// </summary>
        protected string formatString(string a_strInputString, int a_nLengthBehindComma)
        {
            string strReturn = a_strInputString;
            if (strReturn == null) { return strReturn; }

            if (a_strInputString.Contains("."))
            {
                int nPosComma = a_strInputString.IndexOf(".");
                // Keeps the integer part, the dot and a_nLengthBehindComma digits (nPosComma +
                // a_nLengthBehindComma + 1 characters); it cuts only if at least one more
                // character follows, and a leading dot (position 0) is never cut.
                if (nPosComma > 0 && a_strInputString.Length >= nPosComma + a_nLengthBehindComma + 2)
                {
                    // nur so viele Nachkommastellen anzeigen wie a_nLengthBehindComma vorgibt
                    strReturn = a_strInputString.Substring(0, nPosComma + a_nLengthBehindComma + 1);
                }

                while (strReturn.Length < nPosComma + a_nLengthBehindComma + 1)
                {
                    // z.B. 0.0 anzeigen statt einfach nur die 0
                    strReturn = strReturn + "0";
                }
            }
            else if (a_nLengthBehindComma > 0)
            {
                strReturn = strReturn + ".";
                for (int nLaufIndex = 0; nLaufIndex < a_nLengthBehindComma; nLaufIndex++)
                {
                    strReturn = strReturn + "0";
                }
            }
            
            return strReturn;
        }

        /// <summary>
        /// Called every 1000 ms from m_Timer_Tick, so slider edits are sent only while the manual
        /// level is on. A write goes out only if the slider was marked dirty, its value differs
        /// from the last value sent, and no earlier write of the same command is pending; the value
        /// sent is remembered and the dirty flag cleared.
        /// </summary>
        protected void communicateNominalPositionValueChange()
        {
            // True only while the read handler is writing a device value into this slider.
            if (m_bDisableNominalPositionValueEventWhileWriting)
            {
                return;
            }

            if (!m_ListAusstehendeSchreibKommandos.Contains(commandParameterNorminalHandMeasuredValueInPercent))
            {
                if (m_bNominalPositionValueEventValueChanged && m_fLastPositionValue != m_ctrlTextBoxNormalizedPositioningValue.Value)
                {
                    m_nAusstehendeKommunikation++;
                    m_ListAusstehendeSchreibKommandos.Add(commandParameterNorminalHandMeasuredValueInPercent);
                    m_CommunicationAdapter.writeAsync(commandParameterNorminalHandMeasuredValueInPercent, m_ctrlTextBoxNormalizedPositioningValue.Value);
                    m_fLastPositionValue = m_ctrlTextBoxNormalizedPositioningValue.Value;
                    m_bNominalPositionValueEventValueChanged = false;
                }
            }
        }

        /// <summary>
        /// Same rules as communicateNominalPositionValueChange, applied to the normalized position
        /// feedback slider and its own last value and flags.
        /// </summary>
        protected void communicateNormalizedPositionFeedbackChange()
        {
            if (m_bDisableNormalizedPositionFeedbackValueWhileWriting)
            {
                return;
            }

            if (!m_ListAusstehendeSchreibKommandos.Contains(commandParameterNorminalHandNotificationInPercent))
            {
                if (m_bNormalizedPositionFeedbackValueChanged && m_fLastNormalizedPositionFeedbackValue != m_ctrlTextBoxNormalizedPositionFeedback.Value)
                {
                    m_nAusstehendeKommunikation++;
                    m_ListAusstehendeSchreibKommandos.Add(commandParameterNorminalHandNotificationInPercent);
                    m_CommunicationAdapter.writeAsync(commandParameterNorminalHandNotificationInPercent, m_ctrlTextBoxNormalizedPositionFeedback.Value);
                    m_fLastNormalizedPositionFeedbackValue = m_ctrlTextBoxNormalizedPositionFeedback.Value;
                    m_bNormalizedPositionFeedbackValueChanged = false;
                }
            }
        }

        /// <summary>
        /// Same rules for the absolute feedback slider, except that the value sent is scaled by the
        /// divisor: a slider value of 5 with divisor 2 writes 10, and the read path divides 10 back
        /// to 5. The remembered value is the unscaled slider value.
        /// </summary>
        protected void communicateAbsolutePositionFeedbackChange()
        {
            if (m_bDisableAbsolutePositionFeedbackWhileWriting)
            {
                return;
            }

            if (!m_ListAusstehendeSchreibKommandos.Contains(commandAbsoluteHandMeasuredValueInVolt))
            {
                if (m_bAbsolutePositionFeebackValueChanged && m_fLastAbsolutePositionFeedbackValue != m_ctrlTextBoxAbsolutePositionFeedback.Value)
                {
                    m_nAusstehendeKommunikation++;
                    m_ListAusstehendeSchreibKommandos.Add(commandAbsoluteHandMeasuredValueInVolt);
                    m_CommunicationAdapter.writeAsync(commandAbsoluteHandMeasuredValueInVolt, m_ctrlTextBoxAbsolutePositionFeedback.Value * m_nStellungsmeldungsTeiler);
                    m_fLastAbsolutePositionFeedbackValue = m_ctrlTextBoxAbsolutePositionFeedback.Value;
                    m_bAbsolutePositionFeebackValueChanged = false;
                }
            }
        }

        /// <summary>
        /// Computes the deviation locally as setpoint minus stroke, both taken from the last
        /// ordinary readings. Example: 52.5 - 50.25 = 2.25, which becomes "2.25" and is truncated
        /// by formatString to "2.2".
        /// </summary>
        protected void berechneRegelabweichungInProzentIm5824()
        {
            if (Double.IsNaN(m_fLetzerHubInProzent) || Double.IsNaN(m_fLetzterStellwertInProzent)) { return; }

            double fRegeldifferenz = m_fLetzterStellwertInProzent - m_fLetzerHubInProzent;
            // double.ToString uses the current culture, so a comma decimal separator is turned
            // into '.' for formatString to find.
            string strRegeldifferenz = fRegeldifferenz.ToString().Replace(',', '.');
            wertRegelabweichungInProzent = formatString(strRegeldifferenz, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
        }

        /// <summary>
        /// Sets the button state and runs the same handler as a real click, but only when the state
        /// actually changes; asking for the current state does nothing and sends no command, which
        /// also stops the peer handlers from calling each other endlessly.
        /// </summary>
        protected void simulateButtonClick(System.Windows.Controls.Primitives.ToggleButton a_Button, bool a_bCheckButton)
        {
            if (a_Button.IsChecked != a_bCheckButton)
            {
                a_Button.IsChecked = a_bCheckButton;
                onButtonsStateChange(a_Button);
            }
        }

        /// <summary>
        /// Dispatches on the button's XAML name, so renaming a toggle button requires changing the
        /// matching case; an unknown name throws. The caption is updated after the handler has run,
        /// from the state the handler leaves.
        /// </summary>
        protected void onButtonsStateChange(System.Windows.Controls.Primitives.ToggleButton a_Button)
        {
            switch (a_Button.Name)
            {
                case "m_ctrlButtonEnableManualLevel":
                    buttonEnableManualLevel_Click();
                    break;
                case "m_ctrlButtonActuatorStemRetracts":
                    buttonActuatorStemRetracts_Click();
                    break;
                case "m_ctrlButtonActuatorStemExtends":
                    buttonActuatorStemExtends_Click();
                    break;
                case "m_ctrlButtonNormalizedPositioningValue":
                    buttonNormalizedPositioningValue_Click();
                    break;
                case "m_ctrlButtonNormalizedPositionFeedback":
                    buttonNormalizedPositionFeedback_Click();
                    break;
                case "m_ctrlButtonAbsolutePositionFeedback":
                    buttonAbsolutePositionFeedback_Click();
                    break;
                case "m_ctrlButtonIssueErrorMessage":
                    buttonIssueErrorMessage_Click();
                    break;
                case "m_ctrlButtonBinaerausgang":
                    buttonBinaerausgang_Click();
                    break;
                case "m_ctrlButtonLEDYellow":
                    buttonLEDYellow_Click();
                    break;
                case "m_ctrlButtonLEDRed":
                    buttonLEDRed_Click();
                    break;
                default:
                    throw new Exception();
            }
            setButtonText(a_Button);
        }

        protected void setButtonText(System.Windows.Controls.Primitives.ToggleButton a_ToggleButton)
        {
            // IsChecked.Value throws when IsChecked is null, so the toggle buttons must stay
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

        /// <summary>
        /// The branch is chosen by m_bManualLevelActivatedOnClick, not by the button state.
        /// Switching on writes trigger and hand mode ON, reads the status so the reply can confirm
        /// or reject the switch, and starts m_Timer; switching off turns every dependent toggle off
        /// first, each sending its own off value, then writes trigger OFF, reads the status and
        /// stops m_Timer.
        /// </summary>
        protected void buttonEnableManualLevel_Click()
        {
            if (!m_bManualLevelActivatedOnClick)
            {
                m_bManualLevelActivatedOnClick = true;
                m_nAusstehendeKommunikation++;

                //Betätigung der Handebene um bool-Wert der für Rückantwort verwendet wird zu setzen
                m_nMillisekundenNachHandebenenaktivierung = 0;
                m_CommunicationAdapter.writeAsync(commandTriggerTestMode, ON);

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchHandMode, ON);

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(commandStatusWorkingLevel);

                m_Timer.Start();

            }
            else
            {
                iconEnableManualLevelImageSource = iconInactiv;
                // Each simulated click only sends a command for a button that is currently
                // checked, so only active outputs are switched off here.
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositionFeedback, false);
                simulateButtonClick(m_ctrlButtonAbsolutePositionFeedback, false);
                simulateButtonClick(m_ctrlButtonIssueErrorMessage, false);
                simulateButtonClick(m_ctrlButtonBinaerausgang, false);
                simulateButtonClick(m_ctrlButtonLEDYellow, false);
                simulateButtonClick(m_ctrlButtonLEDRed, false);
                m_bManualLevelActivatedOnClick = false;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandTriggerTestMode, OFF);

                // -1 stops m_Timer_Tick from advancing the activation clock.
                m_nMillisekundenNachHandebenenaktivierung = -1;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(commandStatusWorkingLevel);

                m_Timer.Stop();
            }
        }

        /// <summary>
        /// Turning the retract stem on first switches the other two stem buttons off, so their
        /// NOTHING write is queued before STEM_RETRACT and the value written last is this button's;
        /// turning it off writes NOTHING.
        /// </summary>
        protected void buttonActuatorStemRetracts_Click()
        {
            if (m_ctrlButtonActuatorStemRetracts.IsChecked.Value)
            {
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, STEM_RETRACT);
                iconActuatorStemRetractsImageSource = iconArrowUP;
            }
            else
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, NOTHING);
                iconActuatorStemRetractsImageSource = iconInactiv;
            }
        }

        /// <summary>
        /// Same pattern as the retract button: peers off first, then STEM_EXTEND; unchecking writes
        /// NOTHING.
        /// </summary>
        protected void buttonActuatorStemExtends_Click()
        {
            if (m_ctrlButtonActuatorStemExtends.IsChecked.Value)
            {
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);
                iconActuatorStemExtendsImageSource = iconArrowDown;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, STEM_EXTEND);
            }
            else
            {
                iconActuatorStemExtendsImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, NOTHING);

            }
        }

        /// <summary>
        /// Same pattern for the normalized stem value: peers off first, then STEM_NORMINAL;
        /// unchecking writes NOTHING.
        /// </summary>
        protected void buttonNormalizedPositioningValue_Click()
        {
            if (m_ctrlButtonNormalizedPositioningValue.IsChecked.Value)
            {
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                iconNormalizedPositioningValueImageSource = iconArrowUPAndDown;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, STEM_NORMINAL);
            }
            else
            {
                iconNormalizedPositioningValueImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivePositionNotice, NOTHING);
            }
        }

        /// <summary>
        /// The three feedback buttons share commandSwitchStackMovement; switching one on first
        /// switches the other two off so its own value is the last one queued, and switching it off
        /// writes NOTHING.
        /// </summary>
        protected void buttonNormalizedPositionFeedback_Click()
        {
            if (m_ctrlButtonNormalizedPositionFeedback.IsChecked.Value)
            {
                simulateButtonClick(m_ctrlButtonAbsolutePositionFeedback, false);
                simulateButtonClick(m_ctrlButtonIssueErrorMessage, false);
                iconNormalizedPositionFeedbackImageSource = iconActiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, NORMALIZED_POSITION_FEEDBACK);

            }
            else
            {
                iconNormalizedPositionFeedbackImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, NOTHING);
            }
        }

        /// <summary>
        /// Same pattern, writing ABSOLUT_POSITION_FEEDBACK or NOTHING.
        /// </summary>
        protected void buttonAbsolutePositionFeedback_Click()
        {
            if (m_ctrlButtonAbsolutePositionFeedback.IsChecked.Value)
            {
                simulateButtonClick(m_ctrlButtonNormalizedPositionFeedback, false);
                simulateButtonClick(m_ctrlButtonIssueErrorMessage, false);
                iconAbsolutePositionFeedbackImageSource = iconActiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, ABSOLUT_POSITION_FEEDBACK);
            }
            else
            {
                iconAbsolutePositionFeedbackImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, NOTHING);
            }
        }

        /// <summary>
        /// Same pattern, writing ISSUE_ERROR_MESSAGE or NOTHING.
        /// </summary>
        protected void buttonIssueErrorMessage_Click()
        {
            if (m_ctrlButtonIssueErrorMessage.IsChecked.Value)
            {
                simulateButtonClick(m_ctrlButtonNormalizedPositionFeedback, false);
                simulateButtonClick(m_ctrlButtonAbsolutePositionFeedback, false);
                iconIssueErrorMessageImageSource = iconActiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, ISSUE_ERROR_MESSAGE);
            }
            else
            {
                iconIssueErrorMessageImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchStackMovement, NOTHING);
            }
        }

        /// <summary>
        /// Independent of the other buttons: writes ON or OFF to the binary output and sets the
        /// icon to match.
        /// </summary>
        protected void buttonBinaerausgang_Click()
        {
            if (m_ctrlButtonBinaerausgang.IsChecked.Value)
            {
                iconBinaerausgangImageSource = iconActiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgang, ON);
            }
            else
            {
                iconBinaerausgangImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgang, OFF);
            }
        }

        /// <summary>
        /// Writes ON or OFF to the yellow LED command and sets the icon to match.
        /// </summary>
        protected void buttonLEDYellow_Click()
        {
            if (m_ctrlButtonLEDYellow.IsChecked.Value)
            {
                iconLEDYellowImageSource = iconActiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGiveLEDOperating, ON);
            }
            else
            {
                iconLEDYellowImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGiveLEDOperating, OFF);
            }
        }

        /// <summary>
        /// Writes ON or OFF to the red LED command and sets the icon to match.
        /// </summary>
        protected void buttonLEDRed_Click()
        {
            if (m_ctrlButtonLEDRed.IsChecked.Value)
            {
                iconLEDRedImageSource = iconActiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivLEDError, ON);
            }
            else
            {
                iconLEDRedImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSwitchGivLEDError, OFF);
            }
        }

        /// <summary>
        /// Returns true only if every character satisfies Char.IsDigit, so an empty string gives
        /// true, any sign or separator gives false, and a null argument throws.
        /// </summary>
        protected bool istTextDezimalzahl(string a_strText)
        {
            for (int i = 0; i < a_strText.Length; i++)
            {
                if (!Char.IsDigit(a_strText[i]))
                {
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Shows the binary output row for GERAET_3374 and the two LED rows for GERAET_5824; any
        /// other value leaves the visibility defined in XAML unchanged.
        /// </summary>
        protected void setzeSchaltflaechenSichtbarkeit()
        {
            switch (gerät) {
                case GERAET_3374:
                    m_ctrlLabelBinaerausgang.Visibility = Visibility.Visible;
                    m_ctrlImageBinaerausgang.Visibility = Visibility.Visible;
                    m_ctrlButtonBinaerausgang.Visibility = Visibility.Visible;
                    m_ctrlLabelLEDRed.Visibility = Visibility.Collapsed;
                    m_ctrlImageLEDRed.Visibility = Visibility.Collapsed;
                    m_ctrlButtonLEDRed.Visibility = Visibility.Collapsed;
                    m_ctrlLabelLEDYellow.Visibility = Visibility.Collapsed;
                    m_ctrlImageLEDYellow.Visibility = Visibility.Collapsed;
                    m_ctrlButtonLEDYellow.Visibility = Visibility.Collapsed;
                    break;
                case GERAET_5824:
                    m_ctrlLabelBinaerausgang.Visibility = Visibility.Collapsed;
                    m_ctrlImageBinaerausgang.Visibility = Visibility.Collapsed;
                    m_ctrlButtonBinaerausgang.Visibility = Visibility.Collapsed;
                    m_ctrlLabelLEDRed.Visibility = Visibility.Visible;
                    m_ctrlImageLEDRed.Visibility = Visibility.Visible;
                    m_ctrlButtonLEDRed.Visibility = Visibility.Visible;
                    m_ctrlLabelLEDYellow.Visibility = Visibility.Visible;
                    m_ctrlImageLEDYellow.Visibility = Visibility.Visible;
                    m_ctrlButtonLEDYellow.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Order matters: translation sets the captions, the result events are attached before any
        /// request is issued so no reply is missed, and only then are the unit, values, parameters
        /// and status read and polling started.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            translateWindow();
            setDefaultImages();
            controlAktivierung = false;

            // The cast requires this window to be a CWPFInvokeWrapper.
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
            m_CommunicationAdapter.readAsyncResultEvent += m_CommunicationAdapter_readAsyncResultEvent;
            m_CommunicationAdapter.writeAsyncResultEvent += m_CommunicationAdapter_writeAsyncResultEvent;
            m_CommunicationAdapter.errorResultEvent += m_CommunicationAdapter_errorResultEvent;

            m_ctrlGroupBoxTest.Visibility = Visibility.Collapsed;
            m_ctrlGroupBoxOutputs.Visibility = Visibility.Collapsed;
            setzeSchaltflaechenSichtbarkeit();
                        
            leseEinheitStellungsmeldung();
            readDeviceValues();
            readDeviceParameters();
                                    
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandStatusWorkingLevel);

            m_GeraetewerteTimer.Start();

        }

        /// <summary>
        /// Stops polling first so no new reads are queued. If any request is outstanding, or a
        /// periodic trigger write is pending, the close is cancelled and flagged, and the next
        /// result handler calls Close again; once nothing is pending, m_Timer is stopped, trigger
        /// OFF is written, the handlers are detached and the adapter is disposed.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_GeraetewerteTimer.Stop();

            if (m_nAusstehendeKommunikation > 0 || m_ListAusstehendeSchreibKommandos.Contains(commandTriggerTestMode))
            {
                m_bFensterSchliessen = true;
                e.Cancel = true;
            }
            else
            {
                m_Timer.Stop();

                m_nAusstehendeKommunikation++;
                // The counter is raised for this write, but its result is not observed because the
                // result handlers are detached on the next lines.
                m_CommunicationAdapter.writeAsync(commandTriggerTestMode, OFF);

                m_CommunicationAdapter.readAsyncResultEvent -= m_CommunicationAdapter_readAsyncResultEvent;
                m_CommunicationAdapter.writeAsyncResultEvent -= m_CommunicationAdapter_writeAsyncResultEvent;
                m_CommunicationAdapter.errorResultEvent -= m_CommunicationAdapter_errorResultEvent;
                m_CommunicationAdapter.invokeObject = null;

                ((IDisposable)m_CommunicationAdapter).Dispose();
            }
        }

        /// <summary>
        /// An error discards all bookkeeping: the counter and both pending lists are emptied, so a
        /// following Close passes the pending check in Window_Closing.
        /// </summary>
        protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation = 0;
            m_ListAusstehendeLeseKommandos.Clear();
            m_ListAusstehendeSchreibKommandos.Clear();

            // While a close is pending and the adapter is still attached, the window closes
            // without showing the error.
            if (m_bFensterSchliessen)
            {
                if (m_CommunicationAdapter.invokeObject != null)
                {
                    Close();
                    return;
                }
            }

            // Splits the message at the first carriage return, e.g. "Timeout\r\nDetails" becomes
            // "Timeout" and "\r\nDetails"; the remainder keeps the '\r' it starts with.
            int nPos = a_EventArgs.error.IndexOf("\r", 0);

            if (nPos == -1)
            {
                m_MessageBoxProvider.Show(a_EventArgs.error, "", CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                    ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }
            else
            {
                String strFirstLine = a_EventArgs.error.Substring(0, nPos);
                String strFollowingLines = a_EventArgs.error.Substring(nPos, a_EventArgs.error.Length - nPos);
                m_MessageBoxProvider.Show(strFirstLine, strFollowingLines, CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                    ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }

            // Switches the manual level off; if the button was checked, the simulated click sends
            // the switch-off writes, which raise the freshly reset counter again.
            simulateButtonClick(m_ctrlButtonEnableManualLevel, false);
            controlAktivierung = false;
            m_bReturnCode = false;
        }

        /// <summary>
        /// Decrements the counter and removes the four tracked write commands from the pending
        /// list; other write results only affect the counter, since they were never listed.
        /// </summary>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation--;

            if (a_EventArgs.item == commandTriggerTestMode)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandTriggerTestMode);
            }

            if (a_EventArgs.item == commandParameterNorminalHandMeasuredValueInPercent)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandParameterNorminalHandMeasuredValueInPercent);
            }

            if (a_EventArgs.item == commandParameterNorminalHandNotificationInPercent)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandParameterNorminalHandNotificationInPercent);
            }

            if (a_EventArgs.item == commandAbsoluteHandMeasuredValueInVolt)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandAbsoluteHandMeasuredValueInVolt);
            }

            // Retries a deferred close; Window_Closing cancels again until nothing is pending.
            if (m_bFensterSchliessen)
            {
                Close();
            }
        }

        /// <summary>
        /// Decrements the counter, then checks each command with its own if, so one reply is
        /// handled by every branch whose command string equals its item.
        /// </summary>
        protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_nAusstehendeKommunikation--;

            // The rest of this handler still runs after Close returns.
            if (m_bFensterSchliessen)
            {
                Close();
            }

            if (a_ReadEventArgs.item == commandStellwertInProzent)
            {

                m_ListAusstehendeLeseKommandos.Remove(commandStellwertInProzent);

                // The special codes show "---" or "?" and leave m_fLetzterStellwertInProzent
                // unchanged, so the local deviation keeps using the last ordinary setpoint.
                switch (a_ReadEventArgs.Value)
                {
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
                        wertStellwertInProzent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        m_fLetzterStellwertInProzent = a_ReadEventArgs.doubleValue;
                        // Recomputed on every new setpoint and, below, on every new stroke, so the
                        // deviation follows whichever of the two arrived last.
                        berechneRegelabweichungInProzentIm5824();
                        break;
                }
            }

            if (a_ReadEventArgs.item == commandMeasuredValueActuator)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandMeasuredValueActuator);

                switch (a_ReadEventArgs.Value)
                {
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
                        valueActuatorTravel = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        m_fLetzerHubInProzent = a_ReadEventArgs.doubleValue;
                        berechneRegelabweichungInProzentIm5824();
                        break;
                }
            }

            // Requested only for GERAET_3374; the read value overwrites whatever the local
            // calculation last put there.
            if (a_ReadEventArgs.item == commandRegelabweichungInProzent)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandRegelabweichungInProzent);

                switch (a_ReadEventArgs.Value)
                {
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
                        wertRegelabweichungInProzent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        break;
                }
            }

            if (a_ReadEventArgs.item == commandMeasuredValuePositionNoticeInPercent)
            {

                m_ListAusstehendeLeseKommandos.Remove(commandMeasuredValuePositionNoticeInPercent);

                // Only the sensor-break codes set the sensor-break icon, and an ordinary value
                // clears it; the other special codes leave the icon as it was.
                switch (a_ReadEventArgs.Value)
                {
                    case TV_SENSORBRUCH:
                    case TV_SENSORBRUCH_FLOAT:
                        valueValvePositionFeedbackPercent = "---";
                        iconValvePositionFeedbackPercentImageSource = iconSensorBreak;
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
                        valueValvePositionFeedbackPercent = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        iconValvePositionFeedbackPercentImageSource = null;
                        break;
                }
            }

            if (a_ReadEventArgs.item == commandMeasuredValuePositionNoticeInVolt)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandMeasuredValuePositionNoticeInVolt);
                // No special-code check here; the text is formatted to two decimals, e.g. "4.5"
                // becomes "4.50".
                valueValvePositionFeedbackVolt = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_NON_PERCENT_VALUES);
            }

            if (a_ReadEventArgs.item == commandStatusWorkingLevel)
            {
                bool bHandebeneFreigegeben = false;
                // Strictly greater than 2000 ms, and -1 while the manual level is off, so only a
                // status read more than 2000 ms after switching on can count.
                if (m_nMillisekundenNachHandebenenaktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG)
                {
                    bHandebeneFreigegeben = true;
                }

                // && binds tighter than ||: the manual level is shown as off when it was never
                // switched on here, or when the device reports "0" after the 2000 ms window;
                // within the first 2000 ms any status value keeps it on.
                if (a_ReadEventArgs.Value == "0" && bHandebeneFreigegeben || !m_bManualLevelActivatedOnClick)
                {
                    simulateButtonClick(m_ctrlButtonEnableManualLevel, false);
                    iconEnableManualLevelImageSource = iconInactiv;
                    setDefaultImages();
                    controlAktivierung = false;

                }
                else
                {
                    simulateButtonClick(m_ctrlButtonEnableManualLevel, true);
                    iconEnableManualLevelImageSource = iconActiv;
                    controlAktivierung = true;

                    // A status of "2" disables the normalized positioning label, slider and
                    // button.
                    if (a_ReadEventArgs.Value == "2")
                    {
                        m_ctrlLabelNormalizedPositioningValue.IsEnabled = false;
                        m_ctrlTextBoxNormalizedPositioningValue.IsEnabled = false;
                        m_ctrlButtonNormalizedPositioningValue.IsEnabled = false;

                    }
                }
            }

            // Parameter values are parsed with the invariant culture, so "12.5" is read as twelve
            // and a half regardless of system settings; a value that does not parse leaves the
            // slider unchanged.
            if (a_ReadEventArgs.item == commandParameterNorminalHandMeasuredValueInPercent)
            {
                double fWert = 0;
                if (Double.TryParse(a_ReadEventArgs.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fWert))
                {
                    // The flag stops the slider's change handler from marking this programmatic
                    // value as a user change, so it is not written back.
                    m_bDisableNominalPositionValueEventWhileWriting = true;
                    m_ctrlTextBoxNormalizedPositioningValue.Value = fWert;
                    m_bDisableNominalPositionValueEventWhileWriting = false;
                }
            }
            if (a_ReadEventArgs.item == commandParameterNorminalHandNotificationInPercent)
            {
                double fWert = 0;
                if (Double.TryParse(a_ReadEventArgs.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fWert))
                {
                    m_bDisableNormalizedPositionFeedbackValueWhileWriting = true;
                    m_ctrlTextBoxNormalizedPositionFeedback.Value = fWert;
                    m_bDisableNormalizedPositionFeedbackValueWhileWriting = false;
                }
            }
            if (a_ReadEventArgs.item == commandAbsoluteHandMeasuredValueInVolt)
            {
                double fWert = 0;
                if (Double.TryParse(a_ReadEventArgs.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out fWert))
                {
                    m_bDisableAbsolutePositionFeedbackWhileWriting = true;
                    // Uses the divisor in effect when the reply arrives; e.g. 10 read with divisor
                    // 2 shows 5.
                    m_ctrlTextBoxAbsolutePositionFeedback.Value = fWert / m_nStellungsmeldungsTeiler;
                    m_bDisableAbsolutePositionFeedbackWhileWriting = false;
                }
            }

            if (a_ReadEventArgs.item == commandEinheitStellungsmeldung)
            {
                int nWert;
                // Any nonzero integer switches the captions to mA, sets the divisor to 2 and
                // doubles the slider maximum; 0 or a value that does not parse keeps the defaults.
                if (int.TryParse(a_ReadEventArgs.Value, out nWert))
                {
                    if (nWert != 0)
                    {
                        m_ctrlLabelAbsoluteStellungsmelungEinheit.Content = EINHEIT_MILLI_AMPERE;
                        m_ctrlLabelStellungsmeldungEinheit.Content = EINHEIT_MILLI_AMPERE;
                        m_nStellungsmeldungsTeiler = 2;
                        m_ctrlTextBoxAbsolutePositionFeedback.Maximum *= m_nStellungsmeldungsTeiler;
                    }
                }
            }
        }

        /// <summary>
        /// Shared Click handler of the toggle buttons; a ToggleButton has already flipped IsChecked
        /// when Click is raised, so the handlers see the new state.
        /// </summary>
        protected void button_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            onButtonsStateChange((System.Windows.Controls.Primitives.ToggleButton)a_oSender);
        }

        protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, and that close still
            // goes through Window_Closing, which may defer it.
            DialogResult = m_bReturnCode;
        }

        /// <summary>
        /// Trace with 500 ms ticks: the counter runs 500, 1000, ... 5000; slider values are sent at
        /// each multiple of 1000 and the trigger at 5000, after which the counter wraps to 0. The
        /// wrap comes last so both checks still see 5000.
        /// </summary>
        protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
        {
            m_nMilliseconds += TIMER_DURATION;

            // The activation clock only advances after the manual level has been switched on, when
            // it starts at 0.
            if (m_nMillisekundenNachHandebenenaktivierung >= 0) {
                m_nMillisekundenNachHandebenenaktivierung += TIMER_DURATION;
            }

            checkTriggerCommand();

            if ((m_nMilliseconds % GERAETEWERTE_TIMER_DURATION) == 0)
            {
                communicateNominalPositionValueChange();
                communicateNormalizedPositionFeedbackChange();
                communicateAbsolutePositionFeedbackChange();
            }

            if (m_nMilliseconds>= TRIGGER_INTERVAL)
            {
                m_nMilliseconds = 0;
            }

        }

        /// <summary>
        /// Only reads values; readDeviceValues skips any read still pending from the previous
        /// second.
        /// </summary>
        protected void m_GeraetewerteTimer_Tick(object sender, EventArgs e)
        {
            readDeviceValues();
        }

        /// <summary>
        /// Marks the slider dirty only for a valid value not written by the read handler; the write
        /// itself waits for the next flush in m_Timer_Tick, so several moves within one second send
        /// only the latest value.
        /// </summary>
        protected void m_ctrlNumericSliderNormalizedPositioningValue_valueChangedEvent(object sender, EventArgs e)
        {
            if (m_ctrlTextBoxNormalizedPositioningValue.hasValidValue && !m_bDisableNominalPositionValueEventWhileWriting)
            {
                m_bNominalPositionValueEventValueChanged = true;
            }
        }

        /// <summary>
        /// Same rule for the normalized position feedback slider.
        /// </summary>
        protected void m_ctrlNumericSliderNormalizedPositionFeedback_valueChangedEvent(object sender, EventArgs e)
        {
            if (m_ctrlTextBoxNormalizedPositionFeedback.hasValidValue && !m_bDisableNormalizedPositionFeedbackValueWhileWriting)
            {
                m_bNormalizedPositionFeedbackValueChanged = true;
            }
        }

        /// <summary>
        /// Same rule for the absolute position feedback slider; scaling by the divisor happens only
        /// when the value is sent.
        /// </summary>
        protected void m_ctrlNumericSlicerAbsolutePositionFeedback_valueChangedEvent(object sender, EventArgs e)
        {
            if (m_ctrlTextBoxAbsolutePositionFeedback.hasValidValue && !m_bDisableAbsolutePositionFeedbackWhileWriting)
            {
                m_bAbsolutePositionFeebackValueChanged = true;
            }
        }

        /// <summary>
        /// Marking the event handled and closing the menu means no context menu appears; the sender
        /// must be a TextBox for the cast to succeed.
        /// </summary>
        protected void m_ctrlTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // ContextMenu deaktivieren und schließen -> kein ContextMenu
            e.Handled = true;
            ((TextBox)sender).ContextMenu.IsOpen = false;
        }
        #endregion
    }
}
