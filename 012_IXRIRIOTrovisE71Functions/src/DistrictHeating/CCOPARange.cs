/*
 * Supplies the permitted value range, as a text of the form "min..max", for two parameters
 * selected by the rule number in a_List[1]. RegelwerkRange is the entry point and passes the list
 * on to one method per rule. Each rule method starts from a wide range and narrows it only for the
 * eleven listed plant types (a_List[0]) when the further list entries match. The defaults that
 * CCOPADefaults5610 returns for the same rules and conditions ("14" or "10", "900" or "500") lie
 * inside these ranges.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    /// <summary>
    /// CCOPARange
    /// Statische Klasse zur Bereitstellung der Wertebereiche für die COPA
    /// 
    /// Last changed: 10.Apr.2012
    /// Reason:       Optimierung Eingangsprüfung a_List 
    /// </summary>
    public class CCOPARange
    {
        #region RegelwerkRange
        
        public static string RegelwerkRange(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            // Casting the int to TRegel never fails, so a number matching neither handled rule
            // reaches the default branch and throws with the rule's name. The list needs at least
            // two entries.
            TRegel eRegel = (TRegel)a_List[1].intValue;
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
                        throw new System.Exception(
                            "Die Regel \"" + eRegel.ToString() + "\" existiert nicht!\n" +
                            "Fehler in IXRIRIO.TrovisE71Functions.DistrictHeating.CCOPARange.RegelwerkRange()");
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
        protected static string Regel_HK1_PA1_01_Steigung_Vorlauf(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            TAnlage5610 eAnlage = (TAnlage5610)a_List[0].intValue;
            // Worked example: plant type 100 with a_List[2..4] = 0, 1, 1 gives "2..10"; with 0, 1,
            // 0, or any unlisted plant type, the result stays "2..32".
            string range = "2..32";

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
                        // Because && stops early, a_List[3] and a_List[4] are read only when
                        // a_List[2] is 0, so the list may be shorter otherwise.
                        if (a_List[2].intValue == 0
                            && a_List[3].intValue == 1
                            && a_List[4].intValue == 1)
                        {
                            range = "2..10";
                        }
                        return range;
                    }
            }
            return range;
        }
        #endregion

        #region Regel_HK1_PA1_07_Maximale_Vorlauftemperatur
        protected static string Regel_HK1_PA1_07_Maximale_Vorlauftemperatur(IList<ITreeItem> a_List,
                                                                             IApplicationInfo a_Info)
        {
            TAnlage5610 eAnlage = (TAnlage5610)a_List[0].intValue;
            // Only a listed plant type with a_List[2] equal to 1 gets "50..500"; unlisted plant
            // types never read index 2 and always get "50..1300".
            string range = "50..1300";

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
                        if (a_List[2].intValue == 1)
                        {
                            range = "50..500";
                        }
                        return range;
                    }
            }
            return range;
        }
        #endregion
    }
}
