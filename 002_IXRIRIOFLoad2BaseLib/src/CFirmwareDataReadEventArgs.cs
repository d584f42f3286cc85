/*
 * Event data that hands the firmware hex data blocks that were read to the handlers, as one array.
 */
using System;

using IXRIRIO.FLoad2BaseLib.HexDataComponents;

namespace IXRIRIO.FLoad2BaseLib
{
  public class CFirmwareDataReadEventArgs : EventArgs
  {
    #region //---   Construction   -------------------------

    public CFirmwareDataReadEventArgs(CHexDataBlock[] a_hexDataBlocks)
    {
      this.hexDataBlocks = a_hexDataBlocks;
    }

    #endregion //---   Construction   -------------------------



    #region //---   Properties   ---------------------------

    public CHexDataBlock[] hexDataBlocks { get; private set; }

    #endregion //---   Properties   ---------------------------
  }
}
