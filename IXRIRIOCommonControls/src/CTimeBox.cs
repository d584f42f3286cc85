using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace IXRIRIO.Common.Controls
{
    public class CTimeBox : System.Windows.Controls.Control
    {
        public CTimeBox() { }
        public TimeSpan timeSpan { get; set; }
    }
}
