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

namespace IXRIRIO.LittleTools
{
    public class CEventHandlerEvent : CBaseEvent
    {
        public CEventHandlerEvent(object a_sender, EventHandler a_handler, string a_strId) { }
        public override string id { get; }
        protected override void raise() { throw new System.NotImplementedException(); }
    }
}
