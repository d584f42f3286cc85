/*
 * Tests the device computing functions the way the host calls them: each gets a list of ITreeItem
 * built by CHost.items from plain values, plus the CHost, and either returns a string, a
 * TConvertInResult or a bool, or writes new values into the list, which the tests read back
 * through the items or CHost.values. m_host also collects shown messages and carries the current
 * action that some conversions check. xUnit builds a new instance per test, so every test starts
 * with a fresh host.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisE71Functions;
using IXRIRIO.TrovisE71Functions.DistrictHeating;
using Xunit;

namespace IXRIRIO.Tests.DeviceFunctions
{
    /// <summary>
    /// The computing functions of TrovisE71Functions, called as the host calls them.
    /// </summary>
    public class CComputingFunctionsTests
    {
        private CHost m_host = new CHost();

        [Fact]
        public void rangeMinDeltaKeepsRoomForDeltaBelowMax()
        {
            // The result is the smaller of the value and max minus delta: with 50, 60 and 20 it is
            // 60 - 20 = 40, while 30 is kept because it already lies below 40.
            Assert.Equal("40", CRange.RangeMinDelta(CHost.items(50, 60, 20), m_host));
            Assert.Equal("30", CRange.RangeMinDelta(CHost.items(30, 60, 20), m_host));
        }

        [Fact]
        public void rangeMaxDeltaKeepsRoomForDeltaAboveMin()
        {
            // Here the value is raised to at least min plus delta: 25 + 10 = 35 replaces 30, while
            // 40 is kept.
            Assert.Equal("35", CRange.RangeMaxDelta(CHost.items(30, 25, 10), m_host));
            Assert.Equal("40", CRange.RangeMaxDelta(CHost.items(40, 25, 10), m_host));
        }

        [Fact]
        public void stellzeitBerechnenScalesNominalTravelTimeAndAvoidsDivisionByZero()
        {
            IList<ITreeItem> data = CHost.items(0, 120, 100, 50, 15);
            // The result goes into the first item's doubleValue; for 120, 100, 50 and 15 the test
            // expects 36.
            Assert.True(CEdit.StellzeitBerechnen(data, m_host));
            Assert.Equal(36.0, data[0].doubleValue, 6);

            // With 0 in the fourth item the first item, set to 7 before, becomes 0, the case the
            // test name calls a division by zero.
            data = CHost.items(7, 120, 100, 0, 15);
            CEdit.StellzeitBerechnen(data, m_host);
            Assert.Equal(0.0, data[0].doubleValue);
        }

        [Fact]
        public void liefereZeitFillsPlaceholdersAndKeepsEmptyTemplate()
        {
            string strResult = CEdit.LiefereZeit(CHost.items("JJJJ/TT.MM"), m_host);
            DateTime now = DateTime.Now;
            // JJJJ, TT and MM are replaced by year, day and month without leading zeros and the
            // other characters stay; an empty template gives an empty string.
            Assert.Equal(now.Year + "/" + now.Day + "." + now.Month, strResult);
            Assert.Equal("", CEdit.LiefereZeit(CHost.items(""), m_host));
        }

        [Fact]
        public void timeProgramIsCopiedBetweenSwitchPointsAndWeekdayAndShownAsPeriods()
        {
            IList<ITreeItem> data = CHost.items("", 0, 1, 4, 8, 0, 0, 0, 0);
            // The switch-point values become a weekday bit pattern of 24 hex digits, 96 bits,
            // written into the first item; only its first byte, 0F, has bits set.
            Assert.True(CEdit.CopyOnOffSwitchPointsToWeekday(data, m_host));
            Assert.Equal("0F0000000000000000000000", data[0].Value);

            // The pattern reads back as one period; four set bits span 01:00 - 02:00, so each bit
            // stands for a quarter hour.
            Assert.Equal("01:00 - 02:00", TrovisE71Functions.DistrictHeating.CConvert.convertBitArrayToProcessed(CHost.items(data[0].Value), m_host));
            // The seven fields are month, day, start in quarter hours, month, day, end in quarter
            // hours and a zero-based index into the following items: 32 gives 08:00, 80 gives
            // 20:00 and 1 selects "B".
            Assert.Equal("24.12. 08:00 - 26.12. 20:00 (B)", TrovisE71Functions.DistrictHeating.CConvert.convertSpecialUseTimeStringToProcessed(CHost.items("12.24.32.12.26.80.1", "A", "B", "C"), m_host));
        }

        [Fact]
        public void specialUseTimeIsSplitIntoItsSevenFieldsAndJoinedAgain()
        {
            IList<ITreeItem> data = CHost.items("3.15.28.4.1.40.1", "", "", "", "", "", "", "");
            // The dotted string in item 0 is split into items 1 to 7, one field each.
            Assert.True(CEdit.CopySpecialUseTimeToSingleSpecialUseTimeParameters(data, m_host));
            Assert.Equal(new[] { "3", "15", "28", "4", "1", "40", "1" }, CHost.values(data).Skip(1).ToArray());

            // Changing the sixth field in item 6 and clearing item 0 shows that the join rebuilds
            // the whole string from the single items.
            data[6].Value = "44";
            data[0].Value = "";
            Assert.True(CEdit.CopySingleSpecialUseTimeParametersToSpecialUseTime(data, m_host));
            Assert.Equal("3.15.28.4.1.44.1", data[0].Value);

            // With two items instead of eight the join returns false.
            Assert.False(CEdit.CopySingleSpecialUseTimeParametersToSpecialUseTime(CHost.items("x", "1"), m_host));
        }

        [Fact]
        public void intelFloatIsScaledFormattedAndGivesIconOfItsState()
        {
            // 0x3F800000 = 1.0 little endian, state byte 01; icon pairs: (state 1 -> icon 7)
            TConvertInResult result = TrovisE71Functions.CConvert.ConvertIntelBA5ToValueIconToProcessed(
                CHost.items("0000803F01", 0, "%.2f", 10, 0, 1, 1, 7), m_host);
            // The raw 1.0 is multiplied by the 10 in item 3 and formatted with "%.2f"; the icon
            // comes from the pair whose state equals the state byte 01.
            Assert.Equal("10.00", result.Value);
            Assert.Equal(7, result.iconIndex);
        }

        [Fact]
        public void intelFloatRulesStateTextsPassThroughAndMissingItems()
        {
            // a text for raw value 1.0 replaces the number; an icon pair with another state is skipped
            TConvertInResult result = TrovisE71Functions.CConvert.ConvertIntelBA5ToValueIconToProcessed(
                CHost.items("0000803F02", 0, "%.1f", 1, 1, 1, "off", 1, 1, 9), m_host);
            // The raw value 1.0 matches the text entry, so "off" replaces the number; the state
            // byte 02 matches no icon pair, so the icon is 3.
            Assert.Equal("off", result.Value);
            Assert.Equal(3, result.iconIndex);

            // not 10 hex digits: value unchanged, icon of the host item
            result = TrovisE71Functions.CConvert.ConvertIntelBA5ToValueIconToProcessed(CHost.items("0000803F", 0, "%.1f", 1, 0), m_host);
            // Only the eight float digits are given, without the state byte, so the value passes
            // through untouched.
            Assert.Equal("0000803F", result.Value);

            // Item 4 announces two texts but only one value and text follow, and the call throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => TrovisE71Functions.CConvert.ConvertIntelBA5ToValueIconToProcessed(
                CHost.items("0000803F01", 0, "%.1f", 1, 2, 1, "a"), m_host));
        }

        [Fact]
        public void timeOrDatePutsHighAndLowByteAroundTheSeparator()
        {
            // The high byte 0x08 goes before the separator and the low byte 0x05 after it, each
            // with two digits; (25 << 8) + 12 gives 25 and 12 around a dot.
            Assert.Equal("08:05", TrovisE71Functions.DistrictHeating.CConvert.konvertiereZeitOderDatumToProcessed(CHost.items(0x0805, ":"), m_host));
            Assert.Equal("25.12", TrovisE71Functions.DistrictHeating.CConvert.konvertiereZeitOderDatumToProcessed(CHost.items((25 << 8) + 12, "."), m_host));
        }

        [Fact]
        public void copaRangeAndDefaultFollowTheSameRule()
        {
            // plant 100 (index 0), rule slope: items 2..4 = 0,1,1 narrow the range and lower the default
            Assert.Equal("2..10", CCOPARange.RegelwerkRange(CHost.items(0, (int)TRegel.HK1_PA1_01_Steigung_Vorlauf, 0, 1, 1), m_host));
            Assert.Equal("10", CCOPADefaults5610.RegelwerkDefaultwert(CHost.items(0, (int)TRegel.HK1_PA1_01_Steigung_Vorlauf, 0, 1, 1), m_host));
            // Setting item 2 from 0 to 1 raises the upper bound from 10 to 32.
            Assert.Equal("2..32", CCOPARange.RegelwerkRange(CHost.items(0, (int)TRegel.HK1_PA1_01_Steigung_Vorlauf, 1, 1, 1), m_host));
            // Plant Anlage_160 with the same rule items gets the default 14 instead of 10.
            Assert.Equal("14", CCOPADefaults5610.RegelwerkDefaultwert(CHost.items((int)TAnlage5610.Anlage_160, (int)TRegel.HK1_PA1_01_Steigung_Vorlauf, 0, 1, 1), m_host));

            // This rule needs only one item after the rule number; its default is 500 for plant
            // index 0 and 900 for Anlage_1120.
            Assert.Equal("50..500", CCOPARange.RegelwerkRange(CHost.items(0, (int)TRegel.HK1_PA1_07_Maximale_Vorlauftemperatur, 1), m_host));
            Assert.Equal("500", CCOPADefaults5610.RegelwerkDefaultwert(CHost.items(0, (int)TRegel.HK1_PA1_07_Maximale_Vorlauftemperatur, 1), m_host));
            Assert.Equal("900", CCOPADefaults5610.RegelwerkDefaultwert(CHost.items((int)TAnlage5610.Anlage_1120, (int)TRegel.HK1_PA1_07_Maximale_Vorlauftemperatur, 1), m_host));
        }

        [Fact]
        public void copaRulesThrowForRulesWithoutRange()
        {
            // xUnit's Assert.Throws checks the exact type, so a rule without a range must throw
            // Exception itself, not a subclass.
            Assert.Throws<Exception>(() => CCOPARange.RegelwerkRange(CHost.items(0, (int)TRegel.HK1_PA1_02_Niveau_Vorlauf), m_host));
            Assert.Throws<Exception>(() => CCOPADefaults5610.RegelwerkDefaultwert(CHost.items(0, (int)TRegel.HK1_PA1_02_Niveau_Vorlauf), m_host));
        }

        [Fact]
        public void setzeSichtbarTreeShowsOrHidesTheCountedItems()
        {
            IList<ITreeItem> data = CHost.items("false", 2, "a", "b", "c");
            // Item 1 counts how many of the following items change: with "false" items 2 and 3
            // lose the Visible flag and item 4 keeps it.
            Assert.True(CCOPADefaults5610.SetzeSichtbarTree(data, m_host));
            Assert.Equal(0, (int)(data[2].treeItemFlags & TTreeItemFlags.Visible));
            Assert.Equal(0, (int)(data[3].treeItemFlags & TTreeItemFlags.Visible));
            Assert.Equal(TTreeItemFlags.Visible, data[4].treeItemFlags);

            // The text is compared without regard to case, so "TRUE" makes item 2 visible again.
            data[0].Value = "TRUE";
            CCOPADefaults5610.SetzeSichtbarTree(data, m_host);
            Assert.Equal(TTreeItemFlags.Visible, data[2].treeItemFlags);
        }

        [Fact]
        public void logicalExpressionComparesNumbersOrCombinesBooleans()
        {
            // Numbers are compared with the operator in item 1; an operator it does not handle,
            // such as "~", gives "False" rather than an error.
            Assert.Equal("True", CCOPADefaults5610.BerechneLogischenAusdruck(CHost.items(3, "<", 5), m_host));
            Assert.Equal("False", CCOPADefaults5610.BerechneLogischenAusdruck(CHost.items(3, "~", 5), m_host));
            // With || and && the operands are read as booleans and "x" counts as false: True || x
            // is True, True && x is False.
            Assert.Equal("True", CCOPADefaults5610.BerechneLogischenAusdruck(CHost.items("True", "||", "x"), m_host));
            Assert.Equal("False", CCOPADefaults5610.BerechneLogischenAusdruck(CHost.items("True", "&&", "x"), m_host));
            // == throws Exception itself, the exact type Assert.Throws requires.
            Assert.Throws<Exception>(() => CCOPADefaults5610.BerechneLogischenAusdruck(CHost.items(1, "==", 1), m_host));
        }

        [Fact]
        public void conversion5610CorrectsOnlyTheForgottenPlantType()
        {
            IList<ITreeItem> data = CHost.items("110", "100", 1120, 1120);
            // With 110 and 100 in the first two items, both plant items 2 and 3 become 100.
            Assert.True(TrovisE71Functions.DistrictHeating.CConversion.Conversion5610(data, m_host));
            Assert.Equal(new[] { "110", "100", "100", "100" }, CHost.values(data));

            // When the first two items are both 100, plant item 3 keeps 1120.
            data = CHost.items("100", "100", 1120, 1120);
            TrovisE71Functions.DistrictHeating.CConversion.Conversion5610(data, m_host);
            Assert.Equal("1120", data[3].Value);
        }
        [Fact]
        public void conversion5724_8KeepsSpecialBaudRateInBothDirections()
        {
            // 200 -> 210: a setting other than 9600/0 moves to items 7/8 with mode 2
            IList<ITreeItem> data = CHost.items(200, 210, 1, 1, 19200, 1, 0, 0, 0);
            // The baud rate 19200 from item 4 and the 1 from item 5 land in items 7 and 8, and
            // item 6 becomes 2.
            Assert.True(TrovisE71Functions.CConversion.Conversion5724_8(data, m_host));
            Assert.Equal(new[] { "2", "19200", "1" }, CHost.values(data).Skip(6).ToArray());

            // 210 -> 200 back, warning for mode 1 only
            data = CHost.items(210, 200, 0, 0, 0, 0, 2, 4800, 2);
            TrovisE71Functions.CConversion.Conversion5724_8(data, m_host);
            // Mode 2 with 4800 and 2 is written back into items 2 to 5 as 1, 1, 4800, 2, and no
            // message is shown.
            Assert.Equal(new[] { "1", "1", "4800", "2" }, CHost.values(data).Skip(2).Take(4).ToArray());
            Assert.Empty(m_host.shownMessages);
        }

        [Fact]
        public void conversion5724_8RulesWarningsAndWriteModes()
        {
            IList<ITreeItem> data = CHost.items(200, 210, 1, 1, 9600, 0, 0, 5, 5);
            TrovisE71Functions.CConversion.Conversion5724_8(data, m_host);
            // 9600 with 0 is the standard setting, so item 6 becomes mode 1.
            Assert.Equal("1", data[6].Value);

            TrovisE71Functions.CConversion.Conversion5724_8(CHost.items(110, 200), m_host);
            // One message is shown for 110 -> 200; no "$$" in it means its text was found.
            Assert.Single(m_host.shownMessages);
            Assert.DoesNotContain("$$", m_host.shownMessages[0]);

            // writing to the device or EEPROM skips 210 -> 200 entirely
            m_host.action = TTV4Action.EEPROM;
            data = CHost.items(210, 200, 0, 0, 0, 0, 1, 4800, 2);
            TrovisE71Functions.CConversion.Conversion5724_8(data, m_host);
            Assert.Equal("0", data[2].Value);
            // The count is still the one message from the 110 -> 200 call above; the skipped
            // conversion adds none.
            Assert.Single(m_host.shownMessages);
        }

        [Fact]
        public void conversion5724_3_5757_3EncodesAndDecodesTheOutputCode()
        {
            IList<ITreeItem> data = CHost.items(200, 210, 0, 0, 0, 1, 1, 0);
            TrovisE71Functions.CConversion.Conversion5724_3_5757_3(data, m_host);
            // Items 4 to 6 hold 0, 1 and 1, which are encoded as the code 5 in item 7.
            Assert.Equal("5", data[7].Value);

            data = CHost.items(210, 200, 0, 0, 7, 7, 0, 5);
            TrovisE71Functions.CConversion.Conversion5724_3_5757_3(data, m_host);
            // The reverse direction decodes code 5 back into 0, 1 and 1, replacing the 7s that
            // were in items 4 and 5.
            Assert.Equal(new[] { "0", "1", "1" }, CHost.values(data).Skip(4).Take(3).ToArray());

            data = CHost.items(100, 200, 3, 4, 0, 0, 0, 0);
            TrovisE71Functions.CConversion.Conversion5724_3_5757_3(data, m_host);
            // From 100 to 200, items 2 and 3 are copied into items 4 and 5 and item 6 becomes 1,
            // with no message.
            Assert.Equal(new[] { "3", "4", "1" }, CHost.values(data).Skip(4).Take(3).ToArray());
            Assert.Empty(m_host.shownMessages);

            data = CHost.items(210, 200, 0, 0, 0, 0, 1, 1);
            TrovisE71Functions.CConversion.Conversion5724_3_5757_3(data, m_host);
            // Code 1 decodes with item 6 set to 0 and shows one warning.
            Assert.Equal("0", data[6].Value);
            Assert.Single(m_host.shownMessages);
        }
    }
}
