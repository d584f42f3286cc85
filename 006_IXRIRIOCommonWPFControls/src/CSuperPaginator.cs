/*
 * Wraps a FlowDocument's own paginator so that each printed page gets a full-size frame. The
 * flowed content is shifted to a content origin, optional header and footer drawings are added,
 * and table headers can be repeated on pages that continue a table. The constructor shrinks the
 * document to the content area and stores the full page size in the definition. GetPage then asks
 * the inner paginator for each page, tags caption text blocks with the page number and builds a
 * new visual tree. Repeated table headers depend on m_currentHeader, which each GetPage call
 * leaves for the next one.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    public class CSuperPaginator : DocumentPaginator
    {
        #region FIELDS
        /// <summary>
        /// Inner paginator of the source FlowDocument; it lays out pages at the content size, and
        /// every count, validity, size and source query is forwarded to it.
        /// </summary>
        DocumentPaginator m_orgPaginator;
        /// <summary>
        /// Layout settings and header/footer drawing callbacks; the constructor writes the full
        /// page size into this same instance, so the caller's object is changed.
        /// </summary>
        CSuperPaginatorDefinition m_definition;
        /// <summary>
        /// Header row of a table that ran off the end of the last page built; GetPage moves it onto
        /// the next page if that page starts inside a table, and clears it when a page ends without
        /// a table.
        /// </summary>
        ContainerVisual m_currentHeader;
        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Order matters: the page size is read from the document before PageWidth and PageHeight
        /// are overwritten, otherwise pageSize would receive the content size. Example: an 816x1056
        /// document with a 700x900 content area keeps pageSize 816x1056 while its text flows into
        /// 700x900 pages.
        /// </summary>
        public CSuperPaginator(FlowDocument a_sourceFlowDocument, CSuperPaginatorDefinition a_definition)
		{
            // a_definition.pageSize is set in the FlowDocument and then copied.
            a_definition.pageSize = new System.Windows.Size(a_sourceFlowDocument.PageWidth, a_sourceFlowDocument.PageHeight);

            // set the flow document to the full content size
            a_sourceFlowDocument.PageWidth = a_definition.contentSize.Width;
            a_sourceFlowDocument.PageHeight = a_definition.contentSize.Height;

            // Create the paginator for the flow document.
            m_orgPaginator = ((IDocumentPaginatorSource)a_sourceFlowDocument).DocumentPaginator;
            // Set the page size to the size of the content
            m_orgPaginator.PageSize = a_definition.contentSize;

            m_definition = a_definition;
        } 
        #endregion

        #region DocumentPaginator Members
        /// <summary>
        /// Builds the final page: a wrapper holds the shifted content, then the header, footer and
        /// any carried table header, and the returned DocumentPage uses the full page size with the
        /// content box at contentOrigin.
        /// </summary>
        public override DocumentPage GetPage(int a_nPageNumber)
        {
            // Get the visual of the original page
            Visual originalVisual = m_orgPaginator.GetPage(a_nPageNumber).Visual;

            // Runs before the wrapper is built so that caption blocks carry this page's number;
            // the blocks found are appended to m_captionPageNumbers, which accumulates over all
            // calls.
            findPageNumbers(originalVisual, a_nPageNumber);

            ContainerVisual wrapper = new ContainerVisual();

            // set the translation for the original visual
            ContainerVisual originalWrapper = new ContainerVisual();
            // Shifts the flowed content from its own origin into the content area; the header and
            // footer are drawn in page coordinates and are not shifted.
            originalWrapper.Transform = new TranslateTransform(m_definition.contentOrigin.X, m_definition.contentOrigin.Y);
            originalWrapper.Children.Add(originalVisual);

            // add the original visual to the wrapper
            wrapper.Children.Add(originalWrapper);

            // add the header and footer to the page
            if (m_definition.Header != null)
                wrapper.Children.Add(createHeaderFooterVisual(m_definition.Header, m_definition.headerRect, a_nPageNumber));
            if (m_definition.Footer != null)
                wrapper.Children.Add(createHeaderFooterVisual(m_definition.Footer, m_definition.footerRect, a_nPageNumber));

            // Only with repeatTableHeaders are the page's first and last visuals inspected;
            // otherwise m_currentHeader is never read or changed.
            if (m_definition.repeatTableHeaders)
            {
                ContainerVisual newHeader, oldTable, currentHeader;
                // A header is carried over only when this page begins with a table row and the
                // previous call left a header; newHeader receives the table the page begins with,
                // not a header.
                if (PageStartsWithTable(originalVisual, out newHeader) && m_currentHeader != null)
                {
                    // get the bounds of the original header
                    Rect headerBounds = VisualTreeHelper.GetDescendantBounds(m_currentHeader);
                    Point headerPosition = (Point)VisualTreeHelper.GetOffset(m_currentHeader);

                    // translate the current header
                    ContainerVisual headerWrapper = new ContainerVisual();
                    // Subtracting headerBounds.Top moves the header's drawn top up to the content
                    // origin, whatever its vertical offset was on the earlier page.
                    headerWrapper.Transform = new TranslateTransform(m_definition.contentOrigin.X, m_definition.contentOrigin.Y - headerBounds.Top);
                    TransformGroup group = new TransformGroup();
                    // The content is pushed down by the header height, less a fixed 12 units, so
                    // that the carried header sits above the continued rows.
                    group.Children.Add(new TranslateTransform(m_definition.contentOrigin.X, m_definition.contentOrigin.Y + headerBounds.Height - 12));
                    originalWrapper.Transform = group;

                    // move the header to the new page
                    ContainerVisual parent;
                    // A visual can have only one parent, so the header is detached from the
                    // earlier page's tree before being added here; that earlier page no longer
                    // contains it.
                    parent = VisualTreeHelper.GetParent(m_currentHeader) as ContainerVisual;
                    if (parent != null)
                    {
                        parent.Children.Remove(m_currentHeader);
                    }
                    headerWrapper.Children.Add(m_currentHeader);
                    wrapper.Children.Add(headerWrapper);
                }

                // Decides the header for the next page: if this page ends in the same table it
                // started with, the carried header stays; if it ends in another table, that
                // table's first child becomes the header; with no table at the end, nothing is
                // carried.
                if (PageEndsWithTable(originalVisual, out oldTable, out currentHeader))
                {
                    if (oldTable != newHeader)
                    {
                        m_currentHeader = currentHeader;
                    }
                }
                else
                {
                    m_currentHeader = null;
                }
            }
            // The bleed box is the whole page and the content box is contentOrigin plus
            // contentSize.
            return new DocumentPage(wrapper, m_definition.pageSize, new Rect(new Point(), m_definition.pageSize), new Rect( m_definition.contentOrigin, m_definition.contentSize ));
        }
        #endregion

        #region PROPERTIES
        List<CCaptionTextBlock> m_captionPageNumbers = new List<CCaptionTextBlock>();
        /// <summary>
        /// Read-only view of every caption block tagged so far; it wraps the live list, so later
        /// additions show through it.
        /// </summary>
        public IList<CCaptionTextBlock> captionPageNumbers
        {
            get
            {
                return m_captionPageNumbers.AsReadOnly();
            }
        }

        /// <summary>
        /// Depth-first walk that sets pageNr on each CCaptionTextBlock and still descends into it,
        /// so nested caption blocks are tagged too; a null element ends the walk.
        /// </summary>
        private void findPageNumbers(DependencyObject element, int a_nPageNumber)
        {
            if (element == null)
                return;

            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is CCaptionTextBlock)
                {
                    m_captionPageNumbers.Add((CCaptionTextBlock)child);
                    ((CCaptionTextBlock)child).pageNr = a_nPageNumber;
                }
                findPageNumbers(child, a_nPageNumber);
            }
        }
        #endregion
        #region PRIVATE METHODS
        /// <summary>
        /// Returns a DrawingVisual holding whatever the delegate draws into the given bounds for
        /// this page number; disposing the context at the end of the using block commits the
        /// drawing.
        /// </summary>
        private Visual createHeaderFooterVisual(CSuperPaginatorDefinition.DrawHeaderFooterDelegate a_draw, Rect a_bounds, int a_nPageNumber)
        {
            DrawingVisual returnHeader = new DrawingVisual();
            using (DrawingContext dc = returnHeader.RenderOpen())
            {
                a_draw(dc,a_bounds,a_nPageNumber);
            }

            return returnHeader;
        }
        
        /// <summary>
        /// Looks for a table row at the bottom of the page: plain ContainerVisual nodes are scanned
        /// from the last child backwards until one branch holds a row, and other visuals follow
        /// only their last child. On a row, the table is the row's parent and the header is the
        /// table's first child.
        /// </summary>
        private bool PageEndsWithTable(DependencyObject element, out ContainerVisual tableVisual, out ContainerVisual headerVisual)
        {
            tableVisual = null;
            headerVisual = null;

            if (element.GetType().Name == "RowVisual") // the RowVisual type is private
            {
                tableVisual = (ContainerVisual)VisualTreeHelper.GetParent(element);
                headerVisual = (ContainerVisual)VisualTreeHelper.GetChild(tableVisual, 0);
                return true;
            }

            int count = VisualTreeHelper.GetChildrenCount(element);
            if (element.GetType() == typeof(ContainerVisual))
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(element, i);

                    if (PageEndsWithTable(child, out tableVisual, out headerVisual))
                        return true;
                }
            }
            else if (count > 0)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, count - 1);

                if (PageEndsWithTable(child, out tableVisual, out headerVisual))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Follows only the first child at each level, so a table counts only if a row lies on the
        /// page's first-child path; the row's parent is returned as the table.
        /// </summary>
        private bool PageStartsWithTable(DependencyObject element, out ContainerVisual tableVisual)
        {
            tableVisual = null;

            if (element.GetType().Name == "RowVisual") // the RowVisual type is private
            {
                tableVisual = (ContainerVisual)VisualTreeHelper.GetParent(element);
                return true;
            }

            if (VisualTreeHelper.GetChildrenCount(element) > 0)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, 0);

                if (PageStartsWithTable(child, out tableVisual))
                    return true;
            }
            return false;
        }
        #endregion

        #region OVERRIDES
        /// <summary>
        /// Validity, count, size and source all forward to the inner paginator; setting PageSize
        /// here resizes the inner layout while m_definition.pageSize stays unchanged.
        /// </summary>
        public override bool IsPageCountValid
        {
            get
            {
                return m_orgPaginator.IsPageCountValid;
            }
        }

        public override int PageCount
        {
            get
            {
                return m_orgPaginator.PageCount;
            }
        }

        public override Size PageSize
        {
            get
            {
                return m_orgPaginator.PageSize;
            }
            set
            {
                m_orgPaginator.PageSize = value;
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get
            {
                return m_orgPaginator.Source;
            }
        } 
        #endregion
    }
}
