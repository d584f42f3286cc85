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
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.MemopenAddOn
{
    internal class CLoggingHeaderChoiceEntry : CHeaderChoiceEntry
    {
        public IList<CLoggingEntry> loggingEntries { get; }
        public int selectedIndex { get; set; }
    }
}
