using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIO.TriStateTreeView
{
    /// <summary>
    /// Tree view whose nodes carry a three-state check mark in their ImageIndex: 1 unchecked, 2 checked,
    /// 3 partly checked (some children checked). A click on the image or the Space key toggles the node,
    /// sets its children to the same state, updates its parents and raises AfterCheck.
    /// </summary>
    public class CTriStateTreeView : System.Windows.Forms.TreeView
    {
        public const int STATE_UNCHECKED = 1;
        public const int STATE_CHECKED = 2;
        public const int STATE_PARTLY = 3;

        private ImageList m_imageList = new ImageList();

        public CTriStateTreeView()
        {
            m_imageList.ImageSize = new Size(16, 16);
            m_imageList.ColorDepth = ColorDepth.Depth24Bit;
            for (int i = 0; i <= STATE_PARTLY; i++)
            {
                m_imageList.Images.Add(createStateImage(i));
            }
            ImageList = m_imageList;
        }

        private static Bitmap createStateImage(int a_nState)
        {
            Bitmap bitmap = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(SystemColors.Window);
                if (a_nState == 0)
                {
                    return bitmap;
                }
                g.FillRectangle(Brushes.White, 2, 2, 12, 12);
                g.DrawRectangle(SystemPens.ControlDarkDark, 2, 2, 12, 12);
                if (a_nState == STATE_CHECKED)
                {
                    using (Pen pen = new Pen(Color.Black, 2))
                    {
                        g.DrawLines(pen, new Point[] { new Point(4, 8), new Point(7, 11), new Point(12, 4) });
                    }
                }
                else if (a_nState == STATE_PARTLY)
                {
                    g.FillRectangle(Brushes.Gray, 5, 5, 7, 7);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Toggles a node: checked becomes unchecked, unchecked or partly becomes checked.
        /// </summary>
        public void toggleNode(TreeNode a_node, TreeViewAction a_action)
        {
            int nState = (a_node.ImageIndex == STATE_CHECKED) ? STATE_UNCHECKED : STATE_CHECKED;
            setNodeState(a_node, nState);
            for (TreeNode parent = a_node.Parent; parent != null; parent = parent.Parent)
            {
                updateParentState(parent);
            }
            OnAfterCheck(new TreeViewEventArgs(a_node, a_action));
        }

        private static void setNodeState(TreeNode a_node, int a_nState)
        {
            a_node.ImageIndex = a_nState;
            a_node.SelectedImageIndex = a_nState;
            foreach (TreeNode child in a_node.Nodes)
            {
                setNodeState(child, a_nState);
            }
        }

        /// <summary>
        /// Sets a parent node from its children: all checked, all unchecked, or partly.
        /// </summary>
        public static void updateParentState(TreeNode a_parent)
        {
            if (a_parent.Nodes.Count == 0)
            {
                return;
            }
            bool bAllChecked = true;
            bool bAllUnchecked = true;
            foreach (TreeNode child in a_parent.Nodes)
            {
                if (child.ImageIndex != STATE_CHECKED)
                    bAllChecked = false;
                if (child.ImageIndex != STATE_UNCHECKED)
                    bAllUnchecked = false;
            }
            int nState = bAllChecked ? STATE_CHECKED : (bAllUnchecked ? STATE_UNCHECKED : STATE_PARTLY);
            a_parent.ImageIndex = nState;
            a_parent.SelectedImageIndex = nState;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            TreeNode node = GetNodeAt(e.X, e.Y);
            // the state image lies left of the node's text
            if (node != null && e.Button == MouseButtons.Left && e.X < node.Bounds.Left && e.X >= node.Bounds.Left - m_imageList.ImageSize.Width - 4)
            {
                toggleNode(node, TreeViewAction.ByMouse);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space && SelectedNode != null)
            {
                toggleNode(SelectedNode, TreeViewAction.ByKeyboard);
                e.Handled = true;
            }
        }
    }
}
