using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using System.Drawing;

namespace Divelements.WizardFramework
{
    public class WizardPage : WizardPageBase
    {
        public WizardPage() { }
        public string Description { get; set; }
    }
}
