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
    public class CTimeProgramControl : System.Windows.Controls.UserControl
    {
        internal CBitFieldControl m_ctrlBitFieldControl;
        internal CheckBox m_ctrlCheckBox;
        public static string markedTimePeriodCountExceededText { get; set; }
        public static string noMarkedTimePeriodText { get; set; }
        public string weekDayNameString { set { } }
        public string hexEncodedString { get; set; }
        public bool isTimePeriodFailure { get; }
        public void init(string a_strHex) { throw new System.NotImplementedException(); }
        public void validate() { throw new System.NotImplementedException(); }
        public static IList<bool> convertHexStringToBoolList(string a_strHex) { throw new System.NotImplementedException(); }
        public static string convertBoolListToHexString(IList<bool> a_list) { throw new System.NotImplementedException(); }
        public static SortedList<int, int> convertBoolListToOnOffSwitchPoints(IList<bool> a_list) { throw new System.NotImplementedException(); }
        public static IList<bool> convertOnOffSwitchPointsToBoolList(SortedList<int, int> a_switchPoints) { throw new System.NotImplementedException(); }
        public static IList<string> convertBoolListToDisplayStringList(IList<bool> a_list) { throw new System.NotImplementedException(); }
        public static string createTimeString(int a_nQuarter) { throw new System.NotImplementedException(); }
    }
}
