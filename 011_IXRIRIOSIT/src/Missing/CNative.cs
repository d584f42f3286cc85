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
    public static class CNative
    {
        public static string getFolderPath(Environment.SpecialFolder a_folder, TPlatform a_platform) { throw new System.NotImplementedException(); }
        public static void ExitSystem(uint a_nFlags, uint a_nReason) { throw new System.NotImplementedException(); }
    }
}
