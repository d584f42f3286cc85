using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    /// <summary>
    /// Title: CCOPADefaults5610
    /// 
    /// Summary: Statische Klasse zur Bereitstellung der Defaultwerte für die COPA
    /// 
    /// Last changed: 26.Nov.2014
    /// Reason:       (FB#5999221) Doppelten COPA Parameter auf Vorlauftemperaturanhebung entfernt
    ///               
    /// Last changed: 12.Jun.2012
    /// Reason:       wegen FB#5981330 DKombi - trovis bestätigt keine Texteingabe mehr, wenn Wert keinem der letzten 10 Texteingaben entspricht, Defaultwert eingefügt
    /// 
    /// Last changed: 10.Apr.2012
    /// Reason:       Optimierung Eingangsprüfung a_List 
    /// </summary>
    public class CCOPADefaults5610
    {
        #region RegelwerkDefaultwert
        /// <summary>
        /// Funktion der Übersicht halber
        /// </summary>
        public static string RegelwerkDefaultwert(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        { 
            // Item 1 selects the rule. Item 0 is the system type, and items from index 2 on are
            // inputs to the rule.
            TRegel eRegel = (TRegel) a_List[1].intValue;
            switch (eRegel)
            {
                case TRegel.HK1_PA1_01_Steigung_Vorlauf:
                {
                    return Regel_HK1_PA1_01_Steigung_Vorlauf(a_List, a_Info);
                }
                    
                case TRegel.HK1_PA1_07_Maximale_Vorlauftemperatur:
                {
                    return Regel_HK1_PA1_07_Maximale_Vorlauftemperatur(a_List, a_Info);
                }
                default:
                {
                    // An unknown rule throws instead of returning a default, so every rule value
                    // passed in must be handled here.
                    throw new System.Exception(
                        "Die Regel \""+ eRegel.ToString()+ "\" existiert nicht!\n" +
                        "Fehler in IXRIRIO.TrovisE71Functions.DistrictHeating.CCOPADefaults5610.RegelwerkDefaultwerte()");
                }
            }
        }
        #endregion

        #region Regel_HK1_PA1_01_Steigung_Vorlauf
        /// <remarks>
        /// 
        /// Last changed: 26.Nov.2014
        /// Reason:       (FB#5999221) Doppelten COPA Parameter auf Vorlauftemperaturanhebung entfernt
        ///               
        /// Last changed: 16.Sep.2013
        /// Reason:       FB #10000193, 'Regelung OT2M klappt nicht bei EVU-Witterungsregelung'
        /// 
        /// Last changed: 12.May.2011
        /// Reason:       FB #5977155; „E71 DKombi: Fehlfunktion der COPA "Anhebung Vorlauf"“
        /// </remarks>
        protected static string Regel_HK1_PA1_01_Steigung_Vorlauf(IList<ITreeItem> a_List,
                                                                  IApplicationInfo a_Info)
        {
            TAnlage5610 eAnlage = (TAnlage5610) a_List[0].intValue;
            string defaultValue = "14";

            switch (eAnlage)
            {
                case TAnlage5610.Anlage_100:
                case TAnlage5610.Anlage_101:
                case TAnlage5610.Anlage_110:
                case TAnlage5610.Anlage_111:
                case TAnlage5610.Anlage_120:
                case TAnlage5610.Anlage_200:
                case TAnlage5610.Anlage_210:
                case TAnlage5610.Anlage_220:
                case TAnlage5610.Anlage_1100:
                case TAnlage5610.Anlage_1190:
                case TAnlage5610.Anlage_1191:
                {
                    // Only this combination of items 2 to 4 lowers the default from 14 to 10. This
                    // matches the 2..10 range in CCOPARange.
                    if (a_List[2].intValue == 0
                        && a_List[3].intValue == 1
                        && a_List[4].intValue == 1)
                    {
                        defaultValue = "10";
                    }
                    return defaultValue;
                }
            }
            // System types not listed always keep the default of 14.
            return defaultValue;
        }
        #endregion

        #region Regel_HK1_PA1_07_Maximale_Vorlauftemperatur
        protected static string Regel_HK1_PA1_07_Maximale_Vorlauftemperatur(IList<ITreeItem> a_List,
                                                                             IApplicationInfo a_Info)
        {
            TAnlage5610 eAnlage = (TAnlage5610)a_List[0].intValue;
            string defaultValue = "900"; 

            switch (eAnlage)
            {
                case TAnlage5610.Anlage_100:
                case TAnlage5610.Anlage_101:
                case TAnlage5610.Anlage_110:
                case TAnlage5610.Anlage_111:
                case TAnlage5610.Anlage_120:
                case TAnlage5610.Anlage_200:
                case TAnlage5610.Anlage_210:
                case TAnlage5610.Anlage_220:
                case TAnlage5610.Anlage_1100:
                case TAnlage5610.Anlage_1190:
                case TAnlage5610.Anlage_1191:
                {
                    // When item 2 is 1, the default is 500, which is the upper limit of the
                    // 50..500 range in CCOPARange.
                    if (a_List[2].intValue == 1)
                    {
                        defaultValue = "500";
                    }
                    return defaultValue;
                }
            }
            return defaultValue;
        }
        #endregion
        #region SetzeSichtbarTree
        /// <summary>
        /// 1.Parameter enthält den Wert, was aus der Anzeige rausgefiltert werden soll.
        /// Es werden alle Matching-Parameter auf sichtbar oder unsichtbar getestet.
        /// </summary>
        public static bool SetzeSichtbarTree(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            // Item 0 holds the visibility flag text, and item 1 holds the count n. Items 2 to n+1
            // are the targets, so the list must have at least n+2 entries.
            int _iMatchingParameterCount = a_List[1].intValue;

            // Die Startindex der eigentlichen Liste unterscheidet sich von der Summe der Matching-Parameter.
            for (int i = 2; i < _iMatchingParameterCount+2; i++)
            {
                // Wert-Prüfung nicht case sensitiv 
                if (a_List[0].Value.ToUpper() == "TRUE")
                {
                    // der Knoten muss sichtbar sein
                    a_List[i].treeItemFlags|= TTreeItemFlags.Visible;
                }
                else
                {
                    a_List[i].treeItemFlags &= ~TTreeItemFlags.Visible;
                }
            }
            return true;
        }
        #endregion

        #region BerechneLogischenAusdruck
        /// <summary>
        /// Titel: BerechneLogischenAusdruck
        /// </summary>
        /// <remarks>
        /// 
        /// Last changed: 06.May.2011
        /// Reason:       FB #5931911, „E71_DKombi: Vorgabetemperatur bei Heißen Tagen nicht sichtbar“
        /// 
        /// </remarks>
        public static string BerechneLogischenAusdruck(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            bool result = false;
            // The same items are read both as integers and as booleans. Which interpretation
            // counts depends on the operator in item 1.
            int p1 = a_List[0].intValue;      // Matching-Parameter1
            int p2 = a_List[2].intValue;      // Matching-Parameter2
            bool b1 = false;     // Matching-Parameter1 als bool-Wert
            bool b2 = false;     // Matching-Parameter2 als bool-Wert

            // Text that cannot be parsed as a boolean counts as false.
            if (!bool.TryParse(a_List[0].Value, out b1))
                b1 = false;

            if (!bool.TryParse(a_List[2].Value, out b2))
                b2 = false;

            switch (a_List[1].Value)
            {
                case "<": result = (p1 < p2) ? true : false;
                    break;
                case ">": result = (p1 > p2) ? true : false;
                    break;
                case "!=": result = (p1 != p2) ? true : false;
                    break;
                // "~" means equality here.
                case "~": result = (p1 == p2) ? true : false;
                    break;
                case "||": result = b1 || b2;
                    break;
                case "&&": result = b1 && b2;
                    break;
                default: throw new System.Exception(
                            "IXRIRIO.TROVISE71Functions.DistrictHeating." +
                            "COPADefaults5610.Verknuepfung");
            }
            // Returns "True" or "False", which is the form bool.TryParse accepts when the result
            // is fed into a later expression.
            return result.ToString();
        }
        #endregion
    }
}
