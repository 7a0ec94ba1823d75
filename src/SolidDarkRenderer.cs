/*
 * Paints a WinForms context menu in flat dark colors. The strip background is one fixed color, an
 * item's background turns lighter only while the item is selected, and all item text is drawn
 * white by the base renderer.
 */
using System.Drawing;
namespace BrasaRio
{
    public class SolidDarkRenderer : System.Windows.Forms.ToolStripRenderer
    {
        protected override void OnRenderToolStripBackground(System.Windows.Forms.ToolStripRenderEventArgs e)
        {
            using (var brush = new System.Drawing.SolidBrush(Color.FromArgb(40, 44, 52)))
                e.Graphics.FillRectangle(
                    brush,
                    e.AffectedBounds);
        }
        protected override void OnRenderMenuItemBackground(System.Windows.Forms.ToolStripItemRenderEventArgs e)
        {
            // Item painting uses item-local coordinates, so the rectangle starts at the origin and
            // has the item's full size.
            var rect = new Rectangle(Point.Empty, e.Item.Size);
            var back = e.Item.Selected ? Color.FromArgb(60, 64, 72) : Color.FromArgb(40, 44, 52);
            using (var brush = new System.Drawing.SolidBrush(back))
                e.Graphics.FillRectangle(brush, rect);
        }

        protected override void OnRenderItemText(System.Windows.Forms.ToolStripItemTextRenderEventArgs e)
        {
            e.TextColor = Color.White;
            base.OnRenderItemText(e);
        }
    }
}
