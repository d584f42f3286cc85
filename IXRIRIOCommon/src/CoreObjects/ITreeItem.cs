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
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommunicationDatabase;

namespace IXRIRIO.CoreObjects
{
    public interface ITreeItem
    {
        string Value { get; set; }
        string name { get; }
        int intValue { get; set; }
        double doubleValue { get; set; }
        string defaultValue { get; }
        int iconIndex { get; }
        TTreeItemFlags treeItemFlags { get; set; }
    }
}
