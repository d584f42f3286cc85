/*
 * Lays children out in a fixed grid of rowCount by columnCount cells, with optional grid lines
 * between rows and columns. Measure first assigns every child to a cell, then sizes each column to
 * its widest child and each row to its tallest, storing those sizes and the total desired size in
 * shared state. Arrange reads that state and spreads any extra or missing space evenly across
 * columns and rows, and OnRender draws the grid lines in the gaps with the same spacing, so
 * measure must run before arrange and render.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// The purpose of this class is to compose a grid like layout...
    /// </summary>
    public class CTablePanel : Panel
    {
        /// <summary>
        /// Changing rowCount or columnCount invalidates measure, which rebuilds the cell assignment
        /// from scratch.
        /// </summary>
        public static readonly DependencyProperty rowCountProperty = DependencyProperty.Register("rowCount", typeof(int), typeof(CTablePanel), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty columnCountProperty = DependencyProperty.Register("columnCount", typeof(int), typeof(CTablePanel), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Attached row and column default to -1, which updateUIElementArray reads as unset.
        /// </summary>
        public static readonly DependencyProperty rowProperty = DependencyProperty.RegisterAttached("row", typeof(int), typeof(CTablePanel), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty columnProperty = DependencyProperty.RegisterAttached("column", typeof(int), typeof(CTablePanel), new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty columnGridBrushProperty = DependencyProperty.Register("columnGridBrush", typeof(Brush), typeof(CTablePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The thickness is both the gap between columns and the line width, so it affects measure;
        /// the brushes only affect rendering.
        /// </summary>
        public static readonly DependencyProperty columnGridThicknessProperty = DependencyProperty.Register("columnGridThickness", typeof(double), typeof(CTablePanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public static readonly DependencyProperty rowGridBrushProperty = DependencyProperty.Register("rowGridBrush", typeof(Brush), typeof(CTablePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty rowGridThicknessProperty = DependencyProperty.Register("rowGridThickness", typeof(double), typeof(CTablePanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// Written during measure and read in arrange and render; registered with AffectsArrange
        /// and AffectsRender so each new measurement triggers both.
        /// </summary>
        static readonly DependencyProperty rowHeightsProperty = DependencyProperty.Register("rowHeights", typeof(double[]), typeof(CTablePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        static readonly DependencyProperty columnWidthsProperty = DependencyProperty.Register("columnWidths", typeof(double[]), typeof(CTablePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Children per cell indexed [column, row]; null where a cell has no child, and a cell may
        /// hold several children that are all given the same rectangle.
        /// </summary>
        private System.Collections.Generic.List<UIElement>[,] m_uiElementArray;

        /// <summary>
        /// Total desired width and height from the last measure, gaps included; arrange and render
        /// subtract them from the actual size to find the extra space.
        /// </summary>
        private double m_fAllColumnWidth;

        private double m_fAllRowHeight;

        double[] rowHeights
        {
            get
            {
                return ((double[])(GetValue(rowHeightsProperty)));
            }

            set
            {
                SetValue(rowHeightsProperty, value);
            }
        }

        double[] columnWidths
        {
            get
            {
                return ((double[])(GetValue(columnWidthsProperty)));
            }

            set
            {
                SetValue(columnWidthsProperty, value);
            }
        }

        public double rowGridThickness
        {
            get
            {
                return ((double)(GetValue(rowGridThicknessProperty)));
            }

            set
            {
                SetValue(rowGridThicknessProperty, value);
            }
        }

        public Brush rowGridBrush
        {
            get
            {
                return ((Brush)(GetValue(rowGridBrushProperty)));
            }

            set
            {
                SetValue(rowGridBrushProperty, value);
            }
        }

        public double columnGridThickness
        {
            get
            {
                return ((double)(GetValue(columnGridThicknessProperty)));
            }

            set
            {
                SetValue(columnGridThicknessProperty, value);
            }
        }

        public Brush columnGridBrush
        {
            get
            {
                return ((Brush)(GetValue(columnGridBrushProperty)));
            }

            set
            {
                SetValue(columnGridBrushProperty, value);
            }
        }

        public static void Setrow(UIElement a_element, int a_nValue)
        {
            a_element.SetValue(rowProperty, a_nValue);
        }

        public static int Getrow(UIElement a_element)
        {
            return ((int)(a_element.GetValue(rowProperty)));
        }

        public static void Setcolumn(UIElement a_element, int a_nValue)
        {
            a_element.SetValue(columnProperty, a_nValue);
        }

        public static int Getcolumn(UIElement a_element)
        {
            return ((int)(a_element.GetValue(columnProperty)));
        }

        public int rowCount
        {
            get
            {
                return ((int)(GetValue(rowCountProperty)));
            }

            set
            {
                SetValue(rowCountProperty, value);
            }
        }

        public int columnCount
        {
            get
            {
                return ((int)(GetValue(columnCountProperty)));
            }

            set
            {
                SetValue(columnCountProperty, value);
            }
        }
 
        /// <summary>
        /// For each UIElement that has to be drawn we need a position and a size.
        /// </summary>
        /// <param name="a_availableSize"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size a_availableSize)
        {
            updateUIElementArray();

            // Cell sizes indexed [column, row], each the largest desired size among the cell's
            // children, or zero for an empty cell.
            Size[,] sizeArray = new Size[columnCount, rowCount];

            for (int row = 0; row < rowCount; ++row)
            {
                for (int col = 0; col < columnCount; ++col)
                {
                    System.Collections.Generic.List<UIElement> curElements = m_uiElementArray[col, row];
                    Size curSize = new Size(0, 0);

                    if (curElements != null)
                    {
                        foreach (UIElement curElement in curElements)
                        {
                            // Each child is measured against the panel's whole available size
                            // rather than a cell size, since column widths are not known yet.
                            curElement.Measure(a_availableSize);
                            curSize.Width = Math.Max(curSize.Width, curElement.DesiredSize.Width);
                            curSize.Height = Math.Max(curSize.Height, curElement.DesiredSize.Height);
                        }
                    }

                    sizeArray[col, row] = curSize;
                }
            }

            Size result = new Size(0.0, 0.0);

            // Example: columns whose widest cells are 50 and 80 with columnGridThickness 2 give
            // result.Width 50 + 2 + 80 = 132; the gap is added only before the second and later
            // columns.
            columnWidths = new double[columnCount];
            for (int col = 0; col < columnCount; ++col)
            {
                double columnWidth = 0.0;
                for (int row = 0; row < rowCount; ++row)
                {
                    columnWidth = Math.Max(columnWidth, sizeArray[col, row].Width);
                }
                columnWidths[col] = columnWidth;

                // Set result x ..
                result.Width += columnWidth;
                if (col > 0)
                    result.Width += columnGridThickness;
            }

            rowHeights = new double[rowCount];
            for (int row = 0; row < rowCount; ++row)
            {
                double rowHeight = 0.0;
                for (int col = 0; col < columnCount; ++col)
                {
                    rowHeight = Math.Max(rowHeight, sizeArray[col, row].Height);
                }
                rowHeights[row] = rowHeight;

                // Set result y ...
                result.Height += rowHeight;
                if (row > 0)
                    result.Height += rowGridThickness;
            }

            m_fAllColumnWidth = result.Width;
            m_fAllRowHeight = result.Height;

            return result;
        }

        /// <summary>
        /// Assigns every child to its cell; children without row or column follow the previous one.
        /// </summary>
        private void updateUIElementArray()
        {
            int curRow = 0;
            int curCol = 0;

            m_uiElementArray = new System.Collections.Generic.List<UIElement>[columnCount, rowCount];

            // A cursor walks the cells in row order; an explicit row or column replaces only that
            // part of the cursor, then the cursor moves one column right and wraps to the next
            // row's first column. Example with 3 columns: a child set to row 0, column 2 is
            // followed by an unmarked child in row 1, column 0.
            foreach (UIElement curElement in InternalChildren)
            {
                int nCol = Getcolumn(curElement);
                int nRow = Getrow(curElement);

                if (nRow != -1)
                    curRow = nRow;
                if (nCol != -1)
                    curCol = nCol;

                // Children whose cell lies outside the grid are left out of the array, so they are
                // neither measured nor arranged, and the cursor does not advance for them.
                if (curRow < rowCount && curCol < columnCount)
                {
                    if (m_uiElementArray[curCol, curRow] == null)
                        m_uiElementArray[curCol, curRow] = new System.Collections.Generic.List<UIElement>();

                    m_uiElementArray[curCol, curRow].Add(curElement);

                    ++curCol;
                    if (curCol >= columnCount)
                    {
                        ++curRow;
                        curCol = 0;
                    }
                }
            }
        }

        protected override Size ArrangeOverride(Size a_finalSize)
        {
            Double curYPos = 0.0;
            Double curXPos = 0.0;

            // Space beyond the measured total is shared equally: final width 200 with a measured
            // 132 over two columns gives each column 34 more. When the final size is smaller the
            // share is negative and cells shrink.
            Double fCol_ExpandSize = a_finalSize.Width - m_fAllColumnWidth;
            Double fRow_ExpandSize = a_finalSize.Height - m_fAllRowHeight;

            fCol_ExpandSize /= columnCount;
            fRow_ExpandSize /= rowCount;

            for (int row = 0; row < rowCount; ++row)
            {
                curXPos = 0.0;

                for(int col = 0; col < columnCount; ++col)
                {
                    System.Collections.Generic.List<UIElement> curElements = m_uiElementArray[col, row];
                    // Every child of a cell gets the column width and row height plus their shares
                    // of the extra space.
                    Size curSize = new Size(columnWidths[col] + fCol_ExpandSize, rowHeights[row] + fRow_ExpandSize);

                    if(curElements != null)
                    {
                        foreach(UIElement curElement in curElements)
                        {
                            // Draw the element ...
                            curElement.Arrange(new Rect(new Point(curXPos, curYPos), curSize));

                            // Test whether there an element that requires more space ...
                            curSize.Width = Math.Max(curSize.Width, curElement.DesiredSize.Width);
                            // The cell size only grows after a child is arranged, so a later child
                            // in the same cell is arranged with at least the previous child's
                            // desired size.
                            curSize.Height = Math.Max(curSize.Height, curElement.DesiredSize.Height);
                        }
                    }

                    // Each step moves past the column, its share of extra space and one gap.
                    curXPos += columnWidths[col] + columnGridThickness + fCol_ExpandSize;
                }

                curYPos += rowHeights[row] + rowGridThickness + fRow_ExpandSize;
            }

            // The last column and row each added a trailing gap, which is taken back off the
            // returned size.
            return new Size(curXPos - columnGridThickness, curYPos - rowGridThickness);
        }

        protected override void OnRender(DrawingContext a_dc)
        {
            base.OnRender(a_dc);

            if (columnGridThickness > 0.0)
            {
                // The extra space is computed the same way as in ArrangeOverride so the lines fall
                // in the gaps between arranged cells.
                Double fCol_ExpandSize = RenderSize.Width - m_fAllColumnWidth;
                fCol_ExpandSize /= columnCount;

                Pen pen = new Pen(columnGridBrush, columnGridThickness);
                // Freezing makes the pen unmodifiable, so WPF need not watch it for changes while
                // rendering.
                pen.Freeze();

                Double curXPos = 0.0;
                for (int col = 1; col < columnCount; ++col)
                {
                    // The pen is centred on the line, so x lands half a thickness into the gap:
                    // previous column width plus its extra share plus half the thickness; the
                    // second half is added after drawing to reach the next column's start.
                    curXPos += columnWidths[col - 1] + columnGridThickness / 2.0 + fCol_ExpandSize;
                    a_dc.DrawLine(pen, new Point(curXPos, 0.0), new Point(curXPos, ActualHeight));
                    curXPos += columnGridThickness / 2.0;
                }
            }
            
            if (rowGridThickness > 0.0)
            {
                Double fRow_ExpandSize = RenderSize.Height - m_fAllRowHeight;
                fRow_ExpandSize /= rowCount;

                Pen pen = new Pen(rowGridBrush, rowGridThickness);
                pen.Freeze();

                Double curYPos = 0.0;
                for (int row = 1; row < rowCount; ++row)
                {
                    // Row lines use the same half-thickness stepping and span the full
                    // ActualWidth.
                    curYPos += rowHeights[row - 1] + rowGridThickness / 2.0 + fRow_ExpandSize;
                    a_dc.DrawLine(pen, new Point(0.0, curYPos), new Point(ActualWidth, curYPos));
                    curYPos += rowGridThickness / 2.0;
                }
            }
        }
    }
}
