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
    public class CFormatNumberConverter : System.Windows.Data.IValueConverter
    {
        public CFormatNumberConverter() { }
        public int decimalPlaces { get; set; }
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture) { throw new System.NotImplementedException(); }
        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture) { throw new System.NotImplementedException(); }
    }
}
