// Stand-in for the third-party FDT/DTM framework (IKS.DTM.*) that the device DTM (001) derives from.
// Only the members 001 calls, plus what its host (the FDT frame) reads: the installation path and
// the data model of a created DTM, and the device catalogue entries written at COM registration.
using System;
using Microsoft.Win32;

namespace IKS.DTM.FDT.CommBase
{
    internal static class CNamespaceMarker
    {
    }
}

namespace IKS.DTM.FDT.Runtime
{
    /// <summary>Run-time context handed to the data model of a DTM.</summary>
    public class CRTContext
    {
    }

    /// <summary>Context of one DTM instance.</summary>
    public class CDtmContext
    {
    }

    /// <summary>
    /// Enters DTM types into the device catalogue and removes them again. The catalogue is kept in the
    /// registry, one key per type GUID below catalogueKeyPath (HKEY_CURRENT_USER).
    /// </summary>
    public static class CRTRegisterServices
    {
        public const string catalogueKeyPath = @"Software\IKS\DTM\Catalogue";

        public enum RTCommProtocolId
        {
            cPRBusDTM = 0,
        }

        public static void Register(Type a_type, RTCommProtocolId a_protocolId)
        {
            using (RegistryKey entry = Registry.CurrentUser.CreateSubKey(catalogueKeyPath + @"\" + a_type.GUID.ToString("B")))
            {
                entry.SetValue("Type", a_type.FullName);
                entry.SetValue("Assembly", a_type.Assembly.Location);
                entry.SetValue("ProtocolId", a_protocolId.ToString());
            }
        }

        public static void Unregister(Type a_type)
        {
            Registry.CurrentUser.DeleteSubKeyTree(catalogueKeyPath + @"\" + a_type.GUID.ToString("B"), false);
        }
    }
}

namespace IKS.DTM.DeviceDTM.Business
{
    using IKS.DTM.FDT.Runtime;

    /// <summary>Data model of a DTM.</summary>
    public class CDtmDataModel
    {
    }

    /// <summary>
    /// Base of a device DTM: constructed with its context and installation path, then Create() asks the
    /// derived class for its data model.
    /// </summary>
    public abstract class CDeviceDtm
    {
        private readonly CDtmContext m_context;
        private readonly string m_strInstallationPath;
        private CDtmDataModel m_dataModel;

        protected CDeviceDtm(CDtmContext a_context, string a_strInstallationPath)
        {
            m_context = a_context;
            m_strInstallationPath = a_strInstallationPath;
        }

        public string InstallationPath
        {
            get { return m_strInstallationPath; }
        }

        public CDtmDataModel DataModel
        {
            get { return m_dataModel; }
        }

        protected void Create()
        {
            m_dataModel = CreateDataModel(new CRTContext());
        }

        protected abstract CDtmDataModel CreateDataModel(CRTContext a_rtContext);
    }
}

namespace IKS.DTM.FDT.DtmPb
{
    using IKS.DTM.DeviceDTM.Business;
    using IKS.DTM.FDT.Runtime;

    /// <summary>Data model of a PROFIBUS DTM.</summary>
    public class CProfibusDtmDataModel : CDtmDataModel
    {
        private readonly CRTContext m_context;

        public CProfibusDtmDataModel(CRTContext a_context)
        {
            m_context = a_context;
        }
    }
}

namespace IKS.DTM.DeviceDTM.Presentation
{
    /// <summary>GUI of a DTM, hosted by the frame as a control.</summary>
    public class CDtmActiveXInterface : System.Windows.Forms.UserControl
    {
    }
}
