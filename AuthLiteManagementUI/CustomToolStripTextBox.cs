using System.Drawing;
using System.Windows.Forms;


namespace AuthLiteManagementUI
{
    public class CustomToolStripTextBox : ToolStripTextBox
    {
        /// <summary>
        /// Mono sizes a tool strip text box by its text, which leaves an empty box no width; the
        /// box keeps the width the designer gives it, as on Windows.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size size = base.GetPreferredSize(constrainingSize);
            return new Size(Width, size.Height);
        }

        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            // Escape is consumed here so the toolbar never acts on it; every other key goes to the
            // base handler.
            if (keyData == Keys.Escape)
            {
                return true;
            }
            return base.ProcessCmdKey(ref m, keyData);
        }
    }
}
