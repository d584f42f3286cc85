using System;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
  /// <summary>
  /// Represents a text captions.
  /// </summary>
  public class CCaptionTextBlock : TextBlock
  {
    /// <summary>
    /// Initializes a new instance of the CCaptionTextBlock class.
    /// </summary>
    public CCaptionTextBlock()
    {
      // A new GUID gives each caption a distinct default name until one is assigned.
      captionName = Guid.NewGuid().ToString();
      // -1 means no page has been assigned.
      pageNr = -1;
    }

    /// <summary>
    /// Gets or sets the name of the Caption.
    /// </summary>
    public string captionName { get; set; }

    /// <summary>
    /// Gets or sets the page number of the Caption.
    /// </summary>
    public int pageNr { get; set; }
  }
}
