/*
 * Numbers the district heating and cooling plant schemes from 0 to 17 without gaps. Each trailing
 * comment gives the scheme number and the title of its plan document.
 */
namespace IXRIRIO.TrovisE71Functions.DistrictHeating
{
    /// <summary>
    /// Alle Pläne aus Varianten im Dokument ALM-Technik nicht verwendet.
    /// HK M2
    /// </summary>
    public enum TAnlage5610 
    {
        /// <summary>
        /// The scheme number in the member name differs from its enum value, for example Anlage_100
        /// is 0.
        /// </summary>
        Anlage_100      = 0,    //100 _Fernwarme_ohne_Brauchwasser_Zweirohr_mit_1_Durchgangsventil_Vent.pdf
        Anlage_101      = 1,    //101_Fernwarme_mit_Brauchwasser_Dreirohr_mit_1_Durchgangsventil_an_u.pdf
        Anlage_110      = 2,    //110_Fernwarme_ohne_Brauchwasser_Zweirohr_mit_2_Durchgangsventilen_V.pdf
        Anlage_111      = 3,    //111_Fernwarme_mit_Brauchwasser_Dreirohr_mit_2_Durchgangsventilen_Ve.pdf
        Anlage_120      = 4,    //120_Fernwarme_ohne_Brauchwasser_Zweirohr_einstufig_mit_Differenzdru.pdf
        Anlage_160      = 5,    //160_Fernwarme_Zweirohr_mit_Brauchwasser_Dreifunktionsventil_an_Vent.pdf
        Anlage_161      = 6,    //161_Fernwarme_Dreirohr_mit_Dreifunktionsventil_an_Ventilsockel_VS_V.pdf
        Anlage_162      = 7,    //162_Fernwarme_mit_Dreirohr_mit_Brauchwasser_und_separatem_Regelventi.pdf
        Anlage_190      = 8,    //190_Fernwarme_ohne_Brauchwasser_Zweirohr_mit_2_Durchgangsventilen_V.pdf
        Anlage_191      = 9,    //191_Fernwarme_mit_Brauchwasser_Dreirohr_mit_2_Durchgangsventilen_Ve.pdf
        /// <summary>
        /// Values 10 to 12 are cooling schemes, going by their document titles.
        /// </summary>
        Anlage_200      = 10,   //200_Kuehlen_2_Leiter.pdf
        Anlage_210      = 11,   //210_Fernkaelte_4Leiter_mit_2_Pumpen.pdf
        Anlage_220      = 12,   //220_Kuehlen_und_reversirbar_4_Leiter_mit_2_Pumpen.pdf
        Anlage_350      = 13,   //350_Heizung_mit_elektr_Warmwasserbereiter_Version_A2.pdf
        /// <summary>
        /// From here on the schemes have four-digit numbers. Enum order does not follow scheme
        /// number: Anlage_1120 is 17, after Anlage_1191.
        /// </summary>
        Anlage_1100     = 14,   //1100_Fernwaerme_Einstufige_Regelung_mit_Regelventil_und_externem_Zeit.pdf
        Anlage_1190     = 15,   //1190_Fernwaerme_mit_Brauchwassererwaermung_Heizung_nach_aussen_Diffe.pdf
        Anlage_1191     = 16,   //1191_Fernwaerme_mit_Brauchwassererwaermung_Heizung_nach_innen_Differ.pdf
        Anlage_1120     = 17    //1120_Fernwaerme_preisgesteuert_mit_Regelventil_4-20mA_und_V-IO
    }
}
