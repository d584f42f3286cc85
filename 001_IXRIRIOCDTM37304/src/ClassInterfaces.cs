using System.Runtime.InteropServices;

namespace IXRIRIO.CDTM3730_4
{
    /// <summary>
    /// COM class interface of CDTM3730_4.
    /// </summary>
    [ComVisible(true)]
    public interface _CDTM3730_4
    {
    }

    /// <summary>
    /// COM class interface of CDtmGUIControl.
    /// </summary>
    [ComVisible(true)]
    public interface _CDtmGUIControl
    {
    }
}
