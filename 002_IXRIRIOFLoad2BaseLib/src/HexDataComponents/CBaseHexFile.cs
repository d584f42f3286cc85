using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXRIRIO.Common.Diagnostics;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// Base of the firmware files: reads the lines of a file, hands the records to the derived
  /// parser and the KEY=value lines to the meta data items, and keeps the data as contiguous,
  /// address-sorted blocks.
  /// </summary>
  public abstract class CBaseHexFile
  {
    #region //---   Construction   -------------------------

    protected CBaseHexFile(string a_strFileName)
    {
      this.fileName = a_strFileName;
      this.metaDataDic = new SortedDictionary<string, IBaseMetaDataItem>();
      m_hexDataBlockList = new List<CHexDataBlock>();
    }

    #endregion //---   Construction   -------------------------



    #region //---   Properties   ---------------------------

    public SortedDictionary<string, IBaseMetaDataItem> metaDataDic { get; private set; }

    /// <summary>
    /// From the lowest to the highest data address, inclusive; null until a file was loaded.
    /// </summary>
    public CRange range { get; private set; }

    public string fileName { get; private set; }

    public IEnumerable<CHexDataBlock> hexDataBlocks
    {
      get { return (m_hexDataBlockList); }
    }

    #endregion //---   Properties   ---------------------------



    #region //---   Public methods   ---------------------

    public void loadHexFile(Stream a_stream)
    {
      if (null == a_stream)
      {
        throw (new ArgumentNullException("The stream may not be null!"));
      }

      CTracer.traceMethodBegin("CBaseHexFile.loadHexFile", this.fileName);
      try
      {
        this.metaDataDic.Clear();
        m_hexDataBlockList.Clear();
        this.range = null;
        m_rawBlockList = new List<CHexDataBlock>();
        m_bEndOfFile = false;
        beginParsing();

        StreamReader reader = new StreamReader(a_stream);
        string strLine;
        int nLine = 0;
        while (null != (strLine = reader.ReadLine()))
        {
          nLine++;
          strLine = strLine.Trim();
          if (0 == strLine.Length)
          {
            continue;
          }

          try
          {
            if (isRecord(strLine))
            {
              if (m_bEndOfFile)
              {
                throw (new FormatException("Record after the end of file record!"));
              }
              parseRecord(strLine);
            }
            else
            {
              parseMetaDataLine(strLine);
            }
          }
          catch (Exception ex)
          {
            throw (new FormatException(string.Format("Line {0}: {1}", nLine, ex.Message), ex));
          }
        }

        if (!m_bEndOfFile)
        {
          throw (new FormatException("The end of file record is missing!"));
        }

        mergeBlocks();
      }
      finally
      {
        m_rawBlockList = null;
        CTracer.traceMethodEnd("CBaseHexFile.loadHexFile");
      }
    }

    public int getDataBytesCount()
    {
      int nCount = 0;
      foreach (CHexDataBlock block in m_hexDataBlockList)
      {
        nCount += block.data.Length;
      }

      return (nCount);
    }

    /// <summary>
    /// Splits the data into blocks that start at a page boundary and hold at most
    /// a_nMaxBlockLength bytes (a whole number of pages where a page fits). A block reaches up to
    /// the end of the page of its last data byte; gaps and padding inside a block hold the fill
    /// byte. Pages without any data are left out.
    /// </summary>
    public CHexDataBlock[] splitData(int a_nMaxBlockLength, int a_nPageSize, byte a_nFillByte)
    {
      if (a_nMaxBlockLength < 1)
      {
        throw (new ArgumentOutOfRangeException("a_nMaxBlockLength"));
      }

      uint nPageSize = (uint)Math.Max(1, a_nPageSize);
      uint nBlockLength = (uint)a_nMaxBlockLength - ((uint)a_nMaxBlockLength % nPageSize);
      if (0 == nBlockLength)
      {
        nBlockLength = (uint)a_nMaxBlockLength;
      }

      List<CHexDataBlock> blockList = new List<CHexDataBlock>();
      byte[] buffer = null;
      ulong nBufferStart = 0;
      ulong nBufferUsed = 0;   // offset behind the last data byte in the buffer
      foreach (CHexDataBlock block in m_hexDataBlockList)
      {
        int nDone = 0;
        while (nDone < block.data.Length)
        {
          ulong nAddress = (ulong)block.startAddress + (ulong)nDone;
          if ((null == buffer) || (nAddress >= nBufferStart + nBlockLength))
          {
            ulong nNextStart = nAddress - (nAddress % nPageSize);
            if (null != buffer)
            {
              addSplitBlock(blockList, buffer, nBufferStart, nBufferUsed, nPageSize);
              nNextStart = Math.Max(nNextStart, nBufferStart + nBlockLength);
            }

            buffer = new byte[nBlockLength];
            for (int ii = 0; ii < buffer.Length; ii++)
            {
              buffer[ii] = a_nFillByte;
            }
            nBufferStart = nNextStart;
          }

          int nOffset = (int)(nAddress - nBufferStart);
          int nCount = Math.Min(block.data.Length - nDone, (int)nBlockLength - nOffset);
          Array.Copy(block.data, nDone, buffer, nOffset, nCount);
          nDone += nCount;
          nBufferUsed = (ulong)(nOffset + nCount);
        }
      }

      if (null != buffer)
      {
        addSplitBlock(blockList, buffer, nBufferStart, nBufferUsed, nPageSize);
      }

      return (blockList.ToArray());
    }

    #endregion //---   Public methods   ---------------------



    #region //---   Protected methods   ---------------------

    /// <summary>
    /// Resets the parser state before the first line is read.
    /// </summary>
    protected abstract void beginParsing();

    /// <summary>
    /// Tells whether the line is a record of the file's format (otherwise it is a meta data line).
    /// </summary>
    protected abstract bool isRecord(string a_strLine);

    /// <summary>
    /// Parses one record; data go to addData, the end record calls setEndOfFile.
    /// </summary>
    protected abstract void parseRecord(string a_strLine);

    protected void addData(uint a_nAddress, byte[] a_data)
    {
      if (a_data.Length > 0)
      {
        m_rawBlockList.Add(new CHexDataBlock(a_nAddress, a_data));
      }
    }

    protected void setEndOfFile()
    {
      m_bEndOfFile = true;
    }

    /// <summary>
    /// Converts the hex digits of a record (without its start mark) into bytes.
    /// </summary>
    protected static byte[] hexToBytes(string a_strHex)
    {
      if (0 != (a_strHex.Length % 2))
      {
        throw (new FormatException("Odd number of hex digits!"));
      }

      byte[] bytes = new byte[a_strHex.Length / 2];
      for (int ii = 0; ii < bytes.Length; ii++)
      {
        bytes[ii] = byte.Parse(a_strHex.Substring(2 * ii, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
      }

      return (bytes);
    }

    #endregion //---   Protected methods   ---------------------



    #region //---   Private methods   ---------------------

    /// <summary>
    /// A meta data line has the form KEY=value; the value is the rest of the line after the first '='.
    /// </summary>
    private void parseMetaDataLine(string a_strLine)
    {
      int nPos = a_strLine.IndexOf('=');
      if (nPos < 1)
      {
        throw (new FormatException("Neither a record nor a KEY=value line!"));
      }

      string strKey = a_strLine.Substring(0, nPos).Trim();
      IBaseMetaDataItem item = createMetaDataItem(strKey);
      if (null == item)
      {
        throw (new FormatException("Unknown meta data key \"" + strKey + "\"!"));
      }

      item.setValue(a_strLine.Substring(nPos + 1).Trim());
      this.metaDataDic.Add(strKey, item);
    }

    private static IBaseMetaDataItem createMetaDataItem(string a_strKey)
    {
      switch (a_strKey)
      {
        case CVersionMetaDataItem.ITEM_KEY:
          return (new CVersionMetaDataItem());
        case CSubVersionMetaDataItem.ITEM_KEY:
          return (new CSubVersionMetaDataItem());
        case CProtocolTypeMetaDataItem.ITEM_KEY:
          return (new CProtocolTypeMetaDataItem());
        case CBootloaderStringsMetaDataItem.ITEM_KEY:
          return (new CBootloaderStringsMetaDataItem());
        case CFirmwareDescriptionIndexMetaDataItem.ITEM_KEY:
          return (new CFirmwareDescriptionIndexMetaDataItem());
        default:
          return (null);
      }
    }

    /// <summary>
    /// Sorts the record data by address and joins adjacent pieces; overlapping data is an error.
    /// </summary>
    private void mergeBlocks()
    {
      if (0 == m_rawBlockList.Count)
      {
        throw (new FormatException("The file holds no data!"));
      }

      m_rawBlockList.Sort((a, b) => a.startAddress.CompareTo(b.startAddress));

      uint nStart = m_rawBlockList[0].startAddress;
      ulong nEnd = nStart;   // address behind the current block
      List<byte> dataList = new List<byte>();
      foreach (CHexDataBlock rawBlock in m_rawBlockList)
      {
        if (rawBlock.startAddress < nEnd)
        {
          throw (new FormatException(string.Format("Data overlap at address 0x{0:X8}!", rawBlock.startAddress)));
        }

        if (rawBlock.startAddress > nEnd)
        {
          m_hexDataBlockList.Add(new CHexDataBlock(nStart, dataList.ToArray()));
          dataList.Clear();
          nStart = rawBlock.startAddress;
        }

        dataList.AddRange(rawBlock.data);
        nEnd = (ulong)rawBlock.startAddress + (ulong)rawBlock.data.Length;
      }

      m_hexDataBlockList.Add(new CHexDataBlock(nStart, dataList.ToArray()));
      this.range = new CRange(m_hexDataBlockList[0].startAddress, (uint)(nEnd - 1));
    }

    private static void addSplitBlock(List<CHexDataBlock> a_blockList, byte[] a_buffer, ulong a_nStart, ulong a_nUsed, uint a_nPageSize)
    {
      ulong nLength = Math.Min((ulong)a_buffer.Length, ((a_nUsed + a_nPageSize - 1) / a_nPageSize) * a_nPageSize);
      byte[] data = new byte[nLength];
      Array.Copy(a_buffer, data, (int)nLength);
      a_blockList.Add(new CHexDataBlock((uint)a_nStart, data));
    }

    #endregion //---   Private methods   ---------------------



    #region //---   Private fields   ---------------------

    private List<CHexDataBlock> m_hexDataBlockList;
    private List<CHexDataBlock> m_rawBlockList;
    private bool m_bEndOfFile;

    #endregion //---   Private fields   ---------------------
  }
}
