/*
 * Runs the pump jobs end to end through the main window, over the serial port owned by the
 * ComSetupForm that MainForm holds: single commands from the Send String box, terminate, port
 * setup, grid runs in auto run, loop forever, parallel and single step modes, and reply decoding
 * called directly on a PumpDriver. Reset puts device address 1 and the four run check boxes into a
 * known state before every test. Statuses are compared as "status : response" strings, such as "OK
 * : 1000" for a position query.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using static GartaRel.Tests.Harness;

namespace GartaRel.Tests
{
    /// <summary>
    /// The jobs that talk to the pumps, through the window and the pump stand-in.
    /// </summary>
    public class PumpJobTests
    {
        static ComSetupForm Setup
        {
            // Read from a private static field, so every test gets the same form and the same
            // SerialPort object.
            get { return Field<ComSetupForm>(typeof(MainForm), "m_formComSetup"); }
        }

        static void SetDevAddr(string addr)
        {
            // Commands sent afterwards go to this address: 9 is expected to time out, and 2
            // reaches a second pump with its own position.
            Ui(() => Properties.Settings.Default.LastUsedDevAddr = addr);
        }

        /// <summary>Double-clicks the Command String cell of a row, as the grid raises it.</summary>
        static void DoubleClickCommand(int row)
        {
            // Column 1 is Command String, and row -1 stands for the header. The handler is called
            // with no sender, so callers must already be on the UI thread.
            Call(Window, "DataGridView_CellMouseDoubleClick", null, new DataGridViewCellMouseEventArgs(1, row, 0, 0, new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0)));
        }

        static void Check(string box, bool value)
        {
            Ui(() => Find<CheckBox>(box).Checked = value);
        }

        [SetUp]
        public void Reset()
        {
            SetDevAddr("1");
            Check("checkBoxAutoRun", true);
            Check("checkBoxStopOnError", false);
            Check("checkBoxLoopForever", false);
            Check("cbRunParallel", false);
        }

        [Test]
        public void SendStringShowsOkBusyAndData()
        {
            Assert.AreEqual("OK : ", Send("Z"));
            Assert.AreEqual(Color.Green, Ui(() => Find<TextBox>("textBoxStatus").BackColor));
            Ui(() => Find<TextBox>("textBoxCmdString").Text = "A1000");
            Click("buttonSendString");
            // While the A1000 move runs, the status box shows Busy on yellow; WaitForIdle then
            // lets it finish with OK.
            WaitFor(() => Find<TextBox>("textBoxStatus").Text == "Busy : " && Find<TextBox>("textBoxStatus").BackColor == Color.Yellow, "Busy");
            WaitForIdle();
            Assert.AreEqual("OK : ", Ui(() => Find<TextBox>("textBoxStatus").Text));
            Check("checkBoxAutoRun", false);
            // The query answers 1000, the position the A1000 move ended at.
            Assert.AreEqual("OK : 1000", Send("?"));
        }

        [Test]
        public void SendStringFailuresShowRed()
        {
            Assert.AreEqual("Failed : Invalid Command", Send("X"));
            Assert.AreEqual(Color.Red, Ui(() => Find<TextBox>("textBoxStatus").BackColor));
            SetDevAddr("9");
            // No reply comes from address 9, so the read gives up after the one-second ReadTimeout
            // that InitDeviceCom sets.
            Assert.AreEqual("Failed : Timed out", Send("Z"));
            SetDevAddr("1");
            SerialPort port = Setup.serialPort;
            // Closing the shared port makes the next send fail at once; InitDeviceCom reopens that
            // same object, so the driver works again without any new reference.
            port.Close();
            Assert.AreEqual("Failed : Port closed", Send("Z"));
            Ui(() => Setup.InitDeviceCom());
            Assert.AreEqual("OK : ", Send("Z"));
        }

        [Test]
        public void TerminateWhenIdleStopsEveryPump()
        {
            // The move goes out on address _, and Terminate comes 300 ms later; two queries to
            // address 2, 300 ms apart, must agree, so that pump is standing still, and must not
            // read 3000, so its move never finished.
            SetDevAddr("_");
            Send("Z");
            Send("A3000");
            Thread.Sleep(300);
            Click("buttonTerminate");
            Thread.Sleep(300);
            SetDevAddr("2");
            Check("checkBoxAutoRun", false);
            string stopped = Send("?");
            Thread.Sleep(300);
            Assert.AreEqual(stopped, Send("?"));
            Assert.AreNotEqual("OK : 3000", stopped);
        }

        [Test]
        public void SetupCommunicationReopensPortAndSavesSettings()
        {
            Click("buttonSetUpCom");
            WaitFor(() => Setup.Visible, "the setup dialog");
            Ui(() => { Setup.SetBaudRate("19200"); Setup.SetDevAddr("2"); });
            Ui(() => ((Button)Setup.Controls["buttonOK"]).PerformClick());
            Assert.IsFalse(Ui(() => Setup.Visible));
            // The label shows port, baud rate and address; Reload reads the settings back from
            // storage, proving that OK saved them rather than only changing them in memory.
            Assert.AreEqual(PumpPort + ":19200:Addr. 2", Ui(() => Find<Label>("lblComSettings").Text));
            Assert.IsTrue(Setup.serialPort.IsOpen);
            Assert.AreEqual(19200, Setup.serialPort.BaudRate);
            Properties.Settings.Default.Reload();
            Assert.AreEqual(19200, Properties.Settings.Default.LastUsedBaudRate);
            Assert.AreEqual("2", Properties.Settings.Default.LastUsedDevAddr);

            Click("buttonSetUpCom");
            WaitFor(() => Setup.Visible, "the setup dialog");
            // A port name that does not exist leaves the port closed instead of throwing out of
            // the OK click.
            Ui(() => Setup.SetComPort("/nonexistent/ttyNONE"));
            Ui(() => ((Button)Setup.Controls["buttonOK"]).PerformClick());
            Assert.IsFalse(Setup.serialPort.IsOpen);

            Click("buttonSetUpCom");
            WaitFor(() => Setup.Visible, "the setup dialog");
            // The port is set back to 9600 and address 1 because Reset restores only the address
            // setting, not the port.
            Ui(() => { Setup.SetComPort(PumpPort); Setup.SetBaudRate("9600"); Setup.SetDevAddr("1"); });
            Ui(() => ((Button)Setup.Controls["buttonOK"]).PerformClick());
            Assert.IsTrue(Setup.serialPort.IsOpen);
        }

        [Test]
        public void AutoRunRunsRowsWithVerifyAndLoop()
        {
            // A disabled row inside the looped block; a space after each comma.
            SetGrid("ZR", "1", "A1500R", "1", "X", "1", "?", "1", "\"VERIFY, 1500\"", "1", "D500R", "1", "\"LOOP, 2, 2\"", "1", "X", "1");
            // The final query expects 1000, which is the last pass's A1500R less one D500R; that
            // holds, and every VERIFY 1500 passes, only if LOOP,2,2 goes back to A1500R, the
            // second row counting from 1.
            Ui(() => { Window.m_dataGridLines[2].Enabled = false; Window.m_dataGridLines[7].Enabled = false; });
            Run("buttonStartGrid");
            Assert.AreEqual(" : ", Status(2));
            Assert.AreEqual("OK : 1500", Status(3));
            Assert.AreEqual("OK : ", Status(4));
            Assert.AreEqual("OK : ", Status(5));
            Assert.AreEqual(" : ", Status(7));
            Check("checkBoxAutoRun", false);
            Assert.AreEqual("OK : 1000", Send("?"));
        }

        [Test]
        public void AutoRunVerifyMismatchStopsOnError()
        {
            Check("checkBoxStopOnError", true);
            // After ZR the query answers 0, so VERIFY,999 fails; with stop on error its row turns
            // red and the A10R after it never runs.
            SetGrid("ZR", "1", "?", "1", "\"VERIFY,999\"", "1", "A10R", "1");
            Run("buttonStartGrid");
            Assert.AreEqual("Failed : ", Status(2));
            Assert.AreEqual(Color.Red, Ui(() => Find<DataGridView>("dataGrid").Rows[2].DefaultCellStyle.BackColor));
            Assert.AreEqual(" : ", Status(3));
            // A fault inside the run is reported, not passed off as a finished run.
            SetGrid("ZR", "1", "\"LOOP,A,2\"", "1");
            // A LOOP row whose first argument is not a number brings up an error message, answered
            // with OK; WaitForIdle makes sure the run has ended before the next test.
            Click("buttonStartGrid");
            StringAssert.Contains("unexpected error", AnswerMessageBox("OK"));
            WaitForIdle();
        }

        [Test]
        public void AutoRunRepeatForeverUntilStop()
        {
            Check("checkBoxLoopForever", true);
            SetGrid("ZR", "1", "A200R", "1");
            Click("buttonStartGrid");
            // The label reaching 2 iterations shows that the grid restarted after finishing; Stop
            // lets the current row finish, so row 1 ends OK, not Terminated.
            WaitFor(() => Find<Label>("lblIterationsCount").Text == "Total iterations: 2", "two iterations");
            Click("buttonStopGrid");
            WaitForIdle();
            Assert.AreEqual("OK : ", Status(1));
        }

        [Test]
        public void AutoRunTerminateEndsTheRun()
        {
            SetGrid("ZR", "1", "A3000R", "1", "?", "1");
            Click("buttonStartGrid");
            WaitFor(() => Window.m_dataGridLines[1].Status == "Busy", "the move");
            // Terminate interrupts the A3000R move: its row reads Terminated, and the query after
            // it is never sent.
            Click("buttonGridTerminate");
            WaitForIdle();
            Assert.AreEqual("Terminated : ", Status(1));
            Assert.AreEqual(" : ", Status(2));

            // Terminate while a LOOP's row is still moving.
            SetGrid("ZR", "1", "P500R", "1", "\"LOOP,2,3\"", "1");
            int busy = 0;
            // Counts Busy reports for row 1 through the static PumpTransactionEvent, using
            // Interlocked so increments are not lost if the event is raised off the test thread;
            // the handler is removed after the run so later tests are not counted.
            MainForm.PumpTransactionEventHandler count = (s, e) => { if (e.GridIndex == 1 && e.Status == "Busy") Interlocked.Increment(ref busy); };
            PumpDriver.PumpTransactionEvent += count;
            Click("buttonStartGrid");
            WaitFor(() => busy >= 2, "the looped move");
            Click("buttonGridTerminate");
            WaitForIdle();
            PumpDriver.PumpTransactionEvent -= count;
            Assert.AreEqual("Terminated : ", Status(1));
        }

        [Test]
        public void AutoRunParallelInterleavesAddresses()
        {
            Check("cbRunParallel", true);
            SetGrid("ZR", "1", "ZR", "2", "A300R", "1", "A600R", "2", "?", "1", "?", "2", "\"LOOP,1,2\"", "2", "\"VERIFI,1\"", "1");
            int finished = 0;
            // The run should raise AllDriversFinishedEvent exactly once, after both addresses are
            // done, and each query should get its own pump's position: 300 for address 1 and 600
            // for address 2.
            EventHandler count = (s, e) => finished++;
            Dispatcher.AllDriversFinishedEvent += count;
            Run("buttonStartGrid");
            Dispatcher.AllDriversFinishedEvent -= count;
            Assert.AreEqual(1, finished);
            Assert.AreEqual("OK : 300", Status(4));
            Assert.AreEqual("OK : 600", Status(5));
            // LOOP is refused in parallel mode, and the VERIFI row after it is left with no
            // status.
            Assert.AreEqual("Failed : Not supported in parallel mode.", Status(6));
            Assert.AreEqual(" : ", Status(7));
        }

        [Test]
        public void SingleStepRunsOneRowAndMovesOn()
        {
            SetGrid("ZR", "1", "A700R", "1", "?", "1", "\"VERIFY, 700\"", "1", "\"LOOP, 9, 2\"", "1");
            // Clicking row 0 makes it the row that Single Step runs; each press runs one row and
            // moves on to the next.
            Ui(() => Call(Window, "DataGridView_CellClick", null, new DataGridViewCellEventArgs(1, 0)));
            for (int row = 0; row < 3; row++)
            {
                Run("buttonGridSingleStep");
                Assert.AreEqual("OK : ", Status(row).Substring(0, 5), "row " + row);
            }
            Assert.AreEqual("OK : 700", Status(2));
            Assert.AreEqual(" : ", Status(3));
            Run("buttonGridSingleStep");
            Assert.AreEqual("OK : ", Status(3));
            Run("buttonGridSingleStep");
            // LOOP,9,2 names a row beyond the five in the grid, so the step fails with Invalid
            // range.
            Assert.AreEqual("Failed : Invalid range", Status(4));
        }

        [Test]
        public void SingleStepAfterOpenAndDeleteRunsACurrentRow()
        {
            SetGrid("A1R", "1", "A2R", "1", "A3R", "1", "A4R", "1");
            Ui(() => Call(Window, "DataGridView_CellClick", null, new DataGridViewCellEventArgs(1, 3)));
            // Row 3 of the old grid is current when a three-line file replaces the grid, so the
            // step must run row 0 of the new grid rather than a row that no longer exists; the
            // same holds after the current row 2 is deleted.
            File.WriteAllText("step.txt", "1\t\t`ZR\t\t1\t\t\t\t\n2\t\t`A700R\t\t1\t\t\t\t\n3\t\t`?\t\t1\t\t\t\t\n");
            ScriptFileTests.Open("step.txt", 3);
            Run("buttonGridSingleStep");
            Assert.AreEqual("OK : ", Status(0));
            Ui(() => { Find<DataGridView>("dataGrid").CurrentCell = Find<DataGridView>("dataGrid").Rows[2].Cells[1]; Call(Window, "DataGridView_CellClick", null, new DataGridViewCellEventArgs(1, 2)); });
            Click("buttonDeleteRow");
            WaitFor(() => Window.m_dataGridLines.Count == 2, "the row to go");
            Run("buttonGridSingleStep");
            Assert.AreEqual("OK : ", Status(1));
        }

        [Test]
        public void DoubleClickStepsLoopRow()
        {
            SetGrid("ZR", "1", "P10R", "1", "\"LOOP,2,3\"", "1");
            // A click and a double-click on the Command String header run nothing.
            Ui(() => { Call(Window, "DataGridView_CellClick", null, new DataGridViewCellEventArgs(1, -1)); DoubleClickCommand(-1); });
            Assert.AreEqual(" : ", Status(0));
            // BeginInvoke lets the double-click run the row while the test waits; WaitForIdle then
            // waits for that run to end.
            Window.BeginInvoke(new MethodInvoker(() => DoubleClickCommand(0)));
            WaitForIdle();
            Assert.AreEqual("OK : ", Status(0));
            Check("checkBoxAutoRun", false);
            // Each step must send every pass; a pass lost to a late load shows in the position.
            for (int step = 1; step <= 20; step++)
            {
                Ui(() => Call(Window, "DataGridView_CellClick", null, new DataGridViewCellEventArgs(1, 2)));
                Window.BeginInvoke(new MethodInvoker(() => DoubleClickCommand(2)));
                WaitForIdle();
                Assert.AreEqual("OK : ", Status(1));
                // Each double-click on the LOOP row sends P10R three times, so after step n the
                // position is 30 times n: 30 after the first step, 600 after the twentieth.
                Assert.AreEqual("OK : " + (30 * step), Send("?"), "step " + step);
            }
            // A malformed LOOP row is reported as Single Step reports it; Terminate gives the buttons back.
            Ui(() => Window.m_dataGridLines[2].CmdStr = "\"LOOP,A,3\"");
            Window.BeginInvoke(new MethodInvoker(() => DoubleClickCommand(2)));
            StringAssert.Contains("unexpected error", AnswerMessageBox("OK"));
            Run("buttonGridTerminate");
        }
    

        [Test]
        public void ReplyDecodingTakesDataAndSkipsJunk()
        {
            // ProcessResponse is called directly with raw reply strings. Bytes before the slash
            // are skipped; a ` status followed by 1234 gives OK : 1234, C gives Invalid Argument,
            // @ leaves the job Busy and not Completed, and a reply with no frame fails.
            PumpDriver driver = Ui(() => new PumpDriver());
            var trans = new PumpTransaction(0, 0, "?", "1");
            Call(driver, "ProcessResponse", trans, "\u00ff/0`1234\u0003\r");
            Assert.AreEqual("OK : 1234", trans.Status + " : " + trans.Response);
            trans = new PumpTransaction(0, 0, "A5000R", "1");
            Call(driver, "ProcessResponse", trans, "junk/0C\u0003\r");
            Assert.AreEqual("Failed : Invalid Argument", trans.Status + " : " + trans.Response);
            trans = new PumpTransaction(0, 0, "A5R", "1");
            Call(driver, "ProcessResponse", trans, "/0@\u0003\r");
            Assert.AreEqual("Busy", trans.Status);
            Assert.IsFalse(trans.Completed);
            trans = new PumpTransaction(0, 0, "ZR", "1");
            Call(driver, "ProcessResponse", trans, " ");
            Assert.AreEqual("Failed", trans.Status);
        }
    }
}
