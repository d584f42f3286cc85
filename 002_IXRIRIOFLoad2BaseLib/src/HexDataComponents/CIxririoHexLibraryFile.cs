using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
  /// <summary>
  /// A .saml library is a zip archive holding the firmware files (Intel HEX or S-records, with
  /// their KEY=value meta data lines) of one device; entries in folders are read as well.
  /// </summary>
  public class CIxririoHexLibraryFile
  {
    /// <summary>
    /// Loads every file of the library, sorted by start address. The file names of the loaded files
    /// are the entry names; the storage keeps the library's path.
    /// </summary>
    public static CFirmwareFileStorage unsamlFirmwareFiles(string a_strSamlFileName)
    {
      SortedList<uint, CBaseHexFile> firmwareFilesList = new SortedList<uint, CBaseHexFile>();
      try
      {
        using (ZipFile zipFile = new ZipFile(a_strSamlFileName))
        {
          foreach (ZipEntry entry in zipFile)
          {
            if (!entry.IsFile)
            {
              continue;
            }

            CBaseHexFile firmwareFile = CHexFileFactory.createObject(entry.Name, () => zipFile.GetInputStream(entry));
            using (Stream stream = zipFile.GetInputStream(entry))
            {
              firmwareFile.loadHexFile(stream);
            }

            firmwareFilesList.Add(firmwareFile.range.startAddress, firmwareFile);
          }
        }
      }
      catch (Exception ex)
      {
        throw (new Exception(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("CouldNotLoadFirmwareFile"), ex));
      }

      CBaseHexFile[] firmwareFilesArray = new CBaseHexFile[firmwareFilesList.Count];
      firmwareFilesList.Values.CopyTo(firmwareFilesArray, 0);

      return (new CFirmwareFileStorage(firmwareFilesArray, a_strSamlFileName));
    }
  }
}
