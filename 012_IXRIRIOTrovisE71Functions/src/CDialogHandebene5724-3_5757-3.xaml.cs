/*
 * Implements a WPF dialog that switches a device into a manual mode and drives a stem, a
 * normalized position setpoint and a switching output through an asynchronous communication
 * adapter. Each request increments a shared pending counter, and the adapter's read, write and
 * error events decrement or reset it. Closing is deferred until that counter reaches zero. A 500
 * ms timer, running only while the mode is active, re-sends the test-mode write every 5000 ms and
 * flushes setpoint edits every 1000 ms. A separate 1000 ms timer polls the travel value for the
 * whole lifetime of the window. Toggle buttons are cross-linked through simulateButtonClick so
 * that only one stem mode is active at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.ComponentModel;
using System.Globalization;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisE71Functions
{
    public partial class CDialogHandebene5724_3_5757_3_v2 : Window
    {
        /// <summary>
        /// Timer periods in milliseconds. m_Timer_Tick adds TIMER_DURATION per tick, so the 5000 ms
        /// trigger interval is reached after 10 ticks and the 1000 ms flush fires on every second
        /// tick.
        /// </summary>
        protected const Int32 TRIGGER_INTERVAL = 5000;
        protected const Int32 TIMER_DURATION = 500;
        protected const Int32 GERAETEWERTE_TIMER_DURATION = 1000;

        /// <summary>
        /// Integer values passed to writeAsync for the test-mode, enable and switching-output
        /// commands.
        /// </summary>
        protected const Int32 ON = 1;
        protected const Int32 OFF = 0;
        protected const Int32 NOTHING = 0;
        /// <summary>
        /// Codes written to commandStangenbewegungAusgeben, one for each stem button; NOTHING (0)
        /// is written whenever one of those buttons is unchecked.
        /// </summary>
        protected const Int32 STEM_RETRACT = 1;
        protected const Int32 STEM_EXTEND = 2;
        protected const Int32 STEM_NORMINAL = 4;
        /// <summary>
        /// Reply strings of the travel read that are not shown as numbers. Each is matched in both
        /// its integer and decimal spelling, because the switch in the read handler compares the
        /// raw strings exactly.
        /// </summary>
        protected const String TV_SENSORBRUCH = "3000";
        protected const String TV_SENSORBRUCH_FLOAT = "300.0";
        protected const String TV_SENSORWERT_NICHT_ERFASST = "3001";
        protected const String TV_SENSORWERT_NICHT_ERFASST_FLOAT = "300.1";
        protected const String TV_UNDEFINIERT = "3002";
        protected const String TV_UNDEFINIERT_FLOAT = "300.2";
        /// <summary>
        /// Digits kept after the dot by formatString for the displayed travel value.
        /// </summary>
        protected const Int32 LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES = 1;
        /// <summary>
        /// Milliseconds after activation during which a status reply of "0" does not switch the
        /// manual level off; see the status branch of the read handler.
        /// </summary>
        protected const Int32 REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG = 2000;

        /// <summary>
        /// Runs only between activation and deactivation of the manual level and drives the
        /// keep-alive trigger and the setpoint flush.
        /// </summary>
        protected DispatcherTimer m_Timer;
        /// <summary>
        /// Started in Window_Loaded and stopped at the start of Window_Closing; each tick only
        /// requests the travel value.
        /// </summary>
        protected DispatcherTimer m_GeraetewerteTimer;
        protected IApplicationInfo m_ApplicationInfo;
        protected IEasyCommunicationAdapter m_CommunicationAdapter;
        protected IMessageBoxProvider m_MessageBoxProvider;
        /// <summary>
        /// Time accumulated by m_Timer, wrapped back to 0 once it reaches TRIGGER_INTERVAL.
        /// Activation does not reset it, so the first trigger repeat can come earlier than 5000 ms
        /// after activation.
        /// </summary>
        protected Int32 m_nMilliseconds;
        /// <summary>
        /// Becomes DialogResult when the close button is clicked; it starts false and is assigned
        /// only false, in the error handler.
        /// </summary>
        protected bool m_bReturnCode;
        /// <summary>
        /// The dialog's own record of whether the manual level is on. buttonEnableManualLevel_Click
        /// branches on this flag and not on the button's IsChecked.
        /// </summary>
        protected bool m_bManualLevelActivatedOnClick;
        /// <summary>
        /// Number of requests sent but not yet answered: raised before every readAsync and
        /// writeAsync, lowered in both result handlers, forced to 0 by the error handler.
        /// Window_Closing cancels while it is above zero.
        /// </summary>
        protected Int32 m_nAusstehendeKommunikation;
        /// <summary>
        /// Set when a close attempt had to be cancelled; the result handlers then call Close again
        /// after each reply until it succeeds.
        /// </summary>
        protected bool m_bFensterSchliessen;
        /// <summary>
        /// Last setpoint written to the device. Starting at NaN makes the first comparison in
        /// communicateNominalPositionValueChange unequal, because NaN never equals any value.
        /// </summary>
        protected double m_fLastPositionValue = double.NaN;
        /// <summary>
        /// True only while the read handler assigns the slider value, so that the resulting change
        /// event is neither recorded nor written back.
        /// </summary>
        protected bool m_bDisableNominalPositionValueEventWhileWriting;
        /// <summary>
        /// Set by the slider change event and cleared after a successful write, so a flush only
        /// sends when the user has changed something.
        /// </summary>
        protected bool m_bNominalPositionValueEventValueChanged;
        /// <summary>
        /// -1 means not counting; activation sets it to 0, and m_Timer_Tick then adds 500 per tick,
        /// so it passes 2000 on the fifth tick (2500).
        /// </summary>
        protected int m_nMillisekundenNachHandebenenaktivierung = -1;
        /// <summary>
        /// Command names with a request in flight, used to skip a new request for the same item.
        /// The read list only ever holds commandBerechneterHubAntrieb, so a slow device cannot pile
        /// up travel reads from the 1 s poll.
        /// </summary>
        protected System.Collections.Generic.List<string> m_ListAusstehendeLeseKommandos;
        protected System.Collections.Generic.List<string> m_ListAusstehendeSchreibKommandos;

        /// <summary>
        /// Text shown for the actuator travel, set from the travel read reply through formatString
        /// or to "---" or "?" for the sentinel replies.
        /// </summary>
        public static DependencyProperty valueActuatorTravelProperty = DependencyProperty.Register("valueActuatorTravel", typeof(String), typeof(CDialogHandebene5724_3_5757_3_v2), new FrameworkPropertyMetadata("100"));
        public String valueActuatorTravel
        {
            get { return (String)GetValue(valueActuatorTravelProperty); }
            set { SetValue(valueActuatorTravelProperty, value); }
        }

        /// <summary>
        /// Enables the setpoint controls separately from the other controls; the status read turns
        /// it off when the status value is "2".
        /// </summary>
        protected static DependencyProperty controlAktivierungNormierteStellungsmeldungProperty = DependencyProperty.Register("controlAktivierungNormierteStellungsmeldung", typeof(bool), typeof(CDialogHandebene5724_3_5757_3_v2), new FrameworkPropertyMetadata(false));
        protected bool controlAktivierungNormierteStellungsmeldung
        {
            get { return (bool)GetValue(controlAktivierungNormierteStellungsmeldungProperty); }
            set { SetValue(controlAktivierungNormierteStellungsmeldungProperty, value); }
        }

        protected static DependencyProperty controlAktivierungProperty = DependencyProperty.Register("controlAktivierung", typeof(bool), typeof(CDialogHandebene5724_3_5757_3_v2), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Writing through this CLR setter also sets the setpoint enable property, so code that
        /// needs them to differ must set controlAktivierungNormierteStellungsmeldung afterwards, as
        /// the status handler does. Assignments from bindings go straight to SetValue and skip this
        /// setter.
        /// </summary>
        protected bool controlAktivierung
        {
            get { return (bool)GetValue(controlAktivierungProperty); }
            set
            {
                SetValue(controlAktivierungProperty, value);
                SetValue(controlAktivierungNormierteStellungsmeldungProperty, value);
            }
        }

        /// <summary>
        /// Image bound for each toggle, switched between iconInactiv and a state icon by the button
        /// handlers.
        /// </summary>
        public static DependencyProperty iconEnableManualLevelImageSourceProperty = DependencyProperty.Register("iconEnableManualLevelImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v2), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public ImageSource iconEnableManualLevelImageSource
        {
            get { return (ImageSource)GetValue(iconEnableManualLevelImageSourceProperty); }
            set { SetValue(iconEnableManualLevelImageSourceProperty, value); }
        }

        public static DependencyProperty iconActuatorStemRetractsImageSourceProperty = DependencyProperty.Register("iconActuatorStemRetractsImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v2), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public ImageSource iconActuatorStemRetractsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemRetractsImageSourceProperty); }
            set { SetValue(iconActuatorStemRetractsImageSourceProperty, value); }
        }

        public static DependencyProperty iconActuatorStemExtendsImageSourceProperty = DependencyProperty.Register("iconActuatorStemExtendsImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v2), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public ImageSource iconActuatorStemExtendsImageSource
        {
            get { return (ImageSource)GetValue(iconActuatorStemExtendsImageSourceProperty); }
            set { SetValue(iconActuatorStemExtendsImageSourceProperty, value); }
        }

        public static DependencyProperty iconNormalizedPositioningValueImageSourceProperty = DependencyProperty.Register("iconNormalizedPositioningValueImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v2), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public ImageSource iconNormalizedPositioningValueImageSource
        {
            get { return (ImageSource)GetValue(iconNormalizedPositioningValueImageSourceProperty); }
            set { SetValue(iconNormalizedPositioningValueImageSourceProperty, value); }
        }

        public static DependencyProperty iconSchaltausgangImageSourceProperty = DependencyProperty.Register("iconSchaltausgangImageSource", typeof(ImageSource), typeof(CDialogHandebene5724_3_5757_3_v2), new FrameworkPropertyMetadata((PropertyChangedCallback)null));
        public System.Windows.Media.ImageSource iconSchaltausgangImageSource
        {
            get { return (ImageSource)GetValue(iconSchaltausgangImageSourceProperty); }
            set { SetValue(iconSchaltausgangImageSourceProperty, value); }
        }        
        
        /// <summary>
        /// Adapter item names, set by the caller before the window loads; each read and write
        /// passes one of these strings, and the result handlers identify replies by comparing
        /// against them.
        /// </summary>
        public String gerät { get; set; }
        public String commandTestmodusTriggern { get; set; }
        public String commandStatusHubverstellung { get; set; }
        public String commandBerechneterHubAntrieb { get; set; }
        public String commandParameterNormierterHandStellwertInProzent { get; set; }
        public String commandAbsoluteHandMeasuredValueInVolt { get; set; }
        public String commandEinheitStellungsmeldung { get; set; }
        public String commandFreigabeDerHandebene { get; set; }
        public String commandStangenbewegungAusgeben { get; set; }
        public String commandSchaltausgang { get; set; }

        /// <summary>
        /// Image set supplied by the caller and copied into the bound icon properties;
        /// setDefaultImages uses iconInactiv for all five.
        /// </summary>
        public System.Windows.Media.ImageSource iconActiv { get; set; }
        public System.Windows.Media.ImageSource iconInactiv { get; set; }
        public System.Windows.Media.ImageSource iconArrowDown { get; set; }
        public System.Windows.Media.ImageSource iconArrowUPAndDown { get; set; }
        public System.Windows.Media.ImageSource iconArrowUP { get; set; }
        public System.Windows.Media.ImageSource iconSensorBreak { get; set; }
        

        /// <summary>
        /// Only wires dependencies and timers; no communication happens until Window_Loaded. Both
        /// timers are created stopped.
        /// </summary>
        public CDialogHandebene5724_3_5757_3_v2(IEasyCommunicationAdapter a_CommunicationAdapter, IMessageBoxProvider a_MessageBoxProvider, IApplicationInfo a_ApplicationInfo)
        {
            InitializeComponent();

            // Reads the icon of the application's main window, so Application.Current.MainWindow
            // must already exist when this dialog is built.
            Icon = System.Windows.Application.Current.MainWindow.Icon;
            DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_ApplicationInfo;
            m_ListAusstehendeLeseKommandos = new System.Collections.Generic.List<string>();
            m_ListAusstehendeSchreibKommandos = new System.Collections.Generic.List<string>();

            // DispatcherTimer ticks on the UI thread, so the tick handlers can touch controls and
            // the shared fields without locking.
            m_Timer = new DispatcherTimer();
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            m_Timer.Interval = new TimeSpan(0, 0, 0, 0, TIMER_DURATION);

            m_GeraetewerteTimer = new DispatcherTimer();
            m_GeraetewerteTimer.Tick += new EventHandler(m_GeraetewerteTimer_Tick);
            m_GeraetewerteTimer.Interval = new TimeSpan(0, 0, 0, 0, GERAETEWERTE_TIMER_DURATION);

            // Kontextmenüs an den TextBoxen ausschalten, da sie lediglich als Anzeige dienen
            m_ctrlTextBoxActuatorTravel.ContextMenu = new ContextMenu();
            m_ctrlTextBoxNormalizedPositioningValue.ContextMenu = new ContextMenu();
        }

        /// <summary>
        /// Sets the language from the application info before translating the control tree, then
        /// overwrites headers, labels and button captions explicitly; every toggle starts captioned
        /// with the "off" string to match its unchecked state.
        /// </summary>
        protected void translateWindow()
        {
            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            Title = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlGroupBoxEnableManualLevel.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneTitel");
            m_ctrlLabelEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneFreigabeDerHandebene");
            m_ctrlButtonEnableManualLevel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

            m_ctrlGroupBoxStemAdjustment.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubverstellung");
            m_ctrlLabelActuatorTravel.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneHubAntrieb");
            m_ctrlLabelActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeEinfahren");
            m_ctrlButtonActuatorStemRetracts.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneStangeAusfahren");
            m_ctrlButtonActuatorStemExtends.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
            m_ctrlLabelNormalizedPositioningValue.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneNormierterStellwert");
            m_ctrlButtonNormalizedPositioningValue.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");

            m_ctrlGroupBoxOutputs.Header = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneAusgaenge");
            m_ctrlLabelSchaltausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strHandebeneBinaerausgang");
            m_ctrlButtonSchaltausgang.Content = CTrovisE71LanguageManager.ressourceManager.getString("strAUS");
        }

        /// <summary>
        /// Shows every toggle as inactive; used on load and when the status read reports the manual
        /// level as off.
        /// </summary>
        protected void setDefaultImages()
        {
            iconEnableManualLevelImageSource = iconInactiv;
            iconActuatorStemRetractsImageSource = iconInactiv;
            iconActuatorStemExtendsImageSource = iconInactiv;
            iconNormalizedPositioningValueImageSource = iconInactiv;
            iconSchaltausgangImageSource = iconInactiv;
        }

        /// <summary>
        /// Keeps the device's test mode alive by writing ON again once m_nMilliseconds reaches
        /// TRIGGER_INTERVAL. m_Timer_Tick resets that counter to 0 right after this call, so the
        /// write happens once per 5000 ms.
        /// </summary>
        protected void checkTriggerCommand()
        {
            if (!m_bManualLevelActivatedOnClick)
            {
                return;
            }

            if (m_nMilliseconds >= TRIGGER_INTERVAL)
            {
                // Skips the write while a previous trigger write is still unanswered; the write
                // result handler removes the entry again.
                if (!m_ListAusstehendeSchreibKommandos.Contains(commandTestmodusTriggern))
                {
                    m_nAusstehendeKommunikation++;
                    m_ListAusstehendeSchreibKommandos.Add(commandTestmodusTriggern);
                    m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, ON);
                }
            }
        }

        /// <summary>
        /// Returns without a request when no command is configured, so the pending counter is not
        /// raised for a reply that will never come.
        /// </summary>
        protected void leseEinheitStellungsmeldung()
        {
            if (string.IsNullOrEmpty(commandEinheitStellungsmeldung))
            {
                return;
            }
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandEinheitStellungsmeldung);
        }

        /// <summary>
        /// Called on load and on every 1000 ms tick of m_GeraetewerteTimer; the reply is handled in
        /// the travel branch of the read handler.
        /// </summary>
        protected void readDeviceValues()
        {
            // Wurde das Kommando noch nicht angefordert, dann fordere es an
            if (!m_ListAusstehendeLeseKommandos.Contains(commandBerechneterHubAntrieb))
            {
                m_nAusstehendeKommunikation++;
                m_ListAusstehendeLeseKommandos.Add(commandBerechneterHubAntrieb);
                m_CommunicationAdapter.readAsync(commandBerechneterHubAntrieb);
            }
        }

        /// <summary>
        /// Unlike the travel read, this is not tracked in the read list; its reply sets the slider
        /// value with write-back suppressed.
        /// </summary>
        protected void readDeviceParameters()
        {
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandParameterNormierterHandStellwertInProzent);
        }

        /// <summary>
        /// Truncates, without rounding, a dotted number string to the given number of decimals or
        /// pads it with zeros. For one decimal, "12.345" and "12.39" become "12.3", "12." becomes
        /// "12.0" and "7" becomes "7.0". A dot at index 0 skips the truncation, and null is
        /// returned unchanged.
        /// </summary>
        protected String formatString(String a_strInputString, Int32 a_nLengthBehindComma)
        {
            String strOutputString;
            Int32 nIndexOfDot;

            strOutputString = a_strInputString;

            if (a_strInputString != null)
            {
                if (a_strInputString.Contains("."))
                {
                    nIndexOfDot = a_strInputString.IndexOf(".");
                    // Truncation needs at least one digit more than wanted after the dot: for
                    // "12.34" with one decimal, the dot is at 2, the length 5 is at least 2 + 3,
                    // and Substring(0, 4) gives "12.3".
                    if ((nIndexOfDot > 0) && (a_strInputString.Length >= (nIndexOfDot + (a_nLengthBehindComma + 2))))
                    {
                        strOutputString = a_strInputString.Substring(0, nIndexOfDot + (a_nLengthBehindComma + 1));
                    }

                    // Pads short fractions up to dot index + decimals + 1 characters; "12." with
                    // one decimal grows from 3 to 4 characters as "12.0".
                    while (strOutputString.Length < (nIndexOfDot + a_nLengthBehindComma + 1))
                    {
                        strOutputString += "0";
                    }
                }
                else if (a_nLengthBehindComma > 0)
                {
                    // Input without a dot gets a dot and the requested number of zeros; with zero
                    // decimals it is returned as is.
                    strOutputString += ".";
                    for (Int32 i = 0; i < a_nLengthBehindComma; ++i)
                    {
                        strOutputString += "0";
                    }
                }
            }
            return strOutputString;
        }

        /// <summary>
        /// Called every 1000 ms from m_Timer_Tick, so slider edits are batched: only the value at
        /// flush time is written, at most one write is in flight, and edits made while it is
        /// pending wait for a later flush.
        /// </summary>
        protected void communicateNominalPositionValueChange()
        {
            if (m_bDisableNominalPositionValueEventWhileWriting)
            {
                return;
            }

            if (!m_ListAusstehendeSchreibKommandos.Contains(commandParameterNormierterHandStellwertInProzent))
            {
                if (m_bNominalPositionValueEventValueChanged)
                {
                    // Verändert sich das Ergebnis, dann schreibe auch auf das Gerät
                    if (m_fLastPositionValue != m_ctrlTextBoxNormalizedPositioningValue.Value)
                    {
                        m_nAusstehendeKommunikation++;
                        m_ListAusstehendeSchreibKommandos.Add(commandParameterNormierterHandStellwertInProzent);
                        m_CommunicationAdapter.writeAsync(commandParameterNormierterHandStellwertInProzent, m_ctrlTextBoxNormalizedPositioningValue.Value);
                        // Remembers what was sent, so a later flush with an unchanged slider value
                        // writes nothing even if the change flag was set again.
                        m_fLastPositionValue = m_ctrlTextBoxNormalizedPositioningValue.Value;
                        m_bNominalPositionValueEventValueChanged = false;
                    }
                }
            }
        }


        /// <summary>
        /// Sets a toggle and runs the same handler path as a user click, but only when the state
        /// actually changes; this guard stops the handlers that uncheck each other from calling one
        /// another endlessly.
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
        /// Dispatches on the control's Name string, so renaming a toggle in XAML needs a matching
        /// change here; any other name throws. The caption is updated after the handler, from the
        /// state the handler may have left.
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
                case "m_ctrlButtonSchaltausgang":
                    buttonSchaltausgang_Click();
                    break;
                default:
                    throw new Exception("Keine Behandlung von Button " + a_Button.Name + " in CDialogHandebene5724-3_5757_3_v2.onButtonsStateChane()");
            }
            setButtonText(a_Button);
        }

        /// <summary>
        /// Reads IsChecked.Value, which throws for a toggle in the indeterminate (null) state, so
        /// the toggles must stay two-state.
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
        /// Activation writes test mode ON and enable ON, reads the status back, and starts m_Timer;
        /// that status reply then decides whether the button stays checked. Deactivation unchecks
        /// the four other toggles first, so each of them sends its own off value, before test mode
        /// is written OFF.
        /// </summary>
        protected void buttonEnableManualLevel_Click()
        {
            if (!m_bManualLevelActivatedOnClick)
            {
                m_bManualLevelActivatedOnClick = true;

                // Alle Werte auf Start
                m_nAusstehendeKommunikation++;
                // Starts the grace period during which the status reply cannot uncheck the manual
                // level.
                m_nMillisekundenNachHandebenenaktivierung = 0;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, ON);
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandFreigabeDerHandebene, ON);
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(commandStatusHubverstellung);

                // Starts the keep-alive and setpoint flush cycle, which runs only while the manual
                // level is on.
                m_Timer.Start();
            }
            else
            {
                // The flag is still true while the other toggles are unchecked, so their handlers
                // run before the dialog stops considering the manual level active.
                iconEnableManualLevelImageSource = iconInactiv;

                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);
                simulateButtonClick(m_ctrlButtonSchaltausgang, false);

                // Alles aus
                m_bManualLevelActivatedOnClick = false;

                // Test mode OFF is written directly, without an entry in the pending write list.
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, OFF);

                m_nMillisekundenNachHandebenenaktivierung = -1;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(commandStatusHubverstellung);

                m_Timer.Stop();
            }
        }

        /// <summary>
        /// The three stem toggles are mutually exclusive: checking one unchecks the others first.
        /// If Extends was on, clicking Retracts writes NOTHING (from Extends' handler) and then
        /// STEM_RETRACT, in that order.
        /// </summary>
        protected void buttonActuatorStemRetracts_Click()
        {
            if (m_ctrlButtonActuatorStemRetracts.IsChecked.Value == true)
            {
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STEM_RETRACT);
                iconActuatorStemRetractsImageSource = iconArrowUP;
            }
            else
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
                iconActuatorStemRetractsImageSource = iconInactiv;
            }
        }

        /// <summary>
        /// Mirrors the Retracts handler with STEM_EXTEND; the icon is set before the write here,
        /// which makes no difference because the write is asynchronous.
        /// </summary>
        protected void buttonActuatorStemExtends_Click()
        {
            if (m_ctrlButtonActuatorStemExtends.IsChecked.Value == true)
            {
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonNormalizedPositioningValue, false);

                iconActuatorStemExtendsImageSource = iconArrowDown;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STEM_EXTEND);
            }
            else
            {
                iconActuatorStemExtendsImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
            }
        }

        /// <summary>
        /// Third stem mode: writes STEM_NORMINAL, after which the device uses the setpoint sent by
        /// communicateNominalPositionValueChange, and unchecks the two direction toggles first.
        /// </summary>
        protected void buttonNormalizedPositioningValue_Click()
        {
            if (m_ctrlButtonNormalizedPositioningValue.IsChecked.Value == true)
            {
                simulateButtonClick(m_ctrlButtonActuatorStemRetracts, false);
                simulateButtonClick(m_ctrlButtonActuatorStemExtends, false);

                iconNormalizedPositioningValueImageSource = iconArrowUPAndDown;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, STEM_NORMINAL);
            }
            else
            {
                iconNormalizedPositioningValueImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandStangenbewegungAusgeben, NOTHING);
            }
        }

        /// <summary>
        /// Independent of the stem toggles: it writes ON or OFF to its own command and changes no
        /// other button.
        /// </summary>
        protected void buttonSchaltausgang_Click()
        {
            if (m_ctrlButtonSchaltausgang.IsChecked.Value == true)
            {
                iconSchaltausgangImageSource = iconActiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSchaltausgang, ON);
            }
            else
            {
                iconSchaltausgangImageSource = iconInactiv;
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandSchaltausgang, OFF);
            }
        }

        /// <summary>
        /// Attaches the adapter events before issuing any request, so every reply is counted down.
        /// The first round reads the unit once, the travel value, the setpoint and the status, and
        /// then the 1 s travel poll is started.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            translateWindow();
            setDefaultImages();

            controlAktivierung = false;
            // The adapter receives this window as its invokeObject; the close path sets it to
            // null, and the error handler checks for that before touching the window.
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
            m_CommunicationAdapter.readAsyncResultEvent += new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
            m_ctrlGroupBoxTest.Visibility = Visibility.Collapsed; // nur for testing

            leseEinheitStellungsmeldung(); // einmalig vor der Schleife
            readDeviceValues();
            readDeviceParameters();

            // Status der Hubverstellung ermitteln
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.readAsync(commandStatusHubverstellung);
            // All controls stay disabled (controlAktivierung false) until a status reply enables
            // them.
            m_GeraetewerteTimer.Start();
        }

        /// <summary>
        /// Called repeatedly: while requests are unanswered or a trigger write is pending, it
        /// cancels and sets m_bFensterSchliessen, and the next reply calls Close again. The final
        /// pass writes test mode OFF and releases the adapter.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            m_GeraetewerteTimer.Stop();
            // The travel poll is stopped first, so no new reads keep the counter above zero while
            // waiting.
            if ((m_nAusstehendeKommunikation > 0) || (m_ListAusstehendeSchreibKommandos.Contains(commandTestmodusTriggern)))
            {
                // Ein Kommunikationsaustausch steht aus, schließe das Fenster zu gegebener Zeit
                m_bFensterSchliessen = true;
                e.Cancel = true;
            }
            else
            {
                // The last write raises the counter but is sent just before the handlers are
                // detached and the adapter disposed.
                m_Timer.Stop();
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(commandTestmodusTriggern, OFF); // Handwahl-Modus deaktivieren
                m_CommunicationAdapter.readAsyncResultEvent -= new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
                m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
                m_CommunicationAdapter.errorResultEvent -= new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
                m_CommunicationAdapter.invokeObject = null;
                m_CommunicationAdapter.Dispose();
            }
        }

        /// <summary>
        /// Treats any error as the end of all pending traffic: the counter and both lists are
        /// cleared, which lets a deferred close complete, and the manual level is switched off.
        /// </summary>
        protected void m_CommunicationAdapter_errorResultEvent(Object a_Sender, IErrorEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation = 0;
            m_ListAusstehendeLeseKommandos.Clear();
            m_ListAusstehendeSchreibKommandos.Clear();
            // invokeObject is null only after the final branch of Window_Closing, so this check
            // avoids closing again a window that has already finished its close sequence.
            if (m_bFensterSchliessen && m_CommunicationAdapter.invokeObject != null)
            {
                this.Close();
            }
            // Splits the text at the first carriage return into a main message and details. For
            // "abc\r\ndef", index 3 gives "abc" and "\r\ndef"; with no "\r", the whole text
            // becomes the message.
            Int32 nPositionErsterReturncode = a_EventArgs.error.IndexOf("\r", 0);
            if (nPositionErsterReturncode == -1)
            {
                m_MessageBoxProvider.Show(
                    a_EventArgs.error,
                    "",
                    CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.OK, 
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Error, 
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxDefaultButton.Button1);
            }
            else
            {
                String strFehler = a_EventArgs.error.Substring(0, nPositionErsterReturncode);
                String strRestfehler = a_EventArgs.error.Substring(nPositionErsterReturncode, a_EventArgs.error.Length - nPositionErsterReturncode);
                m_MessageBoxProvider.Show(
                    strFehler,
                    strRestfehler,
                    CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.OK,
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Error,
                    IXRIRIO.TV4Interfaces.ProviderMessageBoxDefaultButton.Button1);
            }

            // Handebene auslassen
            if (m_CommunicationAdapter.invokeObject != null)
            {
                // Unchecking runs buttonEnableManualLevel_Click, which writes the off values for
                // the active toggles and test mode OFF.
                simulateButtonClick(m_ctrlButtonEnableManualLevel, false);
            }
            // Disables the controls even when the window has already been released and the button
            // was not touched.
            controlAktivierung = false;
            m_bReturnCode = false;
        }

        /// <summary>
        /// Every successful write lowers the counter, but only the tracked item names are removed
        /// from the pending write list; the others were never added.
        /// </summary>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(Object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            // Alles gut gelaufen
            m_nAusstehendeKommunikation--;
            if (a_EventArgs.item == commandTestmodusTriggern)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandTestmodusTriggern);
            }
            if (a_EventArgs.item == commandParameterNormierterHandStellwertInProzent)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandParameterNormierterHandStellwertInProzent);
            }
            if (a_EventArgs.item == commandAbsoluteHandMeasuredValueInVolt)
            {
                m_ListAusstehendeSchreibKommandos.Remove(commandAbsoluteHandMeasuredValueInVolt);
            }
            // A deferred close is retried after each reply; it succeeds once the counter and the
            // trigger entry are clear.
            if (m_bFensterSchliessen)
            {
                this.Close();
            }
        }

        /// <summary>
        /// The counter is lowered before the retry of a deferred close, so the last reply can
        /// complete the close. The reply is processed afterwards either way.
        /// </summary>
        protected void m_CommunicationAdapter_readAsyncResultEvent(Object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_nAusstehendeKommunikation--;
            // A reply to an item none of the branches below match, such as the unit read, only
            // lowers the counter.
            if (m_bFensterSchliessen)
            {
                this.Close();
            }
            if (a_ReadEventArgs.item == commandBerechneterHubAntrieb)
            {
                m_ListAusstehendeLeseKommandos.Remove(commandBerechneterHubAntrieb);
                // Exact string comparison of the raw reply: the four sentinel spellings show
                // "---", the two undefined spellings show "?", and anything else is formatted to
                // one decimal, for example "35.27" becomes "35.3".
                switch (a_ReadEventArgs.Value)
                {
                    case TV_SENSORBRUCH:
                    case TV_SENSORBRUCH_FLOAT:
                    case TV_SENSORWERT_NICHT_ERFASST:
                    case TV_SENSORWERT_NICHT_ERFASST_FLOAT:
                    {
                        valueActuatorTravel = "---";
                        break;
                    }
                    case TV_UNDEFINIERT:
                    case TV_UNDEFINIERT_FLOAT:
                    {
                        valueActuatorTravel = "?";
                        break;
                    }
                    default:
                    {
                        valueActuatorTravel = formatString(a_ReadEventArgs.Value, LENGTH_BEHIND_COMMA_FOR_PERCENT_VALUES);
                        break;
                    }
                }
            }

            if (a_ReadEventArgs.item == commandStatusHubverstellung)
            {
                // The condition reads as ("0" and grace period over) or manual level not active,
                // because & binds tighter than ||. Right after activation a "0" leaves the button
                // checked; after 2000 ms have passed, a "0" unchecks it; when inactive, every
                // reply unchecks it.
                bool bTimeoutPassed = false;
                if (m_nMillisekundenNachHandebenenaktivierung > REAKTIONSINTERVALL_NACH_HANDEBENEN_AKTIVIERUNG)
                {
                    bTimeoutPassed = true;
                }

                // Direkt nach dem Starten des Testmodus werden für kurze Zeit andere Werte gemessen als danach - meist der Wert von vorher, ggf. auch der von nachher
                // Ziel ist es, dass man den Button 'Freigabe der Handebene' ziehen kann, wenn der Hand-Modus nicht aktiv ist
                // Deshalb wird der Wert von commandStatusHubverstellung nach dem Aktivieren der Handebene nicht verwendet, weil er i.d.R. noch von vorher '0' ist, deswegen wird nach X Sek gewartet
                if ((a_ReadEventArgs.Value == "0") & bTimeoutPassed || m_bManualLevelActivatedOnClick == false)
                {
                    simulateButtonClick(m_ctrlButtonEnableManualLevel, false);
                    iconEnableManualLevelImageSource = iconInactiv;
                    setDefaultImages();

                    controlAktivierung = false;
                }
                else
                {
                    // If the button is already checked, simulateButtonClick does nothing and only
                    // the icon and enabling change.
                    simulateButtonClick(m_ctrlButtonEnableManualLevel, true);
                    iconEnableManualLevelImageSource = iconActiv;
                    controlAktivierung = true;
                    // Must come after the controlAktivierung assignment, whose setter also sets
                    // this property; a status value of "2" disables only the setpoint controls.
                    controlAktivierungNormierteStellungsmeldung = (a_ReadEventArgs.Value == "2") ? false : true;
                }
            }

            if (a_ReadEventArgs.item == commandParameterNormierterHandStellwertInProzent)
            {
                double readValue = 0;
                // Parsed with the invariant culture, so the device's dot decimal separator works
                // under any UI language; an unparsable reply leaves the slider unchanged.
                if (double.TryParse(a_ReadEventArgs.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out readValue))
                {
                    // Setzen des TextBox-Wertes wird dazu führen, dass der NumericSlider ein Value_Changed Event feuert, was wiederum zu einem write mit dem soeben gelesenen Wert führt. Das würde das Gerät unnötigerweise stärker belasten.
                    m_bDisableNominalPositionValueEventWhileWriting = true;
                    // Assigning Value raises the slider's change event synchronously; the flag set
                    // just before keeps that event from being recorded as a user edit and written
                    // back.
                    m_ctrlTextBoxNormalizedPositioningValue.Value = readValue;
                    m_bDisableNominalPositionValueEventWhileWriting = false;
                }
            }
        }

        /// <summary>
        /// Shared click handler for all five toggles; the sender must be a ToggleButton whose Name
        /// onButtonsStateChange knows.
        /// </summary>
        protected void button_Click(Object a_oSender, RoutedEventArgs a_EventArgs)
        {
            onButtonsStateChange((ToggleButton)a_oSender);
        }

        /// <summary>
        /// Setting DialogResult closes the dialog, which passes through Window_Closing and can
        /// still be deferred there.
        /// </summary>
        protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = m_bReturnCode;
        }

        /// <summary>
        /// Two counters advance by 500 per tick: m_nMilliseconds cycles from 500 to 5000 and back
        /// to 0, and the activation counter runs only while it is not -1.
        /// </summary>
        protected void m_Timer_Tick(Object a_oSender, EventArgs a_EventArgs)
        {
            m_nMilliseconds += TIMER_DURATION;
            if (m_nMillisekundenNachHandebenenaktivierung >= 0)
            {
                m_nMillisekundenNachHandebenenaktivierung += TIMER_DURATION;
            }

            checkTriggerCommand();

            // True every second tick, at 1000, 2000 and so on up to 5000, so the setpoint flush
            // runs every 1000 ms, including on the tick that also triggers.
            if (m_nMilliseconds % GERAETEWERTE_TIMER_DURATION == 0)
            {
                communicateNominalPositionValueChange();
            }

            // The reset comes after checkTriggerCommand so that the tick reaching 5000 still
            // triggers the keep-alive write.
            if (m_nMilliseconds >= TRIGGER_INTERVAL)
            {
                m_nMilliseconds = 0;
            }
        }

        /// <summary>
        /// Polls only the travel value; readDeviceValues skips the request while the previous
        /// travel read is unanswered.
        /// </summary>
        protected void m_GeraetewerteTimer_Tick(Object sender, EventArgs e)
        {
            readDeviceValues();
        }

        /// <summary>
        /// Only records that a valid user change happened; the write itself waits for the next 1000
        /// ms flush in communicateNominalPositionValueChange.
        /// </summary>
        protected void m_ctrlNumericSliderNormalizedPositioningValue_valueChangedEvent(object sender, EventArgs e)
        {
            if (m_ctrlTextBoxNormalizedPositioningValue.hasValidValue && !m_bDisableNominalPositionValueEventWhileWriting)
            {
                m_bNominalPositionValueEventValueChanged = true;
            }
        }

        /// <summary>
        /// Together with the empty menus set in the constructor, this keeps the display text boxes
        /// from showing any context menu.
        /// </summary>
        protected void m_ctrlTextBox_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
            ((System.Windows.Controls.TextBox)sender).ContextMenu.IsOpen = false;
        }
    }
}
