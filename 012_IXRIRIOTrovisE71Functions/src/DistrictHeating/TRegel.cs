namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    /// <summary>
    /// HK M2 
    /// </summary>
    public enum TRegel
    {
        /// <summary>
        /// Values are consecutive indices in one list: CO entries are configuration switches, PA
        /// entries parameters, INF entries read-only sensor values. Inserting an entry shifts every
        /// value after it.
        /// </summary>
        HK1_CO1_01_Raumtemperaturmessung                        =  0,   //Jede Änderung → Bestätigung anfordern zum Starten
        /// <summary>
        /// The remarks describe whether each entry is used for the HK M2 plant and the minimum
        /// value when it is not.
        /// </summary>
        HK1_CO1_04_Außentemp_0_10V_an_UI1                       =  1,   //Nicht verwendet da kein Transmitter verwendet wird
        HK1_CO1_06_Optimierung_Nach_Außentemp                   =  2,   //Ja
        HK1_CO1_07_Optimierung_Nach_Raumtemp                    =  3,   //Nein, min Wert 0,2
        HK1_CO1_08_Optimierung_Nach_Aussen_und_Raumtemp         =  4,   //Nein, min Wert 0,2
        HK1_CO1_09_Kurzzeitadaption                             =  5,   //Nein, min Wert 0,2
        HK1_CO1_10_Adaption                                     =  6,   //Nein
        HK1_CO1_11_4Punkte_Kennlinie                            =  7,   //Ja
        HK1_CO1_13_Daempfung_AUF_Signal                         =  8,   //Ja
        HK1_CO1_15_Sollwertkorrektur_mittels_0_10V              =  9,   //Nein
        HK1_CO1_16_Bedarfsverarbeitung_0_10V_an_UI1             = 10,   //Nein
        HK1_CO1_17_Bedarfsverarbeitung_binaer                   = 11,   //Nein
        TWW_CO4_01_Speichersensor_S7                            = 12,   //Nein
        TWW_CO4_02_Speichersensor_S8_unten                      = 13,   //Nein
        TWW_CO4_03_SLP_erst_EIN_wenn_Ruecklauf_warm             = 14,   //Nein
        TWW_CO4_06_Pumpenparallellauf                           = 15,   //Nicht einstellbar da F Q200 nur als stufenlose Lösung zur Verfügung steht
        TWW_CO4_07_Zwischenheizen                               = 16,   //Ja
        TWW_CO4_08_Vorrang_durch_Inversregelung                 = 17,   //Nicht einstellbar da F Q200 nur als stufenlose Lösung zur Verfügung steht
        TWW_CO4_09_Vorrang_durch_Absenkbetrieb                  = 18,   //Ja
        TWW_CO4_13_Daempfung_AUF_Signal                         = 19,   //Ja
        TWW_CO4_14_Thermische_Desinfektion                      = 20,   //Nicht verlangt, wird deaktiviert da das primere Ventil nur bis 60 °C  geöffnen darf
        TWW_CO4_15_BA_waehrend_thermischer_Desinfektion_ein     = 21,   //Ja
        TWW_CO4_17_Externer_Bedarf_hat_Prioritaet               = 22,   //Ja, befindet sich bei min Werten in der HK M2 Parameterliste
        TWW_CO4_19_Umschaltung_S7_S8_nach_Zeitprogramm          = 23,   //Nicht einstellbar da nur ein Speichesensor verbaut wird
        TWW_CO4_21_Freigabe_Regelkreis2_mittels_S8              = 24,   //Nicht einstellbar da nur ein Speichesensor verbaut wird
        HK1_CO5_04_Sommerbetrieb                                = 25,   // Ja, wird bei der Ausserbetriebnahme angegeben
        HK1_CO5_05_Fallende_Aussentemperatur_verzoegern         = 26,   // Nein, min Wert 30min
        HK1_CO5_06_Steigende_Aussentemperatur_verzoegern        = 27,   // Nein, min Wert 30min  
        HK1_CO5_07_Aussentemperatur_0_10V_an_UO1                = 28,   // Nein, wird im M2 Ansicht nicht bedient
        HK1_CO5_09_Frostschutz_mit_hoechster_Prioritaet         = 29,   // Ja
        HK1_CO5_18_Bedarfsanforderung_0_10V_an_UO1              = 30,   // Nein

        /// <summary>
        /// Category heading entry, not a settable parameter; code iterating the PA1 range should
        /// skip it.
        /// </summary>
        HK1_PA1_Verzeichniss                                    = 31,   //Kategoriebeschreibung
        HK1_PA1_01_Steigung_Vorlauf                             = 32,   //Ja
        HK1_PA1_02_Niveau_Vorlauf                               = 33,   //Ja
        HK1_PA1_03_Vorlaufsollwert_Tag                          = 34,   //Ja
        HK1_PA1_04_Vorlaufsollwert_Nacht                        = 35,   //Nein, min Wert 10 °C
        HK1_PA1_05_4_Punkte_Kennlinie                           = 36,   //Ja wenn 4 Punkte Kennlini aktiv ist
        HK1_PA1_07_Maximale_Vorlauftemperatur                   = 37,   //Ja
        HK1_PA1_08_Nachtabsenkung_Vorlauf                       = 38,   //Ja
        HK1_PA1_09_Aussentemperatur_fuer_Dauer_Tagbetrieb       = 39,   //Ja
        HK1_PA1_10_Min_Vorlauf_Sollwert_bei_aktiven_Bin_Bedarf  = 40,   //Ja
        HK1_PA1_11_Steigung_Ruecklauf                           = 41,   //Ja
        HK1_PA1_12_Niveau_Ruecklauf                             = 42,   //Ja
        HK1_PA1_13_Fusspunkt_Ruecklauf                          = 43,   //Ja
        HK1_PA1_14_Maximale_Ruecklauftemperatur                 = 44,   //Ja
        HK1_PA1_15_Ueberhoehung_Sollwert_Vorregelkreis          = 45,   //Ja

        TWW_PA4_05_Maximale_Ladetemperatur                      = 46,   //Nein
        TWW_PA4_07_Maximale_Ruecklauftemperatur                 = 47,   //Ja

        /// <summary>
        /// Expert level entries follow the circuit parameters; this entry has no usage remark.
        /// </summary>
        EXPERTE_CO9_02_Sommerbetrieb_nach_aktueller_Aussentemperatur= 48,
        EXPERTE_PA9_20_Abgleich_Aussensensor                    = 49,    //Nein
        

        INF_HK1_SEN_02_Ruecklauftemperatur                      = 50,   //Nein
        INF_HK1_SEN_03_Raumtemperatur                           = 51,   //Nein, wird in der HK M2 auch nicht angezeigt
        INF_HK1_SEN_04_Aussentemperatur                         = 52,   //Nein
        /// <summary>
        /// Kompakt variants are separate entries because the compact view offers a different set of
        /// readings than the full list.
        /// </summary>
        INF_HK1_SEN_04_Aussentemperatur_Kompakt                 = 53,   //Im Kompakt nicht abrufbar
        INF_HK1_SEN_05_Ruecklauftemperatur_Sekundaer            = 54,   //Im Kompakt auch nicht abrufbar
        INF_TWW_SEN_01_Speichertemperatur                       = 55,   //Nein
        /// <summary>
        /// The storage temperature exists twice, as full list and Kompakt entry, with different
        /// availability.
        /// </summary>
        INF_TWW_SEN_01_Speichertemperatur_Kompakt               = 56,   //Im TW KOmpakt abrufbar
        INF_TWW_SEN_02_SpeichertemperaturUnten                  = 57,   //Nein
        INF_TWW_SEN_03_Speicherladetemperatur                   = 58,   //Im Kompakt abrufbar

        INF_TWW_SEN_06_Trinkwassertemperatur                    = 59,   //Nein wird auch im Kompakt nicht angezeigt
        INF_TWW_SEN_07_Tauscherladetemperatur                   = 60,   //Im Kompakt abrufbar
        /// <summary>
        /// In the Kompakt view this reading appears as the primary heat exchanger return
        /// temperature.
        /// </summary>
        INF_TWW_SEN_08_Ruecklauftemperatur                      = 61,   //Im Kompakt unter INF TWW TFI11, Primärer Wärmetauscher - Rücklauftemperatur
        INF_TWW_SEN_09_Vorlauftemperatur_Primaer                = 62    //Nein
    }
}
