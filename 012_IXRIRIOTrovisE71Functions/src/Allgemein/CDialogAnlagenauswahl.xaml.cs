/*
 * A window for choosing a facility from a list filtered by category radio buttons. Selecting a row
 * fills the description box and the image, and the chosen entry is held in currentFacility for the
 * caller to read. Call the constructor first, then init. The constructor sets currentFacility, and
 * init reads its category to pre-check the matching radio button. That Checked handler then fills
 * the list and selects the entry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisE71Functions.Allgemein
{

    /// <summary>
    /// Interaktionslogik für CDialogAnlagenauswahl.xaml
    /// </summary>
    public partial class CDialogAnlagenauswahl : Window
    {
        /// <summary>
        /// Bit values, so a facility can combine categories. Checked tests them with a mask, while
        /// Unchecked compares the category for exact equality.
        /// </summary>
        public enum EFacilityCategories
        {
            None        = 0,
            UserDefined = 1 << 0,
            Heating     = 1 << 1,
            Cooling     = 1 << 2
        }
        /// <summary>
        /// A value type, so Items.Contains, Items.Remove and List.Find match entries by comparing
        /// all five fields.
        /// </summary>
        public struct TFacilityData
        {
            public int                  id          { get; set; }
            public string               name        { get; set; }
            public EFacilityCategories  category    { get; set; }
            public string               path        { get; set; }
            public string               description { get; set; }

            public TFacilityData(int a_nId, string a_strName, EFacilityCategories a_strCategory, string a_strPath, string a_strDescription)
                : this()
            {
                id = a_nId;
                name = a_strName;
                category = a_strCategory;
                path = a_strPath;
                description = a_strDescription;
            }
        }

        /// <summary>
        /// Stays the default value, with category None and a null description, when the constructor
        /// finds no entry with the given id.
        /// </summary>
        public TFacilityData currentFacility
        {
            get;
            private set;
        }

        /// <summary>
        /// The full set of facilities. The list view only ever shows the subset whose categories
        /// are checked.
        /// </summary>
        private List<TFacilityData>     m_facilityData;
        private IApplicationInfo        m_applicationInfo;


        public CDialogAnlagenauswahl(int a_currentFacilityId, List<TFacilityData> a_facilityData, IApplicationInfo a_applicationInfo)
        {
            InitializeComponent();

            m_facilityData = a_facilityData;
            m_applicationInfo = a_applicationInfo;
            // List.Find returns default(TFacilityData) when no id matches.
            currentFacility = a_facilityData.Find(item => item.id == a_currentFacilityId);
        }

        private void COKButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            // Nothing is selected, so the previous currentFacility is kept.
            if( m_ctrlFacilityListView.SelectedIndex < 0 ) return;
            currentFacility = (TFacilityData)m_ctrlFacilityListView.Items[m_ctrlFacilityListView.SelectedIndex];
        }

        private void m_ctrlFacilityListView_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            // Removing items in Unchecked can leave no selection, and then the details and image
            // are left as they were.
            if (m_ctrlFacilityListView.SelectedIndex < 0) return;
            currentFacility = (TFacilityData)m_ctrlFacilityListView.Items[m_ctrlFacilityListView.SelectedIndex];

            // Turns each literal backslash-r sequence in the stored text into a real carriage
            // return.
            m_ctrlDetailsTextBox.Text = currentFacility.description.Replace("\\r", "\r");
            // The facility path is relative to the module directory. It is split again so
            // CIconManager gets the file name and the folder separately.
            var           strFilePath         = Path.Combine((string)m_applicationInfo.getAdditionalValue("ModuleDirectory"), currentFacility.path);
            m_ctrlFacilityImage.Source = CIconManager.getImage(Path.GetFileName(strFilePath), Path.GetDirectoryName(strFilePath));
        }

        private void radioButton_Checked(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            RadioButton                                     radioButton     = (RadioButton)a_sender;
            if (radioButton.Tag == null) return;
            KeyValuePair<int, Brush>                        categoryData    = (KeyValuePair<int, Brush>)radioButton.Tag;
            // User-defined facilities always show alongside the checked category. For example, key
            // 2 (Heating) gives the mask 3, so categories 1 and 2 pass and Cooling (4) does not.
            EFacilityCategories                             checkedCategory = EFacilityCategories.UserDefined | (EFacilityCategories)categoryData.Key;

            foreach( TFacilityData facilityData in m_facilityData )
            {
                if( (facilityData.category & checkedCategory) != 0 )
                {
                    // The Contains test avoids adding an entry twice when several categories match
                    // it.
                    if (m_ctrlFacilityListView.Items.Contains(facilityData) == false) m_ctrlFacilityListView.Items.Add(facilityData);
                }
            }

            m_ctrlRadioButtonStackPanel.Background = categoryData.Value;

            // Keeps the previous choice when it is still listed, and otherwise falls back to the
            // first row.
            if( m_ctrlFacilityListView.Items.Contains(currentFacility) )    m_ctrlFacilityListView.SelectedItem = currentFacility;
            else        m_ctrlFacilityListView.SelectedIndex = 0;

            foreach (GridViewColumn gridViewColumn in m_ctrlGridView.Columns)
            {
                gridViewColumn.AutoSizeWidth();
            }

            m_ctrlFacilityListView.Items.SortDescriptions.Add(new SortDescription("id", ListSortDirection.Ascending));
        }

        private void radioButton_Unchecked(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            RadioButton                                     radioButton     = (RadioButton)a_sender;
            if (radioButton.Tag == null) return;
            KeyValuePair<int, Brush>                        categoryData    = (KeyValuePair<int, Brush>)radioButton.Tag;

            foreach (TFacilityData facilityData in m_facilityData)
            {
                // Exact equality removes only entries of that single category, so user-defined and
                // combined entries stay listed.
                if ((int)facilityData.category == categoryData.Key && m_ctrlFacilityListView.Items.Contains(facilityData))
                {
                    m_ctrlFacilityListView.Items.Remove(facilityData);
                }
            }
        }

        public void init(bool a_bIsImageVisible, bool a_bIsTextBoxVisible, List<Tuple<int, string, Brush>> a_categories)
        {
            Icon        = Application.Current.MainWindow.Icon;
            DataContext = this;

            // Each category gets its own radio button and carries its key and panel brush in Tag.
            RadioButton currentRadioButton = new RadioButton();
            foreach (Tuple<int, string, Brush> category in a_categories )
            {
                currentRadioButton                   = new RadioButton();
                currentRadioButton.Content           = category.Item2;
                currentRadioButton.Tag               = new KeyValuePair<int, Brush>(category.Item1, category.Item3);
                currentRadioButton.Checked          += radioButton_Checked;
                currentRadioButton.Unchecked        += radioButton_Unchecked;
                // Setting IsChecked to true raises radioButton_Checked at once, which fills the
                // list for the current facility's category.
                currentRadioButton.IsChecked         = (category.Item1 == (int)currentFacility.category);
                // Only keys of 2 or more, Heating and above, get a button placed in the panel.
                if (category.Item1 >= (int)EFacilityCategories.Heating) {        m_ctrlRadioButtonStackPanel.Children.Add(currentRadioButton); }
            }

            // These group boxes are only switched on here. When the flag is false they keep the
            // visibility set in the XAML.
            if (a_bIsImageVisible)
            {
                m_ctrlFacilityImageGroupBox.Visibility = Visibility.Visible;
            }

            if (a_bIsTextBoxVisible)
            {
                m_ctrlFacilityDetailsGroupBox.Visibility = Visibility.Visible;
            }

            translateWindow();
        }

        /// <summary>
        /// Reads each caption from the language manager by its resource key.
        /// </summary>
        protected void translateWindow()
        {
            Title = CTrovisE71LanguageManager.ressourceManager.getString("CDialogAnlagenauswahl.Title");
            m_ctrlFacilityTypeGroupBox.Header = CTrovisE71LanguageManager.ressourceManager.getString("m_ctrlFacilityTypeGroupBox.Header");
            m_ctrlFacilityDescriptionColumnHeader.Header = CTrovisE71LanguageManager.ressourceManager.getString("m_ctrlFacilityDescriptionColumnHeader.Header");
            m_ctrlFacilityImageGroupBox.Header = CTrovisE71LanguageManager.ressourceManager.getString("m_ctrlFacilityImageGroupBox.Header");
            m_ctrlFacilityDetailsGroupBox.Header = CTrovisE71LanguageManager.ressourceManager.getString("m_ctrlFacilityDetailsGroupBox.Header");
        }
    }
}
