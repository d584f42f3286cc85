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
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisE71Functions
{
    public class CDistrictHeatingManualLevelDialog : System.Windows.Window
    {
        public CDistrictHeatingManualLevelDialog() { }
        internal Border m_ctrlManualLevelMainBorder;
    }
}
