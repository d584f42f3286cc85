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
    internal class CReadWriteStatusMemoPenCommand : CMemoPenBaseCommand
    {
        public CReadWriteStatusMemoPenCommand(IBaseDatabase a_database, CWPFLanguageResourceManager a_rm) : base(a_database, a_rm) { }
        internal void readWriteStatus() { throw new System.NotImplementedException(); }
    }
}
