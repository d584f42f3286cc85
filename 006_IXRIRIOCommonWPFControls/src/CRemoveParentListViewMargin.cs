using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Sets the margin of the parent ListViewItem to (0, -2, 0, -3). The parent must directly contain this control.
    /// </summary>
    public class CRemoveParentListViewMargin : Decorator
    {
        /// <summary>
        /// Each time the control is attached, the new visual parent's margin is overwritten. When
        /// it is detached, the parent is null and nothing changes.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            FrameworkElement parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
            if (parent != null)
            {
                parent.Margin = new Thickness(0, -2, 0, -3);
            }
        }
        /// <summary>
        /// The one extra pixel is added on top of whatever the child asks for.
        /// </summary>
        protected override Size MeasureOverride(Size a_constraint)
        {
            Size mysize = base.MeasureOverride(a_constraint);
            mysize.Width += 1; // I want to have a margin between the MessageContainer and the "next msg" icon, so this magic fixes it
            return mysize;
        }
    }
}
