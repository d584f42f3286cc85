/*
 * Checks the WPF controls' language manager in two ways: against the shared table exposed by
 * CWPFCommonLanguages, and against a manager built from a small table. The second test builds a
 * table with an ID column and one column per language, hands it to the manager, picks a language,
 * and only then reads or writes texts.
 */
using System.Collections.Generic;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace IXRIRIO.Tests.WPFControls
{
    /// <summary>
    /// The language manager of the WPF controls: its shared texts and the rules for adding texts.
    /// </summary>
    public class CWPFLanguageTests
    {
        [Fact]
        public void sharedTableHoldsEveryKeyTheControlsRead()
        {
            string[] strKeys =
            {
                "strOKButton", "strCancelButton", "strYesButton", "strNoButton", "strCloseButton",
                "CZoomDlg.Title", "CAnsweredMessageBoxDlg.Title", "strTableOfContent", "strPage",
                "m_ctrlNotShowAgainCheckBox", "m_ctrlNotShowAgainCheckBoxToolTip",
                "strTier0Rendering", "strTier1Rendering", "strTier2Rendering",
                "m_ctrlPrevButton.Content", "m_ctrlNextButton.Content", "m_ctrlFinishButton.Content",
                "m_ctrlCancelButton.Content", "m_ctrlDeleteMessageBoxAnswerButton.Content",
                "m_ctrlSliderLabel.Content", "m_ctrlVersionsGroupBox.Header"
            };
            // Absent keys are collected instead of asserted one by one, so a failure reports all
            // of them at once.
            List<string> missing = new List<string>();
            foreach (string strKey in strKeys)
            {
                if (!CWPFCommonLanguages.rm.containsString(strKey))
                {
                    missing.Add(strKey);
                }
            }

            Assert.Empty(missing);
            Assert.Equal("OK", CWPFCommonLanguages.rm.getString("strOKButton"));
        }

        [Fact]
        public void setStringAddsSortedKeyAndMarksOtherLanguagesMissing()
        {
            CTurboDataTable table = new CTurboDataTable("Languages");
            table.addColumn("ID");
            table.addColumn("eng");
            table.addColumn("deu");
            table.addRow(new string[] { "10", "ten", "zehn" });
            table.addRow(new string[] { "2", "two", "zwei" });
            table.addRow(new string[] { "strText", "text", "Text" });
            // Of the numeric IDs 10 and 2, 10 is larger, so the next free number is 11.
            CWPFLanguageResourceManager rm = new CWPFLanguageResourceManager(table);
            rm.setLanguage("eng");

            // Non-numeric IDs are ignored.
            Assert.Equal(11, rm.getNextFreeIDNr());

            rm.setString("strNew", "new");
            // Writing an existing key replaces its text in the current language, eng.
            rm.setString("2", "TWO");

            // Keys come back in string order, not numeric order, so "10" sorts before "2".
            Assert.Equal(new string[] { "10", "2", "strNew", "strText" }, rm.getAllDescs());
            Assert.Equal("new", rm.getString("strNew"));
            // The new key gets "$$" in the other language column, deu.
            Assert.Equal("$$", table.getItem("deu", table.findRowIndex("ID", "strNew")));
            Assert.False(rm.containsString("strMissing"));

            // The German text was overwritten with "$$", so German falls back to English.
            rm.setLanguage("deu");
            Assert.Equal("TWO", rm.getString("2"));
            // Rows that were not written keep their own German text.
            Assert.Equal("zehn", rm.getString("10"));
        }
    }
}
