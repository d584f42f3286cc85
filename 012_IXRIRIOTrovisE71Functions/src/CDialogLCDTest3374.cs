using System;
using System.ComponentModel;
using System.Windows; 
using System.Windows.Controls;
using System.Windows.Threading; 

using IXRIRIO; 
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls; 
using IXRIRIO.CoreObjects;
using IXRIRIO.Common.Controls; 
using IXRIRIO.PureBaseTools; 
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Dialog zum Testen der LCD Segmente des Stellungsreglers 3374.
    /// </summary>
    public partial class CDialogLCDTest3374 : Window
    {
        #region Attribute

        /// <summary>
        /// Legt die Zustände des LCDs fest.
        /// </summary>
        protected enum TLCDStatus
        {
            /// <summary>
            /// The member order sets the value sent to the device: setzeLCDStatus casts the status
            /// to double, so segmenteAusschalten goes out as 0, segmenteEinschalten as 1 and
            /// segmentTestBeenden as 2. Reordering or inserting members changes what the device
            /// receives.
            /// </summary>
            segmenteAusschalten,
            segmenteEinschalten,
            segmentTestBeenden
        }

        /// <summary>
        /// Retries closing every 500 ms while writes are still pending; started only from
        /// Window_Closing.
        /// </summary>
        protected DispatcherTimer m_Timer; 

        /// <summary>
        /// Gibt die Anzahl der noch ausstehenden Schreibkommunikationen an.
        /// </summary>
        protected int m_nAusstehendeKommunikation; 
        
        /// <summary>
        /// Sender, mit der die Kommunikation mit der TROVIS durchgeführt wird.
        /// </summary>
        protected IEasyCommunicationAdapter m_CommunicationAdapter; 
        
        /// <summary> 
        /// MessageBox-Provider für den UMgang mit MessageBoxen. 
        /// </summary> 
        protected IMessageBoxProvider m_MessageBoxProvider;

        /// <summary> 
        /// Information die von der umgebenden Applikation kommen.
        /// Dazu zählen etwar Sprache und IconResource /// </summary> 
        protected IApplicationInfo m_ApplicationInfo; 
        
        /// <summary>
        /// Gibt den aktuellen Status des LCD-Segmenttests an.
        /// </summary>
        protected TLCDStatus m_AktuellerStatus = TLCDStatus.segmentTestBeenden;

        /// <summary>
        /// Gibt den letzten gesendeten LCD-Status an.
        /// </summary>
        protected TLCDStatus m_UnquittierterStatus = TLCDStatus.segmentTestBeenden;

        /// <summary>
        /// Ruft das Kommando zum Aktivieren des LCD-Segmenttests ab oder legt dieses fest.
        /// </summary>
        public string kommandoLCDSegmenttest { get; set; } 

        #endregion 
 
        #region Konstruktoren 
        
        /// <summary> 
        /// Standardkonstruktor. 
        /// </summary> 
        /// <param name="a_CommunicationAdapter"> 
        /// Sender für die Kommunikation mit der TROVIS. 
        /// </param> 
        /// <param name="a_MessageBoxProvider"> 
        /// MessageBox-Provider. 
        /// </param> 
        /// <param name="a_ApplicationInfo">
        /// Information der umgebenden Applikation.
        /// </param> 
        public CDialogLCDTest3374( IEasyCommunicationAdapter a_CommunicationAdapter, 
                                   IMessageBoxProvider a_MessageBoxProvider, 
                                   IApplicationInfo a_ApplicationInfo ) 
        { 
            InitializeComponent(); 
            
            CTrovisE71LanguageManager.ressourceManager.setLanguage( a_ApplicationInfo.language ); 
            CTrovisE71LanguageManager.ressourceManager.translateControl( this );

            m_ctrlLCDTestRadioButtonEIN.Content = CTrovisE71LanguageManager.ressourceManager.getString( "strAN" );
            m_ctrlLCDTestRadioButtonAUS.Content = CTrovisE71LanguageManager.ressourceManager.getString( "strAUS" );
            m_ctrlLCDTestButtonSchliessen.Content = CTrovisE71LanguageManager.ressourceManager.getString( "strSchliessen" );

            this.Icon = Application.Current.MainWindow.Icon;
            this.DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_ApplicationInfo;

            m_Timer = new DispatcherTimer(); 
            m_Timer.Tick += new EventHandler( m_Timer_Tick ); 
            m_Timer.Interval = new TimeSpan( 0, 0, 0, 0, 500 ); 
        } 
        #endregion 

        #region Methoden 
        
        /// <summary>
        /// Sends the status as a write of kommandoLCDSegmenttest and records it as unacknowledged
        /// until the write result arrives. Without a message box provider or adapter nothing is
        /// sent and the counter stays unchanged.
        /// </summary>
        protected void setzeLCDStatus( TLCDStatus a_Status )
        {
            if ( m_MessageBoxProvider == null || m_CommunicationAdapter == null )
            {
                return;
            }
            
            // The counter is raised before the write so Window_Closing keeps the dialog open until
            // the matching result event lowers it again.
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync( kommandoLCDSegmenttest, (double)a_Status );
            // Becomes m_AktuellerStatus only in the write result handler; two quick writes leave
            // only the later status here, so the first acknowledgement already adopts it.
            m_UnquittierterStatus = a_Status;  
        }

        /// <summary> 
        /// wird nach dem Laden des Dialoges ausgeführt. 
        /// </summary> 
        protected void Window_Loaded( object sender, RoutedEventArgs e ) 
        {
            // Set before the handlers are attached; the adapter receives the window as its invoke
            // object and it is cleared again on close.
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
            m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler( m_CommunicationAdapter_errorResultEvent ); 
            m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler( m_CommunicationAdapter_writeAsyncResultEvent );
        } 
        
        /// <summary> 
        /// wird beim Schließen des Dialoges ausgeführt.
        /// </summary> 
        protected void Window_Closing( object a_oSender, CancelEventArgs a_EventArgs ) 
        { 
            // Closing is cancelled while writes are outstanding; the timer then calls Close again
            // every 500 ms until the counter reaches zero or an error handler resets it.
            if ( m_nAusstehendeKommunikation > 0 ) 
            { 
                m_Timer.Start(); 
                a_EventArgs.Cancel = true; 

                return; 
            } 
            
            // Stopped here so a timer started by an earlier cancelled close does not call Close on
            // a window that is already closing.
            m_Timer.Stop();

            // Unsubscribing with a new delegate of the same method and target removes the handler
            // added in Window_Loaded.
            m_CommunicationAdapter.errorResultEvent -= new ErrorEventHandler( m_CommunicationAdapter_errorResultEvent ); 
            m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler( m_CommunicationAdapter_writeAsyncResultEvent );
            
            // The adapter is disposed with the window, so each instance must be given its own
            // adapter and cannot be reused after closing.
            m_CommunicationAdapter.invokeObject = null;
            ( (IDisposable)m_CommunicationAdapter ).Dispose(); 
        }
        
        #endregion 
        
        #region EventReceiver
        
        /// <summary> 
        /// Empfänger für das Event wenn ein Fehler beim Schreiben der Werte ODER für 
        /// die Quittung, TROVIS im Test-Modus aktiviert 
        /// </summary> 
        /// <param name="a_oSender"> 
        /// Sender des Events. 
        /// </param> 
        /// <param name="a_EventArgs"> 
        /// Event-Args mit Details Über das Event. 
        /// </param> 
        protected void m_CommunicationAdapter_errorResultEvent( object a_oSender, IErrorEventArg a_EventArgs ) 
        {
            // Any error ends the test in the dialog's view and drops all pending writes, so a
            // close waiting on the counter can go ahead.
            m_AktuellerStatus = TLCDStatus.segmentTestBeenden;
            
            m_nAusstehendeKommunikation = 0;
            // Checking this radio button raises its Checked handler, which sends another
            // segmentTestBeenden write and raises the counter to 1 again.
            m_ctrlLCDTestRadioButtonNormal.IsChecked = true;
            
            // The error text is split at the first carriage return: the part before it is the
            // message, the rest including the "\r" is passed as the second text. Example:
            // "Timeout\rDetail" gives "Timeout" and "\rDetail".
            int nIndex = a_EventArgs.error.IndexOf( "\r", 0 );
            if ( nIndex == -1 )
            {
                m_MessageBoxProvider.Show( a_EventArgs.error, 
                                           String.Empty, 
                                           CTrovisE71LanguageManager.ressourceManager.getString( "strMessageBoxFehlerTitel" ), 
                                           IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.OK, 
                                           IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Error,  
                                           IXRIRIO.TV4Interfaces.ProviderMessageBoxDefaultButton.Button1 );
                return; 
            } 
            string strMeldung = a_EventArgs.error.Substring( 0, nIndex );
            string strDetails = a_EventArgs.error.Substring( nIndex, a_EventArgs.error.Length - nIndex );

            m_MessageBoxProvider.Show( strMeldung, 
                                       strDetails, 
                                       CTrovisE71LanguageManager.ressourceManager.getString( "strMessageBoxFehlerTitel" ), 
                                       IXRIRIO.TV4Interfaces.ProviderMessageBoxButtons.OK, 
                                       IXRIRIO.TV4Interfaces.ProviderMessageBoxIcon.Error, 
                                       IXRIRIO.TV4Interfaces.ProviderMessageBoxDefaultButton.Button1 ); 
        }

        /// <summary>
        /// Empfänger für das Quittungs-Event vom Anschluss der TROVIS
        /// </summary>
        /// <param name="a_Sender">
        /// Sender des Events.
        /// </param>
        /// <param name="a_EventArgs">
        /// Event-Args mit Details.
        /// </param>
        protected void m_CommunicationAdapter_writeAsyncResultEvent( object a_Sender, IWriteItemEventArg a_EventArgs )
        {
            // Decremented once per acknowledged write; an error handler may already have reset it
            // to zero, so it can drop below zero.
            m_nAusstehendeKommunikation--;
            m_AktuellerStatus = m_UnquittierterStatus; 
        } 
        #endregion

        #region Windows-Events
        
        /// <summary> 
        /// wird für das Click-Event der Buttons "m_ctrlLCDTestButtons" ausgeführt
        /// </summary>
        /// <param name="a_oSender"> 
        /// Sender 
        /// </param> 
        /// <param name="a_EventArgs"> 
        /// Event-Args für Details 
        /// </param> 
        protected void m_ctrlLCDTestButton_Click( object a_oSender, RoutedEventArgs a_EventArgs )
        {
            // The same handler serves the Checked event of all radio buttons and dispatches on the
            // control name, so renaming a button in the XAML stops its write. Unknown names do
            // nothing.
            switch ( ( (RadioButton)a_oSender ).Name )
            {
                case "m_ctrlLCDTestRadioButtonEIN":
                    {
                        //Alle Segmente einschalten
                        setzeLCDStatus( TLCDStatus.segmenteEinschalten );
                        break;
                    }
                case "m_ctrlLCDTestRadioButtonAUS":
                    {
                        //Alle Segmente ausschalten
                        setzeLCDStatus( TLCDStatus.segmenteAusschalten );
                        break;       
                    }
                case "m_ctrlLCDTestRadioButtonNormal":
                    {
                        //Testmodus beenden
                        setzeLCDStatus( TLCDStatus.segmentTestBeenden );
                        break;
                    }
            }
        }
        
        #endregion

        #region Lokale Events

        /// <summary> 
        /// wird für das Click-Event des Buttons "m_ctrlLCDTestButtonSchliessen" ausgeführt 
        /// </summary> 
        /// <param name="a_oSender"> 
        /// Sender 
        /// </param> 
        /// <param name="a_EventArgs"> 
        /// Event-Args für Details
        /// </param> 
        protected void m_ctrlLCDTestButtonSchliessen_Click( object a_oSender, RoutedEventArgs a_EventArgs ) 
        { 
            // Only sends the end command if the last acknowledged or last sent status still has the
            // segments on or off; the write is then waited for by Window_Closing.
            if ( m_AktuellerStatus != TLCDStatus.segmentTestBeenden ||
                 m_UnquittierterStatus != TLCDStatus.segmentTestBeenden )
            {
                setzeLCDStatus( TLCDStatus.segmentTestBeenden );
            }

            // Setting DialogResult closes a modal dialog, which leads into Window_Closing.
            this.DialogResult = true;
        }

        /// <summary> 
        /// wird für das Timer-Tick-Event ausgeführt. 
        /// </summary> 
        /// <param name="a_oSender">
        /// Sender des Events.
        /// </param>
        /// <param name="a_EventArgs"> 
        /// Event-Args für Details. 
        /// </param> 
        protected void m_Timer_Tick( object a_oSender, EventArgs a_EventArgs ) 
        {  
            Close();
        }
        #endregion
    }
} 
