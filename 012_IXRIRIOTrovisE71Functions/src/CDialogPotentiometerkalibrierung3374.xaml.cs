/*
 * Runs a four-page wizard that calibrates a potentiometer through an asynchronous communication
 * adapter, moving between pages on button clicks and on device replies. setzeIndex draws each
 * page. On pages 2 and 4 it also writes a test-mode trigger and a calibration code, then starts a
 * one-second DispatcherTimer whose tick reads either the calibration status or a limit-switch
 * item, as chosen by m_TimerPruefung. The adapter's read, write and error events feed back into
 * shared fields: a counter of outstanding requests, the last status read, an error flag and a
 * close-pending flag. Closing is postponed while requests are outstanding or calibration looks
 * unfinished, and the result handlers and the timer retry Close() once the close-pending flag is
 * set. The result handlers are attached in Window_Loaded and detached in Window_Closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TrovisE71Functions {
    /// <summary>
    /// Interaction logic for CDialogPotentiometerkalibrierung3374.xaml
    /// </summary>
    public partial class CDialogPotentiometerkalibrierung3374 : Window {
        #region Konstanten
        /// <summary>
        /// Value written to the kommandoTestmodusTriggern item ahead of each group of
        /// calibration-status writes in this class.
        /// </summary>
        protected const double KONST_TESTMODUS_TRIGGER              = 0x01;

        /// <summary>
        /// Timer interval in whole seconds, used as the seconds argument of a TimeSpan in the
        /// constructor, so successive status or limit-switch polls are one second apart.
        /// </summary>
        protected const int KONST_TIMER_SEKUNDEN                    = 0x01;

        /// <summary>
        /// Limit-switch read values. The read handler compares only against
        /// KONST_ENDSCHALTER_GEDRUECKT, so any value other than 1 counts as not pressed.
        /// </summary>
        protected const int KONST_ENDSCHALTER_GEDRUECKT             = 0x01;
        protected const int KONST_ENDSCHALTER_NICHT_GEDRUECKT       = 0x00;
        #endregion


        #region Eigenschaften
        #region externe Eigenschaften

        /// <summary>
        /// Image sources with a null default. Because DataContext is the window itself, bindings in
        /// the markup resolve against this property and iconOK below.
        /// </summary>
        public static DependencyProperty iconErrorImageSourceProperty = DependencyProperty.Register   ("iconError",
                                                                                                      typeof(ImageSource),
                                                                                                      typeof(CDialogPotentiometerkalibrierung3374),
                                                                                                      new FrameworkPropertyMetadata(null));
        public ImageSource iconError {
            get { return (ImageSource) GetValue(iconErrorImageSourceProperty); }
            set { SetValue(iconErrorImageSourceProperty, value); }
        }

        public static DependencyProperty iconOKImageSourceProperty = DependencyProperty.Register   ("iconOK",
                                                                                                     typeof(ImageSource),
                                                                                                     typeof(CDialogPotentiometerkalibrierung3374),
                                                                                                     new FrameworkPropertyMetadata(null));
        public ImageSource iconOK {
            get { return (ImageSource) GetValue(iconOKImageSourceProperty); }
            set { SetValue(iconOKImageSourceProperty, value); }
        }
        
        /// <summary>
        /// Item name of the test-mode trigger, written with value 1. Like the other item names
        /// below, it is plain state set from outside and must be assigned before a page change or
        /// click that talks to the device.
        /// </summary>
        public string kommandoTestmodusTriggern { get; set; }

        /// <summary>
        /// The status item is polled by the timer, and its reply value is cast to
        /// TPotentiometerStatus. The write item receives TPotentiometerKalibrierung codes as
        /// doubles.
        /// </summary>
        public string kommandoPotentiometerKalibrierungStatusLesen { get; set; }
        public string kommandoPotentiometerKalibrierungStatusSchreiben { get; set; }

        /// <summary>
        /// Limit-switch items, read on the Weiter clicks of pages 1 and 3 and, after a not-pressed
        /// reply, by the timer. Replies are matched to these names by string equality.
        /// </summary>
        public string KommandoEndschalterStangeEingefahren { get; set; }
        public string kommandoEndschalterStangeAusgefahren { get; set; }
        
        #endregion


        #region interne Eigenschaften

        /// <summary>
        /// One-second timer. It is started by pages 2 and 4 and by a not-pressed limit-switch
        /// reply, and m_TimerPruefung decides which item each tick reads.
        /// </summary>
        protected DispatcherTimer m_Timer;
        /// <summary>
        /// Counts closes postponed because requests were still outstanding. Once it reaches 4, the
        /// pending-request check in Window_Closing no longer blocks closing.
        /// </summary>
        protected int m_nSchliessVersuche;
        protected IEasyCommunicationAdapter m_CommunicationAdapter;
        protected IMessageBoxProvider m_MessageBoxProvider;
        protected IApplicationInfo m_ApplicationInfo;
        /// <summary>
        /// Outstanding async requests. It is incremented just before each readAsync or writeAsync,
        /// decremented in each read or write result handler, and reset to 0 by the error handler.
        /// Window_Closing postpones closing while it is above 0.
        /// </summary>
        protected int m_nAusstehendeKommunikation;
        protected bool m_bZyklischesStatuslesenAktiv;
        /// <summary>
        /// Set when a close is postponed. From then on, every result handler and timer tick calls
        /// Close() again so the postponed close is retried. Nothing resets it to false.
        /// </summary>
        protected bool m_bFensterSchliessen;
        /// <summary>
        /// Set by the error handler and cleared by any read or write result. While it is set, the
        /// timer skips polling and Window_Closing skips the deactivation writes.
        /// </summary>
        protected bool m_bKommunikationsfehler;

        /// <summary>
        /// Selects what the timer reads. Only single values are assigned and the tick compares with
        /// ==, so each tick issues exactly one read.
        /// </summary>
        protected TTimerPruefung m_TimerPruefung = TTimerPruefung.pruefeStatus;
        /// <summary>
        /// Current page, possibly with the fehler bit ORed in. For example, seite2 (0x02) | fehler
        /// (0x10) gives 0x12, which equals no single page. The page switches in the read handler
        /// and in m_ctrlPotiKalibButtonWeiter_Click then match no case until setzeIndex assigns a
        /// plain page again.
        /// </summary>
        protected TDialog m_Dialog = TDialog.seite1;
        /// <summary>
        /// Last calibration status read from the device. Because it starts at
        /// kalibrierungOhneFehlerBeendet, a close before any status read skips the deactivation
        /// writes in Window_Closing.
        /// </summary>
        protected TPotentiometerStatus m_AktuellerStatusDerKalibrierung = TPotentiometerStatus.kalibrierungOhneFehlerBeendet;
        #endregion
        #endregion

       
        #region Typdefinitionen
        /// <summary>
        /// Codes written as doubles to the status write item. 0x00 to 0x02 are deactivate, activate
        /// and take-over for StangeAusgefahren; 0x0A to 0x0C are the same three for
        /// StangeEingefahren.
        /// </summary>
        protected enum TPotentiometerKalibrierung{
            potiKalibStangeAusgefahrenDeaktivieren  = 0x00,
            potiKalibStangeAusgefahrenAktivieren    = 0x01,
            potiKalibStangeAusgefahrenUebernehmen   = 0x02,

            potiKalibStangeEingefahrenDeaktivieren  = 0x0A,
            potiKalibStangeEingefahrenAktiveren     = 0x0B,
            potiKalibStangeEingefahrenUebernehmen   = 0x0C
        }
        /// <summary>
        /// Status codes read back from the device. 0x00 means calibration is still running and 0x01
        /// means it finished without error. Each of 0x02 to 0x08 selects its own error text in the
        /// read handler.
        /// </summary>
        protected enum TPotentiometerStatus{
            kalibrierungAktiv                   = 0x00,

            kalibrierungOhneFehlerBeendet       = 0x01,
            fehlerKalibrierungNichtAktiv        = 0x02,
            fehlerEndschalterStangeEinNichtAktiv= 0x03,
            fehlerEndschalterStangeAusNichtAktiv= 0x04,
            fehlerBeideEndschalterAktiv         = 0x05,
            fehlerEEPROM                        = 0x06,
            fehlerZahnradOderGetriebe           = 0x07,
            fehlerKalibrierwertFehlt            = 0x08
        }
        /// <summary>
        /// Declared as flags, but the code only assigns and compares single values.
        /// </summary>
        [Flags]
        protected enum TTimerPruefung{
            pruefeStatus                        = 0x01,
            pruefeStangeAusgefahren             = 0x02,
            pruefeStangeEingefahren             = 0x04
        }
        /// <summary>
        /// Page values plus an error bit. setzeIndex stores a plain page, and failed reads OR
        /// fehler onto the current page.
        /// </summary>
        [Flags]
        protected enum TDialog{
            seite1      = 0x01,
            seite2      = 0x02,
            seite3      = 0x04,
            seite4      = 0x08,
            fehler      = 0x10
        }
        #endregion


        #region Konstruktoren
        /// <summary>
        /// Applies the language from a_ApplicationInfo, translates the controls, stores the three
        /// services and prepares the timer without starting it. It then draws page 1, which sends
        /// nothing, so no request is made before Window_Loaded attaches the result handlers.
        /// </summary>
        public CDialogPotentiometerkalibrierung3374(IEasyCommunicationAdapter a_CommunicationAdapter,
                                                   IMessageBoxProvider      a_MessageBoxProvider,
                                                   IApplicationInfo         a_ApplicationInfo){
            InitializeComponent();

            // set language as defined in application info
            CTrovisE71LanguageManager.ressourceManager.setLanguage(a_ApplicationInfo.language);
            // translate controls and tooltips
            CTrovisE71LanguageManager.ressourceManager.translateControl(this);
            m_ctrlPotiKalibButtonSchliessen.Content = CTrovisE71LanguageManager.ressourceManager.getString("strSchliessen");

            // Copies the main window's icon. Application.Current.MainWindow must already exist
            // here, or this line throws.
            Icon = Application.Current.MainWindow.Icon;
            // The window is its own binding source, so markup bindings reach iconError and iconOK.
            DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_ApplicationInfo;

            m_Timer = new DispatcherTimer();
            m_Timer.Tick += new EventHandler(m_Timer_Tick);
            m_Timer.Interval = new TimeSpan(0, 0, KONST_TIMER_SEKUNDEN);

            // m_Dialog starts as seite1, so this draws page 1.
            setzeIndex(m_Dialog);
        }


        #endregion


        #region Anzeigeroutinen
        /// <summary>
        /// Stores the page and redraws its labels, status marks and Weiter button. Pages 2 and 4
        /// also start device work. Each request raises the outstanding counter, so Window_Closing
        /// waits for every reply.
        /// </summary>
        protected void setzeIndex(TDialog a_nDialog)
        {
            m_Dialog = a_nDialog;
            switch (a_nDialog)
	        {
                case TDialog.seite1:
                        m_ctrlPotiKalibLabelSeitenindex.Content        = "1/4";
                        m_ctrlPotiKalibLabelBeschreibung.Content       = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibHinweis1");

                        m_ctrlPotiKalibStackPanelFehler.Visibility      = Visibility.Hidden;

                        m_ctrlPotiKalibImageStatus1.Visibility          = Visibility.Hidden;
                        m_ctrlPotiKalibImageStatus2.Visibility          = Visibility.Hidden;
                        m_ctrlPotiKalibImageStatus3.Visibility          = Visibility.Hidden;
                        m_ctrlPotiKalibImageStatus4.Visibility          = Visibility.Hidden;

                        m_ctrlPotiKalibButtonWeiter.Visibility          = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled           = true;	
                    break;
            
                case TDialog.seite2:
                        m_ctrlPotiKalibLabelSeitenindex.Content         = "2/4";
                        m_ctrlPotiKalibLabelBeschreibung.Content        = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibHinweis2");

                        m_ctrlPotiKalibStackPanelFehler.Visibility      = Visibility.Hidden;
                        m_ctrlPotiKalibLabelStatus1.IsEnabled           = true;

                        m_ctrlPotiKalibImageStatus1.Visibility          = Visibility.Visible;
                        m_ctrlPotiKalibImageStatus2.Visibility          = Visibility.Hidden;
                        m_ctrlPotiKalibImageStatus3.Visibility          = Visibility.Hidden;
                        m_ctrlPotiKalibImageStatus4.Visibility          = Visibility.Hidden;

                        m_ctrlPotiKalibButtonWeiter.Visibility          = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled           = false;

                        // The trigger is written first and the StangeAusgefahren activate code
                        // (0x01) second. Each call adds one to the counter, so two replies are
                        // expected.
                        m_nAusstehendeKommunikation++;
                        m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);

                        m_nAusstehendeKommunikation++;
                        m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (double)TPotentiometerKalibrierung.potiKalibStangeAusgefahrenAktivieren);

                        // Polls the calibration status every second. The read handler stops the
                        // timer on a finished reply and leaves it running for every other status.
                        m_TimerPruefung = TTimerPruefung.pruefeStatus;
                        m_Timer.Start();
                    break;

                case TDialog.seite3:
                        m_ctrlPotiKalibLabelSeitenindex.Content          = "3/4";
                        m_ctrlPotiKalibLabelBeschreibung.Content         = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibHinweis3");

                        m_ctrlPotiKalibStackPanelFehler.Visibility       = Visibility.Hidden;
                        m_ctrlPotiKalibLabelStatus1.IsEnabled            = true;
                        m_ctrlPotiKalibLabelStatus2.IsEnabled            = true;

                        m_ctrlPotiKalibImageStatus1.Visibility           = Visibility.Visible;
                        m_ctrlPotiKalibImageStatus2.Visibility           = Visibility.Visible;
                        m_ctrlPotiKalibImageStatus3.Visibility           = Visibility.Hidden;
                        m_ctrlPotiKalibImageStatus4.Visibility           = Visibility.Hidden;
                        
                        m_ctrlPotiKalibButtonWeiter.Visibility           = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled            = true;
                    break;

                case TDialog.seite4:
                        m_ctrlPotiKalibLabelSeitenindex.Content          = "4/4";
                        m_ctrlPotiKalibLabelBeschreibung.Content         = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibHinweis4");

                        m_ctrlPotiKalibStackPanelFehler.Visibility       = Visibility.Hidden;

                        m_ctrlPotiKalibLabelStatus1.IsEnabled            = true;
                        m_ctrlPotiKalibLabelStatus2.IsEnabled            = true;

                        m_ctrlPotiKalibImageStatus1.Visibility           = Visibility.Visible;
                        m_ctrlPotiKalibImageStatus2.Visibility           = Visibility.Visible;

                        m_ctrlPotiKalibButtonWeiter.Visibility           = Visibility.Hidden;

                        m_ctrlPotiKalibButtonWeiter.Visibility           = Visibility.Hidden;
                        m_ctrlPotiKalibLabelKlickWeiter.Visibility       = Visibility.Hidden;

                        // Page 4 writes the trigger and activate code 0x0B, starts polling, and
                        // only afterwards writes the take-over code 0x0C. The first tick comes a
                        // full second after Start, so all three writes are issued before the first
                        // status read.
                        m_nAusstehendeKommunikation++;
                        m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);

                        m_nAusstehendeKommunikation++;
                        m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (double)TPotentiometerKalibrierung.potiKalibStangeEingefahrenAktiveren);

                        m_TimerPruefung = TTimerPruefung.pruefeStatus;
                        m_Timer.Start();

                        m_nAusstehendeKommunikation++;
                        m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (double)TPotentiometerKalibrierung.potiKalibStangeEingefahrenUebernehmen);
                    break;
            }
        }
        #endregion


        #region Ereignisbehandlung

        #region IEasyCommunicationAdapter

        /// <summary>
        /// Hands the window to the adapter as its invoke target and attaches the three result
        /// handlers. Window_Closing detaches them with new delegate instances; this still removes
        /// them, because delegate removal compares target and method.
        /// </summary>
        protected void Window_Loaded(Object a_oSender, RoutedEventArgs a_EventArgs)
        {
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
            m_CommunicationAdapter.readAsyncResultEvent += new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
        }
        /// <summary>
        /// Decides whether the window may close, using three checks in order. Outstanding requests
        /// postpone the close, at most 4 times. An unfinished calibration sends deactivation writes
        /// and a status read, then postpones. Otherwise the timer stops, the handlers are detached
        /// and the adapter is disposed. A postponed close is retried by the result handlers and the
        /// timer because m_bFensterSchliessen stays set.
        /// </summary>
        protected void Window_Closing(Object a_oSender, System.ComponentModel.CancelEventArgs a_EventArgs)
        {
            // Example: with 2 writes outstanding, the first four closes are cancelled and counted.
            // The fifth passes this check even if replies are still missing.
            if ((m_nAusstehendeKommunikation > 0) && (m_nSchliessVersuche < 4))
            {
                m_bFensterSchliessen = true;
                a_EventArgs.Cancel = true;
                m_nSchliessVersuche++;
                return;
            }

            // Status 0x01 or 0x02, or a recorded communication error, means there is nothing to
            // switch off. Otherwise both positions are deactivated and the status is read back.
            // The result handlers then call Close() again, and the window closes once a later pass
            // finds one of those two statuses or a communication error.
            if ((m_AktuellerStatusDerKalibrierung != TPotentiometerStatus.kalibrierungOhneFehlerBeendet)
                && (m_AktuellerStatusDerKalibrierung != TPotentiometerStatus.fehlerKalibrierungNichtAktiv)
                && (m_bKommunikationsfehler == false))
            {
                m_bFensterSchliessen = true;

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (double)TPotentiometerKalibrierung.potiKalibStangeAusgefahrenDeaktivieren);

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (double)TPotentiometerKalibrierung.potiKalibStangeEingefahrenDeaktivieren);

                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(kommandoPotentiometerKalibrierungStatusLesen);

                a_EventArgs.Cancel = true;
                return;
            } 
            
            // Final path: stop polling, detach the handlers and clear the invoke target before
            // disposing the adapter. The adapter was passed into the constructor and is disposed
            // here, so whoever created the dialog must not reuse it.
            m_Timer.Stop();

            m_CommunicationAdapter.readAsyncResultEvent  -= new ReadResultEventHandler(m_CommunicationAdapter_readAsyncResultEvent);
            m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler(m_CommunicationAdapter_writeAsyncResultEvent);
            m_CommunicationAdapter.errorResultEvent      -= new ErrorEventHandler(m_CommunicationAdapter_errorResultEvent);
            m_CommunicationAdapter.invokeObject           = null;
            m_CommunicationAdapter.Dispose();
        }
        /// <summary>
        /// Any communication error zeroes the outstanding counter and sets the error flag. A
        /// postponed close therefore passes both checks in Window_Closing on the Close() call
        /// below, and the message box is still shown afterwards.
        /// </summary>
        protected void m_CommunicationAdapter_errorResultEvent(object a_Sender, IErrorEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation = 0;
            m_bKommunikationsfehler = true;
            if (m_bFensterSchliessen == true)
                Close();

            // The text is split at its first carriage return. "Timeout", a carriage return and
            // "Port" gives the message "Timeout" and details beginning with that carriage return.
            // Without a carriage return, the whole text is the message and the details are empty.
            int i = a_EventArgs.error.IndexOf("\r", 0);
            if (i != -1)
            {
                string sMessageBoxErrorMessage = a_EventArgs.error.Substring(0, i);
                string sDetails = a_EventArgs.error.Substring(i, a_EventArgs.error.Length - i);
                m_MessageBoxProvider.Show(sMessageBoxErrorMessage, sDetails, CTrovisE71LanguageManager.ressourceManager.getString("strMessageBoxFehlerTitel"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Exclamation, ProviderMessageBoxDefaultButton.Button1);
            }
            else
                m_MessageBoxProvider.Show(a_EventArgs.error, "", CTrovisE71LanguageManager.ressourceManager.getString("strMessageBoxFehlerTitel"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Exclamation, ProviderMessageBoxDefaultButton.Button1);
        }
        /// <summary>
        /// Each write reply lowers the counter, clears the error flag and retries a postponed
        /// close. No reply data is inspected.
        /// </summary>
        protected void m_CommunicationAdapter_writeAsyncResultEvent(object a_Sender, IWriteItemEventArg a_EventArgs)
        {
            m_nAusstehendeKommunikation--;
            m_bKommunikationsfehler = false;
            if (m_bFensterSchliessen == true)
                Close();
        }
        /// <summary>
        /// Dispatches read replies by item name. Status replies drive the page's completion or
        /// error display. Limit-switch replies either advance to page 2 or 4, or start one-second
        /// re-polling of the same switch.
        /// </summary>
        protected void m_CommunicationAdapter_readAsyncResultEvent(object a_Sender, IReadItemEventArg a_ReadEventArgs)
        {
            m_nAusstehendeKommunikation--;
            m_bKommunikationsfehler = false;
            if (a_ReadEventArgs.item == kommandoPotentiometerKalibrierungStatusLesen)
            {
                // The cast does not check the range. A value such as 9 is stored as is, matches no
                // case below, and later counts as unfinished in Window_Closing.
                m_AktuellerStatusDerKalibrierung = (TPotentiometerStatus)a_ReadEventArgs.intValue;
                if (m_bFensterSchliessen == true)
                    Close();

                switch (a_ReadEventArgs.intValue)
                {
                    // Still running: nothing changes, and the timer keeps polling.
                    case (int)TPotentiometerStatus.kalibrierungAktiv:
                        break;
                        
                    // Finished: stop polling, enable Weiter, and on page 2 or 4 show the completed
                    // steps and send the trigger plus the matching deactivate code. If the fehler
                    // bit is set, m_Dialog matches neither case, so only Weiter is enabled.
                    case (int)TPotentiometerStatus.kalibrierungOhneFehlerBeendet:
                        m_Timer.Stop();
                        
                        m_ctrlPotiKalibButtonWeiter.IsEnabled = true;

                        switch (m_Dialog)
                        {
                            case TDialog.seite2:
                                    m_ctrlPotiKalibLabelStatus2.IsEnabled       = true;
                                    m_ctrlPotiKalibImageStatus2.Visibility      = Visibility.Visible;

                                    m_nAusstehendeKommunikation++;
                                    m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);

                                    m_nAusstehendeKommunikation++;
                                    m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (double)TPotentiometerKalibrierung.potiKalibStangeAusgefahrenDeaktivieren);
                                break;
                            
                            case TDialog.seite4:
                                    m_ctrlPotiKalibLabelStatus3.IsEnabled       = true;
                                    m_ctrlPotiKalibLabelStatus4.IsEnabled       = true;
                                    m_ctrlPotiKalibImageStatus3.Visibility      = Visibility.Visible;
                                    m_ctrlPotiKalibImageStatus4.Visibility      = Visibility.Visible;

                                    m_nAusstehendeKommunikation++;
                                    m_CommunicationAdapter.writeAsync(kommandoTestmodusTriggern, KONST_TESTMODUS_TRIGGER);

                                    m_nAusstehendeKommunikation++;
                                    m_CommunicationAdapter.writeAsync(kommandoPotentiometerKalibrierungStatusSchreiben, (double)TPotentiometerKalibrierung.potiKalibStangeEingefahrenDeaktivieren);
                                break;
                        }  
                        break;

                    // Each error status ORs fehler into m_Dialog, replaces the description with
                    // its own error text and disables Weiter. The timer is not stopped, so status
                    // polling continues.
                    case (int)TPotentiometerStatus.fehlerKalibrierungNichtAktiv:
                        m_Dialog                                    |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility  = Visibility.Hidden;
                        m_ctrlPotiKalibLabelFehler.Content           = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerKalibrierungInaktiv");
                        m_ctrlPotiKalibStackPanelFehler.Visibility   = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled        = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerEndschalterStangeEinNichtAktiv:
                        m_Dialog                                    |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility  = Visibility.Hidden;
                        m_ctrlPotiKalibLabelFehler.Content           = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEndschalterStangeEin");
                        m_ctrlPotiKalibStackPanelFehler.Visibility   = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled        = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerEndschalterStangeAusNichtAktiv:
                        m_Dialog                                    |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility  = Visibility.Hidden;
                        m_ctrlPotiKalibLabelFehler.Content           = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEndschalterStangeAus");
                        m_ctrlPotiKalibStackPanelFehler.Visibility   = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled        = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerBeideEndschalterAktiv:
                        m_Dialog                                    |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility  = Visibility.Hidden;
                        m_ctrlPotiKalibLabelFehler.Content           = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEndschalterBeide");
                        m_ctrlPotiKalibStackPanelFehler.Visibility   = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled        = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerEEPROM:
                        m_Dialog                                    |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility  = Visibility.Hidden;
                        m_ctrlPotiKalibLabelFehler.Content           = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEEPROM");
                        m_ctrlPotiKalibStackPanelFehler.Visibility   = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled        = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerZahnradOderGetriebe:
                        m_Dialog                                    |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility  = Visibility.Hidden;
                        m_ctrlPotiKalibLabelFehler.Content           = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerGetriebe");
                        m_ctrlPotiKalibStackPanelFehler.Visibility   = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled        = false;
                        break;

                    case (int)TPotentiometerStatus.fehlerKalibrierwertFehlt:
                        m_Dialog                                    |= TDialog.fehler;
                        m_ctrlPotiKalibLabelBeschreibung.Visibility  = Visibility.Hidden;
                        m_ctrlPotiKalibLabelFehler.Content           = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerWertFehlt");
                        m_ctrlPotiKalibStackPanelFehler.Visibility   = Visibility.Visible;
                        m_ctrlPotiKalibButtonWeiter.IsEnabled        = false;
                        break;
                }
            }
            else if (a_ReadEventArgs.item == kommandoEndschalterStangeAusgefahren)
            {
                // Reply for the StangeAusgefahren switch, requested by the page 1 Weiter click or
                // by the timer.
                if (m_bFensterSchliessen == true)
                    Close();

                m_Timer.Stop();
                
                // Pressed (1) moves to page 2. That setzeIndex call clears the fehler bit, hides
                // the error panel and starts calibration. Any other value shows the error and
                // re-reads the switch every second until it reports pressed.
                if (a_ReadEventArgs.intValue == KONST_ENDSCHALTER_GEDRUECKT)
                    setzeIndex(TDialog.seite2);
                else
                {
                    m_Dialog                                   |= TDialog.fehler;
                    m_ctrlPotiKalibLabelFehler.Content          = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEndschalterStangeAus");
                    m_ctrlPotiKalibStackPanelFehler.Visibility  = Visibility.Visible;
                    m_ctrlPotiKalibButtonWeiter.IsEnabled       = false;

                    m_TimerPruefung = TTimerPruefung.pruefeStangeAusgefahren;
                    m_Timer.Start();
                }
            }
            else if (a_ReadEventArgs.item == KommandoEndschalterStangeEingefahren)
            {
                // Reply for the StangeEingefahren switch, requested by the page 3 Weiter click or
                // by the timer.
                if (m_bFensterSchliessen == true)
                    Close();

                m_Timer.Stop();
                
                // Pressed (1) moves to page 4, clearing the fehler bit and starting the second
                // calibration. Any other value shows the error and re-reads this switch every
                // second.
                if (a_ReadEventArgs.intValue == KONST_ENDSCHALTER_GEDRUECKT)
                    setzeIndex(TDialog.seite4);
                else
                {
                    m_Dialog                                  |= TDialog.fehler;
                    m_ctrlPotiKalibLabelFehler.Content         = CTrovisE71LanguageManager.ressourceManager.getString("strPotiKalibFehlerEndschalterStangeEin");
                    m_ctrlPotiKalibStackPanelFehler.Visibility = Visibility.Visible;
                    m_ctrlPotiKalibButtonWeiter.IsEnabled      = false;

                    m_TimerPruefung = TTimerPruefung.pruefeStangeEingefahren;
                    m_Timer.Start();
                }
            }
        }
        /// <summary>
        /// Each tick first retries a postponed close. It then issues one read chosen by
        /// m_TimerPruefung, unless a communication error is recorded.
        /// </summary>
        protected void m_Timer_Tick(object sender, EventArgs e)
        {
            if (m_bFensterSchliessen == true)
            {
                Close();
                // If the close went through, Window_Closing has stopped the timer, so nothing more
                // is read. If the close was postponed, the timer is still enabled and polling
                // continues.
                if (!m_Timer.IsEnabled)
                    return;
            }

            // After a communication error the timer keeps ticking but sends nothing until a read
            // or write result clears the flag.
            if (m_bKommunikationsfehler)
                return;

            if (m_TimerPruefung == TTimerPruefung.pruefeStatus)
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(kommandoPotentiometerKalibrierungStatusLesen);
            }
            if (m_TimerPruefung == TTimerPruefung.pruefeStangeAusgefahren)
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(kommandoEndschalterStangeAusgefahren);
            }
            if (m_TimerPruefung == TTimerPruefung.pruefeStangeEingefahren)
            {
                m_nAusstehendeKommunikation++;
                m_CommunicationAdapter.readAsync(KommandoEndschalterStangeEingefahren);
            }

        }

        #endregion

        #region Steuerung Oberfläche
        /// <summary>
        /// Advances by page. Pages 1 and 3 only read their limit switch and leave the page change
        /// to the read handler, while page 2 moves to page 3 directly. Page 4 hides this button,
        /// and a page value carrying the fehler bit matches no case.
        /// </summary>
        protected void m_ctrlPotiKalibButtonWeiter_Click(Object a_oSender, RoutedEventArgs a_EventArgs)
        {
            switch (m_Dialog)
            {
                case TDialog.seite1:
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.readAsync(kommandoEndschalterStangeAusgefahren);
                    break;
            
                case TDialog.seite2:
                    setzeIndex(TDialog.seite3);
                    break;

                case TDialog.seite3:
                    m_nAusstehendeKommunikation++;
                    m_CommunicationAdapter.readAsync(KommandoEndschalterStangeEingefahren);
                    break;
            }
        }
        /// <summary>
        /// For a window opened with ShowDialog, assigning DialogResult closes it. That runs
        /// Window_Closing, which may postpone the close as described there.
        /// </summary>
        protected void m_ctrlPotiKalibButtonSchliessen_Click(Object a_oSender, RoutedEventArgs a_EventArgs)
        {
            DialogResult = true;
        }

        #endregion

        #endregion

    }
}
