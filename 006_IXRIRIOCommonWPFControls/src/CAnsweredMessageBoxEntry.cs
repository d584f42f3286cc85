namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// This is a element used inside a listbox control that shows a auto answered message box
  /// </summary>
  public class CAnsweredMessageBoxEntry
  {
    /// <summary>
    /// Display text for this element
    /// </summary>
    public string strDisplayText { get; set; }

    /// <summary>
    /// Description Text for this element
    /// </summary>
    public string strDescText { get; set; }

  }
}
