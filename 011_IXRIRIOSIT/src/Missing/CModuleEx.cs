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
    public class CModuleEx
    {
        public CModuleEx() { }
        public virtual void setName(string a_strName) { throw new System.NotImplementedException(); }
        public virtual void setLanguage(string a_strLanguage) { throw new System.NotImplementedException(); }
        public virtual void setInstallPath(string a_strInstallPath) { throw new System.NotImplementedException(); }
        public virtual void addUninstallStepsBeforeUninstall() { throw new System.NotImplementedException(); }
        public virtual void addUninstallStepsAfterUninstall() { throw new System.NotImplementedException(); }
    }
}
