/*
 * Runs a dialog that switches a device into its manual level and drives it by writing values
 * through an asynchronous communication adapter. Loading attaches the adapter's read, write and
 * error events and starts a one-second timer that polls the computed actuator travel, shown
 * through valueActuatorTravel. Enabling the manual level writes the test-mode trigger and starts a
 * half-second timer that re-sends it every five seconds. The stem and output toggle buttons
 * exclude each other and all write to one binary-output command. A counter and two lists of
 * pending commands track requests in flight, and a close is deferred until they are answered; the
 * final pass switches the trigger off and disposes the adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using IXRIRIO.TV4Interfaces;
using System.Windows.Threading;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using System.Windows.Media;


namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaktionslogik für CDialogHandebene5724_3_5757_3_v1.xaml
    /// </summary>
    public partial class CDialogHandebene5724_3_5757_3_v1 : Window
    {
        /// <summary>
        /// Text shown for the actuator travel; it starts as "100", and the read handler replaces it
        /// with a formatted reading, "---" for the sensor-break and not-recorded codes, or "?" for
        /// the undefined codes.
        /// </summary>
        public static readonly DependencyProperty valueActuatorTravelProperty = DependencyProperty.Register("valueActuatorTravel", typeof(string),
            typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata("100"));
        public string valueActuatorTravel
        {
            get { return (string)GetValue(valueActuatorTravelProperty); }
            set { SetValue(valueActuatorTravelProperty, value); }
        }

        /// <summary>
        /// A trigger write result sets this to the current m_bIsActive, so it turns true only when
        /// the manual level is still active at the time of the answer; loading and errors set it
        /// false.
        /// </summary>
        protected static readonly DependencyProperty controlAktivierungProperty = DependencyProperty.Register(
                "controlAktivierung", typeof(bool), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata(false));
        protected bool controlAktivierung
        {
            get { return (bool)GetValue(controlAktivierungProperty); }
            set { SetValue(controlAktivierungProperty, value); }
        }

        /// <summary>
        /// Status icon sources: setDefaultImages puts iconInactiv in all five on load, and the
        /// button handlers swap in iconActiv, iconArrowUP or iconArrowDown as each state changes.
        /// </summary>
        public static readonly DependencyProperty iconEnableManualLevelImageSourceProperty = DependencyProperty.Register(
            "iconEnableManualLevelImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata(null));
        public ImageSource iconEnableManualLevelImageSource
        {
            get { return (ImageSource)GetValue(iconEnableManualLevelImageSourceProperty); }
            set { SetValue(iconEnableManualLevelImageSourceProperty, value); }
        }

        public static readonly DependencyProperty iconActuatorStemRetractsImageSourceProperty = DependencyProperty.Register(
           "iconActuatorStemRetractsImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata(null));
        public ImageSource iconActuatorStemRetractsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemRetractsImageSourceProperty); }
            set { SetValue(iconActuatorStemRetractsImageSourceProperty, value); }
        }

        public static readonly DependencyProperty iconActuatorStemExtendsImageSourceProperty = DependencyProperty.Register(
           "iconActuatorStemExtendsImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata(null));
        public ImageSource iconActuatorStemExtendsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemExtendsImageSourceProperty); }
            set { SetValue(iconActuatorStemExtendsImageSourceProperty, value); }
        }

        public static readonly DependencyProperty iconNormalizedPositioningValueImageSourceProperty = DependencyProperty.Register(
           "iconNormalizedPositioningValueImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata(null));
        public ImageSource iconNormalizedPositioningValueImageSource
        {
            get { return (ImageSource)GetValue(iconNormalizedPositioningValueImageSourceProperty); }
            set { SetValue(iconNormalizedPositioningValueImageSourceProperty, value); }
        }

        public static readonly DependencyProperty iconSchaltausgangImageSourceProperty = DependencyProperty.Register(
          "iconSchaltausgangImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v1), new FrameworkPropertyMetadata(null));
        public ImageSource iconSchaltausgangImageSource
        {
            get { return (ImageSource)GetValue(iconSchaltausgangImageSourceProperty); }
            set { SetValue(iconSchaltausgangImageSourceProperty, value); }
        }

        /// <summary>
        /// With the 500 ms tick, m_nMilliseconds reaches TRIGGER_INTERVAL on every tenth tick,
        /// which is when checkTriggerCommand may re-send the trigger before the counter drops back
        /// to 0.
        /// </summary>
        protected const int  TRIGGER_INTERVAL = 5000;
        protected const int  TIMER_DURATION = 500;   // Millisekunden
        protected const int  GERAETEWERTE_TIMER_DURATION = 1000; // Millisekunden

        /// <summary>
        /// ON and OFF go to the trigger command. NOTHING, STEM_RETRACT, STEM_EXTEND and the
        /// BINAEREINGANG values all go to commandBinaerausgaengeSchreiben, so the stem and output
        /// buttons share one command, and each write there replaces the previous value.
        /// </summary>
        protected const int ON = 1;
        protected const int OFF = 0;
        protected const int BINAEREINGANG_ON = 16;
        protected const int BINAEREINGANG_OFF = 0;
        protected const int NOTHING = 0;
        protected const int STEM_RETRACT = 1;
        protected const int STEM_EXTEND = 2;

        // IXRIRIO-Sensorbruch-Wert
        protected const string TV_SENSORBRUCH = "3000";
        /// <summary>
        /// Each sentinel code exists in an integer and a one-decimal text form. The read handler
        /// matches either form by exact string comparison, so any other spelling falls through to
        /// formatString.
        /// </summary>
        protected const string TV_SENSORBRUCH_FLOAT = "300.0";

        // IXRIRIO-Sensorwert-nicht-erfasst-Wert
        protected const string TV_SENSORWERT_NICHT_ERFASST = "3001";
        protected const string TV_SENSORWERT_NICHT_ERFASST_FLOAT = "300.1";

        // IXRIRIO-Undefiniert-Wert
        protected const string TV_UNDEFINIERT = "3002";
        protected const string TV_UNDEFINIERT_FLOAT = "300.2";

        /// <summary>
        /// Digits kept after the decimal point for the displayed travel; formatString also adds it
        /// to the cut length, where its value of 1 counts the point character itself.
        /// </summary>
        protected const int LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES = 1;

        /// <summary>
        /// Device types compared against gerät; only GERAET_5757_3V100 changes the layout.
        /// </summary>
        protected const string GERAET_5724_3V100 = "5724-3V100";
        protected const string GERAET_5757_3V100 = "5757-3V100";

        /// <summary>
        /// m_Timer keeps the manual level alive and runs only while it is enabled;
        /// m_GeraetewerteTimer polls the travel from loading until closing starts.
        /// </summary>
        protected DispatcherTimer                   m_Timer;
        protected DispatcherTimer                   m_GeraetewerteTimer;

        protected IXRIRIO.CoreObjects.IApplicationInfo m_ApplicationInfo;
        protected IMessageBoxProvider m_MessageBoxProvider;
        protected IEasyCommunicationAdapter         m_CommunicationAdapter = null;
        /// <summary>
        /// Milliseconds counted by m_Timer; it wraps to 0 at TRIGGER_INTERVAL and is not reset when
        /// the manual level is enabled again, so it continues from where it stopped.
        /// </summary>
        protected int                               m_nMilliseconds = 0;
        /// <summary>
        /// Returned as DialogResult by the close button; the error handler sets it false.
        /// </summary>
        protected bool                              m_bReturnCode = false;
        /// <summary>
        /// True between enabling and disabling the manual level; it picks the branch of
        /// buttonEnableManualLevel_Click and gates the periodic trigger re-send.
        /// </summary>
        protected bool                              m_bManualLevelActivatedOnClick = false;
        /// <summary>
        /// -1 while the manual level is off; enabling sets it to 0, and each tick then adds
        /// TIMER_DURATION.
        /// </summary>
        protected int m_nMillisekundenNachHandebenenaktivierung = -1;
        
        /// <summary>
        /// Requests sent but not yet answered. Every read or write increments it, each result
        /// decrements it, and an error resets it to 0; Window_Closing cancels the close while it is
        /// above 0.
        /// </summary>
        protected int                               m_nAusstehendeKommunikation = 0;
        /// <summary>
        /// Set when a close was cancelled; the result and error handlers then call Close again so
        /// that Window_Closing re-checks the pending requests.
        /// </summary>
        protected bool                              m_bFensterSchliessen = false;

        /// <summary>
        /// Names of pending commands, used so that a second request for a command is not sent while
        /// its first is outstanding; results remove entries and errors clear both lists.
        /// </summary>
        protected List<string>                      m_ListAusstehendeLeseKommandos = null;
        protected List<string>                      m_ListAusstehendeSchreibKommandos = null;


        /// <summary>
        /// Manual-level state read by the trigger write result: when true, that result turns on
        /// controlAktivierung and the active icon.
        /// </summary>
        private bool m_bIsActive = false;

        /// <summary>
        /// Device type compared against the GERAET constants in setzeSchaltflaechenSichtbarkeit.
        /// </summary>
        public string gerät { get; set; }

        /// <summary>
        /// Command names passed to the adapter. The creator must assign them before the window
        /// loads, because loading already sends a read of commandBerechneterHubAntrieb.
        /// </summary>
        public string commandTestmodusTriggern { get; set; }
        public string commandBerechneterHubAntrieb { get; set; }
        public string commandAbsoluteHandMeasuredValueInVolt { get; set; }
        public string commandSwitchStackMovement { get; set; }
        public string commandBinaerausgaengeSchreiben { get; set; }

        /// <summary>
        /// Icons used by the handlers. iconInactiv is copied into every status icon on load, so
        /// these must be set before loading.
        /// </summary>
        public ImageSource iconActiv { get; set; }

        public ImageSource iconInactiv { get; set; }
        public ImageSource iconArrowDown { get; set; }
        public ImageSource iconArrowUPAndDown { get; set; }
        public ImageSource iconArrowUP { get; set; }
        public ImageSource iconSensorBreak { get; set; }

        /// <summary>
        /// Only wires objects and timers; no communication starts until Window_Loaded, which also
        /// attaches the adapter's events. The window binds to itself through DataContext and takes
        /// the main window's icon, so an application main window must exist.
        /// </summary>
        public CDialogHandebene5724_3_5757_3_v1(IEasyCommunicationAdapter a_CommunicationAdapter, IMessageBoxProvider a_MessageBoxProvider, IXRIRIO.CoreObjects.IApplicationInfo a_ApplicationInfo)
        {
            InitializeComponent();
            Icon = System.Windows.Application.Current.MainWindow.Icon;
            DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_ApplicationInfo;

            m_ListAusstehendeLeseKommandos = new List<string>();
            m_ListAusstehendeSchreibKommandos = new List<string>();

            // Created here but started only when the manual level is enabled.
            m_Timer = new DispatcherTimer();
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);

            m_GeraetewerteTimer = new DispatcherTimer();
            m_GeraetewerteTimer.Tick += new EventHandler(m_GeraetewerteTimer_Tick);
            m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);

            // Gives the text box a non-null menu, which m_ctrlTextBox_ContextMenuOpening needs
            // because it sets IsOpen on it.
            m_ctrlTextBoxActuatorTravel.ContextMenu = new System.Windows.Controls.ContextMenu();
        }

        /// <summary>
        /// Switches the shared language manager to the application language and translates the
        /// window. It then sets titles and labels explicitly, and every toggle button gets the OFF
        /// text.
        /// </summary>
        protected void translateWindow()
        {
            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);
            this.Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");

            m_ctrlGroupBoxEnableManualLevel.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlLabelEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFreigabeDerHandebene");
            m_ctrlButtonEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

            m_ctrlGroupBoxStemAdjustment.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
            m_ctrlLabelActuatorTravel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
            m_ctrlLabelActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
            m_ctrlButtonActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
            m_ctrlButtonActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

            m_ctrlGroupBoxOutputs.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
            m_ctrlLabelSchaltausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneBinaerausgang");
            m_ctrlButtonSchaltausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        }

        protected void setDefaultImages()
        {
            iconEnableManualLevelImageSource = iconInactiv;
            iconActuatorStemRetractsImageSource = iconInactiv;
            iconActuatorStemExtendsImageSource = iconInactiv;
            iconNormalizedPositioningValueImageSource = iconInactiv;
            iconSchaltausgangImageSource = iconInactiv;
        }

        /// <summary>
        /// Called on each 500 ms tick. While the manual level is on, it re-sends the trigger with
        /// ON once m_nMilliseconds reaches 5000, unless an earlier re-send is still in the pending
        /// list. The caller resets the counter either way, so a skipped send waits another 5000 ms.
        /// </summary>
        protected void checkTriggerCommand()
        {
            if (m_bManualLevelActivatedOnClick)
            {
                // Nach 5 Sekunden ist TestmodusTriggern zurückgesetzt. 
                // Falls TestmodusTriggern noch ausstehend ist, wird ein neue geschickt
                if (m_nMilliseconds >= TRIGGER_INTERVAL && !(m_ListAusstehendeSchreibKommandos.Contains(commandTestmodusTriggern)))
                {
                    m_nAusstehendeKommunikation++;
                    m_ListAusstehendeSchreibKommandos.Add(commandTestmodusTriggern);
                    m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, ON);
                }
            }
        }

        /// <summary>
        /// Keeps at most one read of the computed travel outstanding; if the previous read is
        /// unanswered, this call sends nothing, and the read handler removes the entry.
        /// </summary>
        protected void readDeviceValues()
        {
            if (!m_ListAusstehendeLeseKommandos.Contains(commandBerechneterHubAntrieb))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandBerechneterHubAntrieb);
                m_CommunicationAdapter.readAsync(commandBerechneterHubAntrieb);
            }
        }

        /// <summary>
        /// Truncates or pads a number string to a_nLengthBehindComma decimals without rounding, and
        /// returns null unchanged. With 1 decimal, "12.345" has its point at 2, so the cut length
        /// is 2+1+1 = 4, giving "12.3". "12." is too short to cut and is padded to "12.0", and "7"
        /// has no point and becomes "7.0".
        /// </summary>
        protected string formatString(string a_strInputString, int a_nLengthBehindComma)
        {
            string strBackwards = a_strInputString;

            if (a_strInputString != null)
            {
                if (a_strInputString.Contains("."))
                {   // String enthält Punkt, also Kommazahl
                    int nPunktIndex = a_strInputString.IndexOf(".");

                    // nPunktIndex > 0 skips the cut when the string starts with the point; the
                    // padding below still runs, so ".5" with one decimal stays ".5".
                    if(nPunktIndex > 0 && a_strInputString.Length >= nPunktIndex + a_nLengthBehindComma + LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES)
                    {
                        strBackwards = a_strInputString.Substring(0, nPunktIndex + a_nLengthBehindComma + LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                    }
                    // Pads with zeros up to the point position plus the decimals plus one for the
                    // point itself.
                    while (strBackwards.Length < nPunktIndex + a_nLengthBehindComma + 1)
                    {
                        strBackwards += "0";
                    }
                }
                else 
                {
                    // With zero decimals, a string without a point is returned as is.
                    if (a_nLengthBehindComma > 0)
                    {
                        // Ganzzahliger String wird rückwärts aufgefüllt bis zur spez. Stellenzahl
                        strBackwards += ".";
                        for (int i = 0; i < a_nLengthBehindComma; i++)
                        {
                            strBackwards += "0";
                        }
                    }
                }
            }

            return strBackwards;
        }

        /// <summary>
        /// Sets a toggle button and runs its state logic as a real click would, but only when the
        /// state actually changes, so unchecking an already unchecked button sends nothing. The
        /// handlers use it to uncheck each other.
        /// </summary>
        protected void simulateButtonClick(ToggleButton a_Button, bool a_bCheckButton)
        {
            if (!a_Button.IsChecked.Equals(a_bCheckButton))
            {
                a_Button.IsChecked = a_bCheckButton;
                onButtonsStateChange(a_Button);
            }
        }

        /// <summary>
        /// Dispatches by control name to the handler for that button, then refreshes the button
        /// text from its new state. A button not named here throws, so any new toggle button needs
        /// its own case.
        /// </summary>
        protected void onButtonsStateChange(ToggleButton a_Button)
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
                case "m_ctrlButtonSchaltausgang":
                    buttonSchaltausgang_Click();
                    break;
                default:
                    throw new Exception("Keine Behandlung von Button " + a_Button.Name + " in CDialogHandebene5724-3_5757_3_v2.onButtonsStateChane()");
            }
            setButtonText(a_Button);
        }

        /// <summary>
        /// Reads IsChecked.Value, so the button must hold true or false, not null.
        /// </summary>
        protected void setButtonText(ToggleButton a_ToggleButton)
        {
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
        /// Enabling writes the trigger with ON and starts m_Timer; the active icon and
        /// controlAktivierung wait for the write result, which reads m_bIsActive. This first
        /// trigger is counted but not put in the pending write list; only the re-sends from
        /// checkTriggerCommand are. Disabling first unchecks the stem and output buttons, so their
        /// zero writes are sent before the trigger is written OFF.
        /// </summary>
        protected void buttonEnableManualLevel_Click()
        {
            if (!m_bManualLevelActivatedOnClick)
            {
                // Manuell-Level freigeben
                m_bManualLevelActivatedOnClick = true;
                m_nAusstehendeKommunikation++;
                m_nMillisekundenNachHandebenenaktivierung = 0;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, ON);

                m_bIsActive = true;
                m_Timer.Start();
                
            }
            else
            {
                iconEnableManualLevelImageSource = iconInactiv;
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonSchaltausgang, false);

                m_bManualLevelActivatedOnClick = false;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, OFF);

                m_bIsActive = false;
                m_nMillisekundenNachHandebenenaktivierung = -1;
                m_Timer.Stop();
            }
        }

        /// <summary>
        /// Checking this button first unchecks the extend and output buttons, each of which writes
        /// 0. It then writes STEM_RETRACT, so the retract value is the last of these writes sent;
        /// unchecking writes NOTHING.
        /// </summary>
        protected void buttonActuatorStemRetracts_Click()
        {
            if (m_ctrlButtonActuatorStemRetracts.IsChecked.Value)
            {
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonSchaltausgang, false);
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, STEM_RETRACT);
                iconActuatorStemRetractsImageSource = iconArrowUP;

            }
            else
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, NOTHING);
                iconActuatorStemRetractsImageSource = iconInactiv;
            }
        }
        /// <summary>
        /// Same pattern as the retract handler, with STEM_EXTEND and the down arrow; here the icon
        /// changes before the write.
        /// </summary>
        protected void buttonActuatorStemExtends_Click()
        {
            if (m_ctrlButtonActuatorStemExtends.IsChecked.Value)
            {
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonSchaltausgang, false);
                iconActuatorStemExtendsImageSource = iconArrowDown;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, STEM_EXTEND);
            }
            else
            {
                iconActuatorStemExtendsImageSource = iconInactiv;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, NOTHING);
            }
        }

        /// <summary>
        /// Same pattern for the switching output on the shared command. BINAEREINGANG_OFF is 0, the
        /// same value as NOTHING.
        /// </summary>
        protected void buttonSchaltausgang_Click()
        {
            if (m_ctrlButtonSchaltausgang.IsChecked.Value)
            {
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);

                iconSchaltausgangImageSource = iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, BINAEREINGANG_ON);
            }
            else
            {
                iconSchaltausgangImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandBinaerausgaengeSchreiben, BINAEREINGANG_OFF);
            }
        }

        /// <summary>
        /// Only the 5757 variant changes the layout; any other gerät value, null included, leaves
        /// all groups visible. Hidden keeps the group's space in the layout.
        /// </summary>
        protected void setzeSchaltflaechenSichtbarkeit()
        {
            switch (gerät)
            {
                case GERAET_5757_3V100:
                    // Die Gruppe zur Ansteuerung des Binärausgangs wird ausgeblendet
                    m_ctrlGroupBoxOutputs.Visibility = System.Windows.Visibility.Hidden;
        
                    break;
            }
        }

        /// <summary>
        /// Translation and icon defaults come first. The adapter then gets this window as its
        /// invoke object and its events are attached, and only after that are the first read and
        /// the polling started, so that read's result finds the handlers in place.
        /// </summary>
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            translateWindow();
            setDefaultImages();
            controlAktivierung = false;

            m_CommunicationAdapter.invokeObject = (IXRIRIO.CommonWPFControls.CWPFInvokeWrapper)this;
            m_CommunicationAdapter.readAsyncResultEvent += new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);

            // "Test" GroupBox ausblenden
            m_ctrlGroupBoxTest.Visibility = System.Windows.Visibility.Hidden;

            setzeSchaltflaechenSichtbarkeit();
            readDeviceValues();
            m_GeraetewerteTimer.Start();
        }

        /// <summary>
        /// Closing is deferred while any request is outstanding or a trigger re-send is pending:
        /// the close is cancelled, and m_bFensterSchliessen makes a later result or error call
        /// Close again. The final pass stops the trigger timer, writes the trigger OFF, detaches
        /// the handlers, clears invokeObject and disposes the adapter, so the result of that OFF
        /// write is not handled here.
        /// </summary>
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_GeraetewerteTimer.Stop();

            if (m_nAusstehendeKommunikation > 0 || m_ListAusstehendeSchreibKommandos.Contains(commandTestmodusTriggern))
            {
                // Sobald die letzte Kommunikation abgeschlossen ist, wird das Fenster geschlossen
                m_bFensterSchliessen = true;
                e.Cancel = true;
            }
            else
            {
                m_Timer.Stop();
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, OFF);
                // Removing a new delegate instance works because delegates with the same target
                // and method compare equal.
                m_CommunicationAdapter.readAsyncResultEvent -= new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
                m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
                m_CommunicationAdapter.errorResultEvent -= new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
                m_CommunicationAdapter.invokeObject = null;
                ((IDisposable)m_CommunicationAdapter).Dispose();
            }
        }

        /// <summary>
        /// Treats an error as the loss of every outstanding request. Counters and lists are reset
        /// so polling and re-sends can start again, and a deferred close is retried while the
        /// invoke object is set. If that close goes through, Window_Closing clears invokeObject,
        /// which is why the later switch-off is guarded by the same check. If the enable button is
        /// checked, unchecking it through its handler also writes the stem, output and trigger OFF
        /// values.
        /// </summary>
        protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation = 0;
            m_ListAusstehendeLeseKommandos.Clear();
            m_ListAusstehendeSchreibKommandos.Clear();
            if (m_bFensterSchliessen == true && m_CommunicationAdapter.invokeObject != null)
                Close();

            string strErrorMessage = a_EventArgs.error;
            int nIndexOfR = strErrorMessage.IndexOf("\r", 0);
            if(nIndexOfR == -1)
            {
                // keine Details zu den Fehlern 
                m_MessageBoxProvider.Show(strErrorMessage, "", CTrovisE71LanguageManager.ressourceManager.getString("strFehler")
                    ,ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }
            else
            {
                // Fehlermeldung ist aufgeteilt in Zusammenfassung einschließlich \r, danach Detailfehler 
                string strZusammenfassung = strErrorMessage.Substring(0, nIndexOfR);
                // Starting at nIndexOfR keeps the carriage return at the start of the details.
                string strDetails         = strErrorMessage.Substring(nIndexOfR, strErrorMessage.Length - nIndexOfR);

                m_MessageBoxProvider.Show(strZusammenfassung, strDetails, CTrovisE71LanguageManager.ressourceManager.getString("strFehler")
                    ,ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
            }
            if (m_CommunicationAdapter.invokeObject != null)
                simulateButtonClick(m_ctrlButtonEnableManualLevel, false);
            controlAktivierung = false;
            m_bReturnCode = false;
        }

        /// <summary>
        /// Each write result decrements the pending counter. A trigger result clears the pending
        /// re-send and copies m_bIsActive into controlAktivierung, so that flag follows the state
        /// at the time of the answer, not of the request.
        /// </summary>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            --m_nAusstehendeKommunikation;

            if (a_EventArgs.item == commandTestmodusTriggern)
            {
                // TriggerCommand aus der Liste auf den wartenden schreibKommandos entfernen
                m_ListAusstehendeSchreibKommandos.Remove(commandTestmodusTriggern);
                controlAktivierung = m_bIsActive;
                if(m_bIsActive)
                    iconEnableManualLevelImageSource = iconActiv;
            }

            if (a_EventArgs.item == commandAbsoluteHandMeasuredValueInVolt)
            {
                // HubModelWert aus der Liste auf den wartenden schreibKommandos entfernen
                m_ListAusstehendeSchreibKommandos.Remove(commandAbsoluteHandMeasuredValueInVolt);
            }

            // Retries a deferred close after every write result; Window_Closing cancels it again
            // if other requests remain.
            if (m_bFensterSchliessen == true)
                Close();
        }

        /// <summary>
        /// The counter is decremented and a deferred close retried before the value is used. Only
        /// the computed-travel read updates the display: sentinel codes map to "---" or "?", and
        /// every other value is formatted to one decimal.
        /// </summary>
        protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            //--- Anfrage für die Kommunikation wurde erfüllt
            --m_nAusstehendeKommunikation;
            if (m_bFensterSchliessen == true)
                Close();

            if (a_ReadEventArgs.item == commandBerechneterHubAntrieb)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandBerechneterHubAntrieb);
                
                switch(a_ReadEventArgs.Value)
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
                        break;
                }
            }
        }

        //***************************
        //***************************
        //*** Event Handler
        //***************************
        protected void button_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            // The sender must be a ToggleButton; otherwise the cast throws.
            onButtonsStateChange((ToggleButton)a_oSender);
        }

        protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, so this path goes
            // through Window_Closing and its deferred-close logic.
            DialogResult = m_bReturnCode;
        }

        // Event Handler für das zyklische Triggern des Testmodus
        protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
        {
            // Both counters advance by 500 ms per tick; the second counts only once activation has
            // set it to 0.
            m_nMilliseconds += TIMER_DURATION;
            if (m_nMillisekundenNachHandebenenaktivierung >= 0)
                m_nMillisekundenNachHandebenenaktivierung += TIMER_DURATION;


            checkTriggerCommand();

            // The reset comes after the check so that the check sees the full 5000 ms: after ten
            // ticks the counter is 5000, the trigger may be re-sent, and then it drops to 0.
            if (m_nMilliseconds >= TRIGGER_INTERVAL)
            {
                m_nMilliseconds = 0;
            }
        }

        /// <summary>
        /// Runs every 1000 ms from loading until closing begins; readDeviceValues sends nothing
        /// while the previous read is unanswered.
        /// </summary>
        protected void m_GeraetewerteTimer_Tick(object sender, EventArgs e)
        {
            readDeviceValues();
        }

        /// <summary>
        /// Marks the event handled and closes the menu, so no context menu appears; the sender must
        /// be a TextBox with a non-null ContextMenu, as the constructor sets up for the travel box.
        /// </summary>
        protected void m_ctrlTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
            ((TextBox)sender).ContextMenu.IsOpen = false;
        }
    }
}
