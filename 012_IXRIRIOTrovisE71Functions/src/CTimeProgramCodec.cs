using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Conversions of a day's time program: 96 quarter hours, held as 24 hex characters. Each
    /// character holds four quarter hours, its highest bit first, so the string reads left to
    /// right from 00:00 to 24:00 ("F00000000000000000000000" is on from 00:00 to 01:00).
    /// CTimeProgramControl and the time-program functions of CEdit and DistrictHeating.CConvert use
    /// these conversions; this class holds them apart from WPF.
    /// </summary>
    public static class CTimeProgramCodec
    {
        public const int QUARTER_HOURS_PER_DAY = 96;
        public const int HEX_CHARACTERS_PER_DAY = QUARTER_HOURS_PER_DAY / 4;

        /// <summary>
        /// Returns 96 states, or null when the text is not 24 hex characters.
        /// </summary>
        public static IList<bool> convertHexStringToBoolList(string a_strHex)
        {
            if (a_strHex == null || a_strHex.Length != HEX_CHARACTERS_PER_DAY)
            {
                return null;
            }
            List<bool> boolList = new List<bool>(QUARTER_HOURS_PER_DAY);
            foreach (char cHex in a_strHex)
            {
                int nNibble;
                if (!int.TryParse(cHex.ToString(), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out nNibble))
                {
                    return null;
                }
                for (int nBit = 3; nBit >= 0; --nBit)
                {
                    boolList.Add(((nNibble >> nBit) & 1) == 1);
                }
            }
            return boolList;
        }

        /// <summary>
        /// Packs the states four at a time into upper-case hex characters; a short last group is
        /// filled with "off".
        /// </summary>
        public static string convertBoolListToHexString(IList<bool> a_list)
        {
            StringBuilder hex = new StringBuilder(HEX_CHARACTERS_PER_DAY);
            for (int nStart = 0; nStart < a_list.Count; nStart += 4)
            {
                int nNibble = 0;
                for (int nBit = 0; nBit < 4; ++nBit)
                {
                    nNibble <<= 1;
                    if (nStart + nBit < a_list.Count && a_list[nStart + nBit])
                    {
                        nNibble |= 1;
                    }
                }
                hex.Append(nNibble.ToString("X", CultureInfo.InvariantCulture));
            }
            return hex.ToString();
        }

        /// <summary>
        /// Each run of "on" states becomes one entry: key = first quarter hour that is on, value =
        /// first quarter hour that is off again (96 for a run up to midnight).
        /// </summary>
        public static SortedList<int, int> convertBoolListToOnOffSwitchPoints(IList<bool> a_list)
        {
            SortedList<int, int> switchPoints = new SortedList<int, int>();
            if (a_list == null)
            {
                return switchPoints;
            }
            int nOnIndex = -1;
            for (int i = 0; i < a_list.Count; ++i)
            {
                if (a_list[i] && nOnIndex < 0)
                {
                    nOnIndex = i;
                }
                else if (!a_list[i] && nOnIndex >= 0)
                {
                    switchPoints.Add(nOnIndex, i);
                    nOnIndex = -1;
                }
            }
            if (nOnIndex >= 0)
            {
                switchPoints.Add(nOnIndex, a_list.Count);
            }
            return switchPoints;
        }

        /// <summary>
        /// Builds the 96 states: each entry switches on from its key up to (not including) its
        /// value; quarter hours outside 0..96 are ignored.
        /// </summary>
        public static IList<bool> convertOnOffSwitchPointsToBoolList(SortedList<int, int> a_switchPoints)
        {
            bool[] states = new bool[QUARTER_HOURS_PER_DAY];
            foreach (KeyValuePair<int, int> period in a_switchPoints)
            {
                for (int i = Math.Max(period.Key, 0); i < Math.Min(period.Value, QUARTER_HOURS_PER_DAY); ++i)
                {
                    states[i] = true;
                }
            }
            return new List<bool>(states);
        }

        /// <summary>
        /// One text "hh:mm - hh:mm" per on period, or null for no states.
        /// </summary>
        public static IList<string> convertBoolListToDisplayStringList(IList<bool> a_list)
        {
            if (a_list == null)
            {
                return null;
            }
            List<string> displayStrings = new List<string>();
            foreach (KeyValuePair<int, int> period in convertBoolListToOnOffSwitchPoints(a_list))
            {
                displayStrings.Add(createTimeString(period.Key) + " - " + createTimeString(period.Value));
            }
            return displayStrings;
        }

        /// <summary>
        /// The time of day at the start of a quarter hour, "hh:mm"; 96 gives "24:00".
        /// </summary>
        public static string createTimeString(int a_nQuarter)
        {
            return (a_nQuarter / 4).ToString("00", CultureInfo.InvariantCulture) + ":" +
                   ((a_nQuarter % 4) * 15).ToString("00", CultureInfo.InvariantCulture);
        }
    }
}
