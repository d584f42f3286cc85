/*
 * Plays a looping wait animation by cross-fading through nine images taken from resources. Pic0
 * shows the current frame and Pic1 the next one, fading from transparent to opaque; when each fade
 * completes, the position moves on by one modulo nine and the pair is reloaded, so the frame just
 * faded in becomes the steady one. Becoming visible restarts the cycle at frame 0, and becoming
 * hidden clears m_bAnimating, which stops the chain at the next completed fade.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using IXRIRIO.BaseTools;

namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// Interaction logic for CWaitAnimation.xaml
	/// </summary>
	public partial class CWaitAnimation : UserControl
	{
        /// <summary>
        /// Duration of one full pass through all frames, in milliseconds.
        /// </summary>
        public static readonly DependencyProperty roundTimeProperty = DependencyProperty.Register("roundTime", typeof(Int32), typeof(CWaitAnimation), new FrameworkPropertyMetadata(1000, FrameworkPropertyMetadataOptions.None));
        public int roundTime
        {
            get { return (int)GetValue(roundTimeProperty); }
            set { SetValue(roundTimeProperty, value); }
        }
        ImageSource[] m_imageSources = new ImageSource[9];
        bool m_bAnimating = false;
        DoubleAnimation m_fadeAnimation;
        int m_nPos = 0;

		public CWaitAnimation()
		{
			this.InitializeComponent();
            for (int i = 0; i < 9; i++)
            {
                // FindResource throws if a key is missing, so all nine image resources must be
                // reachable when the control is constructed.
                m_imageSources[i] = (ImageSource)FindResource("Loading_Blue_" + i + "_Image");
            }
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(CWaitAnimation_IsVisibleChanged);
        }

        void CWaitAnimation_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(IsVisible)
            {
                startAnimation();
            }
            else
            {
                m_bAnimating = false;
            }
        }
        void startAnimation()
        {
            m_nPos = 0;
            m_bAnimating = true;
            setPics();
            startAnimationOfPic1();
        }
        void setPics()
        {
            m_ctrlPic0.Source = m_imageSources[m_nPos];
            int nextpos = (m_nPos + 1) % m_imageSources.Length;
            m_ctrlPic1.Source = m_imageSources[nextpos];
        }
        private void startAnimationOfPic1()
        {
            if (m_fadeAnimation != null)
            {
                // Removes the previous fade from Pic1 before a new one is attached.
                m_ctrlPic1.BeginAnimation(Image.OpacityProperty,null);
            }
            // Each fade gets an equal share of a round: with the default 1000 ms, 1000/9 ≈ 111.1
            // rounds to 111 ms.
            int fadetime = (int)Math.Round((double)roundTime/(double)m_imageSources.Length);

            m_fadeAnimation = new DoubleAnimation();
            m_fadeAnimation.From = 0.0;
            m_fadeAnimation.To = 1.0;
            m_fadeAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, fadetime));
            m_fadeAnimation.Completed += new EventHandler(da_Completed);
            m_ctrlPic1.BeginAnimation(Image.OpacityProperty, m_fadeAnimation);

        }
        void da_Completed(object sender, EventArgs e)
        {
            // Hiding only stops the chain here, after the current fade finishes, rather than
            // cutting it off at once.
            if (!m_bAnimating)
            {
                return;
            }
            m_nPos++;
            m_nPos %= m_imageSources.Length;
            setPics();
            startAnimationOfPic1();
        }
	}
}
