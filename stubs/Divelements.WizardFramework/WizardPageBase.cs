// Stand-in for the wizard page base of the Divelements WizardFramework (third-party control library,
// served by no package registry). Only the members CSUTForm uses: page links, the Allow* flags that
// set the wizard's buttons, and the display events the Wizard raises when it switches pages.
using System;
using System.Windows.Forms;

namespace Divelements.WizardFramework
{
    public abstract class WizardPageBase : System.Windows.Forms.Panel
    {
        private bool m_bAllowCancel = true;
        private bool m_bAllowMoveNext = true;
        private bool m_bAllowMovePrevious = true;

        public WizardPageBase NextPage { get; set; }
        public WizardPageBase PreviousPage { get; set; }

        public bool AllowCancel
        {
            get { return m_bAllowCancel; }
            set { m_bAllowCancel = value; updateWizard(); }
        }
        public bool AllowMoveNext
        {
            get { return m_bAllowMoveNext; }
            set { m_bAllowMoveNext = value; updateWizard(); }
        }
        public bool AllowMovePrevious
        {
            get { return m_bAllowMovePrevious; }
            set { m_bAllowMovePrevious = value; updateWizard(); }
        }

        public event EventHandler BeforeDisplay;
        public event EventHandler AfterDisplay;

        internal void raiseBeforeDisplay()
        {
            if (BeforeDisplay != null)
            {
                BeforeDisplay(this, EventArgs.Empty);
            }
        }

        internal void raiseAfterDisplay()
        {
            if (AfterDisplay != null)
            {
                AfterDisplay(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lets the wizard redraw its header and buttons when texts or flags of the shown page change.
        /// </summary>
        protected void updateWizard()
        {
            Wizard wizard = Parent as Wizard;
            if (wizard != null && wizard.SelectedPage == this)
            {
                wizard.updatePage();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            updateWizard();
        }
    }
}
