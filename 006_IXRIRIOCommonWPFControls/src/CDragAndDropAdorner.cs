using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
  
      /// <summary>
      /// Adorner used as a Drag Visual.
      /// </summary>
      public class CDragAndDropAdorner : Adorner
      {
          /// <summary>
          /// shown element
          /// </summary>
        UIElement m_elementToShow;

        /// <summary>
        /// Definition of the Position Dependency Property.
        /// </summary>
          
        public static readonly DependencyProperty positionProperty =
            DependencyProperty.Register("position", typeof(Point), typeof(CDragAndDropAdorner),
                new FrameworkPropertyMetadata(new Point(),
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    new PropertyChangedCallback(pointChanged)));
      
    /// <summary>
    /// the position when the position is changed this will be used to store the changes
    /// </summary>
    TranslateTransform m_translateTransform=new TranslateTransform();


    /// <summary>
    /// Initializes a new instance of the CDragAndDropAdorner class.
    /// </summary>
    /// <param name="a_ElementToShow">the element to be shown as adorner</param>
    /// <param name="a_adornedElement">the element to be adorned</param>
          public CDragAndDropAdorner(UIElement a_ElementToShow, UIElement a_adornedElement)
            : base(a_adornedElement)
          {
              // Set the element to be shown as adorner.
            m_elementToShow = a_ElementToShow;

              //create the translate transform
            m_translateTransform = new TranslateTransform();
            // The element is moved only through this transform, so a change of position needs no
            // new layout pass.
            m_elementToShow.RenderTransform = m_translateTransform;
          }

        /// <summary>
        /// called when the position of the element is changed
        /// </summary>
        /// <param name="d">the <see cref="DependencyObject"/> on which the property has changed value.</param>
        /// <param name="e"> Event data that is issued by any event that tracks changes to the effective value of this property.</param>
        private static void pointChanged(DependencyObject d,DependencyPropertyChangedEventArgs e)
        {
            ((CDragAndDropAdorner)d).m_translateTransform.X = ((CDragAndDropAdorner)d).position.X;
            ((CDragAndDropAdorner)d).m_translateTransform.Y = ((CDragAndDropAdorner)d).position.Y;
        }
      
      /// <summary>
      /// Gets or sets the position of the Drag Visual
      /// </summary>
      public Point position
      {
          // position is stored in offsets relative to the adorned element; pointChanged copies it
          // into m_translateTransform.
          get { return (Point)GetValue(positionProperty); }
          set { SetValue(positionProperty, value); }
      }
      
      
      
      
      // Override the MeasureOverride method.
      /// <summary>
      /// measures all the childs needs and returns the needed size for this element
      /// </summary>
      /// <param name="constraint">The measure size has to be computed.</param>
      /// <returns></returns>
      protected override Size MeasureOverride(Size constraint)
      {
        // Measure the elements size based on the constraints from the 
        // call to MeasureOverride (available space).
        m_elementToShow.Measure(constraint);
        // The full constraint is claimed so the adorner covers the whole available area.
        return constraint;
      }

      // Override the ArrangeOverride method.
      /// <summary>
      /// arranges all the childs 
      /// </summary>
      /// <param name="finalSize">The size that this element should use to arrange its child elements.</param>
      /// <returns>The size that this element used during arrangement.</returns>
      protected override Size ArrangeOverride(Size finalSize)
      {
        // Arrange the element with its own desired size; the position
        // is applied by the translate transform.
        m_elementToShow.Arrange(new Rect(m_elementToShow.DesiredSize));
        // The child keeps its own desired size at origin 0,0; the translate transform supplies its
        // offset.
        return finalSize;
      }
      
      
      // Override the GetVisualChild method. 
      /// <summary>
      /// gets the visual child at the given position
      /// </summary>
      /// <param name="index">The zero-based index of the requested child element in the collection</param>
      /// <returns>The requested child element</returns>
      protected override Visual GetVisualChild(int index)
      {
        // The single child is returned for every index, which matches VisualChildrenCount being 1.
        return m_elementToShow;
      }

      /// <summary>
      /// Number of visuals in the children. Always 1.
      /// </summary>
      protected override int VisualChildrenCount
      {
        get
        {
          // This must stay in step with GetVisualChild.
          return 1;
        }
      }     
  }
}
