/*
 * Holds one process-wide zoom factor, reached through the static globalZoomFactor, and notifies
 * bound listeners when it changes. Its starting value is the default TextBlock font size divided
 * by a reference size.
 */
using System.ComponentModel;
using System;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    public class CZoomFactor : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Private, so globalZoomFactor is the only instance. The ratio is clamped to 0.75..2.0 and
        /// snapped to 1.0 when strictly between 0.85 and 1.15: a default of 13 over 12 gives 1.083,
        /// which becomes 1.0; 16 over 12 gives 1.333, which is kept.
        /// </summary>
        private CZoomFactor()
        {
            double fReferenceFontSize = 12.0;
            if (Environment.OSVersion.Version.Major == 5)
            {
                fReferenceFontSize = 11.0;
            }
            double fDefaultSystemFontSize = (double)TextBlock.FontSizeProperty.DefaultMetadata.DefaultValue;
            defaultZoomFactor = fDefaultSystemFontSize / fReferenceFontSize;
            if (defaultZoomFactor < 0.75)
                defaultZoomFactor = 0.75;
            if (defaultZoomFactor > 2.0)
                defaultZoomFactor = 2.0;
            if (defaultZoomFactor > 0.85 && defaultZoomFactor < 1.15)
                defaultZoomFactor = 1.0;
            m_fZoomFactor = defaultZoomFactor;
        }

        public double defaultZoomFactor
        {
            get;
            private set;
        }

        double m_fZoomFactor;
        public double zoomFactor
        {
            get
            {
                return m_fZoomFactor;
            }
            set
            {
                // Assigning an equal value raises no PropertyChanged.
                if (m_fZoomFactor != value)
                {
                    m_fZoomFactor = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("zoomFactor"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public static readonly CZoomFactor globalZoomFactor = new CZoomFactor();
    }
}
