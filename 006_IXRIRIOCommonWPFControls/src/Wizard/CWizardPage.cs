/*
 * Defines wizard pages and a converter for their navigation buttons. CWizardBasePage links pages
 * into a chain through nextPage and prevPage and derives read-only start and finish flags from
 * whether those links are set. It also raises enter, leave and leave-preview events when code in
 * this assembly calls its internal raisers. CWizardPage adds a title, a description, images and
 * texts as dependency properties and fills itself from a resource template, while the content
 * written inside it in XAML goes to innerContent. CEnableButtonConverter combines a current page
 * with an allow flag into one enable value.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls.Wizard
{
	/// <summary>
	/// Because of ContentProperty, child content written in XAML lands in innerContent, which
	/// leaves Content free for the template the constructor loads.
	/// </summary>
	[DebuggerDisplay("CWizardPage: Title={title}")]
	[ContentProperty("innerContent")]
    public class CWizardPage : CWizardBasePage
    {
        /// <summary>
        /// Title and description default to empty strings; the image, content and text properties
        /// default to null.
        /// </summary>
        public static readonly DependencyProperty titleProperty = DependencyProperty.Register("title", typeof(string), typeof(CWizardPage), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.None));
        public static readonly DependencyProperty titleDescProperty = DependencyProperty.Register("titleDesc", typeof(string), typeof(CWizardPage), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.None));
        public static readonly DependencyProperty logoImageSourceProperty = DependencyProperty.Register("logoImageSource", typeof(ImageSource), typeof(CWizardPage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        public static readonly DependencyProperty borderImageSourceProperty = DependencyProperty.Register("borderImageSource", typeof(ImageSource), typeof(CWizardPage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        public static readonly DependencyProperty innerContentProperty = DependencyProperty.Register("innerContent", typeof(object), typeof(CWizardPage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        /// <summary>
        /// Both text properties share one change handler role: recomputing hasBottomAreaContent.
        /// </summary>
        public static readonly DependencyProperty pageTextProperty = DependencyProperty.Register("pageText", typeof(string), typeof(CWizardPage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, pageTextChanged));
        public static readonly DependencyProperty bottomTextProperty = DependencyProperty.Register("bottomText", typeof(string), typeof(CWizardPage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, bottomTextChanged));
        /// <summary>
        /// Read-only to outside code: only this class can write it, through the key, while bindings
        /// read it through hasBottomAreaContentProperty.
        /// </summary>
        private static readonly DependencyPropertyKey hasBottomAreaContentPropertyKey = 
            DependencyProperty.RegisterReadOnly("hasBottomAreaContent", typeof(bool), typeof(CWizardPage), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        public static readonly DependencyProperty hasBottomAreaContentProperty =
            CWizardPage.hasBottomAreaContentPropertyKey.DependencyProperty;

        /// <summary>
        /// The dictionary is merged before FindResource so that the key can resolve through this
        /// page's own resources; FindResource throws if no resource named wizardPageContent is
        /// found. Content is then set to the object found under that key.
        /// </summary>
        public CWizardPage()
        {
            // there is no circular compiled link of cs file and xaml: -> initialize content manually
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new System.Uri("pack://application:,,,/CommonWPFControls;Component/Wizard/WizardPage.xaml") });
            Content = FindResource("wizardPageContent");
        }

        
        /// <summary>
        /// pageText and bottomText changes both end here, so the flag tracks whichever text changed
        /// last.
        /// </summary>
        public static void pageTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CWizardPage page = (CWizardPage)d;
            page.updateHasBottomAreaContentProperty();
        }
        public static void bottomTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CWizardPage page = (CWizardPage)d;
            page.updateHasBottomAreaContentProperty();
        }

        private void updateHasBottomAreaContentProperty()
        {
            // True when at least one text is non-empty: bottomText null with pageText "Step 2"
            // gives true, while both null or empty gives false.
            hasBottomAreaContent = (string.IsNullOrEmpty(bottomText) && string.IsNullOrEmpty(pageText)) == false;
        }

        /// <summary>
        /// Starts false, so a page that never sets either text reports no bottom area.
        /// </summary>
        public bool hasBottomAreaContent
        {
            get { return (bool)GetValue(hasBottomAreaContentProperty); }
            private set { SetValue(hasBottomAreaContentPropertyKey, value); }
        }

        /// <summary>
        /// Setting this runs bottomTextChanged, which updates hasBottomAreaContent.
        /// </summary>
        public string bottomText
        {
            get
            {
                return (string)GetValue(bottomTextProperty);
            }
            set
            {
                SetValue(bottomTextProperty, value);
            }
        }

        /// <summary>
        /// Setting this runs pageTextChanged, which updates hasBottomAreaContent.
        /// </summary>
        public string pageText
        {
            get
            {
                return (string)GetValue(pageTextProperty);
            }
            set
            {
                SetValue(pageTextProperty, value);
            }
        }

        public string title
        {
            get
            {
                return (string)GetValue(titleProperty);
            }
            set
            {
                SetValue(titleProperty, value);
            }
        }
        public string titleDesc
        {
            get
            {
                return (string)GetValue(titleDescProperty);
            }
            set
            {
                SetValue(titleDescProperty, value);
            }
        }

        public ImageSource logoImageSource
        {
            get
            {
                return (ImageSource)GetValue(logoImageSourceProperty);
            }
            set
            {
                SetValue(logoImageSourceProperty, value);
            }
        }

        public ImageSource borderImageSource
        {
            get
            {
                return (ImageSource)GetValue(borderImageSourceProperty);
            }
            set
            {
                SetValue(borderImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Receives the elements written inside the page in XAML, as named by the ContentProperty
        /// attribute.
        /// </summary>
        public object innerContent
        {
            get
            {
                return GetValue(innerContentProperty);
            }
            set
            {
                SetValue(innerContentProperty, value);
            }
        }
     }

    /// <summary>
    /// Multi-binding converter in which values[0] is the current page and values[1] is the allow
    /// flag; the result is a boxed bool.
    /// </summary>
    public class CEnableButtonConverter : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any second value that is not a bool, including null, gives false before values[0] is
            // read.
            if( !(values[1] is bool) )
            {
                return false;
            }
            // The cast accepts null, so a null current page yields false; a non-null value of
            // another type makes the cast throw.
            CWizardBasePage currentPage = (CWizardBasePage)values[0];
            bool allowAction = (bool)values[1];
            return (currentPage != null) && allowAction;
        }

        /// <summary>
        /// One-way only; converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }


    /// <summary>
    /// Base for every wizard page: it holds the navigation links, the flags derived from them and
    /// the page events.
    /// </summary>
    public class CWizardBasePage : UserControl
    {
        #region FIELDS
        public static readonly DependencyProperty nextPageProperty;
        public static readonly DependencyProperty prevPageProperty;
        public static readonly DependencyProperty isStartPageProperty;
        public static readonly DependencyProperty isFinishPageProperty;
        private static readonly DependencyPropertyKey isStartPagePropertyKey;
        private static readonly DependencyPropertyKey isFinishPagePropertyKey;
        public static readonly DependencyProperty allowMoveNextProperty;
        public static readonly DependencyProperty allowMovePrevProperty;

        #endregion

        /// <summary>
        /// The read-only DependencyProperty fields come from their keys, so each key must be
        /// registered before its field is read. The start and finish flags default to true, so a
        /// page with no links counts as both first and last.
        /// </summary>
        static CWizardBasePage()
        {
            nextPageProperty = DependencyProperty.Register("nextPage", typeof(CWizardBasePage), typeof(CWizardBasePage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, nextPageChanged));
            prevPageProperty = DependencyProperty.Register("prevPage", typeof(CWizardBasePage), typeof(CWizardBasePage), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, prevPageChanged));
            isStartPagePropertyKey = DependencyProperty.RegisterReadOnly("isStartPage", typeof(bool), typeof(CWizardBasePage), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));
            isFinishPagePropertyKey = DependencyProperty.RegisterReadOnly("isFinishPage", typeof(bool), typeof(CWizardBasePage), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));
            isStartPageProperty = isStartPagePropertyKey.DependencyProperty;
            isFinishPageProperty = isFinishPagePropertyKey.DependencyProperty;
            allowMoveNextProperty = DependencyProperty.Register("allowMoveNext", typeof(bool), typeof(CWizardBasePage), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));
            allowMovePrevProperty = DependencyProperty.Register("allowMovePrev", typeof(bool), typeof(CWizardBasePage), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.None));
        }

        /// <summary>
        /// Setting nextPage to a page clears isFinishPage, and setting it back to null sets the
        /// flag again.
        /// </summary>
        private static void nextPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(isFinishPagePropertyKey, (e.NewValue == null));
        }

        /// <summary>
        /// Setting prevPage to a page clears isStartPage, and setting it back to null sets the flag
        /// again.
        /// </summary>
        private static void prevPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(isStartPagePropertyKey, (e.NewValue == null));
        }


        public CWizardBasePage nextPage
        {
            get
            {
                return (CWizardBasePage)GetValue(nextPageProperty);
            }
            set
            {
                SetValue(nextPageProperty, value);
            }
        }

        public CWizardBasePage prevPage
        {
            get
            {
                return (CWizardBasePage)GetValue(prevPageProperty);
            }
            set
            {
                SetValue(prevPageProperty, value);
            }
        }

        /// <summary>
        /// No setter: this flag changes only through prevPage.
        /// </summary>
        public bool isStartPage
        {
            get
            {
                return (bool)GetValue(isStartPageProperty);
            }
        }

        /// <summary>
        /// No setter: this flag changes only through nextPage.
        /// </summary>
        public bool isFinishPage
        {
            get
            {
                return (bool)GetValue(isFinishPageProperty);
            }
        }

        /// <summary>
        /// Defaults to true; it is a plain stored flag with no change handler.
        /// </summary>
        public bool allowMoveNext
        {
            get
            {
                return (bool)GetValue(allowMoveNextProperty);
            }
            set
            {
                SetValue(allowMoveNextProperty, value);
            }
        }

        /// <summary>
        /// Defaults to true; it is a plain stored flag with no change handler.
        /// </summary>
        public bool allowMovePrev
        {
            get
            {
                return (bool)GetValue(allowMovePrevProperty);
            }
            set
            {
                SetValue(allowMovePrevProperty, value);
            }
        }

        #region ENTER and LEAVE Events
        /// <summary>
        /// These events are raised only through the internal on...Event methods, which do nothing
        /// when there are no subscribers.
        /// </summary>
        public event System.EventHandler enterPageEvent;
        public event System.EventHandler leavePageEvent;
        public event System.EventHandler leavePagePreviewEvent;
        /// <summary>
        /// Code in this assembly raises the events through these methods; the page itself never
        /// calls them.
        /// </summary>
        internal void onLeavePageEvent()
        {
            if (leavePageEvent != null)
                leavePageEvent(this, System.EventArgs.Empty);
        }
        internal void onEnterPageEvent()
        {
            if (enterPageEvent != null)
                enterPageEvent(this, System.EventArgs.Empty);
        }
        /// <summary>
        /// The preview event has its own raiser, separate from leavePageEvent, so the caller
        /// decides the order in which the two fire.
        /// </summary>
        internal void onLeavePagePreviewEvent()
        {
            if (leavePagePreviewEvent != null)
                leavePagePreviewEvent(this, System.EventArgs.Empty);
        }
        #endregion
    }
}
