using System.Collections.Generic;

namespace IXRIRIO.MemopenAddOn
{
  /// <summary>
  /// One choice of the status byte of a pen's header, as offered by CWriteHeaderDlg.
  /// </summary>
  internal class CHeaderChoiceEntry
  {
    public byte rawValue { get; set; }
    public string text { get; set; }
    public bool isVisible { get; set; }
    public bool isSelected { get; set; }
  }

  /// <summary>
  /// A logging choice; the user also picks one of its logging entries (selectedIndex, -1 for none).
  /// </summary>
  internal class CLoggingHeaderChoiceEntry : CHeaderChoiceEntry
  {
    private readonly List<CLoggingEntry> m_loggingEntries = new List<CLoggingEntry>();

    public IList<CLoggingEntry> loggingEntries
    {
      get { return m_loggingEntries; }
    }

    public int selectedIndex { get; set; }
  }

  /// <summary>
  /// A logging interval or event with the raw value written to the pen's header.
  /// </summary>
  internal class CLoggingEntry
  {
    public string name { get; set; }
    public uint rawValue { get; set; }
  }
}
