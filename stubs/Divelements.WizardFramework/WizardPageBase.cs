using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using System.Drawing;

namespace Divelements.WizardFramework
{
    public abstract class WizardPageBase : System.Windows.Forms.Panel
    {
        public WizardPageBase NextPage { get; set; }
        public WizardPageBase PreviousPage { get; set; }
        public bool AllowCancel { get; set; }
        public bool AllowMoveNext { get; set; }
        public bool AllowMovePrevious { get; set; }
        public event EventHandler BeforeDisplay;
        public event EventHandler AfterDisplay;
    }
}
