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

namespace IXRIRIO.LittleTools
{
    public class CProgressChangedEventArgs : EventArgs
    {
        public CProgressChangedEventArgs(int a_nProgress, string a_strActionText, bool a_bIsError) { }
        public int progress { get; }
        public string actionText { get; }
        public bool isError { get; }
    }
}
