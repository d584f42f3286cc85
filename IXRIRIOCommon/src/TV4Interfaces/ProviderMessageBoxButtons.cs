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
using IXRIRIO.CommunicationDatabase;
using System.Windows;

namespace IXRIRIO.TV4Interfaces
{
    public enum ProviderMessageBoxButtons
    {
        OK = 0,
        OK_Cancel = 1,
    }
}
