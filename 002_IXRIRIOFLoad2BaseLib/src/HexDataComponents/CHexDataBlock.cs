using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Contiguous firmware data starting at an address.
  /// </summary>
  public class CHexDataBlock
  {
    public CHexDataBlock(uint a_nStartAddress, byte[] a_data)
    {
      if (null == a_data)
      {
        throw (new ArgumentNullException("The data may not be null!"));
      }

      this.startAddress = a_nStartAddress;
      this.data = a_data;
    }

    public uint startAddress { get; private set; }

    public byte[] data { get; private set; }

    /// <summary>
    /// Cuts the block into consecutive pieces of a_nMaxBytes bytes each; only the last one may be
    /// shorter.
    /// </summary>
    public IEnumerable<CHexDataBlock> split(int a_nMaxBytes)
    {
      if (a_nMaxBytes < 1)
      {
        throw (new ArgumentOutOfRangeException("a_nMaxBytes"));
      }

      List<CHexDataBlock> pieceList = new List<CHexDataBlock>();
      for (int nOffset = 0; nOffset < this.data.Length; nOffset += a_nMaxBytes)
      {
        byte[] piece = new byte[Math.Min(a_nMaxBytes, this.data.Length - nOffset)];
        Array.Copy(this.data, nOffset, piece, 0, piece.Length);
        pieceList.Add(new CHexDataBlock(this.startAddress + (uint)nOffset, piece));
      }

      return (pieceList);
    }
  }
}
