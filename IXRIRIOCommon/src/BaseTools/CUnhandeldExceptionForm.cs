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
using System.Windows.Forms;

namespace IXRIRIO.BaseTools
{
    public class CUnhandeldExceptionForm : System.Windows.Forms.Form
    {
        public CUnhandeldExceptionForm(Exception a_exception) { }
    }
}
