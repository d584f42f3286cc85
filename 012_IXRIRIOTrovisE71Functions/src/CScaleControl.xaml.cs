/*
 * Draws a horizontal scale: a baseline across the middle of the control and, for each entry of
 * scaleValuesList, a vertical tick with an optional text label beneath it. Ticks start at x = 0
 * and advance by scaleLineDistance, each centered vertically with its own height and thickness.
 * Line and text colors come from the brush properties. While scaleValuesList is null, nothing is
 * drawn beyond the base rendering.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using IXRIRIO.CommonControls;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// Interaction logic for CScaleControl.xaml
    /// </summary>
    public partial class CScaleControl : UserControl
    {

        public CScaleControl()
        {
            InitializeComponent();
            // The starting height is 10; OnRender raises it when a tick is taller.
            Height = 10;
        }

     

        public static readonly DependencyProperty scaleLineBrushProperty = DependencyProperty.Register(
                                             "scaleLineBrush", typeof(Brush),
                                             typeof(CScaleControl), new FrameworkPropertyMetadata(Brushes.Black));
        public Brush scaleLineBrush
        {
            get { return (Brush)GetValue(scaleLineBrushProperty); }
            set { SetValue(scaleLineBrushProperty, value); }
        }


        public static readonly DependencyProperty scaleLineBrushThicknessProperty = DependencyProperty.Register(
                                             "scaleLineBrushThickness", typeof(double),
                                             typeof(CScaleControl), new FrameworkPropertyMetadata((double)1));
        public double scaleLineBrushThickness
        {
            get { return (double)GetValue(scaleLineBrushThicknessProperty); }
            set { SetValue(scaleLineBrushThicknessProperty, value); }
        }


        public static readonly DependencyProperty scaleLineDistanceProperty = DependencyProperty.Register(
                                             "scaleLineDistance", typeof(double),
                                             typeof(CScaleControl), new FrameworkPropertyMetadata((double)5));
        public double scaleLineDistance
        {
            get { return (double)GetValue(scaleLineDistanceProperty); }
            set { SetValue(scaleLineDistanceProperty, value); }
        }

        /// <summary>
        /// A plain property, so assigning a new list does not by itself redraw the control.
        /// </summary>
        public IList<CScaleItem> scaleValuesList { get; set; }
        

        public static readonly DependencyProperty textBrushProperty = DependencyProperty.Register(
                                             "textBrush", typeof(Brush),
                                             typeof(CScaleControl), new FrameworkPropertyMetadata(Brushes.Black));
        public Brush textBrush
        {
            get { return (Brush)GetValue(textBrushProperty); }
            set { SetValue(textBrushProperty, value); }
        }

        protected override void OnRender(DrawingContext a_drawingContext)
        {
            base.OnRender(a_drawingContext);
            if (scaleValuesList != null)
            {
                Pen scalePen = new Pen(scaleLineBrush, scaleLineBrushThickness);
                double height = ActualHeight / 2;
                // The baseline spans the width of m_ctrlScaleControl and sits at half of
                // ActualHeight.
                a_drawingContext.DrawLine(scalePen, new Point(0.0, height), new Point(m_ctrlScaleControl.ActualWidth, height));
                double XPosition = 0.0;
                double lineMargin = 0.0;
                foreach (CScaleItem item in scaleValuesList)
                {
                    // Growing Height affects the next layout pass. This pass keeps using the
                    // current ActualHeight, so a taller tick gets a negative margin and reaches
                    // past the edges.
                    if (item.lineHeight > ActualHeight)
                    {
                        this.Height = item.lineHeight;
                    }
                    // Centers the tick: an ActualHeight of 10 and a lineHeight of 6 give a margin
                    // of 2, so the tick runs from y = 2 to y = 8.
                    lineMargin = (ActualHeight - item.lineHeight) /2;
                    a_drawingContext.DrawLine(new Pen(scaleLineBrush, item.lineThickness), new Point(XPosition, 0.0 + lineMargin), new Point(XPosition, ActualHeight - lineMargin));
                    if (!String.IsNullOrEmpty(item.value))
                    {
                        // Labels use a fixed en-us culture and Verdana at size 10. Each label is
                        // centered on its tick by subtracting half the text width and drawn from y
                        // = ActualHeight, just below the control's own bounds.
                        FormattedText ft = new FormattedText(item.value, System.Globalization.CultureInfo.GetCultureInfo("en-us"), System.Windows.FlowDirection.LeftToRight, new Typeface("Verdana"), 10, textBrush);
                        a_drawingContext.DrawText(ft, new Point(XPosition - ft.Width / 2, ActualHeight));
                    }
                    XPosition += scaleLineDistance;
                }
            }
        }
    }

}
