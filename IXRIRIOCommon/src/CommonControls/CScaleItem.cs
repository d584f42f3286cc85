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

namespace IXRIRIO.CommonControls
{
    public class CScaleItem
    {
        public double lineHeight { get; set; }
        public double lineThickness { get; set; }
        public string value { get; set; }
    }
}
