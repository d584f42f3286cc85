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
using System.Windows;

namespace IXRIRIO.CommonWPFControls
{
    public class CBeforeBitFieldItemStateChangeEventArgs : System.Windows.RoutedEventArgs
    {
        public CBeforeBitFieldItemStateChangeEventArgs(RoutedEvent a_routedEvent, IList<bool?> a_potentialStates) { }
    }
}
