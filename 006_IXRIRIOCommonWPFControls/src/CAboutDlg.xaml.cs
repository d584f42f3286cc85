using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using IXRIRIO.PureBaseTools;
using System.Windows.Markup;

namespace IXRIRIO.CommonWPFControls
{
	public partial class CAboutDlg : Window 
	{
        /// <summary>
        /// Registered as a dependency property so XAML can bind to it; it starts as false.
        /// </summary>
        public static readonly DependencyProperty showHomepageLinkProperty = DependencyProperty.Register("showHomepageLink", typeof(Boolean), typeof(CAboutDlg), new UIPropertyMetadata (false));
        public bool showHomepageLink
        {
            get { return (bool)GetValue(showHomepageLinkProperty); }
            set { SetValue(showHomepageLinkProperty, value); }
        }

        /// <summary>
        /// if a-path is not set then it will show the version of the currently running program - otherwise it will get the version string from the given registry path
        /// </summary>
        public string SITRegistryPath { get; set; }


        public CAboutDlg()
		{
            InitializeComponent();
            // Bindings in the window's XAML resolve against the dialog itself, which is how
            // dependency properties such as showHomepageLink reach the markup.
            DataContext = this;
            CWPFCommonLanguages.rm.translateObject(this);
		}

        void setRenderTier()
        {
            // RenderCapability.Tier keeps the tier in its high word, so shifting right by 16 gives
            // 0, 1 or 2.
            int renderTier = System.Windows.Media.RenderCapability.Tier >> 16;
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Avalon.Graphics");
            if ( key != null )
            {
                object hwAccelerationValue = key.GetValue("DisableHWAcceleration");
                // A nonzero DisableHWAcceleration value means hardware rendering is switched off
                // for this user, so tier 0 is reported whatever the graphics card offers.
                if (hwAccelerationValue != null && (int)hwAccelerationValue != 0)
                {
                    renderTier = 0;
                }
                key.Close();
            }
            // Tier 0 is shown in red, tier 1 in yellow, and anything higher in light green.
            if (renderTier == 0)
            {
                m_ctrlRenderTierTextBox.Text = CWPFCommonLanguages.rm.getString("strTier0Rendering");
                m_ctrlRenderTierTextBox.Background = Brushes.Red;
            }
            else if (renderTier == 1)
            {
                m_ctrlRenderTierTextBox.Text = CWPFCommonLanguages.rm.getString("strTier1Rendering");
                m_ctrlRenderTierTextBox.Background = Brushes.Yellow;
            }
            else
            {
                m_ctrlRenderTierTextBox.Text = CWPFCommonLanguages.rm.getString("strTier2Rendering");
                m_ctrlRenderTierTextBox.Background = Brushes.LightGreen;
            }
		}

        void setProductDesc()
        {
            Object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            // If the entry assembly has no description attribute, the text block keeps whatever
            // XAML gave it.
            if (attributes != null && attributes.Length > 0)
            {
                m_ctrlDescTextBlock.Text = ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        void setProductName()
        {
            Object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                m_ctrlProductTextBlock.Text = ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }
        void setCLRVersion()
        {
            // The bitness is pointer size times eight, so a 64-bit process gives IntPtr.Size 8 and
            // the text ends in "(64 Bit)".
            m_ctrlNetVersionTextBox.Text = "v" + System.Environment.Version.ToString() + " (" + (IntPtr.Size * 8).ToString() + " Bit)";
        }

        void setVersion()
        {
            // With no registry path, the version is the entry assembly's version; otherwise a
            // packed integer is read from the named subkey under LocalMachine.
            if (String.IsNullOrEmpty(SITRegistryPath))
            {
                Assembly myapp = Assembly.GetEntryAssembly();
                m_ctrlProgramVersionTextBox.Text = "v" + myapp.GetName().Version.ToString();
            }
            else
            {
                RegistryKey rkey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\IXRIRIO AG\\SIT\\" + SITRegistryPath);
                // If the subkey is absent, the version text is left unchanged.
                if (rkey != null)
                {
                    int myversion = (int)rkey.GetValue("Version");
                    rkey.Close();
                    Version ver = splitVersionParts(myversion);
                    // Minor is padded to two digits and build to five, so Version(1, 2, 345) shows
                    // as "v1.02.00345".
                    m_ctrlProgramVersionTextBox.Text = "v" + ver.Major.ToString() + "." + ver.Minor.ToString("00") + "." + ver.Build.ToString("00000");
                }
            }
        }
        /// <summary>
        /// Splits a packed decimal version into major, minor and build. For 12345678, which is at
        /// least 1000000: 12345678/10000000 gives 1, (12345678%10000000)/100000 gives 23, and
        /// 12345678%100000 gives 45678. For 102345: 102345/100000 gives 1, (102345%100000)/1000
        /// gives 2, and 102345%1000 gives 345.
        /// </summary>
        static Version splitVersionParts(int a_nVersion)
        {
            if (a_nVersion >= 1000000)
            {
                return new Version(a_nVersion / 10000000, (a_nVersion % 10000000) / 100000, (a_nVersion % 100000));
            }
            return new Version(a_nVersion / 100000, (a_nVersion % 100000) / 1000, (a_nVersion % 1000));
        }
        void setCopyright()
        {
            Object[] copyRightArray = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            if ((copyRightArray != null) && (copyRightArray.Length > 0))
            {
                m_ctrlCopyRightLabel.Text = ((AssemblyCopyrightAttribute)copyRightArray[0]).Copyright;
            }
        }

        private void m_ctrlHomePageIxririoHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a URI string hands it to the system's default handler for that
            // scheme.
            Process.Start(m_ctrlHomePageIxririoHyperlink.NavigateUri.ToString());
        }

        void setBetaAssembiesList()
        {
            string betaStr = "";
            // The list box and its caption are only made visible when the app domain counts as
            // beta; otherwise only an empty suffix is appended.
            if (BetaVersionAttribute.isBetaAppDomain())
            {
                m_ctrlBetaAssembliesTextBlock.Visibility = Visibility.Visible;
                m_ctrlBetaAssembliesListBox.Visibility = Visibility.Visible;
                betaStr = " BETA";
                Assembly[] assArray = AppDomain.CurrentDomain.GetAssemblies();
                foreach (Assembly ass in assArray)
                {
                    if (BetaVersionAttribute.isAssemblyBeta(ass))
                    {
                        string strAssemblyEntry = ass.ToString();
                        // Drops the first eight characters of the code-base URI and turns forward
                        // slashes into backslashes to get a local path; if no file exists there,
                        // the entry is listed without a date.
                        string filename = ass.CodeBase.Substring(8).Replace("/", "\\");
                        if (File.Exists(filename))
                        {
                            FileInfo info = new FileInfo(filename);
                            DateTime date = info.LastWriteTime;
                            strAssemblyEntry += ", Date=" + date.Date.ToShortDateString();
                        }
                        m_ctrlBetaAssembliesListBox.Items.Add(strAssemblyEntry);
                    }

                }
            }
            // Appends to the text set by setProductName, so this must run after it.
            m_ctrlProductTextBlock.Text += betaStr;
        }

        void setSourceCodeRev()
        {
            Object[] SourceAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(SourceCodeRevisionAttribute), false);
            if (SourceAttributes.Length > 0)
            {
                SourceCodeRevisionAttribute attr = (SourceCodeRevisionAttribute)SourceAttributes[0];
                // Appends to the text set by setVersion, so it has to follow it.
                m_ctrlProgramVersionTextBox.Text += " (" + attr.sourceCodeRevInfo + ")";
            }
        }

        /// <summary>
        /// The order matters: setVersion must precede setSourceCodeRev, and setProductName must
        /// precede setBetaAssembiesList, since the later steps extend text written by the earlier
        /// ones.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            setCopyright();
            setVersion();
            setCLRVersion();
            setProductName();
            setProductDesc();
            setRenderTier();
            setBetaAssembiesList();
            setSourceCodeRev();
        }
    }
}
