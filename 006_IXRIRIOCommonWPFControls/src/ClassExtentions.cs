/*
 * Collects WPF helpers: depth-first searches down the visual tree by name or type, walks up the
 * visual or logical tree by type, a shared language manager, Size subtraction, and page layout
 * used to print a flow document. createFixedDocSequ paginates the flow document through
 * CSuperPaginator into an in-memory XPS package, then builds the sequence in the order starting
 * document, table of contents, content, ending document. The table of contents is laid out from
 * the captions and page numbers the paginator collected, with texts taken from the shared language
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using System.IO;
using System.IO.Packaging;
using System.Windows.Shapes;

namespace IXRIRIO.CommonWPFControls
{
    public static class CVisualExtention
    {
        /// <summary>
        /// Pre-order depth-first search that also tests the start visual itself; the first match
        /// wins, and null comes back when nothing matches or a child is not a Visual.
        /// </summary>
        public static Visual getVisualChildByName(this Visual a_visual, String a_strName)
        {
            if (a_visual == null)
                return null;
            if (a_visual is FrameworkElement && ((FrameworkElement)a_visual).Name == a_strName)
            {
                return a_visual;
            }
            else
            {
                Visual childVisual = null;

                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(a_visual); i++)
                {
                    childVisual = getVisualChildByName(VisualTreeHelper.GetChild(a_visual, i) as Visual, a_strName);

                    if (childVisual != null)
                        break;
                }

                return childVisual;
            }
        }

        public static Visual getVisualChildByType(this Visual a_visual, Type a_childType)
        {
            if (a_visual == null)
                return null;
            // A type matches when it equals a_childType or derives from it; IsSubclassOf is false
            // for interfaces, so passing an interface type matches nothing.
            if (a_visual.GetType().IsSubclassOf(a_childType) || (a_visual.GetType().Equals(a_childType)))
            {
                return a_visual;
            }
            else
            {
                Visual childVisual = null;

                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(a_visual); i++)
                {
                    childVisual = getVisualChildByType(VisualTreeHelper.GetChild(a_visual, i) as Visual, a_childType);

                    if (childVisual != null)
                        break;
                }

                return childVisual;
            }
        }

        public static Visual getVisualParentByType(this Visual a_visual, Type a_parentType)
        {
            Visual _visual = a_visual;
            // The walk begins with the visual itself, so a visual of the requested type returns
            // itself; null comes back when the walk passes the root without a match.
            while (!_visual.GetType().IsSubclassOf(a_parentType) && !_visual.GetType().Equals(a_parentType))
            {
                _visual = VisualTreeHelper.GetParent(_visual) as Visual;
                if (_visual == null)
                    break;
            }
            return _visual;
        }

        public static DependencyObject getLogicalParentByType(this Visual a_visual, Type a_parentType)
        {
            DependencyObject _visual = a_visual;
            // Same walk over the logical tree, which can return parents that are not visuals.
            while (!_visual.GetType().IsSubclassOf(a_parentType) && !_visual.GetType().Equals(a_parentType))
            {
                _visual = LogicalTreeHelper.GetParent(_visual);
                if (_visual == null)
                    break;
            }
            return _visual;
        }
    }

    public class CWPFCommonLanguages
    {
        public static CWPFLanguageResourceManager rm
        {
            get
            {
                return m_rm;
            }
        }

        /// <summary>
        /// Loaded once when the class is first used and shared by the table-of-contents builder.
        /// </summary>
        private static CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("CommonWPFControlsLanguages.xml");
    }

    public static class SizeExtentsion
    {
        /// <summary>
        /// Size rejects negative dimensions, so s2 must not exceed s1 in either direction or
        /// construction throws.
        /// </summary>
        public static Size Subtract(this Size s1, Size s2)
        {
            return new Size(s1.Width - s2.Width, s1.Height - s2.Height);
        }
    }

    public class CSuperPaginatorDefinition
    {
        public delegate void DrawHeaderFooterDelegate(DrawingContext a_context, Rect a_bounds, Int32 a_nPageNr);

        internal Size pageSize { get; set; }

        public Thickness margin { get; set; }

        public Double headerHeight { get; set; }

        public Double footerHeight { get; set; }

        public DrawHeaderFooterDelegate Header { get; set; }

        public DrawHeaderFooterDelegate Footer { get; set; }

        public Boolean repeatTableHeaders { get; set; }

        internal Size contentSize
        {
            get
            {
                // Example: page 800 by 1000, margins 50 on all sides, header 30 and footer 20 give
                // a content area of 700 by 850.
                return pageSize.Subtract(new Size(margin.Left + margin.Right, margin.Top + margin.Bottom + headerHeight + footerHeight));
            }
        }

        internal Point contentOrigin
        {
            get
            {
                // Content starts below the header: with the numbers above, at (50, 80).
                return new Point(margin.Left, margin.Top + headerRect.Height);
            }
        }

        internal Rect headerRect
        {
            get
            {
                return new Rect(margin.Left, margin.Top, contentSize.Width, headerHeight);
            }
        }

        internal Rect footerRect
        {
            get
            {
                // The footer sits directly under the content; with the numbers above it spans y
                // 930 to 950, ending at the bottom margin.
                return new Rect(margin.Left, contentOrigin.Y + contentSize.Height, contentSize.Width, footerHeight);
            }
        }
    }

    public static class CSuperDocumentMixer
    {
        public static FixedDocumentSequence createFixedDocSequ(FixedDocument a_staringFixedDoc, FlowDocument a_contentFlowDoc, FixedDocument a_endingFixedDoc, CSuperPaginatorDefinition a_paginatorDef)
        {
            // Page size is taken from the flow document and is used here only for the
            // table-of-contents pages.
            Size pageSize = new Size(a_contentFlowDoc.PageWidth, a_contentFlowDoc.PageHeight);

            Package package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite);
            String packageURI = "pack://temp.xps";
            // The package lives in memory and is registered in PackageStore under a fixed URI,
            // removed first so a repeated call replaces the earlier registration instead of adding
            // a second one under the same URI.
            PackageStore.RemovePackage(new Uri(packageURI));
            PackageStore.AddPackage(new Uri(packageURI), package);
            XpsDocument xpsDoc = new XpsDocument(package, CompressionOption.SuperFast, packageURI);
            XpsDocumentWriter xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDoc);
            CSuperPaginator paginator = new CSuperPaginator(a_contentFlowDoc, a_paginatorDef);
            xpsWriter.Write(paginator);

            FixedDocumentSequence seq = xpsDoc.GetFixedDocumentSequence();
            xpsDoc.Close();

            if (a_staringFixedDoc != null)
            {
                DocumentReference docReference = new DocumentReference();
                docReference.SetDocument(a_staringFixedDoc);
                seq.References.Add(docReference);

                // Inserts at the front: after appending, each reference takes the document of the
                // one before it, then slot 0 gets the starting document, so [C] becomes [C, S],
                // then [C, C], then [S, C].
                for (Int32 i = seq.References.Count - 2; i >= 0; --i)
                    seq.References[i + 1].SetDocument(seq.References[i].GetDocument(false));

                seq.References[0].SetDocument(a_staringFixedDoc);
            }

            if (paginator.captionPageNumbers.Count > 0)
            {
                DocumentReference captionFlowReference = new DocumentReference();
                FixedDocument captionFixedDoc = createTableOfContentDirectory(paginator.captionPageNumbers, pageSize, a_paginatorDef);
                captionFlowReference.SetDocument(captionFixedDoc);
                seq.References.Add(captionFlowReference);

                for (Int32 i = seq.References.Count - 2; i >= 0; --i)
                    seq.References[i + 1].SetDocument(seq.References[i].GetDocument(false));

                // The table of contents goes right after the starting document when one exists:
                // [S, C] becomes [S, C, T], then [S, S, C], then [S, T, C].
                if (a_staringFixedDoc != null)
                    seq.References[1].SetDocument(captionFixedDoc);
                else
                    seq.References[0].SetDocument(captionFixedDoc);
            }

            if (a_endingFixedDoc != null)
            {
                DocumentReference docReference = new DocumentReference();
                docReference.SetDocument(a_endingFixedDoc);
                seq.References.Add(docReference);
            }

            return seq;
        }

        private static FixedDocument createTableOfContentDirectory(IList<CCaptionTextBlock> a_captionList, Size a_pageSize, CSuperPaginatorDefinition a_pageDef)
        {
            FixedDocument _outdoc = new FixedDocument();
            // yPos tracks the top of the next item on the current page and starts at the top
            // margin.
            Double yPos = a_pageDef.margin.Top;

            FixedPage curFixedPage = new FixedPage();
            curFixedPage.Width = a_pageSize.Width;
            curFixedPage.Height = a_pageSize.Height;

            TextBlock title = new TextBlock();
            title.FontSize = 18;
            title.FontWeight = FontWeights.Bold;
            title.Text = CWPFCommonLanguages.rm.getString("strTableOfContent");
            title.SetValue(FixedPage.TopProperty, yPos);
            title.SetValue(FixedPage.LeftProperty, a_pageDef.margin.Left);
            curFixedPage.Children.Add(title);
            // Measured with practically unbounded space so its desired height reflects the
            // unwrapped title; 10 units of space follow it.
            title.Measure(new Size(100000, 1000000));
            yPos += title.DesiredSize.Height + 10;

            double fXLine1 = a_pageSize.Width - a_pageDef.margin.Left - a_pageDef.margin.Right;
            // Entries use 80 percent of the printable width and the page label starts just right
            // of that: page width 800 with 50 margins gives fXLine1 610 and an entry width of 556.
            fXLine1 = 0.8 * fXLine1 + a_pageDef.margin.Left;
            double fLineMaxWidth = fXLine1 - a_pageDef.margin.Left - 4;

            foreach (CCaptionTextBlock tbCaption in a_captionList)
            {
                TextBlock curTextBlock = new TextBlock();
                curTextBlock.FontSize = 12;
                curTextBlock.Text = tbCaption.Text;
                curTextBlock.MaxWidth = fLineMaxWidth;
                curTextBlock.TextWrapping = TextWrapping.Wrap;

                curTextBlock.Measure(new Size(fLineMaxWidth, 1000000));
                Double curTextHeight = curTextBlock.DesiredSize.Height;

                // An entry that would cross the bottom margin closes the current page and starts a
                // new one at the top margin; only the first page carries the title.
                if (curFixedPage == null || (yPos + curTextHeight) > (curFixedPage.Height - a_pageDef.margin.Bottom))
                {
                    if (curFixedPage != null)
                    {
                        // The FixedPage is attached as the PageContent's child before the page is
                        // added to the document.
                        PageContent pageContent = new PageContent();
                        ((IAddChild)pageContent).AddChild(curFixedPage);
                        _outdoc.Pages.Add(pageContent);
                    }

                    curFixedPage = new FixedPage();
                    curFixedPage.Width = a_pageSize.Width;
                    curFixedPage.Height = a_pageSize.Height;

                    yPos = a_pageDef.margin.Top;
                }

                curTextBlock.SetValue(FixedPage.TopProperty, yPos);
                curTextBlock.SetValue(FixedPage.LeftProperty, a_pageDef.margin.Left);
                curFixedPage.Children.Add(curTextBlock);

                Line curLine = new Line();
                // The dotted leader runs from 2 units left of the page-label column back to 2
                // units past the text's end, 4 units above the text's bottom, so for wrapped text
                // it follows the last line.
                curLine.X2 = curTextBlock.DesiredSize.Width + a_pageDef.margin.Left + 2;
                curLine.Y1 = yPos + curTextBlock.DesiredSize.Height - 4;
                curLine.X1 = fXLine1 - 2;
                curLine.Y2 = yPos + curTextBlock.DesiredSize.Height - 4;
                curLine.Stroke = System.Windows.Media.Brushes.Black;
                curLine.StrokeThickness = 1;
                curLine.StrokeDashArray = new DoubleCollection() { 1, 1 };
                curFixedPage.Children.Add(curLine);

                TextBlock lineTextBlock = new TextBlock();
                lineTextBlock.FontSize = 12;
                // The label is the localized "strPage" string followed by the caption's page
                // number.
                lineTextBlock.Text = CWPFCommonLanguages.rm.getString("strPage") + tbCaption.pageNr;
                lineTextBlock.SetValue(FixedPage.TopProperty, yPos);
                lineTextBlock.SetValue(FixedPage.LeftProperty, fXLine1 + 2);
                curFixedPage.Children.Add(lineTextBlock);

                yPos += curTextHeight;
            }

            // The last page is always added, so the document has at least the title page.
            if (curFixedPage != null)
            {
                PageContent pageContent = new PageContent();
                ((IAddChild)pageContent).AddChild(curFixedPage);
                _outdoc.Pages.Add(pageContent);
            }

            return _outdoc;
        }

    }
}
