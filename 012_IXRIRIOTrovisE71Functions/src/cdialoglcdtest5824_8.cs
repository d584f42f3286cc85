using System;
using System.ComponentModel;
using System.Text;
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
    /// Dialog zum Testen der LCD Segmente des Stellungsreglers 5824-8.
    /// </summary>
    public partial class CDialogLCDTest5824_8 : Window
    {
        #region Attribute
        /// <summary>
        /// Legt die Zustände des LCDs fest.
        /// </summary>
        protected enum TLCDStatus5824_8
        {
            /// <summary>
            /// Member order sets the written value via the double cast: segmentUndTastenTestBeenden
            /// 0, segmenteEinschalten 1, segmenteAusschalten 2, tastenTestEinschalten 3. Unlike the
            /// other dialog, ending is 0 here.
            /// </summary>
            segmentUndTastenTestBeenden,

            segmenteEinschalten,

            segmenteAusschalten,

            tastenTestEinschalten
        }        
        /// <summary>
        /// The first timer retries closing every 500 ms while writes are pending; the second
        /// repeats the test mode write every 10 s while m_bTestmodusAktivGesetzt is true.
        /// </summary>
        protected DispatcherTimer m_TimerFensterSchliessen, m_TimerTestmodusTriggern; 
        /// <summary>
        /// Gibt die Anzahl der noch ausstehenden Schreibkommunikationen an.
        /// </summary>
        protected int m_nAusstehendeKommunikation; 

        /// <summary>
        /// Flag ob der Testmodus auf ein gesetzt wurde.
        /// </summary>
        protected bool m_bTestmodusAktivGesetzt;
      
        /// <summary>
        /// Gibt den aktuellen Status des LCD-Segmenttests an.
        /// </summary>
        protected TLCDStatus5824_8 m_AktuellerStatus = TLCDStatus5824_8.segmentUndTastenTestBeenden;

        /// <summary>
        /// Gibt den letzten gesendeten LCD-Status an.
        /// </summary>
        protected TLCDStatus5824_8 m_UnquittierterStatus = TLCDStatus5824_8.segmentUndTastenTestBeenden;
        
        /// <summary> 
        /// Sender, mit der die Kommunikation mit der TROVIS durchgeführt wird. 
        /// Wird auf "protected" gesetzt um Zugriff von darstellenden Klassen zu haben.
        /// </summary> 
        protected IEasyCommunicationAdapter m_CommunicationAdapter; 
        
        /// <summary> 
        /// MessageBox-Provider für den UMgang mit MessageBoxen. 
        /// </summary> 
        protected IMessageBoxProvider m_MessageBoxProvider;

        /// <summary> 
        /// Information die von der umgebenden Applikation kommen.
        /// Dazu zählen etwar Sprache und IconResource
        /// </summary> 
        protected IApplicationInfo m_ApplicationInfo; 
        #endregion

        #region Properties

        /// <summary>
        /// Ruft das Kommando zum Aktivieren des LCD-Segmenttests ab oder legt dieses fest.
        /// </summary>
        public string kommandoLCDSegmenttest { get; set; }

        /// <summary>
        /// Ruft das Kommando zum Aktivieren des Testmodus ab oder legt dieses fest.
        /// </summary>
        public string kommandoTestmodusTriggern { get; set; }         
         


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
        public CDialogLCDTest5824_8( IEasyCommunicationAdapter a_CommunicationAdapter, 
                                      IMessageBoxProvider a_MessageBoxProvider, 
                                      IApplicationInfo a_ApplicationInfo ) 
        { 
            InitializeComponent(); 
            
            CTrovisE71LanguageManager.ressourceManager.setLanguage( a_ApplicationInfo.language ); 
            CTrovisE71LanguageManager.ressourceManager.translateControl( this );

            m_ctrlLCDTestRadioButtonEIN.Content = CTrovisE71LanguageManager.ressourceManager.getString( "strAN" );
            m_ctrlLCDTestRadioButtonAUS.Content = CTrovisE71LanguageManager.ressourceManager.getString( "strAUS" );
            m_ctrlLCDTestRadioButtonTastentest.Content = CTrovisE71LanguageManager.ressourceManager.getString( "strTastentestEIN" );
            m_ctrlLCDTestButtonSchliessen.Content = CTrovisE71LanguageManager.ressourceManager.getString( "strSchliessen" );

            this.Icon = Application.Current.MainWindow.Icon;
            this.DataContext = this;

            m_CommunicationAdapter = a_CommunicationAdapter;
            m_MessageBoxProvider = a_MessageBoxProvider;
            m_ApplicationInfo = a_ApplicationInfo;

            m_TimerFensterSchliessen = new DispatcherTimer();
            m_TimerFensterSchliessen.Tick += new EventHandler( m_Timer_Tick );
            m_TimerFensterSchliessen.Interval = new TimeSpan(0, 0, 0, 0, 500);

            m_TimerTestmodusTriggern = new DispatcherTimer(); 
            m_TimerTestmodusTriggern.Tick += new EventHandler( m_TimerTestmodusTriggern_Tick ); 
            // 10 s between test mode writes; the timer keeps running after the dialog has loaded
            // until deaktiviereTestmodus or Window_Closing stops it.
            m_TimerTestmodusTriggern.Interval = new TimeSpan( 0, 0, 0, 10, 0 );
        }
        #endregion 
        
        #region Methoden

        /// <summary>
        /// Setzt den LCD-Status.
        /// </summary>
        /// <param name="a_Status">
        /// Der zu setzende LCD-Status.
        /// </param>
        protected void setzeLCDStatus( TLCDStatus5824_8 a_Status )
        {
            if ( m_MessageBoxProvider == null || m_CommunicationAdapter == null )
            {
                return;
            }

            // Raised before the write so closing waits for its acknowledgement; the value becomes
            // m_AktuellerStatus only when that acknowledgement names kommandoLCDSegmenttest.
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync( kommandoLCDSegmenttest, (double)a_Status );
            m_UnquittierterStatus = a_Status;  
        }
      
        /// <summary>
        /// Aktiviert den Test-Modus
        /// </summary>
        protected void aktiviereTestmodus()
        {
            // The first write is sent at once; the timer only repeats it after each 10 s interval.
            setzeTestmodusAktiv( true );  
            //Starte den Timer um den Test-Modus alle 10 Sekunden zu triggern
            m_TimerTestmodusTriggern.Start();
        }

        /// <summary>
        /// Deaktiviert der Test-Mode
        /// </summary>
        protected void deaktiviereTestmodus()
        {
            // Stoppe den Timer damit er den Test-Modus-Status in den Decoder
            // nicht nach dem Triggern oder im Nachhinein wieder aktiviert 
            m_TimerTestmodusTriggern.Stop();
            
            // Writes 0 and clears the flag so later timer ticks send nothing.
            setzeTestmodusAktiv( false );
            
        }

        /// <summary>
        /// Setzt den TEst-Modus auf AKTIV/INAKTIV
        /// </summary>
        /// <param name="a_bTestmodusAktivieren">
        /// Gibt an, ob der Testmodus aktiviert oder deaktiviert werden soll.
        /// </param>
        protected void setzeTestmodusAktiv( bool a_bTestmodusAktivieren )
        {
            // Without a provider or adapter nothing is sent, the counter is unchanged and the flag
            // keeps its previous value.
            if ( m_MessageBoxProvider == null || m_CommunicationAdapter == null )
            {
                return;
            }
            
            // Test mode is written as 1 for active and 0 for inactive.
            int n = 0;
            
            if ( a_bTestmodusAktivieren == true )
            {
                n = 1;
            }
            // Each periodic write also counts as pending, so closing waits for a trigger write
            // that is in flight.
            m_nAusstehendeKommunikation++;
            m_CommunicationAdapter.writeAsync( kommandoTestmodusTriggern, n );    
            m_bTestmodusAktivGesetzt = a_bTestmodusAktivieren;
        }
        

        /// <summary> 
        /// wird nach dem Laden des Dialoges ausgeführt. 
        /// </summary> 
        protected void Window_Loaded( object sender, RoutedEventArgs e ) 
        {
            m_CommunicationAdapter.invokeObject = (CWPFInvokeWrapper)this;
            m_CommunicationAdapter.errorResultEvent += new ErrorEventHandler( m_CommunicationAdapter_errorResultEvent ); 
            m_CommunicationAdapter.writeAsyncResultEvent += new WriteResultEventHandler( m_CommunicationAdapter_writeAsyncResultEvent ); 

            // Test mode is switched on as soon as the dialog is shown, before any segment command
            // is chosen.
            this.aktiviereTestmodus();      
        } 
        
        /// <summary> 
        /// wird beim Schließen des Dialoges ausgeführt.
        /// </summary> 
        protected void Window_Closing( object a_oSender, CancelEventArgs a_EventArgs ) 
        { 
            // Closing is cancelled while any segment or test mode write is outstanding; the 500 ms
            // timer retries Close until the counter is zero or an error handler resets it.
            if ( m_nAusstehendeKommunikation > 0 ) 
            { 
                m_TimerFensterSchliessen.Start();
                a_EventArgs.Cancel = true; 

                return; 
            }
            m_TimerFensterSchliessen.Stop();
            // Stopped so no further test mode write is issued while the adapter is being released.
            m_TimerTestmodusTriggern.Stop();
            
            m_CommunicationAdapter.errorResultEvent -= new ErrorEventHandler( m_CommunicationAdapter_errorResultEvent ); 
            m_CommunicationAdapter.writeAsyncResultEvent -= new WriteResultEventHandler( m_CommunicationAdapter_writeAsyncResultEvent );
            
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
            m_AktuellerStatus = TLCDStatus5824_8.segmentUndTastenTestBeenden;
            
            m_nAusstehendeKommunikation = 0;
            // Checking this radio button raises its Checked handler, which sends
            // segmentUndTastenTestBeenden and raises the counter to 1 again.
            m_ctrlLCDTestRadioButtonNormal.IsChecked = true;

            // After an error the periodic timer keeps ticking but sends nothing, since the tick
            // handler checks this flag.
            m_bTestmodusAktivGesetzt = false;
            
            // The error text is split at the first carriage return into message and the remainder
            // starting with "\r"; without one the whole text is the message.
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
            // Counts down for both segment and test mode writes; only segment acknowledgements
            // update the current status.
            m_nAusstehendeKommunikation--;
            
            if ( a_EventArgs.item == kommandoLCDSegmenttest )
            {
                m_AktuellerStatus = m_UnquittierterStatus;
                return;
            }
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
        protected void m_ctrlLCDTestButton_Click(object a_oSender, RoutedEventArgs a_EventArgs)
        {
            // One handler for the Checked event of all four radio buttons, dispatched by control
            // name; a renamed button in the XAML no longer sends anything.
            switch ( ( (RadioButton)a_oSender ).Name )
          {
          case "m_ctrlLCDTestRadioButtonEIN": 
              {
                  //Alle Segmente einschalten
                    this.setzeLCDStatus( TLCDStatus5824_8.segmenteEinschalten );
                    break;
              }
          case "m_ctrlLCDTestRadioButtonAUS": 
              {
                  //Alle Segmente ausschalten
                    this.setzeLCDStatus( TLCDStatus5824_8.segmenteAusschalten );
                    break;       
              }
            case "m_ctrlLCDTestRadioButtonTastentest": 
              {
                  //Tastentest einschalten
                  this.setzeLCDStatus( TLCDStatus5824_8.tastenTestEinschalten );
                    break;       
              }
            case "m_ctrlLCDTestRadioButtonNormal": 
              {
                    //Testmodus beenden
                    this.setzeLCDStatus( TLCDStatus5824_8.segmentUndTastenTestBeenden);
                    break;
              }
          }
            
        }
        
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
            // beim Schließen des Fensters muss der Status wieder auf Segmenttest aus gesetzt werden, da evtl. vorher
            // alle Segmente eingeschaltet waren. The test mode set active on load is switched off
            // as well, even when no segment command was chosen.
            if ( m_AktuellerStatus != TLCDStatus5824_8.segmentUndTastenTestBeenden ||
                 m_UnquittierterStatus != TLCDStatus5824_8.segmentUndTastenTestBeenden ||
                 m_bTestmodusAktivGesetzt )
            {
                // Both writes are queued before DialogResult closes the window, and Window_Closing
                // then waits for their acknowledgements.
                this.setzeLCDStatus( TLCDStatus5824_8.segmentUndTastenTestBeenden );
                this.deaktiviereTestmodus();
            }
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

        /// <summary>
        /// Renews the test mode every 10 s only while it is set active; once deactivated or reset
        /// by an error, ticks do nothing.
        /// </summary>
        private void m_TimerTestmodusTriggern_Tick( object sender, EventArgs e )
        {
            if ( m_bTestmodusAktivGesetzt == true )
            {
                this.setzeTestmodusAktiv( true ); 
            }
        }
         


        #endregion
    }
} 
