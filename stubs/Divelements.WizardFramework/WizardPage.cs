// Stand-in for the interior page of the Divelements WizardFramework (third-party, no registry serves it):
// a page whose title (Text) and Description the Wizard draws in the banner above it.
using System;

namespace Divelements.WizardFramework
{
    public class WizardPage : WizardPageBase
    {
        private string m_strDescription = "";

        public WizardPage()
        {
        }

        public string Description
        {
            get { return m_strDescription; }
            set { m_strDescription = value; updateWizard(); }
        }
    }
}
