// Stand-in for the wizard control of the Divelements WizardFramework (third-party control library,
// served by no package registry). Written from what CSUTForm uses: pages added to Controls, one shown at
// a time; Next/Previous follow NextPage/PreviousPage; switching raises BeforeDisplay on the target page
// (a handler that selects another page itself takes over), shows it, then raises AfterDisplay; the Next
// button turns into Finish where NextPage is null; the buttons follow the page's Allow* flags.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Divelements.WizardFramework
{
    public class Wizard : System.Windows.Forms.ContainerControl
    {
        private const int BANNER_HEIGHT = 64;
        private const int MARGIN_WIDTH = 164;
        private const int BUTTON_BAR_HEIGHT = 48;

        private WizardPageBase m_selectedPage;
        private WizardPageBase m_pendingPage;
        private FlowLayoutPanel m_ctrlButtonBar = new FlowLayoutPanel();
        private Button m_ctrlPreviousButton = new Button();
        private Button m_ctrlNextButton = new Button();
        private Button m_ctrlCancelButton = new Button();
        private string m_strNextText = "&Next >";
        private string m_strFinishText = "&Finish";

        public Wizard()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
            m_ctrlPreviousButton.Text = "< &Back";
            m_ctrlCancelButton.Text = "Cancel";
            // the bar is docked to the bottom; the buttons flow from the right edge
            m_ctrlButtonBar.Dock = DockStyle.Bottom;
            m_ctrlButtonBar.Height = BUTTON_BAR_HEIGHT;
            m_ctrlButtonBar.FlowDirection = FlowDirection.RightToLeft;
            m_ctrlButtonBar.Padding = new Padding(0, (BUTTON_BAR_HEIGHT - 23) / 2 - 3, 8, 0);
            foreach (Button button in new Button[] { m_ctrlCancelButton, m_ctrlNextButton, m_ctrlPreviousButton })
            {
                button.Size = new Size(75, 23);
                m_ctrlButtonBar.Controls.Add(button);
            }
            m_ctrlButtonBar.Paint += new PaintEventHandler(m_ctrlButtonBar_Paint);
            Controls.Add(m_ctrlButtonBar);
            m_ctrlPreviousButton.Click += new EventHandler(m_ctrlPreviousButton_Click);
            m_ctrlNextButton.Click += new EventHandler(m_ctrlNextButton_Click);
            m_ctrlCancelButton.Click += new EventHandler(m_ctrlCancelButton_Click);
            updatePage();
        }

        public Image BannerImage { get; set; }
        public Image MarginImage { get; set; }

        public WizardPageBase SelectedPage
        {
            get { return m_selectedPage; }
            set
            {
                m_pendingPage = value;
                if (value == m_selectedPage)
                {
                    return;
                }
                if (value != null)
                {
                    value.raiseBeforeDisplay();
                    // A BeforeDisplay handler that selected another page has shown that one already;
                    // one that selected the shown page has cancelled the switch.
                    if (m_pendingPage != value)
                    {
                        return;
                    }
                }
                m_selectedPage = value;
                foreach (Control control in Controls)
                {
                    if (control is WizardPageBase)
                    {
                        control.Visible = (control == value);
                    }
                }
                updatePage();
                if (value != null)
                {
                    value.raiseAfterDisplay();
                }
            }
        }

        public string NextText
        {
            get { return m_strNextText; }
            set { m_strNextText = value; updatePage(); }
        }
        public string PreviousText
        {
            get { return m_ctrlPreviousButton.Text; }
            set { m_ctrlPreviousButton.Text = value; }
        }
        public string FinishText
        {
            get { return m_strFinishText; }
            set { m_strFinishText = value; updatePage(); }
        }
        public string CancelText
        {
            get { return m_ctrlCancelButton.Text; }
            set { m_ctrlCancelButton.Text = value; }
        }

        public event EventHandler Cancel;
        public event EventHandler Finish;

        /// <summary>
        /// Sets the button texts and states from the shown page and redraws the header.
        /// </summary>
        internal void updatePage()
        {
            WizardPageBase page = m_selectedPage;
            m_ctrlNextButton.Text = (page != null && page.NextPage == null) ? m_strFinishText : m_strNextText;
            m_ctrlNextButton.Enabled = page != null && page.AllowMoveNext;
            m_ctrlPreviousButton.Enabled = page != null && page.AllowMovePrevious && page.PreviousPage != null;
            m_ctrlCancelButton.Enabled = page == null || page.AllowCancel;
            Invalidate();
        }

        private void m_ctrlButtonBar_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, m_ctrlButtonBar.Width, 0);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is WizardPageBase)
            {
                e.Control.Visible = (e.Control == m_selectedPage);
            }
        }

        private void m_ctrlNextButton_Click(object sender, EventArgs e)
        {
            if (m_selectedPage == null)
            {
                return;
            }
            if (m_selectedPage.NextPage == null)
            {
                if (Finish != null)
                {
                    Finish(this, EventArgs.Empty);
                }
                return;
            }
            SelectedPage = m_selectedPage.NextPage;
        }

        private void m_ctrlPreviousButton_Click(object sender, EventArgs e)
        {
            if (m_selectedPage != null && m_selectedPage.PreviousPage != null)
            {
                SelectedPage = m_selectedPage.PreviousPage;
            }
        }

        private void m_ctrlCancelButton_Click(object sender, EventArgs e)
        {
            if (Cancel != null)
            {
                Cancel(this, EventArgs.Empty);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int nBarTop = Height - BUTTON_BAR_HEIGHT;
            if (m_selectedPage == null)
            {
                return;
            }
            using (Font titleFont = new Font(Font.FontFamily, 12f, FontStyle.Bold))
            {
                if (m_selectedPage is FinishPage)
                {
                    // exterior page: margin image on the left, title beside it
                    Rectangle margin = new Rectangle(0, 0, MARGIN_WIDTH, nBarTop);
                    g.FillRectangle(SystemBrushes.Window, margin);
                    if (MarginImage != null)
                    {
                        g.DrawImage(MarginImage, margin);
                    }
                    g.DrawString(m_selectedPage.Text, titleFont, SystemBrushes.ControlText, new RectangleF(MARGIN_WIDTH + 12, 16, Width - MARGIN_WIDTH - 24, 48));
                }
                else
                {
                    // interior page: banner with title and description above the page
                    Rectangle banner = new Rectangle(0, 0, Width, BANNER_HEIGHT);
                    g.FillRectangle(SystemBrushes.Window, banner);
                    if (BannerImage != null)
                    {
                        g.DrawImage(BannerImage, new Rectangle(Width - BANNER_HEIGHT, 0, BANNER_HEIGHT, BANNER_HEIGHT));
                    }
                    g.DrawLine(SystemPens.ControlDark, 0, BANNER_HEIGHT, Width, BANNER_HEIGHT);
                    g.DrawString(m_selectedPage.Text, titleFont, SystemBrushes.WindowText, new RectangleF(16, 8, Width - BANNER_HEIGHT - 24, 22));
                    string strDescription = (m_selectedPage is WizardPage) ? ((WizardPage)m_selectedPage).Description : "";
                    g.DrawString(strDescription, Font, SystemBrushes.WindowText, new RectangleF(32, 32, Width - BANNER_HEIGHT - 40, 30));
                }
            }
        }
    }
}
