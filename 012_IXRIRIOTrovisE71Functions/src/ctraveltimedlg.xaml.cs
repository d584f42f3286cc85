/*
 * Runs a measurement on a controller through an asynchronous communication adapter and lets the
 * user adopt the result. Start writes commandTrigger and commandStart; the write result for
 * commandStart starts polling commandStatus, and each read result either polls again or shows the
 * value and enables Take. Take writes the shown text to commandAdopt. Every async request first
 * increments m_nAusstehendeKommunikation and each result handler decrements it; closing is
 * postponed while it is positive and completed by the handler that sees it reach zero. A
 * one-second DispatcherTimer animates a spinner and rewrites the trigger every eight ticks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;


namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CTravelTimeDlg.xaml
    /// </summary>
    public partial class CTravelTimeDlg : Window
    {
        #region members

        /// <summary>
        /// TRIGGER_ON is written to both commandTrigger and commandStart; TRIGGER_OFF only to
        /// commandTrigger, on cancel and on error.
        /// </summary>
        protected const int TRIGGER_ON = 1;
        protected const int TRIGGER_OFF = 0;

        /// <summary>
        /// Run-time counter
        /// </summary>
        protected int m_nSeconds;

        /// <summary>
        /// The controller object
        /// </summary>
        protected IEasyCommunicationAdapter m_communication;

        /// <summary>
        /// To display a message box
        /// </summary>
        protected IMessageBoxProvider m_MessageBoxProvider;

        /// <summary>
        /// This timer is invoked every second.
        /// </summary>
        protected DispatcherTimer m_Timer;

        /// <summary>
        /// Canel button was pressed.
        /// </summary>
        protected bool m_bCancelPressed;

        /// <summary>
        /// Wertet das Ergebnis des Dialoges aus.
        ///
        /// Wenn der "Übernehmen" Button gedrückt wurde, dann eine 
        /// 1 zurückgeben, ansonsten eine 0.
        /// </summary>
        protected bool m_bReturnCode;

        /// <summary>
        /// Show the progress? (takes some seconds until ready)
        /// </summary>
        protected bool m_bShowProgress;

        /// <summary>
        /// Anzahl der noch ausstehenden Kommunikationen.
        /// </summary>
        protected int m_nAusstehendeKommunikation;

        /// <summary>
        /// Schliesst des Fenster, sobald alle noch ausstehenden Kommunikationen beendet wurden.
        /// </summary>
        protected bool m_bFensterSchliessen;

        /// <summary>
        /// Application information
        /// </summary>
        protected IApplicationInfo m_ApplicationInfo;

        #endregion

        #region protperties

        /// <summary>
        /// Item names passed to the adapter; they must be set before Start is clicked, and the
        /// result handlers compare a_EventArgs.item against commandStart, commandStatus and
        /// commandAdopt by string equality.
        /// </summary>
        public string commandTrigger { get; set; }

        public string commandStart { get; set; }

        public String commandStatus { get; set; }

        public string commandAdopt { get; set; }

        //Is the start button enabled?
        public bool isStartButtonEnabled
        {
            get { return (bool)GetValue(isStartButtonEnabledProperty); }
            set { SetValue(isStartButtonEnabledProperty, value); }
        }
        /// <summary>
        /// The registered defaults (Start enabled, Cancel and Take disabled) match the state the
        /// constructor sets again, so a fresh dialog allows only Start.
        /// </summary>
        public static DependencyProperty isStartButtonEnabledProperty =
            DependencyProperty.Register("isStartButtonEnabled", typeof(bool), typeof(CTravelTimeDlg),
            new FrameworkPropertyMetadata(true));

        //Is the stop button enabled?
        public bool isCancelButtonEnabled
        {
            get { return (bool)GetValue(isCancelButtonEnabledProperty); }
            set { SetValue(isCancelButtonEnabledProperty, value); }
        }
        public static DependencyProperty isCancelButtonEnabledProperty =
            DependencyProperty.Register("isCancelButtonEnabled", typeof(bool), typeof(CTravelTimeDlg),
            new FrameworkPropertyMetadata(false));

        //Is the adopt button enabled?
        public bool isTakeButtonEnabled
        {
            get { return (bool)GetValue(isTakeButtonEnabledProperty); }
            set { SetValue(isTakeButtonEnabledProperty, value); }
        }
        public static DependencyProperty isTakeButtonEnabledProperty =
            DependencyProperty.Register("isTakeButtonEnabled", typeof(bool), typeof(CTravelTimeDlg),
            new FrameworkPropertyMetadata(false));

        public string status
        {
            get { return (string)GetValue(statusProperty); }
            set { SetValue(statusProperty, value); }
        }
        /// <summary>
        /// "---" is also written back on Cancel; after an error the status shows "?", and while
        /// measuring it shows a spinner character.
        /// </summary>
        public static DependencyProperty statusProperty =
            DependencyProperty.Register("status", typeof(string), typeof(CTravelTimeDlg),
            new FrameworkPropertyMetadata("---"));

        public string info
        {
            get { return (string)GetValue(infoProperty); }
            set { SetValue(infoProperty, value); }
        }
        public static DependencyProperty infoProperty =
            DependencyProperty.Register("info", typeof(string), typeof(CTravelTimeDlg),
            new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Adopt button is visible/collapsed
        /// </summary>
        public System.Windows.Visibility takeButtonVisibility
        {
            get { return (System.Windows.Visibility)GetValue(takeButtonVisibilityProperty); }
            set { SetValue(takeButtonVisibilityProperty, value); }
        }
        /// <summary>
        /// Only Hidden changes how a read value is formatted; Visible and Collapsed both give the
        /// value divided by 10.
        /// </summary>
        public static DependencyProperty takeButtonVisibilityProperty =
            DependencyProperty.Register("takeButtonVisibility", typeof(System.Windows.Visibility), typeof(CTravelTimeDlg),
            new FrameworkPropertyMetadata(Visibility.Visible));

        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public CTravelTimeDlg(IEasyCommunicationAdapter a_communication,
                              IMessageBoxProvider a_MessageBoxProvider,
                              IApplicationInfo a_appInfo)
        {
            InitializeComponent();
            // Needs Application.Current.MainWindow to exist when the dialog is constructed.
            Icon = Application.Current.MainWindow.Icon;
            // With the window as its own DataContext, the XAML can bind directly to the dependency
            // properties below.
            DataContext = this;

            m_communication = a_communication;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_appInfo;

            isStartButtonEnabled = true;
            isCancelButtonEnabled = false;

            // Set up the timer
            m_Timer = new DispatcherTimer();
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            // The timer is only configured here; it starts on Start and stops on Cancel, on error
            // and in Window_Closing.
            m_Timer.Interval = new TimeSpan(0, 0, 1);
        }

        /// <summary>
        /// translate the dialog box
        /// </summary>
        protected void translateWindow()
        {
            // The language must be set before translateControl and getString, so that every text
            // comes from the application's current language.
            CTrovisE71LanguageManager.ressourceManager.setLanguage(m_ApplicationInfo.language);
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);

            info = CTrovisE71LanguageManager.ressourceManager.getString("strLaufzeitVorgangDauert");
            m_ctrlTextBlockSeconds.Text = CTrovisE71LanguageManager.ressourceManager.getString("strSekunden");
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Start Button pressed
        /// 
        /// Activate travel time measurement
        /// </summary>
        protected void m_ctrlButtonStart_Click(object sender, RoutedEventArgs e)
        {
            // activate cancel, disable start button
            isStartButtonEnabled = false;
            // Take stays disabled until a status read returns a displayable value.
            isTakeButtonEnabled = false;
            isCancelButtonEnabled = true;

            // Replaces any error or "adopted" text left over from a previous run.
            info = info = CTrovisE71LanguageManager.ressourceManager.getString(
                                  "strLaufzeitVorgangDauert");

            // Trigger aktivieren
            m_nAusstehendeKommunikation++;
            // Each write is counted as pending before it is sent, so a close request waits for
            // both results.
            m_communication.writeAsync(commandTrigger, TRIGGER_ON);

            // Start measurement
            m_nAusstehendeKommunikation++;
            // This write's result, not the click, issues the first commandStatus read.
            m_communication.writeAsync(commandStart, TRIGGER_ON);

            m_bShowProgress = true;
            m_Timer.Start();
        }

 
        /// <summary>
        /// Take Button pressed
        /// 
        /// Value of the measured value display is passed to parent dialog 
        /// (without unit of measurement)
        /// </summary>
        protected void m_ctrlButtonTake_Click(object sender, RoutedEventArgs e)
        {
            isStartButtonEnabled = true;
            isTakeButtonEnabled = false;
            isCancelButtonEnabled = false;

            // Messwert übernehmen
            m_nAusstehendeKommunikation++;
            // Sends the text currently in the status text box, so after a successful read and
            // Visible Take button a raw value of 123 is sent as 12.3 (formatted in the current
            // culture).
            m_communication.writeAsync(commandAdopt, m_ctrlTextBoxStatus.Text);

            // Rueckgabewert
            m_bReturnCode = true;
        }


        /// <summary>
        /// Cancel Button pressed
        /// 
        /// Cancel the travel time measurement
        /// </summary>
        protected void m_ctrlButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // disable cancel, enable start button
            isStartButtonEnabled = true;
            isTakeButtonEnabled = false;
            isCancelButtonEnabled = false;

            // Anzeige korrigieren
            status = "---";
            info = info = CTrovisE71LanguageManager.ressourceManager.getString(
                                  "strLaufzeitVorgangDauert");

            // Trigger deaktivieren
            m_nAusstehendeKommunikation++;
            m_communication.writeAsync(commandTrigger, TRIGGER_OFF);

            // Stopping the timer also stops the periodic trigger rewrite.
            m_Timer.Stop();

            m_bShowProgress = false;
            // The next read result is swallowed by this flag, which ends the polling loop without
            // a further read.
            m_bCancelPressed = true;
        }

        /// <summary>
        /// Close Button pressed
        /// </summary>
        protected void m_ctrlButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog shown with ShowDialog, which then passes
            // through Window_Closing; the result is true only if Take was pressed and no error
            // came after it.
            DialogResult = m_bReturnCode;
        }

        /// <summary>
        /// The communication object has reported an ErrorResult
        /// </summary>
        protected void m_communication_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            // Every pending request is treated as finished, so a postponed close can complete at
            // once.
            m_nAusstehendeKommunikation = 0;
            if (m_bFensterSchliessen)
            {
                Close();
                return;
            }

            // The text is split at the first carriage return: for "Timeout\r\nPort 3" the message
            // is "Timeout" and the details are "\r\nPort 3", which keeps the separator.
            int nPos = a_EventArgs.error.IndexOf("\r", 0);
            if (nPos == -1)
            {
                m_MessageBoxProvider.Show(
                  a_EventArgs.error,
                   "",
                   CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                   ProviderMessageBoxButtons.OK,
                   ProviderMessageBoxIcon.Error,
                   ProviderMessageBoxDefaultButton.Button1);
            }
            else
            {
                string strMessage = a_EventArgs.error.Substring(0, nPos);
                string strDetails = a_EventArgs.error.Substring(nPos, a_EventArgs.error.Length - nPos);

                m_MessageBoxProvider.Show(
                  strMessage,
                  strDetails,
                  CTrovisE71LanguageManager.ressourceManager.getString("strFehler"),
                  ProviderMessageBoxButtons.OK,
                  ProviderMessageBoxIcon.Error,
                  ProviderMessageBoxDefaultButton.Button1);
            }

            // After an error the dialog returns to the idle button state, as after Cancel.
            isStartButtonEnabled = true;
            isCancelButtonEnabled = false;
            isTakeButtonEnabled = false;

            info = CTrovisE71LanguageManager.ressourceManager.getString("strFehler");
            status = "?";

            // Trigger deaktivieren
            m_nAusstehendeKommunikation++;
            // This write counts as pending again, so the counter becomes 1 right after being reset
            // to 0.
            m_communication.writeAsync(commandTrigger, TRIGGER_OFF);

            m_Timer.Stop();

            // Clearing the return code makes Close report false even if a value was adopted
            // earlier.
            m_bShowProgress = false;

            // Rueckgabewert
            m_bReturnCode = false;
        }

        /// <summary>
        /// The communication object has reported that something was written
        /// </summary>
        protected void m_communication_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation--;
            // Close re-enters Window_Closing, which now sees no pending request and finishes the
            // close.
            if (m_bFensterSchliessen == true && m_nAusstehendeKommunikation <= 0)
            {
                Close();
            }

            // Start mewasurement
            if (a_EventArgs.item == commandStart)
            {
                m_nAusstehendeKommunikation++;
                // Starts the polling loop that m_communication_readAsyncResultEvent continues.
                m_communication.readAsync(commandStatus);
            }

            if (a_EventArgs.item == commandAdopt)
            {
                info = CTrovisE71LanguageManager.ressourceManager.getString("strLaufzeitUebernommen");
            }
        }

        /// <summary>
        /// A measurement request was answered by the controller
        /// </summary>
        protected void m_communication_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_nAusstehendeKommunikation--;
            if (m_bFensterSchliessen == true && m_nAusstehendeKommunikation <= 0)
            {
                Close();
            }

            // Set by Cancel; only one result is discarded, and the flag is cleared for the next
            // run.
            if (m_bCancelPressed == true)
            {
                m_bCancelPressed = false;
                return;
            }

            bool bTriggerStatus = true;
            bool bDisplayStatus = false;
            // Case by case: 0 and 65534 keep polling; any other value below 65534 is displayed and
            // stops polling; 65535 shows the error text and stops polling.
            if (a_ReadEventArgs.item == commandStatus)
            {
                if (a_ReadEventArgs.intValue == 0)
                {
                    bTriggerStatus = true;
                }
                else if (a_ReadEventArgs.intValue != 65534)
                {

                    // Reached for every value other than 0 and 65534, including 65535, which fails
                    // this test and is handled below.
                    if ((a_ReadEventArgs.intValue < 65534))
                    {
                        // activate start, disable cancel button
                        isCancelButtonEnabled = false;
                        isStartButtonEnabled = true;
                        isTakeButtonEnabled = true;

                        // Einblendung ausschalten
                        m_bShowProgress = false;

                        // A reply of a single character enables Take but leaves status unchanged.
                        if (a_ReadEventArgs.Value.Length > 1)
                        {
                            // Ausgabe ben Takt abgebrochen. und nicht Übernehmen button.
                            String strDisplay = (a_ReadEventArgs.doubleValue / 10).ToString("F1");


                            // Ausgabe des angezeigten Wertes -> keine Abbruch
                            if (takeButtonVisibility == Visibility.Hidden)
                            {
                                // With a Hidden Take button the value is shown unscaled, e.g. 123
                                // instead of 12.3.
                                strDisplay = a_ReadEventArgs.doubleValue.ToString();
                            }

                            status = strDisplay;
                        }

                        bDisplayStatus = true;
                    }

                    if (a_ReadEventArgs.intValue == 65535)
                    {
                        // Einblendung ausschalten
                        m_bShowProgress = false;

                        info = CTrovisE71LanguageManager.ressourceManager.getString("strFehler");

                        // Abbruch der Anforderung
                        bTriggerStatus = false;
                    }
                }

                // A new read is issued only while no value has been shown and no 65535 was
                // received.
                if (bTriggerStatus == true && bDisplayStatus == false)
                {
                    m_nAusstehendeKommunikation++;
                    m_communication.readAsync(commandStatus);
                }
            }
        }


        /// <summary>
        /// The dialog has been loaded
        /// </summary>
        protected void Window_Loaded(object a_oSender, RoutedEventArgs a_RoutedEventArgs)
        {
            // Translation happens here rather than in the constructor, once the window's controls
            // are loaded.
            translateWindow();

            // The adapter gets this window as its invoke object before the handlers are attached;
            // Window_Closing clears it after detaching them.
            m_communication.invokeObject = (CWPFInvokeWrapper)this;
            m_communication.readAsyncResultEvent += new ReadResultEventHandler(
                                                    m_communication_readAsyncResultEvent);
            m_communication.writeAsyncResultEvent += new WriteResultEventHandler(
                                                    m_communication_writeAsyncResultEvent);
            m_communication.errorResultEvent += new ErrorEventHandler(
                                                    m_communication_errorResultEvent);

        }

        protected void Window_Closing(object a_oSender, System.ComponentModel.CancelEventArgs a_CancelEventArgs)
        {
            // While requests are pending the close is cancelled and remembered; the write, read or
            // error handler closes the window later.
            if (m_nAusstehendeKommunikation > 0)
            {
                m_bFensterSchliessen = true;
                a_CancelEventArgs.Cancel = true;
                return;
            }

            // Stop the timer
            m_Timer.Stop();

            // Deactivate event handlers
            m_communication.readAsyncResultEvent -= new ReadResultEventHandler(
                                                    m_communication_readAsyncResultEvent);
            // Removing a newly created delegate detaches the one added in Window_Loaded, because
            // delegates compare equal by target and method.
            m_communication.writeAsyncResultEvent -= new WriteResultEventHandler(
                                                    m_communication_writeAsyncResultEvent);
            m_communication.errorResultEvent -= new ErrorEventHandler(
                                                    m_communication_errorResultEvent);
            // The adapter passed to the constructor is disposed here, so it is not usable after
            // the dialog has closed.
            m_communication.invokeObject = null;
            ((IDisposable)m_communication).Dispose();
        }

        /// <summary>
        /// A second has passed...
        /// </summary>
        protected void m_Timer_Tick(object a_oSender, EventArgs a_EventArgs)
        {
            m_nSeconds++;

            if (m_bShowProgress == true)
            {
                // The four characters form a spinner; at second 5, 5 % 4 = 1 gives "/ ".
                switch (m_nSeconds % 4)
                {
                    case 0:
                        status = "| ";
                        break;

                    case 1:
                        status = "/ ";
                        break;

                    case 2:
                        status = "- ";
                        break;

                    case 3:
                        status = "\\ ";
                        break;
                }
            }

            // Sicherheitshalber (falls wg Kommunikationsproblemen hängen bleibt) den
            // Messanstoß auf jeden Fall zurueck setzen
            if (m_nSeconds >= 8)
            {
                // The rewrite is counted as pending like any other request; its result decrements
                // the counter again.
                m_nAusstehendeKommunikation++;
                m_communication.writeAsync(commandTrigger, TRIGGER_ON);
                // Resetting to 0 repeats the rewrite every eight ticks, e.g. at ticks 8, 16 and 24
                // after Start, as long as the timer runs.
                m_nSeconds = 0;
            }
        }

        #endregion
    }
}
