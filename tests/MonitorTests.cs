/*
 * Checks the communication monitor window that the cbShowComMonitor box opens: its grid of sent
 * and received frames, the filter for polling queries, the GartaRelComLog.txt log with its clear
 * and view buttons, the time column shown in admin mode, and its file controls during a grid run.
 * SetUp shows the monitor for device address 1 and clears its grid, so each test sees only its own
 * traffic; TearDown unchecks the box and waits until the form has left Application.OpenForms.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using static GartaRel.Tests.Harness;

namespace GartaRel.Tests
{
    /// <summary>
    /// The communication monitor, its log file and admin mode, with the stand-in.
    /// </summary>
    public class MonitorTests
    {
        static ComMonitorForm Monitor;

        static T Control<T>(string name) where T : Control
        {
            // The indexer looks only among the form's direct children, so a control nested inside
            // another container would come back null.
            return (T)Monitor.Controls[name];
        }

        static string[] Lines()
        {
            // Reads the monitor's private list on its own UI thread; a line from a direct send has
            // an empty row number, so it starts with a space.
            return (string[])Monitor.Invoke(new Func<string[]>(() => Field<System.ComponentModel.BindingList<ComMonitorGridLine>>(Monitor, "gridLinesList").Select(l => l.Row + " " + l.Type + " " + l.Data).ToArray()));
        }

        static void OnMonitor(Action action)
        {
            Monitor.Invoke(action);
        }

        [SetUp]
        public void OpenMonitor()
        {
            Ui(() => Properties.Settings.Default.LastUsedDevAddr = "1");
            Ui(() => Find<CheckBox>("checkBoxAutoRun").Checked = false);
            Ui(() => Find<CheckBox>("cbShowComMonitor").Checked = true);
            // The monitor is polled for by name until it exists and is visible.
            WaitFor(() => (Monitor = Application.OpenForms["ComMonitorForm"] as ComMonitorForm) != null && Monitor.Visible, "the monitor");
            OnMonitor(() => Control<Button>("btnClearComMonitor").PerformClick());
        }

        [TearDown]
        public void CloseMonitor()
        {
            Ui(() => Find<CheckBox>("cbShowComMonitor").Checked = false);
            WaitFor(() => Application.OpenForms["ComMonitorForm"] == null, "the monitor to close");
        }

        [Test]
        public void MonitorListsEverySendAndReply()
        {
            Send("ZR");
            // ZR goes first and is cleared away, so only the query's send and reply remain, and
            // the reply carries position 0.
            OnMonitor(() => Control<Button>("btnClearComMonitor").PerformClick());
            Send("?");
            CollectionAssert.AreEqual(new[] { " send /1?<0D>", " rcv ?/0`0<03><0D>" }, Lines());
            SetGrid("?", "1");
            Run("buttonStartGrid");
            // Skip(2) passes over the two lines from the direct send; the grid run's lines carry
            // row number 1.
            CollectionAssert.AreEqual(new[] { "1 send /1?<0D>", "1 rcv ?/0`0<03><0D>" }, Lines().Skip(2));
        }

        [Test]
        public void IgnoreQueryAndBusyLeavesOutPolling()
        {
            Send("ZR");
            // While the box is checked, the polling queries of the A300R move are left out,
            // leaving just the command and its first reply.
            OnMonitor(() => { Control<Button>("btnClearComMonitor").PerformClick(); Control<CheckBox>("cbIgnoreQueries").Checked = true; });
            Send("A300R");
            OnMonitor(() => Control<CheckBox>("cbIgnoreQueries").Checked = false);
            CollectionAssert.AreEqual(new[] { " send /1A300R<0D>", " rcv ?/0`<03><0D>" }, Lines());
        }

        [Test]
        public void LogFileRecordsClearsAndShows()
        {
            OnMonitor(() => Control<CheckBox>("cbLogComToFile").Checked = true);
            Send("?");
            OnMonitor(() => Control<CheckBox>("cbLogComToFile").Checked = false);
            string log = File.ReadAllText("GartaRelComLog.txt");
            StringAssert.Contains("Logging started", log);
            StringAssert.Contains(" send /1?<0D>", log);
            StringAssert.Contains("Logging stopped", log);

            // BeginInvoke, not Invoke, because the click shows a modal message box, which
            // AnswerMessageBox answers with OK and whose text it returns.
            Monitor.BeginInvoke(new MethodInvoker(() => Control<Button>("btnDeletecomLogfFile").PerformClick()));
            StringAssert.Contains("Log file cleared.", AnswerMessageBox("OK"));
            Assert.AreEqual("", File.ReadAllText("GartaRelComLog.txt"));

            // The file has 101 lines, so the viewer must load all of it and show it from its first
            // line; Controls[0] is its only control, the read-only text box.
            File.WriteAllText("GartaRelComLog.txt", "a logged line" + string.Concat(Enumerable.Repeat("\nsend /1?<0D>", 100)));
            OnMonitor(() => Control<Button>("btnViewcomLogFiles").PerformClick());
            Form viewer = null;
            WaitFor(() => (viewer = Application.OpenForms["ComLogFileViewerForm"]) != null, "the viewer");
            StringAssert.StartsWith("a logged line", (string)viewer.Invoke(new Func<string>(() => viewer.Controls[0].Text)));
            viewer.Invoke(new MethodInvoker(viewer.Close));
        }

        [Test]
        public void AdminModeShowsTheTimeColumn()
        {
            Assert.IsFalse((bool)Monitor.Invoke(new Func<bool>(() => Control<DataGridView>("comMonitorGrid").Columns[0].Visible)));
            // The version label's double-click asks before switching admin mode, hence BeginInvoke
            // and the Yes answer; the second switch leaves admin mode off for later tests.
            Window.BeginInvoke(new MethodInvoker(() => Call(Window, "lblVersion_DoubleClick", null, EventArgs.Empty)));
            StringAssert.Contains("enter admin mode", AnswerMessageBox("Yes"));
            WaitFor(() => (bool)Monitor.Invoke(new Func<bool>(() => Control<DataGridView>("comMonitorGrid").Columns[0].Visible)), "the time column");
            Window.BeginInvoke(new MethodInvoker(() => Call(Window, "lblVersion_DoubleClick", null, EventArgs.Empty)));
            StringAssert.Contains("leave admin mode", AnswerMessageBox("Yes"));
            WaitFor(() => !(bool)Monitor.Invoke(new Func<bool>(() => Control<DataGridView>("comMonitorGrid").Columns[0].Visible)), "no time column");
        }

        [Test]
        public void FileControlsAreOffDuringARun()
        {
            Send("ZR");
            SetGrid("A1000R", "1");
            Click("buttonStartGrid");
            // A1000R keeps row 0 Busy long enough to check that the log box and the view button
            // are disabled; both come back once the run is idle.
            WaitFor(() => Window.m_dataGridLines[0].Status == "Busy", "the run");
            Assert.IsFalse((bool)Monitor.Invoke(new Func<bool>(() => Control<CheckBox>("cbLogComToFile").Enabled || Control<Button>("btnViewcomLogFiles").Enabled)));
            WaitForIdle();
            Assert.IsTrue((bool)Monitor.Invoke(new Func<bool>(() => Control<CheckBox>("cbLogComToFile").Enabled && Control<Button>("btnViewcomLogFiles").Enabled)));
        }
    }
}
