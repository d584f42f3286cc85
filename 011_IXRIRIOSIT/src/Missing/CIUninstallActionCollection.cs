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
    public class CIUninstallActionCollection : System.Collections.CollectionBase
    {
        public IUninstallAction this[int a_nIndex] { get { throw new System.NotImplementedException(); } set { throw new System.NotImplementedException(); } }
        public int Add(IUninstallAction a_action) { throw new System.NotImplementedException(); }
        public void sort() { throw new System.NotImplementedException(); }
    }
}
