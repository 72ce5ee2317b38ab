/*
 * Shows ITreeObject items as owner-drawn rows of fixed height, each with an icon and two text
 * lines: the display name in bold, then the description. Items of any other type get only a
 * background. Double-clicking closes an enclosing ObjectSelectorForm with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FolderAgentCore.Helpers;
using SDK;

namespace FolderAgentCore.UI
{
    public sealed class ObjectListBox : ListBox
    {
        private const int LineHeight = 48;

        public ObjectListBox()
        {
            MeasureItem += OnMeasureItem;
            DrawItem += OnDrawItem;
            DoubleClick += OnDoubleClick;
            // Variable owner drawing is what makes the list raise MeasureItem, where every row is
            // given the same fixed height.
            DrawMode = DrawMode.OwnerDrawVariable;
        }

        private void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = LineHeight;
            e.ItemWidth = Width;
        }

        private void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count) return;

            e.DrawBackground();

            if (e.State.HasFlag(DrawItemState.Selected))
                e.DrawFocusRectangle();

            ITreeObject treeObject = Items[e.Index] as ITreeObject;
            if (treeObject == null) return;

            // Shared icons are keyed by the item's full type name, and the object's own Icon is
            // the fallback.
            Image treeObjectImage = IconsImageList.ImageList.Images[treeObject.GetType().ToString()] ?? treeObject.Icon;
            Graphics graphics = e.Graphics;
            using Brush textColor = new SolidBrush(e.State.HasFlag(DrawItemState.Selected) ? Color.White : Color.Black);
            int textHeight = Font.Height * 2;
            // Centres the two text lines vertically. With Font.Height 15, textHeight is 30 and
            // textTop is (48 - 30) / 2 = 9, so the name starts 9 pixels down and the description
            // 24 pixels down.
            int textTop = (LineHeight - textHeight) / 2;
            using Font boldFont = new Font(Font, FontStyle.Bold);

            if (treeObjectImage != null)
            {
                graphics.DrawImage(treeObjectImage, e.Bounds.Left + 8, e.Bounds.Top + 8, treeObjectImage.Width, treeObjectImage.Height);
            }
            // Text starts LineHeight pixels in, which leaves a square column on the left for the
            // icon drawn at an 8-pixel inset.
            graphics.DrawString(treeObject.GetDisplayName(), boldFont, textColor, e.Bounds.Left + LineHeight, e.Bounds.Top + textTop);
            graphics.DrawString(treeObject.GetDescription(), Font, textColor, e.Bounds.Left + LineHeight, e.Bounds.Top + textTop + Font.Height);
        }

        private void OnDoubleClick(object sender, EventArgs e)
        {
            Control parentControl = Parent;
            // The first control checked is the parent's parent. The loop ends when the top of the
            // chain yields null.
            while (parentControl != null)
            {
                parentControl = parentControl.Parent;
                ObjectSelectorForm objectSelectorForm = parentControl as ObjectSelectorForm;
                if (objectSelectorForm != null)
                {
                    objectSelectorForm.DialogResult = DialogResult.OK;
                    objectSelectorForm.Close();
                    break;
                }
            }
        }
    }
}
