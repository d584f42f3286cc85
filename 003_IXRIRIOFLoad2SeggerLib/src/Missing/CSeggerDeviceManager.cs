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
using IXRIRIO.FLoad2BaseLib;

namespace IXRIRIO.FLoad2SeggerLib
{
    public partial class CSeggerDeviceManager : CBaseDeviceManager
    {
        public override void setFirmwareFiles(CFirmwareFileStorage a_firmwareFileStorage) { throw new System.NotImplementedException(); }
        private bool executeUserFeedbackRequiringPreUpdateChecks() { throw new System.NotImplementedException(); }
    }
}
