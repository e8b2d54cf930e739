/*
 * Drives row editing in the main window's grid through its Insert Row and Delete Row buttons and
 * its right-click menu, and checks the row list after each edit as one string. Every edit is
 * expected to renumber the rows from 1 and to keep the Total lines label equal to the row count.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using static GartaRel.Tests.Harness;

namespace GartaRel.Tests
{
    /// <summary>
    /// Grid editing: the Insert Row and Delete Row buttons and the right-click menu.
    /// </summary>
    public class GridEditTests
    {
        static DataGridView Grid
        {
            get { return Find<DataGridView>("dataGrid"); }
        }

        static string Rows()
        {
            // Joins each line as row,command, adding ,off for a disabled line; three rows with an
            // empty second command give 1,A1R|2,|3,A2R.
            return Ui(() => string.Join("|", Window.m_dataGridLines.Select(l => l.Row + "," + l.CmdStr + (l.Enabled ? "" : ",off"))));
        }

        /// <summary>Right-clicks a row and picks a menu item (and its sub-item, if given).</summary>
        static void Menu(int row, string top, string item = null)
        {
            Ui(() =>
            {
                Rectangle cell = Grid.GetCellDisplayRectangle(1, row, false);
                // The right-click lands 5 pixels inside the row's Command String cell, so the
                // window's MouseDown handler resolves that row before the menu item runs; First
                // throws if a menu text is not found.
                Call(Window, "dataGridView_MouseDown", Grid, new MouseEventArgs(MouseButtons.Right, 1, cell.X + 5, cell.Y + 5, 0));
                var menu = (ToolStripMenuItem)Grid.ContextMenuStrip.Items.Cast<ToolStripItem>().First(i => i.Text == top);
                (item == null ? menu : menu.DropDownItems.Cast<ToolStripItem>().First(i => i.Text == item)).PerformClick();
            });
        }

        [Test]
        public void InsertAndDeleteRenumberRows()
        {
            SetGrid("A1R", "1", "A2R", "1", "A3R", "1");
            // Row 0 is made current through the click handler, so Insert Row adds its blank line
            // below A1R, and that new line becomes the current one that Delete Row then removes.
            Ui(() => { Grid.CurrentCell = Grid.Rows[0].Cells[1]; Call(Window, "DataGridView_CellClick", Grid, new DataGridViewCellEventArgs(1, 0)); });
            Click("buttonAddRow");
            WaitFor(() => Window.m_dataGridLines.Count == 4, "the new row");
            Assert.AreEqual("1,A1R|2,|3,A2R|4,A3R", Rows());
            Assert.AreEqual("Total lines: 4", Ui(() => Find<Label>("lblTotalLines").Text));
            Click("buttonDeleteRow");
            WaitFor(() => Window.m_dataGridLines.Count == 3, "the row to go");
            Assert.AreEqual("1,A1R|2,A2R|3,A3R", Rows());

            // The menu inserts below the right-clicked row, so the blank line goes between A2R and
            // A3R.
            Menu(1, "Insert New Row");
            Assert.AreEqual("1,A1R|2,A2R|3,|4,A3R", Rows());
            Menu(0, "Delete", "Delete Current Row");
            Assert.AreEqual("1,A2R|2,|3,A3R", Rows());
            Ui(() => { Grid.Rows[0].Selected = true; Grid.Rows[2].Selected = true; });
            // Only the selected rows go, not the right-clicked blank one, which is left as row 1.
            Menu(1, "Delete", "Delete Selected Rows");
            Assert.AreEqual("1,", Rows());
            Assert.AreEqual("Total lines: 1", Ui(() => Find<Label>("lblTotalLines").Text));
            Click("buttonAddRow");
            WaitFor(() => Window.m_dataGridLines.Count == 2, "a row below the last one");
            Assert.AreEqual("Total lines: 2", Ui(() => Find<Label>("lblTotalLines").Text));
        }

        [Test]
        public void DisableEnableCopyAndClearRows()
        {
            SetGrid("A1R", "1", "A2R", "1", "A3R", "1", "", "1");
            // Disabling marks the line off and greys out and locks its command cell; enabling
            // undoes both.
            Menu(1, "Disable", "Disable Current Row");
            Assert.AreEqual("1,A1R|2,A2R,off|3,A3R|4,", Rows());
            Assert.AreEqual(Color.LightGray, Ui(() => Grid.Rows[1].Cells[1].Style.BackColor));
            Assert.IsTrue(Ui(() => Grid.Rows[1].Cells[1].ReadOnly));
            Menu(1, "Enable", "Enable Current Row");
            Assert.AreEqual("1,A1R|2,A2R|3,A3R|4,", Rows());
            Assert.IsFalse(Ui(() => Grid.Rows[1].Cells[1].ReadOnly));

            Ui(() => { Grid.Rows[0].Selected = true; Grid.Rows[2].Selected = true; });
            Menu(0, "Disable", "Disable Selected Rows");
            Assert.AreEqual("1,A1R,off|2,A2R|3,A3R,off|4,", Rows());
            Menu(0, "Enable", "Enable All Rows");
            Assert.AreEqual("1,A1R|2,A2R|3,A3R|4,", Rows());

            // The copy goes to the first line with an empty command, here row 4.
            Menu(2, "Copy", "Copy Current Row To First Blank Row");
            Assert.AreEqual("1,A1R|2,A2R|3,A3R|4,A3R", Rows());
            Menu(3, "Clear", "Clear Current Row");
            Assert.AreEqual("1,A1R|2,A2R|3,A3R|4,", Rows());
            Ui(() => Window.m_dataGridLines[0].Status = "OK");
            Menu(0, "Clear", "Clear All Status and Responses");
            Assert.AreEqual("", Ui(() => Window.m_dataGridLines[0].Status));
        }
    }
}
