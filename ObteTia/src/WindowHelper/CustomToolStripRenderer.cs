/*
 * Draws tool strip item text with mnemonic underlines shown, centred vertically and shifted down
 * by VerticalPadding.
 */
using System.Windows.Forms;

namespace ObteTia.WindowHelper
{
    public class CustomToolStripRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Zero by default, leaving text unshifted; negative values move it up.
        /// </summary>
        public int VerticalPadding { get; set; }

        public CustomToolStripRenderer(ProfessionalColorTable table) : base(table) { }

        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            e.TextFormat &= ~TextFormatFlags.HidePrefix;
            e.TextFormat |= TextFormatFlags.VerticalCenter;

            // TextRectangle is a struct, so it is copied, offset and assigned back; a padding of 2
            // moves a rectangle at Y=3 to Y=5.
            var bounds = e.TextRectangle;
            bounds.Offset(0, VerticalPadding);
            e.TextRectangle = bounds;
            base.OnRenderItemText(e);
        }
    }
}
