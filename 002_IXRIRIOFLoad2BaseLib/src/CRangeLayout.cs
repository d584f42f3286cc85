/*
 * Describes a memory layout as a total range split into sub ranges. create checks that every sub
 * range lies inside the total range, and that the sub ranges are neither duplicated nor
 * overlapping, before building the layout. isCompatibleTo checks whether this layout fits into
 * another one, and getRangeIndex maps a range to the sub range it starts at.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib
{
  public class CRangeLayout
  {
    #region //---   Construction   ---------------------

    private CRangeLayout(CRange a_totalRange, IList<CRange> a_subRangesList)
    {
      this.totalRange = a_totalRange;
      this.subRangesList = a_subRangesList;
    }

    /// <summary>
    /// Throws for a null total range or an empty list. The check compares every sub range with
    /// every other one, so the cost grows with the square of the count. The list is stored as
    /// given, not copied.
    /// </summary>
    public static CRangeLayout create(CRange a_totalRange, IList<CRange> a_subRangesList)
    {
      if (null == a_totalRange)
      {
        throw new ArgumentNullException("The total range may not be null!");
      }

      if ((null == a_subRangesList) || (a_subRangesList.Count < 1))
      {
        throw new ArgumentNullException("The sub ranges list may not be null or empty!");
      }

      foreach (CRange subRange in a_subRangesList)
      {
        if (false == a_totalRange.fitRangeInMe(subRange))
        {
          throw new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("SubRangeDoesNotFitIntoDeviceRange"));
        }

        validateSubRange(subRange, a_subRangesList);
      }

      return (new CRangeLayout(a_totalRange, a_subRangesList));
    }

    #endregion  //---   Construction   ---------------------


    #region //---   Properties   ---------------------------

    public IList<CRange> subRangesList { get; private set; }
    public CRange totalRange { get; private set; }

    #endregion  //---   Properties   ---------------------------



    #region //---   Public methods   ---------------------

    /// <summary>
    /// Checks whether the range layout is compatible to another.
    /// </summary>
    /// <remarks>
    /// It is compatible when this range layout fits into the given comparable
    /// </remarks>
    /// <param name="a_rangeLayoutToCompare">the range layout to compare with</param>
    /// <returns>true if this range layout is compatible to the given one</returns>
    public bool isCompatibleTo(CRangeLayout a_rangeLayoutToCompare)
    {
      if (null == a_rangeLayoutToCompare)
      {
        throw new ArgumentNullException("The comparable range layout may not be null!");
      }

      // Check total range
      if (!a_rangeLayoutToCompare.totalRange.fitRangeInMe(totalRange))
      {
        return (false);
      }

      // Check sub range
      bool bIsRangeFound = false;
      foreach (CRange subRange in subRangesList)
      {
        bIsRangeFound = false;
        foreach (CRange subRangeToCompare in a_rangeLayoutToCompare.subRangesList)
        {
          if ((subRange.startAddress == subRangeToCompare.startAddress) && subRangeToCompare.fitRangeInMe(subRange))
          {
            bIsRangeFound = true;
            break;
          }
        }
        if (false == bIsRangeFound)
        {
          return (false);
        }
      }

      return (true);
    }

    /// <summary>
    /// Finds the sub range whose start equals the given range's start, then throws if the given end
    /// lies past the next sub range's start. Example with sub ranges 0x0000-0x0FFF and
    /// 0x1000-0x1FFF: 0x1000-0x17FF gives 1, and 0x0000-0x1800 throws. An end equal to the next
    /// start passes this check. A range that starts at no sub range start throws "Could not
    /// determine range index!".
    /// </summary>
    public int getRangeIndex(CRange a_range)
    {
      if (null == a_range)
      {
        throw new ArgumentNullException("The range may not be null!");
      }

      if (false == totalRange.fitRangeInMe(a_range))
      {
        throw new ArgumentException("The given range does not fit into the total range!");
      }

      CRange entry;
      int nRangeIndex = (-1); // -1 is start value and means the range is not found yet

      for (int ii = 0; ii < subRangesList.Count; ii++)
      {
        entry = subRangesList[ii];

        // Once an index is found, the remaining entries are only skipped, so the first matching
        // start wins.
        if (-1 < nRangeIndex)
        {
          continue;   // We are already in the target list entry
        }

        if (a_range.startAddress != entry.startAddress)
        {
          continue;   // Try to find the next entry
        }

        // Range found
        nRangeIndex = ii;

        // Check the end address
        if (ii + 1 < subRangesList.Count)
        {
          if (a_range.endAddress > subRangesList[ii + 1].startAddress)
          {
            throw new ArgumentException("The given range violates a sub range!");
          }
        }
      }

      if (-1 < nRangeIndex)
      {
        return (nRangeIndex);
      }

      throw new ArgumentException("Could not determine range index!");
    }

    /// <summary>
    /// Applies the duplicate and overlap checks to a list without checking it against a total
    /// range.
    /// </summary>
    public static void validateRanges(List<CRange> a_subRanges)
    {
      foreach (CRange subRange in a_subRanges)
      {
        validateSubRange(subRange, a_subRanges);
      }
    }

    #endregion  //---   Public methods   ---------------------


    #region //---   Private methods   ---------------------

    /// <summary>
    /// The list contains the range itself, so the first equal entry is expected; a second equal
    /// entry means a duplicate. Every other entry must not overlap it as judged by
    /// isOverlappingWith.
    /// </summary>
    static private void validateSubRange(CRange a_subRange, IList<CRange> a_subRangesList)
    {
      bool equalRangeFound = false;
      foreach (CRange subRange in a_subRangesList)
      {
        if (CRange.Equals(a_subRange, subRange))
        {
          if (equalRangeFound)
          {
            throw new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("RangeLayoutMayNotContainSeveralIdenticalSubRanges"));
          }
          else
          {
            equalRangeFound = true;
          }
        }
        else if (a_subRange.isOverlappingWith(subRange))
        {
          throw new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("SubRangesAreOverlapping"));
        }
      }
    }

    #endregion  //---   Private methods   ---------------------
  }
}
