using System.Windows.Forms;


namespace AuthLiteManagementUI
{
    public class CustomToolStripTextBox : ToolStripTextBox
    {
        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            Keys keypressed = keyData;
            // Escape is consumed here so the toolbar never acts on it; every other key goes to the
            // base handler.
            if (keypressed == Keys.Escape)
            {
                return true;
            }
            return base.ProcessCmdKey(ref m, keyData);
        }
    }
}
