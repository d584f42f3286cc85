using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Reflection;
using System.Drawing;

namespace Divelements.WizardFramework
{
    public class Wizard : System.Windows.Forms.ContainerControl
    {
        public Wizard() { }
        public Image BannerImage { get; set; }
        public Image MarginImage { get; set; }
        public WizardPageBase SelectedPage { get; set; }
        public string NextText { get; set; }
        public string PreviousText { get; set; }
        public string FinishText { get; set; }
        public string CancelText { get; set; }
        public event EventHandler Cancel;
        public event EventHandler Finish;
    }
}
