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
    internal class CHeaderChoiceEntry
    {
        public byte rawValue { get; set; }
        public string text { get; set; }
        public bool isVisible { get; set; }
        public bool isSelected { get; set; }
    }
}
