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
    public interface ITV4AddOn
    {
        IList<IAddOnWindow> addOnWindows { get; }
        IList<IAddOnMenuItem> addOnMenuItems { get; }
        IList<IAddOnToolBarItem> addOnToolBarItems { get; }
        IList<IAddOnListViewColumn> addOnListViewColumns { get; }
        void setDatabase(IBaseDatabase a_database);
        void setRegistryPath(string a_strRegistryPath);
        void startAddOn();
        void startAddOnsCompleted();
    }
}
