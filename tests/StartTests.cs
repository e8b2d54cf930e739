/*
 * Checks the window state after start-up and after re-running the Shown handler with a script file
 * that does not exist.
 */
using System.Drawing;
using System.Windows.Forms;
using NUnit.Framework;
using static GartaRel.Tests.Harness;

namespace GartaRel.Tests
{
    public class StartTests
    {
        [Test]
        public void StartLoadsLastScriptAndShowsComSettings()
        {
            Assert.AreEqual(3, StartRows);
            Assert.AreEqual("Total lines: 3", StartTotalLines);
            // The COM label shows port, baud rate and address, separated by colons.
            Assert.AreEqual(PumpPort + ":9600:Addr. 1", StartComLabel);
        }

        [Test]
        public void StartWithMissingScriptShowsFileNotFound()
        {
            var box = Find<TextBox>("textBoxFileName");
            Ui(() => box.Text = "missing-script.txt");
            Ui(() => Call(Window, "MainForm_Shown", Window, System.EventArgs.Empty));
            // A missing script keeps its name, gets ",File not found" appended and turns the box
            // red.
            Assert.AreEqual("missing-script.txt,File not found", Ui(() => box.Text));
            Assert.AreEqual(Color.Red, Ui(() => box.BackColor));
        }
    }
}
