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
    public class CInstallObject
    {
        public delegate void ModuleInstallationProgressDelegate(object a_sender, CInstallObject.CModuleInstallationProgressEventArgs a_args);
        public class CModuleInstallationProgressEventArgs : EventArgs
        {
            public CModuleInstallationProgressEventArgs(string a_strText, int a_nValue, int a_nMaxValue) { }
            public string text { get; }
            public int Value { get; }
            public int maxValue { get; }
        }
    }
}
