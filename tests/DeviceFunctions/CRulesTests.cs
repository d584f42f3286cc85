/*
 * Checks the quarter-hour time program codec and the C-style format provider against fixed inputs
 * and expected results. The codec turns a 24-digit hex string into one on/off state per quarter
 * hour, turns those states into switch points and display strings, and converts them back. The
 * provider lets String.Format take printf conversions such as %.1f inside the format item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisE71Functions;
using Xunit;

namespace IXRIRIO.Tests.DeviceFunctions
{
    /// <summary>
    /// The rules the computing functions rest on: the time program codec behind
    /// CTimeProgramControl and the C-style number format of CAnsiCFormatProvider.
    /// </summary>
    public class CRulesTests
    {
        [Fact]
        public void hexProgramReadsLeftToRightHighestBitFirst()
        {
            // 24 hex digits give 96 bits, one per quarter hour; each digit is read highest bit
            // first, so the leading 8 switches quarter 0 on.
            IList<bool> states = CTimeProgramCodec.convertHexStringToBoolList("8000000000000000000000F1");
            Assert.Equal(CTimeProgramCodec.QUARTER_HOURS_PER_DAY, states.Count);
            Assert.True(states[0]);
            // The last two digits, F1, are 1111 0001, which sets quarters 88 to 91 and 95.
            Assert.Equal(new[] { 0, 88, 89, 90, 91, 95 }, Enumerable.Range(0, CTimeProgramCodec.QUARTER_HOURS_PER_DAY).Where(i => states[i]).ToArray());
            Assert.Equal("8000000000000000000000F1", CTimeProgramCodec.convertBoolListToHexString(states));
            // Eight states give two digits: four off then four on read as 0 then F.
            Assert.Equal("0F", CTimeProgramCodec.convertBoolListToHexString(new[] { false, false, false, false, true, true, true, true }));
        }

        [Fact]
        public void hexProgramOfWrongLengthOrWithNonHexCharactersIsNoProgram()
        {
            // A wrong length, null or a non-hex character gives null rather than a partial list,
            // while lowercase digits are accepted.
            Assert.Null(CTimeProgramCodec.convertHexStringToBoolList("00"));
            Assert.Null(CTimeProgramCodec.convertHexStringToBoolList(null));
            Assert.Null(CTimeProgramCodec.convertHexStringToBoolList("00000000000000000000000G"));
            Assert.NotNull(CTimeProgramCodec.convertHexStringToBoolList("abcdef000000000000000000"));
        }

        [Fact]
        public void switchPointsAreTheRunsOfOnStatesUpToMidnight()
        {
            // 06:00-08:00 and 22:00-24:00
            IList<bool> states = CTimeProgramCodec.convertHexStringToBoolList("000000FF00000000000000FF");
            SortedList<int, int> switchPoints = CTimeProgramCodec.convertBoolListToOnOffSwitchPoints(states);
            // Digits 6 and 7 are FF, so quarters 24 to 31 are on; each key is the first on quarter
            // of a run and each value the first quarter after it, so the run ending the day gets
            // 96.
            Assert.Equal(new[] { 24, 88 }, switchPoints.Keys.ToArray());
            Assert.Equal(new[] { 32, 96 }, switchPoints.Values.ToArray());
            Assert.Equal(states, CTimeProgramCodec.convertOnOffSwitchPointsToBoolList(switchPoints));
            // Each run is shown as start and end time, with quarter 24 being 06:00 and 96 being
            // 24:00.
            Assert.Equal(new[] { "06:00 - 08:00", "22:00 - 24:00" }, CTimeProgramCodec.convertBoolListToDisplayStringList(states));
        }

        [Fact]
        public void switchPointsOutsideTheDayOrReversedSwitchNothing()
        {
            // {-4, 2} is cut to quarters 0 and 1, {50, 40} ends before it starts and sets nothing,
            // and {94, 120} is cut at the end of the day to 94 and 95.
            SortedList<int, int> switchPoints = new SortedList<int, int>() { { -4, 2 }, { 50, 40 }, { 94, 120 } };
            IList<bool> states = CTimeProgramCodec.convertOnOffSwitchPointsToBoolList(switchPoints);
            Assert.Equal(new[] { 0, 1, 94, 95 }, Enumerable.Range(0, CTimeProgramCodec.QUARTER_HOURS_PER_DAY).Where(i => states[i]).ToArray());
        }

        [Fact]
        public void timeStringOfAQuarterHour()
        {
            Assert.Equal("00:00", CTimeProgramCodec.createTimeString(0));
            // 31 quarters are 465 minutes, which is 7 hours and 45 minutes.
            Assert.Equal("07:45", CTimeProgramCodec.createTimeString(31));
            Assert.Equal("24:00", CTimeProgramCodec.createTimeString(96));
        }

        [Fact]
        public void cFormatFormatsFloatsWithPrecisionWidthAndFlags()
        {
            CAnsiCFormatProvider provider = new CAnsiCFormatProvider();
            Assert.Equal("12.3", String.Format(provider, "{0:%.1f}", 12.34));
            Assert.Equal("12.346", String.Format(provider, "{0:%.3f}", 12.3456));
            // Without a precision, %f prints six decimals.
            Assert.Equal("2.500000", String.Format(provider, "{0:%f}", 2.5));
            // Width 6 pads 12.35 with one leading space, and text after the conversion, here "|",
            // is kept as it stands.
            Assert.Equal(" 12.35|", String.Format(provider, "{0:%6.2f|}", 12.345678));
            // The 0 flag pads with zeros after the sign to a width of 5.
            Assert.Equal("-01.5", String.Format(provider, "{0:%05.1f}", -1.5));
            Assert.Equal("+3.0 °C", String.Format(provider, "{0:%+.1f °C}", 3.0));
            // %% prints a single percent sign.
            Assert.Equal("50 %", String.Format(provider, "{0:%.0f %%}", 50.0));
        }

        [Fact]
        public void cFormatFormatsIntegersExponentsAndGeneral()
        {
            CAnsiCFormatProvider provider = new CAnsiCFormatProvider();
            // %d drops the fraction, so 42.9 prints as 42.
            Assert.Equal("42", String.Format(provider, "{0:%d}", 42.9));
            Assert.Equal("-007", String.Format(provider, "{0:%04d}", -7));
            // Several conversions may share one format item, each applied to the same argument; #
            // adds 0x to hex output.
            Assert.Equal("3f|3F|0x3f", String.Format(provider, "{0:%x|%X|%#x}", 63));
            Assert.Equal("1.50e+03", String.Format(provider, "{0:%.2e}", 1500.0));
            // %g keeps six significant digits and drops trailing zeros. It uses fixed notation
            // while the exponent lies from -4 to 5, so 0.00001 (exponent -5) and 1234567 (exponent
            // 6) switch to exponent notation.
            Assert.Equal("0.0001", String.Format(provider, "{0:%g}", 0.0001));
            Assert.Equal("1e-05", String.Format(provider, "{0:%g}", 0.00001));
            Assert.Equal("123457", String.Format(provider, "{0:%g}", 123456.7));
            Assert.Equal("1.23457e+06", String.Format(provider, "{0:%g}", 1234567.0));
        }

        [Fact]
        public void cFormatWithoutPercentUsesTheDotNetFormatAndRejectsUnknownConversions()
        {
            CAnsiCFormatProvider provider = new CAnsiCFormatProvider();
            // A format without a percent sign gives the same text as the .NET format string in the
            // current culture.
            Assert.Equal(5.25.ToString("0.0"), String.Format(provider, "{0:0.0}", 5.25));
            // An unknown conversion letter, or a precision with no conversion letter, throws
            // FormatException.
            Assert.Throws<FormatException>(() => String.Format(provider, "{0:%.1q}", 1.0));
            Assert.Throws<FormatException>(() => String.Format(provider, "{0:%.1}", 1.0));
        }
    }
}
