using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System.Globalization;

namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    /// <summary>
    /// Title: CConvert
    /// 
    /// Summary: Container für statische Methoden zur Konvertierung von Datenobjekten
    /// 
    /// Last changed: 14.Mai.2012 
    /// Reason:       FB #5981894, 'Ungültige Bezeichnung der Monatswoche.'
    ///               convertBitArrayToProcessed
    ///               convertSpecialUseTimeStringToProcessed
    ///               
    /// Last changed: 24.Apr.2012 
    /// Reason:       FB #5974471 'Sonderbetriebszeiten löschen' in Überschrift verwendet.
    ///               convertBitArrayToProcessed
    ///               convertSpecialUseTimeStringToProcessed
    ///               
    /// Last changed: 23.Apr.2012 
    /// Reason:       FB #5974430 '24:00 Uhr löschen' in Überschrift verwendet.
    ///               convertBitArrayToProcessed
    ///               convertSpecialUseTimeStringToProcessed
    ///               
    /// Last changed: 12.Jun.2012 
    /// Reason:       Fehlerhafte Deklaration der Konvertierungsfunktionen ersetzt.
    ///               ex: convertSpecialUseTimeStringToProcessed(String, IApplicationInfo)
    ///               dafür die korrekte Deklaration verwendet.
    ///               ex: convertSpecialUseTimeStringToProcessed(IList<ITreeItem>, IApplicationInfo)
    ///               
    /// Last changed: 30.May.2012 
    /// Reason:       FB #5992058, 'Misswert des Spietrigger-Zeitpunktes'
    ///               konvertiereZeitOderDatumToProcessed(..)
    /// 
    /// Last changed: 08.Oct.2012 
    /// Reason:       FB #5994278, unit = ms, no leading zero needed
    ///               konvertiereZeitOderDatumToProcessed(..)
    /// 
    /// Last changed: 24.Oct.2012 
    /// Reason:       FB #5995977, wrong interpretation of the time.
    ///               konvertiereZeitOderDatumToProcessed(..)
    /// 
    /// </summary>
    public class CConvert
    {
        #region convertBitArrayToProcessed
        /// <summary>
        /// Title: convertBitArrayToProcessed
        /// 
        /// Summary: Wandelt Bitarray in Tage um, an denen Sonderbetriebszeit (Klötzchen zum malen)
        ///          aktiviert ist.
        /// 
        /// Last changed: 14.Mai.2012 
        /// Reason:       FB #5981894, 'Ungültige Bezeichnung der Monatswoche.'
        /// 
        /// Last changed: 24.Apr.2012 
        /// Reason:       FB #5974471 'Sonderbetriebszeiten löschen' in Überschrift verwendet.
        /// 
        /// Last changed: 23.Apr.2012 
        /// Reason:       FB #5974430 '24:00 Uhr löschen' in Überschrift verwendet.
        /// 
        /// Last changed: 12.Jun.2012 
        /// Reason:       Fehlerhafte Deklaration der Funktion ersetzt.
        ///               ex: convertBitArrayToProcessed(String, IApplicationInfo)
        ///               dafür die korrekte Deklaration verwendet.
        ///               ex: convertBitArrayToProcessed(IList<ITreeItem>, IApplicationInfo)
        /// 
        /// </summary>
        /// <param name="a_data">Byte-Array, Sonderbetriebszeiten bitweise codiert</param>
        /// <param name="a_applicationInfo">Applicationinfo</param>
        public static string convertBitArrayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            #region Parameterprüfung

            // Exactly one item is required. Anything else gives "-/-", which is distinct from the
            // "---" used for "nothing set".
            if (a_data == null 
                || a_data.Count != 1 )
            {
                return "-/-";
            }

            #endregion

            string hexBitArray = a_data[0].Value;
            // An all-zero bit string means no special operating days are set.
            if (hexBitArray == "000000000000000000000000")
            {
                return "---";
            }
            
            var bits = CTimeProgramCodec.convertHexStringToBoolList(hexBitArray);
            var displayStrings = CTimeProgramCodec.convertBoolListToDisplayStringList(bits);
            if (displayStrings == null || displayStrings.Count == 0)
                return string.Empty;

            //Ausgabe der Datumsangabe als Liste

            string text = string.Empty;
            // Joins the entries with "; ", and no separator comes before the first one.
            foreach (string strDisplay in displayStrings)
            {
                if (text != string.Empty)
                    text += "; ";

                text += strDisplay;
            }

            return text;
        }
        #endregion

        #region convertBitArrayToRaw
        /// <summary>
        /// Title: convertBitArrayToRaw
        /// 
        /// Summary: Die Umwandlung in das Byte-Array wird nicht unterstützt.
        /// </summary>
        /// <param name="a_data">hinzugefügter Text</param>
        /// <param name="a_applicationInfo">Info-Objekt für Anzeigesprache</param>
        public static string convertBitArrayToRaw(IList<ITreeItem> a_data, 
                                                  IApplicationInfo a_applicationInfo)
        {
            throw new System.NotSupportedException();
        }
        #endregion


        #region convertSpecialUseTimeStringToProcessed
        /// <summary>
        /// Title: convertSpecialUseTimeStringToProcessed
        /// 
        /// Summary: Sonderbetriebszeiten aufbereiten für die Anzeige
        ///          Die Sonderbetriebszeit muss im Gui-Typ "Eingabefelder" abgelegt sein.
        ///
        /// 
        /// Last changed: 14.Mai.2012 
        /// Reason:       FB #5981894, 'Ungültige Bezeichnung der Monatswoche.'
        /// 
        /// Last changed: 24.Apr.2012 
        /// Reason:       FB #5974471 'Sonderbetriebszeiten löschen' in Überschrift verwendet.
        /// 
        /// Last changed: 23.Apr.2012 
        /// Reason:       FB #5974430 '24:00 Uhr löschen' in Überschrift verwendet.
        ///               convertTabel für stündliche Tagesverteilung entfernt.
        /// 
        /// Last changed: 29.May.2012 
        /// Reason:       FB #5992058, 'Misswert des Spietrigger-Zeitpunktes'
        ///               Aufteilung der Anzeige/Eingabe in 2-Blöcke (On-Wert, Off-Wert)
        ///               
        /// Last changed: 12.Jun.2012 
        /// Reason:       Fehlerhafte Deklaration der Funktion ersetzt.
        ///               ex: convertSpecialUseTimeStringToProcessed(String, IApplicationInfo)
        ///               dafür die korrekte Deklaration verwendet.
        ///               ex: convertSpecialUseTimeStringToProcessed(IList<ITreeItem>, IApplicationInfo)
        ///               
        /// </summary>
        public static string convertSpecialUseTimeStringToProcessed(IList<ITreeItem> a_data, 
                                                                    IApplicationInfo a_applicationInfo)
        {
            #region Parameterprüfung

            // Item 0 holds the encoded time, and items 1 to 3 hold the mode texts indexed by field
            // 6.
            if (a_data == null 
                || a_data.Count != 4)
            {
                return "---";
            }

            #endregion

            // The value is expected to have at least 7 dot-separated fields. Fields 2 and 5 are
            // the on and off times, and int.Parse throws if they are not numeric.
            string[] sonderbetriebszeit = a_data[0].Value.Split('.');
            // Die abgespeicherte Sonderbetriebszeit auslesen
            string strUhrzeit = CTimeProgramCodec.createTimeString(int.Parse(sonderbetriebszeit[2]));  // std:min
            string _strUhrzeitAus = CTimeProgramCodec.createTimeString(int.Parse(sonderbetriebszeit[5]));// std:min

            // Mode auslesen (1=Wochenende; 2=Vorabend...)
            string strModus = string.Empty;
            // Mode 100 is shown as inactive "---". Any mode other than 0, 1, 2 or 100 returns
            // null, meaning the entry is not displayed.
            switch (sonderbetriebszeit[6])
            {
                case "0":
                    strModus = a_data[1].Value;
                    break;
                case "1":
                    strModus = a_data[2].Value;
                    break;
                case "2":
                    strModus = a_data[3].Value;
                    break;
                case "100": // inaktiv
                    return "---";
                default: // Nicht angezeigte
                    return null;
            }
            // The {0:00} formats have no effect on string arguments, so fields are inserted as
            // they are. Fields 1 and 0 come out as day.month, for example "05.03.". The time
            // strings are concatenated into the format itself, so they must not contain braces.
            return 
                String.Format(
                "{0:00}.{1:00}. " +
                strUhrzeit + 
                " - {2:00}.{3:00}. " + _strUhrzeitAus +
                " (" + 
                strModus + ")",
                sonderbetriebszeit[1], 
                sonderbetriebszeit[0],
                sonderbetriebszeit[4], 
                sonderbetriebszeit[3]);
            
        }
        #endregion

        #region convertSpecialUseTimeStringToRaw
        /// <summary>
        /// ConvertSpecialUseTimeToRaw
        /// 
        /// Wird nicht unterstützt.
        /// </summary>
        public static string convertSpecialUseTimeStringToRaw(IList<ITreeItem> a_data, 
                                                              IApplicationInfo a_applicationInfo)
        {
            throw new System.NotSupportedException();
        }
        #endregion

        #region convertSpecialUseTimeString
        /// <summary>
        /// ConvertSpecialUseTime
        /// 
        /// Last changed: 12.Jun.2012 
        /// Reason:       Verwendung der falschen Konvertierungsfunktion entfehrnt.
        ///               convertSpecialUseTimeStringToProcessed(IList<ITreeItem> a_data, .. )
        /// </summary>
        public static string convertSpecialUseTimeString(IList<ITreeItem> a_data, 
                                                         IApplicationInfo a_applicationInfo)
        {
            return null;
        }
        #endregion

        #region konvertiereZeitOderDatumToProcessed
        /// <summary>
        /// Title: konvertiereZeitOderDatumToProcessed
        /// 
        /// Summary: Umformatierung des Zeitpunktes für Trovis. Oberes Byte und unteres Byte
        ///          werden mit dem Trennzeichen aus a_Daten[1] zusammengesetzt.
        /// 
        /// Last changed: 24.Oct.2012 
        /// Reason:       FB #5995977, 'Fehlerhafte Interpretation des Zeitwertes.'
        /// 
        /// Last changed: 12.Jun.2012 
        /// Reason:       Fehlerhafte Deklaration der Funktion ersetzt.
        /// 
        /// </summary>
        public static string konvertiereZeitOderDatumToProcessed(IList<ITreeItem> a_Daten, IApplicationInfo a_ApplicationInfo)
        {
            // Darstellung des Datums und der Uhrzeit in jeweils 1 Byte
            // binäre Darstellung: xxxx xxxx / xxxx xxxx
            // xxxx |    Byte 0
            //      | xxxx Byte 1
                
            int hexTime = a_Daten[0].intValue;
            // The separator is taken from item 1, so the same routine produces either a time such
            // as "08:05" or a date such as "08.05".
            string strTrennzeichen = a_Daten[1].Value.ToString(CultureInfo.InvariantCulture);

            // Oberes Byte per Bitverschiebung
            int stunde = hexTime >> 8;
            // Unteres Byte per Und-Verknüpfung
            int minute = hexTime & 0xff;

            string strStunde = stunde.ToString(CultureInfo.InvariantCulture);
            string strMinute = minute.ToString(CultureInfo.InvariantCulture);

            // 3 oder 4 ziffrigen Wert, Fehlnen Nullen einsetzen, damit die fehlende Ziffer
            // auch angezeigt wird.
            strStunde = strStunde.PadLeft(2, '0');
            strMinute = strMinute.PadLeft(2, '0');

            // Zusammensetzen der Anzeige im "Processed"-Format
            return strStunde + strTrennzeichen + strMinute;
        }
        #endregion


        #region konvertiereZeitOderDatumToRaw
        /// <summary>
        /// Title: konvertiereZeitOderDatumToRaw
        ///
        /// Summary: Die Umformatierung in das Rohformat wird nicht unterstützt.
        /// </summary>
        public static string konvertiereZeitOderDatumToRaw(IList<ITreeItem> a_Daten, IApplicationInfo a_ApplicationInfo)
        {
            throw new System.NotSupportedException();
        }
        #endregion
    }
}
