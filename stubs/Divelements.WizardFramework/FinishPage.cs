using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using System.Drawing;

namespace Divelements.WizardFramework
{
    public class FinishPage : WizardPageBase
    {
        public FinishPage() { }
        public string FinishText { get; set; }
        public string ProceedText { get; set; }
    }
}
