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
using IXRIRIO.MemopenAddOn;

namespace MemopenAddOn
{
    internal class CLoggingDlg : System.Windows.Window
    {
        public CLoggingDlg(CWPFLanguageResourceManager a_rm, TLoggingHeader a_loggingHeader, CMempenLoggingDatabase a_loggingDatabase, IEasyCommunicationAdapter a_adapter, IApplicationRemoteControl a_remoteControl, IMessageBoxProvider a_messageBoxProvider, IBaseDatabase a_database) { }
    }
}
