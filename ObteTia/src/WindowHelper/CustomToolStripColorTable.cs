/*
 * Gives Windows Forms tool strip menus a flat scheme: the image margin, border and drop-down
 * background share one shade, and the hovered item uses a second.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ObteTia.WindowHelper
{
    public class CustomToolStripColorTable : ProfessionalColorTable
    {
        /// <summary>
        /// Equal begin, middle and end stops make the margin a solid fill.
        /// </summary>
        public override Color ImageMarginGradientBegin => ColorTranslator.FromHtml("#2B2B2B");
        public override Color ImageMarginGradientMiddle => ColorTranslator.FromHtml("#2B2B2B");
        public override Color ImageMarginGradientEnd => ColorTranslator.FromHtml("#2B2B2B");
        public override Color MenuBorder => ColorTranslator.FromHtml("#2B2B2B");
        public override Color ToolStripDropDownBackground => ColorTranslator.FromHtml("#2B2B2B");
        public override Color MenuItemSelected => ColorTranslator.FromHtml("#404040");
    }
}
