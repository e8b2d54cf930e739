/*
 * Drives the main window's file buttons and dialogs, then checks the grid and the saved file. Each
 * test starts an action, answers the dialog or message box it raises, and waits until the window's
 * m_scriptManager field is null, along with other conditions, before asserting. Rows flattens the
 * grid into one string so whole grids compare with a single assert. Open is public and static so
 * that other tests can load a script the same way.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using static GartaRel.Tests.Harness;

namespace GartaRel.Tests
{
    /// <summary>
    /// Script files: open, save, save as, the bad-line question and cancel.
    /// </summary>
    public class ScriptFileTests
    {
        static string Rows()
        {
            // Each grid line becomes "row,cmd,addr,comment" and lines are joined with "|", for
            // example "1,ZR,1,first|3,?,1,third".
            return Ui(() => string.Join("|", Window.m_dataGridLines.Select(l => l.Row + "," + l.CmdStr + "," + l.Addr + "," + l.Comment)));
        }

        public static void Open(string path, int rows)
        {
            Click("buttonFileOpen");
            AnswerFileDialog(Path.GetFullPath(path), "Open");
            // The file name box holds the full path, so the path is expanded before comparing; the
            // row count has to match as well, so a half-finished load does not pass.
            WaitFor(() => Find<TextBox>("textBoxFileName").Text == Path.GetFullPath(path) && Field<object>(Window, "m_scriptManager") == null && Window.m_dataGridLines.Count == rows, "the load");
        }

        [Test]
        public void SaveAsSaveAndOpenRoundTrip()
        {
            SetGrid("ZR", "1", "\"VERIFY,0\"", "2", "?", "1");
            Ui(() => Window.m_dataGridLines[1].Comment = "check it");
            string expected = Rows();
            string path = Path.GetFullPath("saved-as.txt");
            // Deleting first makes the file on disk come only from this save.
            File.Delete(path);
            Click("buttonFileSaveAs");
            AnswerFileDialog(path, "Save");
            WaitFor(() => Find<TextBox>("textBoxFileName").Text == path && Field<object>(Window, "m_scriptManager") == null, "the save");
            // A saved line has four fields separated by two tabs, with a backtick before the
            // command; this is the second grid line, row 2.
            Assert.AreEqual("2\t\t`\"VERIFY,0\"\t\t2\t\tcheck it\t\t", File.ReadAllLines(path)[1]);

            Ui(() => Window.m_dataGridLines[2].CmdStr = "A10R");
            string edited = Rows();
            Click("buttonFileSave");
            // Plain Save writes to the path chosen by Save As, so the third line must now hold the
            // edited command.
            WaitFor(() => Field<object>(Window, "m_scriptManager") == null && File.ReadAllLines(path).Length == 3 && File.ReadAllLines(path)[2].Contains("A10R"), "the save");

            File.Copy(path, "reopened.txt", true);
            // Replacing the grid first means the rows compared afterwards can only come from the
            // reopened file.
            SetGrid("X", "1");
            Open("reopened.txt", 3);
            Assert.AreEqual(edited, Rows());
            // This proves the edit changed the rows, so the round-trip check above compares
            // something new.
            Assert.AreNotEqual(expected, edited);
        }

        [Test]
        public void SavingShowsItsStateInTheWindow()
        {
            var seen = new List<string>();
            // Each event records the status, the status label and whether the file group is
            // enabled.
            MainForm.RunStateEventHandler record = (s, e) => seen.Add(e.Status + ":" + Find<Label>("lblOpsStatus").Text + ":" + Find<GroupBox>("groupBoxFile").Enabled);
            ScriptManager.RunStateEvent += record;
            try
            {
                SetGrid("ZR", "1");
                // Setting the name directly gives Save a target without going through Save As.
                Ui(() => Find<TextBox>("textBoxFileName").Text = Path.GetFullPath("saved.txt"));
                Click("buttonFileSave");
                WaitFor(() => seen.Count == 2 && Field<object>(Window, "m_scriptManager") == null, "the save");
            }
            finally
            {
                // The event is static, so unsubscribing keeps later tests from adding to this
                // list.
                ScriptManager.RunStateEvent -= record;
            }
            Assert.AreEqual("saving file started:Saving script file...:False", seen[0]);
            Assert.AreEqual("saving file stopped:Saving script file...:True", seen[1]);
        }

        [Test]
        public void BadLineAsksToSkipOrStop()
        {
            // The second line has "xx" where the row number should be.
            File.WriteAllText("bad.txt", "1\t\t`ZR\t\t1\t\tfirst\t\t\nxx\t\t`A1R\t\t1\t\tbad\t\t\n3\t\t`?\t\t1\t\tthird\t\t\n");
            Click("buttonFileOpen");
            AnswerFileDialog(Path.GetFullPath("bad.txt"), "Open");
            // Answering OK skips the bad line and keeps reading, so rows 1 and 3 load.
            StringAssert.Contains("There was an error reading line 2", AnswerMessageBox("OK"));
            WaitFor(() => Field<object>(Window, "m_scriptManager") == null && Window.m_dataGridLines.Count == 2, "the load");
            Assert.AreEqual("1,ZR,1,first|3,?,1,third", Rows());

            File.Copy("bad.txt", "bad2.txt", true);
            Click("buttonFileOpen");
            AnswerFileDialog(Path.GetFullPath("bad2.txt"), "Open");
            // Cancel stops the load at the bad line and keeps only the first row.
            AnswerMessageBox("Cancel");
            WaitFor(() => Field<object>(Window, "m_scriptManager") == null && Find<GroupBox>("groupBoxFile").Enabled, "the load");
            Assert.AreEqual("1,ZR,1,first", Rows());
        }

        [Test]
        public void CancelStopsALoad()
        {
            // There are enough lines that the load is still running when Cancel is clicked.
            File.WriteAllLines("long.txt", Enumerable.Range(1, 3000).Select(i => i + "\t\t`?\t\t1\t\tline\t\t"));
            Click("buttonFileOpen");
            AnswerFileDialog(Path.GetFullPath("long.txt"), "Open");
            WaitFor(() => Find<Button>("btnCancelFileLoad").Visible && Window.m_dataGridLines.Count > 10, "the load to start");
            Click("btnCancelFileLoad");
            WaitFor(() => Field<object>(Window, "m_scriptManager") == null && !Find<Button>("btnCancelFileLoad").Visible, "the load to stop");
            // Fewer than 3000 rows shows that the load stopped early.
            Assert.Less(Ui(() => Window.m_dataGridLines.Count), 3000);
        }
    }
}
