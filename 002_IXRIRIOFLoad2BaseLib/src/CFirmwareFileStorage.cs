/*
 * Groups the firmware files of one update. It checks that all files share a bootloader protocol
 * and agree on whether they carry multi-processor metadata. loadFromFirmwareFiles either unpacks a
 * single .saml file or loads each named hex file and orders the files by start address. The result
 * exposes the files together with the protocol, the multi-processor flag and an optional SAML file
 * name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.FLoad2BaseLib.HexDataComponents;
using IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData;

namespace IXRIRIO.FLoad2BaseLib
{
  public class CFirmwareFileStorage
  {
    #region Construction

    /// <summary>
    /// Used for plain hex files, which have no SAML file name.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    private CFirmwareFileStorage(CBaseHexFile[] a_firmwareFiles)
      : this(a_firmwareFiles, null)
    {
    }

    /// <summary>
    /// Throws for a null or empty array, for differing protocols, or for a mix of files with and
    /// without FW_DESC_INDEX.
    /// </summary>
    internal CFirmwareFileStorage(CBaseHexFile[] a_firmwareFiles, string a_strSamlFileName)
    {
      if ((null == a_firmwareFiles) || (a_firmwareFiles.Length < 1))
      {
        throw (new ArgumentNullException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("MissingFirmwareFiles")));
      }

      this.bootloaderProtocol = CBootloaderProtocol.Variants.Unknown;
      this.isMultiProcessorSupporting = false;

      bool? bMultiProcSupport = null;    // to detect variances among the firmware file items
      foreach (CBaseHexFile firmwareFile in a_firmwareFiles)
      {
        // While the protocol is still Unknown, the next file's protocol is taken; once a known
        // protocol is set, every later file must match it exactly.
        if (CBootloaderProtocol.Variants.Unknown == this.bootloaderProtocol)
        {
          this.bootloaderProtocol = CBootloaderProtocol.getProtocolTypeOfFile(firmwareFile);
        }
        else if (this.bootloaderProtocol != CBootloaderProtocol.getProtocolTypeOfFile(firmwareFile))
        {
          throw (new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("MismatchingBootloaderProtocols")));
        }

        if (null == bMultiProcSupport)
        {
          bMultiProcSupport = firmwareFile.metaDataDic.ContainsKey("FW_DESC_INDEX");
        }
        else if (bMultiProcSupport != (firmwareFile.metaDataDic.ContainsKey("FW_DESC_INDEX")))
        {
          throw (new ArgumentException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("MismatchingMultiProcessorSupport")));
        }
      }

      this.firmwareFiles = a_firmwareFiles;
      this.samlFileName = a_strSamlFileName;
      // Value always has a value here, because the array holds at least one file.
      this.isMultiProcessorSupporting = bMultiProcSupport.Value;
    }

    #endregion


    #region Properties

    public CBootloaderProtocol.Variants bootloaderProtocol {
      get; private set;
    }

    public CBaseHexFile[] firmwareFiles
    {
      get; private set;
    }

    public bool isMultiProcessorSupporting
    {
      get; private set;
    }

    public string samlFileName
    {
      get; private set;
    }

    #endregion


    #region Static methods

    public static CFirmwareFileStorage loadFromFirmwareFiles(string[] a_strFirmwareFileNames)
    {
      if ((null == a_strFirmwareFileNames) || (a_strFirmwareFileNames.Length < 1))
      {
        throw (new ArgumentNullException(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("MissingFirmwareFiles")));
      }

      // handle single SAML file
      if ((1 == a_strFirmwareFileNames.Length) && (".saml" == Path.GetExtension(a_strFirmwareFileNames[0])))
      {
        return (CIxririoHexLibraryFile.unsamlFirmwareFiles(a_strFirmwareFileNames[0]));
      }

      // handle bunch of firmware file names
      SortedList<uint, CBaseHexFile> firmwareFilesList = new SortedList<uint, CBaseHexFile>();

      foreach (string strFileName in a_strFirmwareFileNames)
      {
        CBaseHexFile firmwareFile = CHexFileFactory.createObject(strFileName);
        try
        {
          using (FileStream fileStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
          {
            firmwareFile.loadHexFile(fileStream);
          }

          // A second file with the same start address makes Add throw; the catch below wraps that
          // error like any other load failure.
          firmwareFilesList.Add(firmwareFile.range.startAddress, firmwareFile);
        }
        catch (Exception ex)
        {
          // Errors from opening, parsing or adding a file are wrapped with a localized message,
          // keeping the original error as the inner exception.
          throw (new Exception(CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("CouldNotLoadFirmwareFile"), ex));
        }
      }

      CBaseHexFile[] firmwareFilesArray = new CBaseHexFile[firmwareFilesList.Count];
      for (int ii = 0; ii < firmwareFilesList.Count; ii++)
      {
        firmwareFilesArray[ii] = firmwareFilesList.Values[ii];
      }

      return (new CFirmwareFileStorage(firmwareFilesArray));
    }

    #endregion
  }
}
