using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;
using System.IO;
using System.Windows.Forms;
using IXRIRIO.ResourceManager;

namespace IXRIRIO.SIT
{
    public interface IUninstallAction
    {
        int uninstallSortId { get; }
        bool uninstall();
        void setUninstallPath(string a_strUninstallPath);
        string getUninstallText();
    }
}
