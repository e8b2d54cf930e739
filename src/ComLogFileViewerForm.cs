using System;
using System.IO;
using System.Windows.Forms;

namespace GartaRel
{
    /// <summary>
    /// Shows the com log file read-only; an absent file shows empty.
    /// </summary>
    public partial class ComLogFileViewerForm : Form
    {
        public ComLogFileViewerForm()
        {
            InitializeComponent();
            if (File.Exists("GartaRelComLog.txt"))
            {
                textBoxLog.Text = File.ReadAllText("GartaRelComLog.txt");
            }
        }
    }
}
