// Stand-in for the finish page of the Divelements WizardFramework (third-party, no registry serves it):
// an exterior page beside the margin image; the Wizard draws its title (Text), the page draws FinishText
// at its top and ProceedText at its bottom.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Divelements.WizardFramework
{
    public class FinishPage : WizardPageBase
    {
        private string m_strFinishText = "";
        private string m_strProceedText = "";

        public FinishPage()
        {
            NextPage = null;
        }

        public string FinishText
        {
            get { return m_strFinishText; }
            set { m_strFinishText = value; Invalidate(); }
        }

        public string ProceedText
        {
            get { return m_strProceedText; }
            set { m_strProceedText = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Brush brush = new SolidBrush(ForeColor))
            {
                e.Graphics.DrawString(m_strFinishText, Font, brush, new RectangleF(0, 0, Width, Height / 2));
                SizeF size = e.Graphics.MeasureString(m_strProceedText, Font, Width);
                e.Graphics.DrawString(m_strProceedText, Font, brush, new RectangleF(0, Height - size.Height - 2, Width, size.Height + 2));
            }
        }
    }
}
