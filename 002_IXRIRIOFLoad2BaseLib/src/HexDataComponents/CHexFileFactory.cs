using System;
using System.IO;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  public static class CHexFileFactory
  {
    /// <summary>
    /// Picks the parser by the extension (.s19, .s28, .s37, .srec, .mot are S-records, .hex is Intel
    /// HEX), otherwise by the first character of the file: 'S' for S-records, else Intel HEX. The
    /// file is not loaded here.
    /// </summary>
    public static CBaseHexFile createObject(string a_strFileName)
    {
      if (string.IsNullOrEmpty(a_strFileName))
      {
        throw (new ArgumentNullException("The file name may not be null or empty!"));
      }

      return (createObject(a_strFileName, File.Exists(a_strFileName) ? () => (Stream)File.OpenRead(a_strFileName) : (Func<Stream>)null));
    }

    /// <summary>
    /// Same choice as <see cref="createObject(string)"/>; a_openStream opens the content (null if
    /// there is none to look at).
    /// </summary>
    internal static CBaseHexFile createObject(string a_strFileName, Func<Stream> a_openStream)
    {
      switch (Path.GetExtension(a_strFileName).ToLowerInvariant())
      {
        case ".hex":
          return (new CIntelHexFile(a_strFileName));
        case ".s19":
        case ".s28":
        case ".s37":
        case ".srec":
        case ".mot":
          return (new CMotorolaHexFile(a_strFileName));
      }

      if (null != a_openStream)
      {
        using (Stream stream = a_openStream())
        {
          if ('S' == stream.ReadByte())
          {
            return (new CMotorolaHexFile(a_strFileName));
          }
        }
      }

      return (new CIntelHexFile(a_strFileName));
    }
  }
}
