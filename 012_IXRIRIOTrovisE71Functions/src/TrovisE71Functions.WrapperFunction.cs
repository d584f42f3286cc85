using System;
using System.Windows;

using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Ein Monat mit bekannter Tagesanzahl
    /// </summary>
    struct TMonthDetails
    {
        /// <summary>
        /// Monatsname (z.B. für die Anzeige ins Gui)
        /// </summary>
        internal String name { get; set; }

        /// <summary>
        /// Anzahl der Tage im Monat
        /// </summary>
        internal int daysCount { get; set; }

        /// <summary>
        /// Erzeuge eine Monatsaufzählung.
        /// </summary>
        /// <param name="a_strName">Monatsname</param>
        /// <param name="a_nDaysCount">Anzahl der Tage</param>
        internal TMonthDetails(String a_strName, int a_nDaysCount)
            : this()
        {
            name = a_strName;
            daysCount = a_nDaysCount;
        }


        /// <summary>
        /// Überschreibe den Stringrepräsentierende Methode um eine Monatsaufzählung auf einfache Art im ComboBox etc.
        /// anzuzeigen.
        /// </summary>
        public override String  ToString() 
        {
            // Returning the name lets combo boxes show the month directly.
            return name;
        }
    }
}
