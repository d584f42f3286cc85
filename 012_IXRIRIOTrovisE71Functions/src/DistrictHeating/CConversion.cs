using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    /// <summary>
    /// Contains conversion routines
    /// </summary>
    public class CConversion
    {
        /// <summary>
        /// Korrigiert Anlagentyp 1120+Gebäudetyp 100+Topologie 110 auf Anlagentyp 100+Gebäudetyp 100
        /// </summary>
        /// <remarks>
        /// 
        /// Last changed: 20.Jun.2011
        /// Reason: FB #5907369, 'Korrektur um einen vergessenen Wert.'
        /// 
        /// </remarks>
        public static bool Conversion5610(IList<ITreeItem> a_List, IApplicationInfo a_Info)
        {
            // Berechnung:
            // Topologie: ITreeItem[0]
            // Gebäudetyp: ITreeItem[1]
            // Heizungsanlagentyp: ITreeItem[2]
            // Heizungsanlagentyp: ITreeItem[3]
            if (a_List[0].Value == "110" && a_List[1].Value == "100" && a_List[3].intValue == 1120)
            {
                // Both system type items are set to 100 together, so they stay consistent.
                a_List[3].intValue = 100;
                a_List[2].intValue = 100;
            }
            return true;
        }
    }
}
