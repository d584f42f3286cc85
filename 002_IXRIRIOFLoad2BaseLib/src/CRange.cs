using System;

namespace IXRIRIO.FLoad2BaseLib
{
  public class CRange
  {
    #region //---   Construction   -------------------------

    /// <summary>
    /// No check is made that start is less than or equal to end.
    /// </summary>
    public CRange(uint a_nStartAddr, uint a_nEndAddr)
    {
      this.startAddress = a_nStartAddr;
      this.endAddress = a_nEndAddr;
    }

    #endregion  //---   Construction   -------------------------


    #region //---   Properties   ---------------------------

    public uint endAddress { get; private set; }

    public uint length
    {
      // Inclusive bounds: 0x1000 to 0x1FFF gives 0x1000. The full range 0 to uint.MaxValue wraps
      // around to 0.
      get { return (endAddress - startAddress + 1); }
    }

    public uint startAddress { get; private set; }

    #endregion  //---   Properties   ---------------------------



    #region //---   Public methods   ---------------------

    /// <summary>
    /// Checks whether a range is overlapping into the range via argument.
    /// </summary>
    /// <remarks>
    /// Only logic overlapping is considered. A range which touches the other
    /// is not an overlap.
    /// </remarks>
    /// <param name="a_range">the range to check against</param>
    /// <returns>true if the ranges overlap</returns>
    public bool isOverlappingWith(CRange a_range)
    {
      if (null == a_range)
      {
        throw (new ArgumentNullException("The range may not be null!"));
      }

      if (startAddress < a_range.startAddress)
      {
        // Range is either fully downwards
        if (endAddress < a_range.startAddress)
        {
          return (false);
        }
      }
      else
      {
        // Range is either fully upwards or inside
        if (startAddress > a_range.endAddress)
        {
          if (endAddress > a_range.endAddress)
          {
            return (false);
          }
        }
      }

      return (true);
    }

    public static bool Equals(CRange a_range1, CRange a_range2)
    {
      if ((null == a_range1) && (null == a_range2))
      {
        return (true);  // Both are null, so they are equal
      }

      if ((null != a_range1) && (null != a_range2))
      {
        // Both ranges unequal null, so the start- and end-addresses may be compared
        if ((a_range1.startAddress == a_range2.startAddress) && (a_range1.endAddress == a_range2.endAddress))
        {
          return (true);
        }
      }

      return (false);
    }

    public bool fitRangeInMe(CRange a_rangeToFit)
    {
      if ((null != a_rangeToFit) && (a_rangeToFit.startAddress >= this.startAddress) && (a_rangeToFit.endAddress <= this.endAddress))
      {
        return (true);
      }

      return (false);
    }

    public override string ToString()
    {
      // Four hex digits is the minimum width; longer addresses print in full.
      return ("0x" + String.Format("{0:X4}", startAddress) + " - 0x" + String.Format("{0:X4}", endAddress));
    }

    #endregion //---   Public methods   ---------------------
  }
}
