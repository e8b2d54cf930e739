/*
 * Runs a serial device from a Windows Forms screen in two ways: a single command string typed into
 * a box, and a script of lines kept in m_dataGridLines, a BindingList shown in the grid. A run
 * builds PumpDriver objects, hands them to a Dispatcher and pumps Application.DoEvents until
 * IsBusy clears. Results come back through static events. PumpTransactionEvent_handler writes
 * status into the box or into a row. RunStateEvent_handler switches on a status string to enable
 * and disable controls and to set the running flags. Grid row i is list item i, and m_row is the
 * step cursor that clicks, steps, reported transactions and file loads all move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.IO;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;

using log4net;
using log4net.Config;


namespace GartaRel
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The signature used when subscribing to PumpDriver.PumpTransactionEvent in the
        /// constructor; its arguments carry a GridIndex, a Status and a Response.
        /// </summary>
        public delegate void PumpTransactionEventHandler(object sender, PumpTransactionEventArgs e);
        public delegate void TerminationRequestedEventHandler(object sender, EventArgs e);
        public delegate void StopNextCommandEventHandler(object sender, EventArgs e);
        public delegate void RunStateEventHandler(object sender, RunStateEventArgs e);
        /// <summary>
        /// Reuses RunStateEventArgs. lblVersion_DoubleClick passes null as the status and the new
        /// admin mode as the second argument.
        /// </summary>
        public delegate void AdminModeChangedEventHandler(object sender, RunStateEventArgs e);
        /// <summary>
        /// Lets AddGridLine call itself again through Invoke when it is reached from a thread other
        /// than the grid's.
        /// </summary>
        public delegate void AddGridLineDelegate(string[] scriptLine);

        /// <summary>
        /// Index of the Command String column in the order ConfigDataGrid adds its columns (Row is
        /// 0). A double-click runs a line only when it lands in this column.
        /// </summary>
        private static int CMD_COLUMN = 1;

        /// <summary>
        /// Created once by SetUpCom after the form is shown and kept static so the static
        /// UpdateUserSettings can read its port, baud rate and address. Before that it is null, and
        /// buttonSetupCom_Click reaches its catch block.
        /// </summary>
        private static ComSetupForm m_formComSetup;
        /// <summary>
        /// Static copies of form controls, assigned in the constructor, so static code can reach
        /// them without an instance.
        /// </summary>
        private static Control m_comSettingsLabel;
        private static Control m_textBoxFileName;
        /// <summary>
        /// Set and cleared only by RunStateEvent_handler on "grid started"/"grid stopped" and
        /// "single string started"/"single string stopped". buttonTerminate_Click reads these flags
        /// to choose between raising TerminationRequestedEvent and sending a terminate transaction
        /// directly, and cell clicks are ignored while the grid runs.
        /// </summary>
        private bool m_gridIsRunning;
        private bool m_singleStringRunning;
        /// <summary>
        /// Set first thing in MainForm_FormClosing so that transaction events arriving during
        /// shutdown no longer write to grid rows.
        /// </summary>
        private bool m_formIsClosing;
        /// <summary>
        /// A new Dispatcher is made for each run (single string, Auto Run, single step) and reset
        /// to null when that run's busy loop ends.
        /// </summary>
        private Dispatcher m_dispatcher;
        /// <summary>
        /// Taken from the com setup form in SetUpCom and given to every driver this form builds. It
        /// stays null until SetUpCom has run.
        /// </summary>
        private System.IO.Ports.SerialPort m_serialPort;
        /// <summary>
        /// Zero-based index into m_dataGridLines of the line the next Single Step runs. A cell
        /// click sets it, PumpTransactionEvent_handler sets it to each reported row,
        /// DataGridSingleStep advances it, and "file loaded" resets it to 0.
        /// </summary>
        private int m_row;
        private static String m_demoScriptFilePath;
        /// <summary>
        /// Written after a successful open or save and copied into the LastScriptFilePath setting
        /// by UpdateUserSettings only when it is not null.
        /// </summary>
        private static String m_lastUsedScriptFilePath;
        /// <summary>
        /// Row and column under the last right-click, from DataGrid.HitTest. The row is -1 when the
        /// click is on a header or empty area, and the menu is then disabled so the row handlers
        /// never index with it.
        /// </summary>
        private static int m_rightClickRowIndex;
        private static int m_rightClickColmnIndex;
        /// <summary>
        /// Built in ConfigDataGrid and set as the grid's ContextMenuStrip. dataGridView_MouseDown
        /// turns it on or off before it opens.
        /// </summary>
        private static ContextMenuStrip m_contextMenu;
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Reader for the script being loaded. The load and transaction catch blocks close it if it
        /// was opened.
        /// </summary>
        private StreamReader scriptFile;
        /// <summary>
        /// Reset to false just before each dispatcher run and set back to true by
        /// Dispatcher_AllDriversFinishedEvent. The "grid stopped" branch of RunStateEvent_handler
        /// pumps messages until it is true.
        /// </summary>
        private bool allDriversFinished = true; // no run yet, so a step that runs no driver can stop
        public int maxGridLines;
        /// <summary>
        /// Exists only while a load or save is in progress. It is set to null afterwards, and
        /// btnCancelFileLoad_Click depends on it being set during a load.
        /// </summary>
        private ScriptManager m_scriptManager;
        /// <summary>
        /// Long so a Repeat Forever run can count past int range. Two event handlers raise it with
        /// Interlocked, and buttonStartExec_Click resets it to 0.
        /// </summary>
        private long m_iterationsCount = 0;
        /// <summary>
        /// Static, so every RunStateEventArgs this form raises carries the same admin flag
        /// whichever instance raises it.
        /// </summary>
        private static bool m_adminMode = false;

        /// <summary>
        /// The field: target puts NonSerialized on the compiler-made backing field of the event,
        /// not on the event itself.
        /// </summary>
        [field: NonSerialized]
        public static event RunStateEventHandler RunStateEvent;
        [field: NonSerialized]
        public static event AdminModeChangedEventHandler AdminModeEvent;
        [field: NonSerialized]
        public static event TerminationRequestedEventHandler TerminationRequestedEvent;
        [field: NonSerialized]
        public static event StopNextCommandEventHandler StopNextCommandEvent;
        /// <summary>
        /// Appended to the product version in the version label. With the empty value shown, the
        /// label reads just "Version " plus ProductVersion.
        /// </summary>
        private string versionSufix = "";

        private List<PumpTransaction> m_pumpTransList = new List<PumpTransaction>();
        /// <summary>
        /// The single source for the grid. ConfigDataGrid binds it as DataSource, so adding,
        /// inserting or removing items here is what adds or removes grid rows, and grid row i
        /// always shows item i. Many handlers use the same index into both.
        /// </summary>
        public BindingList<DataGridLine> m_dataGridLines = new BindingList<DataGridLine>();

        /// <summary>
        /// Named logger whose outputs come from the log4net configuration that
        /// XmlConfigurator.Configure loads in the constructor.
        /// </summary>
        private static readonly log4net.ILog ErrorLogger = log4net.LogManager.GetLogger("ErrorLogger");

        /// <summary>
        /// Everything runs inside one try, so a failure at any step leaves the rest undone and only
        /// shows a generic message and logs the error.
        /// </summary>
        public MainForm()
        {
            int screenWidth;

            try
            {
                // Done before anything else so that ErrorLogger is configured if a later step
                // throws into the catch block.
                XmlConfigurator.Configure();
                InitializeComponent();
                Shown += new EventHandler(MainForm_Shown);
                FormClosing += new FormClosingEventHandler(MainForm_FormClosing);

                // initialize UI elements
                lblOpsStatus.Visible = false;
                lblIterationsCount.Visible = false;

                // register event handlers
                RunStateEvent += new RunStateEventHandler(RunStateEvent_handler);
                // ScriptManager's load and save states go to the same handler as the form's own
                // RunStateEvent, so both sources drive the same control states.
                ScriptManager.RunStateEvent += new RunStateEventHandler(RunStateEvent_handler);
                // Both iteration events add to the same counter. The handlers for events that may
                // come from driver threads marshal their UI work with Invoke.
                PumpDriver.PumpTransactionEvent += new PumpTransactionEventHandler(PumpTransactionEvent_handler);
                Dispatcher.IterationCompletedEvent += new EventHandler(Dispatcher_IterationCompletedEvent);
                PumpDriver.IterationCompletedEvent += new EventHandler(PumpDriver_IterationCompletedEvent);
                // Lets the "grid stopped" branch know when every driver has ended.
                Dispatcher.AllDriversFinishedEvent += new EventHandler(Dispatcher_AllDriversFinishedEvent);

                FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
                // Disposed uses a plain EventHandler. MainForm_FormClosing takes EventArgs, so the
                // same method fits both events.
                Disposed += new EventHandler(MainForm_FormClosing);

                maxGridLines = Properties.Settings.Default.MaxGridLines;

                // Centres the form across the primary screen and puts it at the top. For example,
                // a 1920-pixel screen and a 1200-pixel form give x = (1920 - 1200) / 2 = 360 and y
                // = 0.
                screenWidth = Screen.PrimaryScreen.Bounds.Width; // Width of the primary screen
                this.StartPosition = FormStartPosition.Manual;  // position at top center
                this.TopLevelControl.Location = new Point((screenWidth - this.Width) / 2, 0);

                FormClosing += new FormClosingEventHandler(MainForm_FormClosing);

                // ProductVersion comes from the assembly's version attributes.
                lblVersion.Text = "Version " + Application.ProductVersion + versionSufix;
                this.Text = "Pump Commander";
                this.Icon = Properties.Resources.mellatra;

                lblCopyright.Text = "";

                // static vars
                m_comSettingsLabel = lblComSettings;
                m_textBoxFileName = textBoxFileName;
                // Builds the default script path as the all-users documents folder, the directory
                // separator and the file name held in the DefaultDemoScriptFileName setting.
                m_demoScriptFilePath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + Path.DirectorySeparatorChar + Properties.Settings.Default.DefaultDemoScriptFileName;

                // With no saved script path, the demo path is put in the box instead.
                // MainForm_Shown later loads whatever path the box holds.
                if (Properties.Settings.Default.LastScriptFilePath == "")
                {
                    this.textBoxFileName.Text = m_demoScriptFilePath;
                }
                else
                {
                    this.textBoxFileName.Text = Properties.Settings.Default.LastScriptFilePath;
                }
                // Must run after InitializeComponent, because it adds columns to dataGrid and
                // binds m_dataGridLines to it.
                ConfigDataGrid();
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);

                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Raised on a driver thread. The counter is shared with
        /// Dispatcher_IterationCompletedEvent, so both count with Interlocked, and the label is
        /// updated through Invoke.
        /// </summary>
        private void PumpDriver_IterationCompletedEvent(object sender, EventArgs e)
        {
            // Invoke blocks this driver thread until the UI thread has set the label. The text
            // reads the counter at that moment, so it can show a total that already includes a
            // later increment.
            Interlocked.Increment(ref m_iterationsCount);
            this.Invoke(new MethodInvoker(delegate { this.lblIterationsCount.Text = "Total iterations: " + m_iterationsCount; }));
        }

        /// <summary>
        /// In a run where both the Dispatcher and PumpDriver raise iteration events, both add to
        /// the one total shown.
        /// </summary>
        private void Dispatcher_IterationCompletedEvent(object sender, EventArgs e)
        {
            Interlocked.Increment(ref m_iterationsCount);
            this.Invoke(new MethodInvoker(delegate { this.lblIterationsCount.Text = "Total iterations: " + m_iterationsCount; }));
        }

        /// <summary>
        /// Written on whatever thread raises the event and read by the UI thread's spin loop in the
        /// "grid stopped" branch.
        /// </summary>
        private void Dispatcher_AllDriversFinishedEvent(object sender, EventArgs e)
        {
            allDriversFinished = true;
        }

        /// <summary>
        /// Runs on FormClosing and again on Disposed. It sets the closing flag before anything
        /// else, closes the monitor window by its form name if one is open, then raises
        /// TerminationRequestedEvent so running drivers are asked to stop.
        /// </summary>
        private void MainForm_FormClosing(object sender, EventArgs e)
        {
            m_formIsClosing = true;
            Form comMonitor = Application.OpenForms["ComMonitorForm"];
            if (comMonitor != null)
            {
                comMonitor.Close();
            }
            if (TerminationRequestedEvent != null)
            {
                TerminationRequestedEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Loads the script named in the file box once the form is on screen, so the spinner and
        /// status text from RunStateEvent can be seen. SetUpCom follows the try block, so
        /// communications are set up whether or not the load succeeded.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            try
            {
                // StreamReader throws FileNotFoundException for a missing file, which the first
                // catch block handles. Other failures such as a missing folder go to the last
                // catch block.
                scriptFile = new StreamReader(textBoxFileName.Text);
                m_scriptManager = new ScriptManager(this);
                m_scriptManager.LoadScriptFileToGrid(scriptFile);
                // Pumps messages until the load finishes, so that AddGridLine calls marshalled
                // with Invoke and the RunStateEvent updates can run while the UI thread waits
                // here.
                while (m_scriptManager.IsBusy)
                {
                    System.Windows.Forms.Application.DoEvents();
                }
                m_scriptManager = null;
            }
            catch (FileNotFoundException)
            {
                // Appends a marker to the path and paints the box red. A later Save would use this
                // text as its path.
                textBoxFileName.Text += ",File not found";
                textBoxFileName.BackColor = Color.Red;
                if (scriptFile != null)
                {
                    scriptFile.Close();
                }
                // "file loading error" hides the spinner and the cancel button and enables the
                // edit, file and execution groups again.
                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("file loading error", m_adminMode));
                }
            }
            catch (FormatException)
            {
                // Handles a FormatException that reaches this point during the load, for example
                // from Int32.Parse of a line's first field.
                textBoxFileName.Text += ",Invalid format";
                textBoxFileName.BackColor = Color.Red;
                if (scriptFile != null)
                {
                    scriptFile.Close();
                }
                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("file loading error", m_adminMode));
                }
            }
            catch (Exception ex)
            {
                if (scriptFile != null)
                {
                    scriptFile.Close();
                }
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                // An unexpected failure clears the file name rather than marking it.
                textBoxFileName.Text = "";
                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("file loading error", m_adminMode));
                }
                MessageBox.Show(this, "An unexpected error has occurred: " + ex.Message + " Please try your operation again.", "Error");
            }
            SetUpCom();
        }

        /// <summary>
        /// Reads the count from the bound list, which already holds the new count when the grid
        /// raises this event.
        /// </summary>
        private void DataGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            lblTotalLines.Text = "Total lines: " + (m_dataGridLines.Count);
        }

        private void DataGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            lblTotalLines.Text = "Total lines: " + (m_dataGridLines.Count);
        }

        /// <summary>
        /// Only a right button press is recorded. HitTest gives RowIndex -1 outside the data rows,
        /// and the menu is disabled then so that row handlers do not index the list with -1.
        /// </summary>
        private void dataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                DataGridView.HitTestInfo hit = dataGrid.HitTest(e.X, e.Y);
                m_rightClickRowIndex = hit.RowIndex;
                m_rightClickColmnIndex = hit.ColumnIndex;

                if (m_rightClickRowIndex >= 0)
                {
                    m_contextMenu.Enabled = true;
                }
                else
                {
                    m_contextMenu.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Having a handler stops the grid from showing its own default error dialog. This message
        /// replaces it.
        /// </summary>
        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // This error is almost always caused by a past operation of invalid value from the clipboard.
            MessageBox.Show(this, "Unable to update Data Grid content. This is usually caused by attempting to past invalid content from the clipboard.", "Error");
        }

        /// <summary>
        /// Resets every row to a white background and blanks Status and Response. Command, address
        /// and comment are kept.
        /// </summary>
        private void mnuClearStatusAndResponse_Click(System.Object sender, System.EventArgs e)
        {
            foreach (DataGridViewRow dr in dataGrid.Rows)
            {
                dr.DefaultCellStyle.BackColor = Color.White;
            }

            foreach (DataGridLine dataGridLine in m_dataGridLines)
            {
                dataGridLine.Status = "";
                dataGridLine.Response = "";
            }
        }

        /// <summary>
        /// GetClipboardContent follows the ClipboardCopyMode set in ConfigDataGrid, so headers are
        /// left out of the copy.
        /// </summary>
        private void mnuCopySelectedCells_Click(System.Object sender, System.EventArgs e)
        {
            if (dataGrid.GetCellCount(DataGridViewElementStates.Selected) > 0)
            {
                Clipboard.SetDataObject(dataGrid.GetClipboardContent());
            }
            else
            {
                warnCellNotSelected();
            }
        }

        /// <summary>
        /// Removes the line that was right-clicked. ReNumberRows then rewrites every Row value so
        /// the numbers run 1..n again.
        /// </summary>
        private void mnuDeleteCurrentRow_Click(System.Object sender, System.EventArgs e)
        {
            if (m_dataGridLines.Count() > 0)
            {
                m_dataGridLines.RemoveAt(m_rightClickRowIndex);
                ReNumberRows();
            }
        }

        /// <summary>
        /// Blanks all text fields of the right-clicked line but keeps its Enabled state.
        /// </summary>
        private void mnuClearCurrentRow_Click(System.Object sender, System.EventArgs e)
        {
            if (m_dataGridLines.Count() > 0)
            {
                m_dataGridLines[m_rightClickRowIndex].CmdStr = "";
                m_dataGridLines[m_rightClickRowIndex].Addr = "";
                m_dataGridLines[m_rightClickRowIndex].Comment = "";
                m_dataGridLines[m_rightClickRowIndex].Status = "";
                m_dataGridLines[m_rightClickRowIndex].Response = "";
            }
        }

        /// <summary>
        /// Walks from the last row to the first so that a removal does not shift rows not yet
        /// visited. For example, with rows 1 and 3 of 5 selected, index 3 goes before index 1, and
        /// index 1 still means the same line.
        /// </summary>
        private void mnuDeleteSelectedRows_Click(System.Object sender, System.EventArgs e)
        {
            if (dataGrid.SelectedRows.Count > 0)
            {
                for (int i = dataGrid.RowCount - 1; i > -1; i--)
                {
                    DataGridViewRow dr = dataGrid.Rows[i];
                    if (dr.Selected == true)
                    {
                        m_dataGridLines.RemoveAt(dr.Index);
                    }
                }
                ReNumberRows();
            }
            else
            {
                warnRowNotSelected();
            }
        }

        /// <summary>
        /// Puts a new enabled blank line just below the right-clicked one and moves the current
        /// cell to it. The row number passed in is replaced by ReNumberRows.
        /// </summary>
        private void mnuInsertNewRow_Click(System.Object sender, System.EventArgs e)
        {
            if (m_dataGridLines.Count() > 0)
            {
                m_dataGridLines.Insert(m_rightClickRowIndex + 1, new DataGridLine(m_rightClickRowIndex, "", "1", "", "", true, ""));
                dataGrid.CurrentCell = dataGrid.Rows[m_rightClickRowIndex + 1].Cells[0];
            }
            else
            {
                // With an empty list the new line goes at the top, since there is no row to insert
                // after.
                m_dataGridLines.Insert(0, new DataGridLine(1, "", "1", "", "", true, ""));
                dataGrid.CurrentCell = dataGrid.Rows[0].Cells[0];
            }
            ReNumberRows();
        }

        /// <summary>
        /// Scans from the top for the first line whose CmdStr is empty and copies the address,
        /// command and comment of the right-clicked line into it. Status and Response of the target
        /// are left as they were. The loop breaks after the first match.
        /// </summary>
        private void mnuCopyToNewRow_Click(System.Object sender, System.EventArgs e)
        {
            bool itemAddedToBottom = false;
            foreach (DataGridLine dataGridLine in m_dataGridLines)
            {
                if (dataGridLine.CmdStr == "")
                {
                    itemAddedToBottom = true;
                    dataGridLine.Addr = m_dataGridLines[m_rightClickRowIndex].Addr;
                    dataGridLine.CmdStr = m_dataGridLines[m_rightClickRowIndex].CmdStr;
                    dataGridLine.Comment = m_dataGridLines[m_rightClickRowIndex].Comment;
                    break;
                }
            }
            // No blank line was found, so nothing was copied.
            if (!itemAddedToBottom)
            {
                MessageBox.Show(this, "Please insert a new blank row or clear the command string from an existing row.", "Error");
            }
        }

        /// <summary>
        /// Greys each selected row and marks its line disabled. Clearing the selection afterwards
        /// keeps the grey from being covered by the selection highlight.
        /// </summary>
        private void mnuDisableSelectedRows_Click(System.Object sender, System.EventArgs e)
        {
            if (dataGrid.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow dr in dataGrid.SelectedRows)
                {
                    foreach (DataGridViewCell dc in dr.Cells)
                    {
                        enableCell(dc, false);
                    }
                    m_dataGridLines[dr.Index].Enabled = false;
                }
                dataGrid.ClearSelection();
            }
            else
            {
                warnRowNotSelected();
            }
        }

        /// <summary>
        /// Disables the line under the last right-click. A count above 0 is the only check; the
        /// right-click index itself is kept valid by the mouse-down handler turning the menu off.
        /// </summary>
        private void mnuDisableCurrentRow_Click(System.Object sender, System.EventArgs e)
        {
            if (m_dataGridLines.Count() > 0)
            {
                m_dataGridLines[m_rightClickRowIndex].Enabled = false;
                foreach (DataGridViewCell dc in dataGrid.Rows[m_rightClickRowIndex].Cells)
                {
                    enableCell(dc, false);
                }
            }
            else
            {
                warnRowNotSelected();
            }
        }

        /// <summary>
        /// Enabling also clears Status and Response so the results of earlier runs do not stay on a
        /// line that is active again.
        /// </summary>
        private void mnuEnableCurrentRow_Click(System.Object sender, System.EventArgs e)
        {
            if (m_dataGridLines.Count() > 0)
            {
                m_dataGridLines[m_rightClickRowIndex].Enabled = true;
                m_dataGridLines[m_rightClickRowIndex].Status = "";
                m_dataGridLines[m_rightClickRowIndex].Response = "";

                foreach (DataGridViewCell dc in dataGrid.Rows[m_rightClickRowIndex].Cells)
                {
                    enableCell(dc, true);
                }
            }
        }

        private void mnuEnableSelectedRows_Click(System.Object sender, System.EventArgs e)
        {
            if (dataGrid.SelectedRows.Count > 0)
            {
                foreach (DataGridViewRow dr in dataGrid.SelectedRows)
                {
                    foreach (DataGridViewCell dc in dr.Cells)
                    {
                        enableCell(dc, true);
                    }
                    m_dataGridLines[dr.Index].Enabled = true;
                    m_dataGridLines[dr.Index].Status = "";
                    m_dataGridLines[dr.Index].Response = "";
                }
                dataGrid.ClearSelection();
            }
            else
            {
                warnRowNotSelected();
            }
        }

        /// <summary>
        /// Enables every row the same way as Enable Selected Rows, with no selection needed.
        /// </summary>
        private void mnuEnableAllRows_Click(System.Object sender, System.EventArgs e)
        {
            if (dataGrid.Rows.Count > 0)
            {
                foreach (DataGridViewRow dr in dataGrid.Rows)
                {
                    foreach (DataGridViewCell dc in dr.Cells)
                    {
                        enableCell(dc, true);
                    }
                    m_dataGridLines[dr.Index].Enabled = true;
                    m_dataGridLines[dr.Index].Status = "";
                    m_dataGridLines[dr.Index].Response = "";
                }
            }
        }

        /// <summary>
        /// Only columns 1 to 3 (Command String, Addr. and Comment) change read-only state. Row,
        /// Status and Response stay read-only from their column settings. Enabling copies the
        /// column's default colours back into the cell's own style; disabling sets light grey on
        /// dark grey.
        /// </summary>
        private void enableCell(DataGridViewCell dc, bool enabled)
        {
            if (dc.ColumnIndex > 0 && dc.ColumnIndex < 4)
            {
                dc.ReadOnly = !enabled;
            }
            if (enabled == true)
            { // restore the default color
                dc.Style.BackColor = dc.OwningColumn.DefaultCellStyle.BackColor;
                dc.Style.ForeColor = dc.OwningColumn.DefaultCellStyle.ForeColor;
            }
            else
            { // grey out the row
                dc.Style.BackColor = Color.LightGray;
                dc.Style.ForeColor = Color.DarkGray;
            }
        }

        /// <summary>
        /// Static and public, so it can be called without this form's instance. It copies the com
        /// setup values only if the setup form exists and the script path only if one was recorded,
        /// saves the settings, then rewrites the com label. For example, COM3, 9600 and address 1
        /// give "COM3:9600:Addr. 1". Any exception, including a null label before the constructor
        /// has run, ends in a message box after whatever steps already completed.
        /// </summary>
        public static void UpdateUserSettings()
        {
            try
            {
                if (m_formComSetup != null)
                {
                    Properties.Settings.Default.LastUsedComPort = m_formComSetup.GetComPort();
                    Properties.Settings.Default.LastUsedBaudRate = m_formComSetup.GetBaudRate();
                    Properties.Settings.Default.LastUsedDevAddr = m_formComSetup.GetDevAddr();
                }
                if (m_lastUsedScriptFilePath != null)
                {
                    Properties.Settings.Default.LastScriptFilePath = m_lastUsedScriptFilePath;
                }
                Properties.Settings.Default.Save();
                m_comSettingsLabel.Text = Properties.Settings.Default.LastUsedComPort + ":" + Properties.Settings.Default.LastUsedBaudRate + ":Addr. " + Properties.Settings.Default.LastUsedDevAddr;
            }
            catch (Exception)
            {
                MessageBox.Show(Form.ActiveForm, "Error saving user setting.", "OBDAVIO Pump Commander", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The setup form is created only by SetUpCom after the main form is shown. Before that the
        /// null reference lands in the catch block. It is placed at this form's left edge and at
        /// the top of the form registered as "MainForm".
        /// </summary>
        private void buttonSetupCom_Click(object sender, EventArgs e)
        {
            try
            {
                m_formComSetup.Left = this.Left;
                m_formComSetup.Top = Application.OpenForms["MainForm"].Top;
                m_formComSetup.TopMost = true;
                m_formComSetup.Show();
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Sends the text in the command box as one transaction on a new driver and dispatcher. The
        /// -1 passed to PumpTransaction matches the value PumpTransactionEvent_handler treats as
        /// the single-string case, which writes to the status box instead of a grid row.
        /// </summary>
        private void buttonSendString_Click(object sender, EventArgs e)
        {
            try
            {
                string cmdString = textBoxCmdString.Text;
                if (checkBoxAutoRun.Checked)
                {
                    // With Auto Add Run checked, 'R' is appended, so the default "Z" is sent as
                    // "ZR".
                    cmdString += 'R';
                }
                PumpTransaction transaction = new PumpTransaction(0, -1, cmdString, Properties.Settings.Default.LastUsedDevAddr);
                PumpDriver driver = new PumpDriver();
                driver.SerialPort = m_serialPort;
                driver.PumpTransactions.Add(transaction);

                m_dispatcher = new Dispatcher();
                m_dispatcher.PumpDrivers.Add(driver);

                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("single string started", m_adminMode));
                }
                Application.DoEvents();
                // The loop pumps messages until the dispatcher stops being busy, so the Terminate
                // button and status updates can be handled while the string is in progress.
                m_dispatcher.RunSequential();
                while (m_dispatcher.IsBusy)
                {
                    Application.DoEvents();
                }
                // Dropped so that the next run builds a fresh dispatcher.
                m_dispatcher = null;
                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("single string stopped", m_adminMode));
                }
                Application.DoEvents();
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// If a grid or single string is running, it raises TerminationRequestedEvent. Otherwise it
        /// sends "TR" at once on a new driver, synchronously on the UI thread. The -2 index it uses
        /// is neither -1 nor 0 or above, so PumpTransactionEvent_handler updates neither the status
        /// box nor any row for it.
        /// </summary>
        private void buttonTerminate_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_gridIsRunning || m_singleStringRunning)
                { // if anything is runing, terminate it with a terminate event
                    if (TerminationRequestedEvent != null)
                    {
                        TerminationRequestedEvent(this, new EventArgs());
                    }
                }
                else
                { // otherwise construct a terminate transaction and call its driver to send it.
                    PumpDriver driver = new PumpDriver();
                    driver.SerialPort = m_serialPort;
                    driver.PumpTransactions.Add(new PumpTransaction(0, -2, "TR", "_"));
                    driver.RunAllTransSequentially();
                    driver = null;
                }
                
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Raises the termination request, then forces "grid stopped". That branch of
        /// RunStateEvent_handler pumps messages until every driver reports it has finished.
        /// </summary>
        private void buttonGridTerminate_Click(object sender, EventArgs e)
        {
            try
            {
                if (TerminationRequestedEvent != null)
                {
                    TerminationRequestedEvent(this, new EventArgs());
                }
                Application.DoEvents();
                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("grid stopped", m_adminMode));
                }
                Application.DoEvents();

            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Pressing Enter in the command box sends the string, as if Send String had been clicked.
        /// The KeyPressEventArgs is passed on as a plain EventArgs.
        /// </summary>
        private void textBoxCmdString_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                buttonSendString_Click(sender, e);
            }
        }

        /// <summary>
        /// Auto Run. It clears previous results, builds one driver per address (parallel) or one
        /// driver for the whole grid (sequential), starts the dispatcher, and pumps messages until
        /// it finishes. Closing each run raises "grid stopped", which waits for allDriversFinished.
        /// </summary>
        private void buttonStartExec_Click(object sender, EventArgs e)
        {
            // The counter and its label restart for every Auto Run.
            m_iterationsCount = 0;
            this.lblIterationsCount.Text = "Total iterations: " + 0;
            try
            {
                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("drivers loading", m_adminMode));
                    Application.DoEvents();
                }
                // clear status and response columns
                int i = 0;
                while (i < m_dataGridLines.Count())
                {
                    m_dataGridLines[i].Status = "";
                    m_dataGridLines[i].Response = "";
                    dataGrid.Rows[i++].DefaultCellStyle.BackColor = Color.White;
                    // Pumps messages once per 50 rows while clearing. For example, 120 rows pump
                    // at i = 50 and i = 100.
                    if (i % 50 == 0)
                    { // allow UI to update every 50 iterations
                        Application.DoEvents();
                    }
                }

                // Set before the dispatcher starts, so that the "grid stopped" wait cannot pass on
                // a value left over from an earlier run.
                allDriversFinished = false; // set before starting dispatcher
                m_dispatcher = new Dispatcher();
                m_dispatcher.RunForever = checkBoxLoopForever.Checked;
                m_dispatcher.StopOnError = checkBoxStopOnError.Checked;

                // Parallel mode collects the distinct addresses in order of first appearance.
                // Addresses 1, 2, 1, 3 give drivers for 1, 2 and 3. Each driver is given its
                // address when loading from the grid.
                if (cbRunParallel.Checked == true)
                {
                    List<String> addrList = new List<string>();
                    foreach (DataGridLine cmdLine in m_dataGridLines)
                    {
                        if (addrList.Contains(cmdLine.Addr) == false)
                        {
                            addrList.Add(cmdLine.Addr);
                        }
                    }
                    foreach (String addr in addrList)
                    {
                        PumpDriver driver = new PumpDriver();
                        driver.SerialPort = m_serialPort;
                        driver.StopOnError = checkBoxStopOnError.Checked;
                        driver.IsLooping = checkBoxLoopForever.Checked;

                        driver.LoadFromGrid(m_dataGridLines, addr, null, null);
                        // Loading happens asynchronously in the driver, so each one is waited on
                        // before it joins the dispatcher.
                        while (driver.IsBusy)
                        {
                            Application.DoEvents();
                        }
                        m_dispatcher.PumpDrivers.Add(driver);
                    }
                    // give UI a chance to update while waiting for threads to start
                    if (RunStateEvent != null)
                    {
                        RunStateEvent(this, new RunStateEventArgs("drivers loaded", m_adminMode));
                    }
                    Application.DoEvents();

                    // "grid started" is raised after the drivers have started. It disables the run
                    // controls and sets m_gridIsRunning.
                    m_dispatcher.RunParellel();
                    RunStateEvent(this, new RunStateEventArgs("grid started", m_adminMode));
                    Application.DoEvents();
                    // wait for event from one of the drivers before continuing
                    while (m_dispatcher.IsBusy)
                    {
                        Application.DoEvents();
                    }


                    if (RunStateEvent != null)
                    {
                        RunStateEvent(this, new RunStateEventArgs("grid stopped", m_adminMode));
                    }
                    Application.DoEvents();
                }
                else
                { // run sequentially
                    // Sequential mode uses a single driver loaded with no address filter, unlike
                    // the per-address drivers of the parallel branch.
                    PumpDriver driver = new PumpDriver();
                    driver.SerialPort = m_serialPort;
                    driver.StopOnError = checkBoxStopOnError.Checked;
                    driver.IsLooping = checkBoxLoopForever.Checked;
                    driver.StopOnError = checkBoxStopOnError.Checked;

                    driver.LoadFromGrid(m_dataGridLines, null, null, null);
                    while (driver.IsBusy)
                    {
                        Application.DoEvents();
                    }
                    m_dispatcher.PumpDrivers.Add(driver);

                    // give UI a chance to update while waiting for threads to start
                    if (RunStateEvent != null)
                    {
                        RunStateEvent(this, new RunStateEventArgs("drivers loaded", m_adminMode));
                    }
                    Application.DoEvents();

                    // The same start, wait and stop sequence as the parallel branch, with the
                    // single driver.
                    m_dispatcher.RunSequential();
                    if (RunStateEvent != null)
                    {
                        RunStateEvent(this, new RunStateEventArgs("grid started", m_adminMode));
                    }
                    Application.DoEvents();
                    // wait for event from one of the drivers before continuing
                    while (m_dispatcher.IsBusy)
                    {
                        Application.DoEvents();
                    }

                    if (RunStateEvent != null)
                    {
                        RunStateEvent(this, new RunStateEventArgs("grid stopped", m_adminMode));
                    }
                }

                // Dropped only after the run has ended and "grid stopped" has returned.
                m_dispatcher = null;

            }
            catch (Exception ex)
            {
                // An exception here skips the closing "grid stopped", so the controls stay in
                // whatever state was last set.
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Ignored during a run so that the step cursor, which the transaction handler moves, is
        /// not changed by user clicks, and on a column header, whose row index is -1.
        /// </summary>
        private void DataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (m_gridIsRunning || e.RowIndex < 0) return;
            m_row = e.RowIndex; // save row for future reference
        }

        /// <summary>
        /// A double-click on the Command String cell of an enabled line runs that line alone
        /// through DataGridSingleStep. Header rows, disabled lines, other columns and clicks during
        /// a grid run are ignored.
        /// </summary>
        private void DataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {

            if (e.RowIndex < 0) return; // a column header
            if (m_dataGridLines[m_row].Enabled == false) return;
            if (m_gridIsRunning) return;
            if (e.ColumnIndex == CMD_COLUMN)
            {
                // Commits any edit in progress so that the step uses the text just typed.
                dataGrid.EndEdit();
                m_row = e.RowIndex; // save row for future reference

                // Locks editing, file and send controls before stepping. DataGridSingleStep's own
                // "grid started" and "grid stopped" then set and restore them.
                buttonSendString.Enabled = false;
                buttonGridSingleStep.Enabled = false;

                groupBoxEdit.Enabled = false;
                groupBoxFile.Enabled = false;
                lblVersion.Enabled = false;

                buttonGridTerminate.Enabled = true;

                // Clears red failure marks on this row and every row below it, so an earlier
                // failure does not linger there. Rows above keep their colours.
                foreach (DataGridViewRow dr in dataGrid.Rows)
                {
                    if (dr.Index >= e.RowIndex) // if row below current row and its shaded red
                    {
                        if (dr.DefaultCellStyle.BackColor == Color.Red) // unshad it
                        {
                            dr.DefaultCellStyle.BackColor = Color.White;
                            m_dataGridLines[dr.Index].Status = "";
                            m_dataGridLines[dr.Index].Response = "";
                        }
                    }
                }

                // Errors in the step are reported as Single Step reports them.
                try
                {
                    DataGridSingleStep();
                }
                catch (Exception ex)
                {
                    var msg = "An unexpected error has occurred, please try your operation again.";
                    ErrorLogger.Error(ex.Message + ex.StackTrace);
                    MessageBox.Show(this, msg, "System Error");
                }
            }
        }

        /// <summary>
        /// Runs the line at m_row, then DataGridSingleStep moves the cursor on, so repeated clicks
        /// walk down the script.
        /// </summary>
        private void buttonGridSingleStep_Click(object sender, EventArgs e)
        {
            // Column CMD_COLUMN starting with 1.
            try
            {
                // m_row may point past the end after rows were deleted.
                m_row = Math.Min(m_row, m_dataGridLines.Count - 1);
                // With an empty list the clamp gives -1, the index throws, and the catch block
                // shows the generic message. A disabled line is skipped without moving the cursor.
                if (m_dataGridLines[m_row].Enabled == false) return;

                foreach (DataGridViewRow dr in dataGrid.Rows)
                {
                    // The same clearing of red rows at or below the cursor as a double-click does.
                    if (dr.Index >= m_row) // if row below current row and its shaded red
                    {
                        if (dr.DefaultCellStyle.BackColor == Color.Red) // unshad it
                        {
                            dr.DefaultCellStyle.BackColor = Color.White;
                            m_dataGridLines[dr.Index].Status = "";
                            m_dataGridLines[dr.Index].Response = "";
                        }
                    }
                }

                DataGridSingleStep();
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Blocks the calling thread for the given number of milliseconds; on the UI thread the
        /// window does not respond meanwhile.
        /// </summary>
        private void DelayMS(int ms)
        {
            System.Threading.Thread.Sleep(ms);
            return;
        }

        /// <summary>
        /// Asks drivers through StopNextCommandEvent to stop before their next command and shows
        /// "Stopping". The "grid stopped" state then waits for all drivers to finish and sets the
        /// button text back to "Stop".
        /// </summary>
        private void buttonStop_Click(object sender, EventArgs e)
        {
            try
            {
                if (StopNextCommandEvent != null)
                {
                    StopNextCommandEvent(this, new EventArgs());
                }
                buttonStopGrid.Text = "Stopping";
                buttonStopGrid.Enabled = false;

                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("grid stopped", m_adminMode));
                }
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// A local dialog starts at the last saved script path and filters to .txt. On OK it clears
        /// the list, loads the file through ScriptManager, waits for the load, and records the
        /// path. UpdateUserSettings runs even when the dialog was cancelled.
        /// </summary>
        private void buttonFileOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.FileName = Properties.Settings.Default.LastScriptFilePath;
            openFileDialog.Filter = "text files (*.txt)|*.txt";

            try
            {
                if (openFileDialog.ShowDialog() == DialogResult.OK)
                {
                    scriptFile = new StreamReader(openFileDialog.FileName);
                    textBoxFileName.Text = openFileDialog.FileName;
                    textBoxFileName.BackColor = Color.White;
                    // The old lines must go first, because AddGridLine appends to the list.
                    m_dataGridLines.Clear();
                    m_scriptManager = new ScriptManager(this);
                    m_scriptManager.LoadScriptFileToGrid(scriptFile);
                    while (m_scriptManager.IsBusy)
                    {
                        Application.DoEvents();
                    }
                    m_scriptManager = null;
                    m_lastUsedScriptFilePath = openFileDialog.FileName;
                }
                UpdateUserSettings();
            }
            catch (FileNotFoundException)
            {
                // A missing file replaces the box text with a message and paints it red. The grid
                // has already been cleared by then.
                textBoxFileName.Text = "File not found error";
                textBoxFileName.BackColor = Color.Red;
                if (scriptFile != null)
                {
                    scriptFile.Close();
                }
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                if (scriptFile != null)
                {
                    scriptFile.Close();
                }
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Writes the grid to the path in the file box through ScriptManager and then saves
        /// settings. StreamWriter creates the file, or overwrites it if it exists.
        /// </summary>
        private void buttonFileSave_Click(object sender, EventArgs e)
        {
            StreamWriter scriptFile = null;
            try
            {
                scriptFile = new StreamWriter(textBoxFileName.Text);
                // The path is recorded before the write. If the write throws, the recorded path
                // stays set for the next UpdateUserSettings.
                m_lastUsedScriptFilePath = textBoxFileName.Text;
                m_scriptManager = new ScriptManager(this);
                m_scriptManager.SaveGridToScriptFile(m_dataGridLines, scriptFile);
                while (m_scriptManager.IsBusy)
                {
                    Application.DoEvents();
                }
                m_scriptManager = null;
                textBoxFileName.Text = m_lastUsedScriptFilePath;
                UpdateUserSettings();
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                if (scriptFile != null)
                {
                    scriptFile.Close();
                }
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Like Save, but the path comes from a dialog and is recorded and shown only after the
        /// write has finished.
        /// </summary>
        private void buttonFileSaveAs_Click(object sender, EventArgs e)
        {
            StreamWriter scriptFile = null;
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.FileName = Properties.Settings.Default.LastScriptFilePath;
            saveFileDialog.Filter = "text files (*.txt)|*.txt";
            saveFileDialog.FilterIndex = 2;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {

                    scriptFile = new StreamWriter(saveFileDialog.FileName);
                    m_scriptManager = new ScriptManager(this);
                    m_scriptManager.SaveGridToScriptFile(m_dataGridLines, scriptFile);
                    while (m_scriptManager.IsBusy)
                    {
                        Application.DoEvents();
                    }
                    m_scriptManager = null;
                    m_lastUsedScriptFilePath = saveFileDialog.FileName;
                    textBoxFileName.Text = m_lastUsedScriptFilePath;
                    UpdateUserSettings();
                }
                catch (Exception ex)
                {
                    var msg = "An unexpected error has occurred, please try your operation again.";
                    if (scriptFile != null)
                    {
                        scriptFile.Close();
                    }
                    ErrorLogger.Error(ex.Message + ex.StackTrace);
                    MessageBox.Show(this, msg, "System Error");
                }
            }
        }

        /// <summary>
        /// Called for each transaction status a driver reports, possibly on a driver thread, so
        /// every control or bound-list change is made through Invoke. GridIndex -1 goes to the
        /// status box; 0 or above updates that grid row unless the form is closing.
        /// </summary>
        private void PumpTransactionEvent_handler(object sender, PumpTransactionEventArgs e)
        {
            String errorMsg;

            // handle singlestring update
            try
            {
                if (e.GridIndex == -1)
                {
                    // Status colours: Busy is yellow, Failed or Port closed is red, OK is green,
                    // Terminated is white. Any other status keeps the previous colour.
                    this.Invoke(new MethodInvoker(delegate { textBoxStatus.Text = e.Status + " : " + e.Response; }));
                    if (e.Status == "Busy")
                    {
                        this.Invoke(new MethodInvoker(delegate { textBoxStatus.BackColor = Color.Yellow; }));
                    }
                    else if (e.Status == "Failed" || e.Status == "Port closed")
                    {
                        this.Invoke(new MethodInvoker(delegate { textBoxStatus.BackColor = Color.Red; }));
                    }
                    else if (e.Status == "OK")
                    {
                        this.Invoke(new MethodInvoker(delegate { textBoxStatus.BackColor = Color.Green; }));
                    }
                    else if (e.Status == "Terminated")
                    {
                        this.Invoke(new MethodInvoker(delegate { textBoxStatus.BackColor = Color.White; }));
                    }
                }

                // grid update
                else if (m_formIsClosing == false)
                {
                    if (e.GridIndex >= 0)
                    {
                        // The bound list is changed on the UI thread too, because the grid redraws
                        // from it.
                        this.Invoke(new MethodInvoker(delegate { m_dataGridLines[e.GridIndex].Status = e.Status; }));
                        this.Invoke(new MethodInvoker(delegate { m_dataGridLines[e.GridIndex].Response = e.Response; }));
                        if (e.Status == "Busy")
                        {
                            this.Invoke(new MethodInvoker(delegate { dataGrid.Rows[e.GridIndex].DefaultCellStyle.BackColor = Color.Yellow; }));
                        }
                        else if (e.Status == "Failed" || e.Status == "Port closed")
                        {
                            this.Invoke(new MethodInvoker(delegate { dataGrid.Rows[e.GridIndex].DefaultCellStyle.BackColor = Color.Red; }));
                        }
                        else if (e.Status == "OK" || e.Status == "Terminated")
                        {
                            // OK and Terminated both return the row to white. Any other status
                            // leaves the row colour as it was.
                            this.Invoke(new MethodInvoker(delegate { dataGrid.Rows[e.GridIndex].DefaultCellStyle.BackColor = Color.White; }));
                        }
                        this.Invoke(new MethodInvoker(delegate { dataGrid.CurrentCell = dataGrid.Rows[e.GridIndex].Cells[0]; }));
                        // Set on the raising thread, outside Invoke. The cursor follows the last
                        // row reported, and DataGridSingleStep advances it after its dispatcher
                        // finishes.
                        m_row = e.GridIndex;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an Invoke after the window is gone, ends here and is
                // logged and shown.
                errorMsg = "An unexpected error has occurred, please try your operation again.";
                if (scriptFile != null)
                {
                    scriptFile.Close();
                }
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, errorMsg, "System Error");
            }
        }

        /// <summary>
        /// Runs once, while m_formComSetup is still null. The port is the saved one, else the first
        /// installed port, else "COM1". The saved baud rate and address are then applied, the
        /// device connection is started, and the setup form's serial port is kept for all drivers.
        /// </summary>
        private void SetUpCom()
        {
            if (m_formComSetup == null)
            {
                m_formComSetup = new ComSetupForm(this, true);
                if (Properties.Settings.Default.LastUsedComPort != "")
                {
                    m_formComSetup.SetComPort(Properties.Settings.Default.LastUsedComPort);
                }
                else if (m_formComSetup.InstalledComPorts.Count() > 0)
                {
                    m_formComSetup.SetComPort(m_formComSetup.InstalledComPorts[0]);
                }
                else
                {
                    m_formComSetup.SetComPort("COM1");
                }
                m_formComSetup.SetBaudRate("" + Properties.Settings.Default.LastUsedBaudRate);
                m_formComSetup.SetDevAddr(Properties.Settings.Default.LastUsedDevAddr);
                // The label shows the saved settings as port, baud rate and address separated by
                // colons.
                lblComSettings.Text = Properties.Settings.Default.LastUsedComPort + ":" + Properties.Settings.Default.LastUsedBaudRate + ":Addr. " + Properties.Settings.Default.LastUsedDevAddr;

                m_formComSetup.InitDeviceCom();

                m_serialPort = m_formComSetup.serialPort;
            }
        }

        /// <summary>
        /// Inserts a blank line just after the cursor and moves the current cell to it. The clamp
        /// keeps the index in range: with 4 lines and m_row at 9, min(9, 3) + 1 = 4, which appends
        /// at the end. With an empty list m_row becomes 0 and the line is added.
        /// </summary>
        private void buttonAddRow_Click(object sender, EventArgs e)
        {
            try
            {
                // m_row may point past the end after rows were deleted.
                m_row = Math.Min(m_row, m_dataGridLines.Count - 1) + 1;
                if (dataGrid.RowCount > 0)
                {
                    // The row number passed in comes from the current cell and is replaced by
                    // ReNumberRows just after.
                    m_dataGridLines.Insert(m_row, new DataGridLine(dataGrid.CurrentCell.RowIndex, "", "1", "", "", true, ""));
                    dataGrid.CurrentCell = dataGrid.Rows[m_row].Cells[0];
                }
                else
                {
                    m_dataGridLines.Add(new DataGridLine(0, "", "1", "", "", true, ""));
                }
                ReNumberRows();
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Deletes the line of the current cell. With no current cell the null reference lands in
        /// the catch block.
        /// </summary>
        private void buttonDeleteRow_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_dataGridLines.Count() > 0)
                {
                    m_dataGridLines.RemoveAt(dataGrid.CurrentCell.RowIndex);
                    ReNumberRows();
                }
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Rewrites Row as a 1-based number for each line: ++i both advances the loop and gives the
        /// number, so index 0 gets 1 and index 4 gets 5.
        /// </summary>
        private void ReNumberRows()
        {
            int i = 0;
            while (i < m_dataGridLines.Count())
            {
                m_dataGridLines[i].Row = ++i;
            }
        }

        /// <summary>
        /// Wired by the designer to the group box Enter event; does nothing.
        /// </summary>
        private void groupBoxStringSequencer_Enter(object sender, EventArgs e)
        {

        }

        private void DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void groupBoxSingleString_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Return the group box edges in the coordinates of its parent, the form's client area.
        /// </summary>
        public int getSingleStringGroupBoxLeftEdge()
        {
            return groupBoxSingleString.Left;
        }

        public int getSingleStringGroupBoxBottomEdge()
        {
            return groupBoxSingleString.Bottom;
        }

        /// <summary>
        /// Double-clicking the version label toggles admin mode after a Yes/No confirmation and
        /// raises AdminModeEvent with a null status and the new mode. Answering No changes nothing.
        /// </summary>
        private void lblVersion_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (AdminMode == true) 
                {
                    if (MessageBox.Show(this, "Are you sure you want to leave admin mode?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        AdminMode = false;
                        if (AdminModeEvent != null)
                        {
                            AdminModeEvent(this, new RunStateEventArgs(null, false));
                        }
                    }
                }
                else if (MessageBox.Show(this, "Are you sure you want to enter admin mode?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes) 
                {
                    AdminMode = true;
                    if (AdminModeEvent != null)
                    {
                        AdminModeEvent(this, new RunStateEventArgs(null, true));
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Checking the box opens a new monitor window and hooks its closing back to this box.
        /// Unchecking finds the open window by the name "ComMonitorForm" and closes it through
        /// CloseForm.
        /// </summary>
        public void comMonitorCheckBox_CheckedChanged(Object sender, EventArgs e)
        {
            try
            {
                if (cbShowComMonitor.Checked == true)
                {
                    ComMonitorForm comMonitorForm = new ComMonitorForm(this, m_formComSetup);
                    comMonitorForm.FormClosed += new FormClosedEventHandler(ComMonitor_FormClosed);
                    comMonitorForm.Show();

                }
                else
                {
                    ComMonitorForm comMonitor = Application.OpenForms["ComMonitorForm"] as ComMonitorForm;
                    if (comMonitor != null)
                    {
                        comMonitor.CloseForm();
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        private void warnRowNotSelected()
        {
            MessageBox.Show(this, "No rows are selected. Please select one or more rows by clicking in the" +
                    " left margin of the row. To select multiple rows, hold down the control key " +
                    "while clicking.");
        }

        private void warnCellNotSelected()
        {
            MessageBox.Show(this, "No cells are selected. Please select one or more cells by clicking in the" +
                    " cell. To select multiple cells, hold down the control key " +
                    "while clicking.");
        }

        /// <summary>
        /// Unchecks the box when the monitor window closes, so it matches the window state. Setting
        /// Checked raises CheckedChanged again, which then looks for a window to close.
        /// </summary>
        private void ComMonitor_FormClosed(object sender, EventArgs e)
        {
            cbShowComMonitor.Checked = false;
            Application.DoEvents();
        }

        /// <summary>
        /// Maps each state string raised by this form or by ScriptManager to a set of enabled and
        /// visible controls. It has two if chains: the first handles "file loading" and "file
        /// loaded", the second all other strings, and a given status matches at most one branch.
        /// Controls are changed directly, without Invoke.
        /// </summary>
        private void RunStateEvent_handler(object sender, RunStateEventArgs e)
        {
            if (e.Status == "file loading")
            {
                pictureBox1.Visible = true;
                btnCancelFileLoad.Visible = true;
                btnCancelFileLoad.Enabled = true;
                groupBoxEdit.Enabled = false;
                groupBoxExecution.Enabled = false;
                groupBoxFile.Enabled = false;
                lblOpsStatus.Text = "Loading script file...";
                lblOpsStatus.Visible = true;

            }
            else if (e.Status == "file loaded")
            {
                // A newly loaded script steps from its first row.
                m_row = 0;
                pictureBox1.Hide();
                lblOpsStatus.Hide();
                btnCancelFileLoad.Visible = false;
                btnCancelFileLoad.Enabled = false;
                groupBoxEdit.Enabled = true;
                groupBoxExecution.Enabled = true;
                groupBoxFile.Enabled = true;

            }

            // The second chain starts here, independent of the file-loading branches above.
            if (e.Status == "saving file started")
            {
                pictureBox1.Visible = true;
                groupBoxEdit.Enabled = false;
                groupBoxExecution.Enabled = false;
                groupBoxFile.Enabled = false;
                lblOpsStatus.Text = "Saving script file...";
                lblOpsStatus.Visible = true;
            }
            else if (e.Status == "saving file stopped")
            {
                pictureBox1.Hide();
                lblOpsStatus.Hide();
                groupBoxEdit.Enabled = true;
                groupBoxExecution.Enabled = true;
                groupBoxFile.Enabled = true;
            }
            else if (e.Status == "file loading error")
            {
                pictureBox1.Hide();
                btnCancelFileLoad.Visible = false;
                btnCancelFileLoad.Enabled = false;
                groupBoxEdit.Enabled = true;
                groupBoxExecution.Enabled = true;
                groupBoxFile.Enabled = true;
            }
            else if (e.Status == "grid started")
            {
                buttonStartGrid.Enabled = false;
                buttonSendString.Enabled = false;
                buttonGridSingleStep.Enabled = false;
                buttonStopGrid.Enabled = true;
                buttonGridTerminate.Enabled = true;
                buttonTerminate.Enabled = false;
                buttonSetUpCom.Enabled = false;
                lblVersion.Enabled = false;
                groupBoxEdit.Enabled = false;
                groupBoxFile.Enabled = false;
                cbRunParallel.Enabled = false;

                // The flag is set only after the controls are locked, so terminate and click
                // handlers see a running grid once the run state is shown.
                m_gridIsRunning = true;

            }
            else if (e.Status == "single string started")
            {
                buttonStartGrid.Enabled = false;
                buttonSendString.Enabled = false;
                buttonGridSingleStep.Enabled = false;
                buttonStopGrid.Enabled = false;
                buttonGridTerminate.Enabled = false;
                buttonTerminate.Enabled = true;
                buttonSetUpCom.Enabled = false;
                lblVersion.Enabled = false;
                groupBoxEdit.Enabled = false;
                groupBoxFile.Enabled = false;

                m_singleStringRunning = true;

            }
            else if (e.Status == "grid stopped")
            {
                // Pumps messages until every driver has reported its end. Other events, including
                // further RunStateEvent calls, can run inside this loop before the controls below
                // are reset.
                while (!allDriversFinished)
                {
                    Application.DoEvents();
                }

                buttonStopGrid.Text = "Stop";
                buttonStartGrid.Enabled = true;
                buttonSendString.Enabled = true;
                buttonGridSingleStep.Enabled = true;
                buttonStopGrid.Enabled = false;
                buttonGridTerminate.Enabled = false;
                buttonTerminate.Enabled = true;
                lblVersion.Enabled = true;
                buttonTerminate.Enabled = true;
                buttonSetUpCom.Enabled = true;
                groupBoxEdit.Enabled = true;
                groupBoxFile.Enabled = true;
                cbRunParallel.Enabled = true;

                m_gridIsRunning = false;
            }
            else if (e.Status == "single string stopped")
            {
                buttonStartGrid.Enabled = true;
                buttonSendString.Enabled = true;
                buttonGridSingleStep.Enabled = true;
                buttonStopGrid.Enabled = false;
                buttonGridTerminate.Enabled = false;
                buttonTerminate.Enabled = true;
                lblVersion.Enabled = true;
                buttonSetUpCom.Enabled = true;
                groupBoxEdit.Enabled = true;
                groupBoxFile.Enabled = true;

                m_singleStringRunning = false;
            }
            else if (e.Status == "drivers loading")
            {
                // Disables every run and edit control and shows the spinner while drivers load
                // from the grid.
                buttonStartGrid.Enabled = false;
                buttonSendString.Enabled = false;
                buttonTerminate.Enabled = false;
                buttonGridSingleStep.Enabled = false;
                buttonStopGrid.Enabled = false;
                buttonGridTerminate.Enabled = false;
                lblVersion.Enabled = false;
                groupBoxEdit.Enabled = false;
                groupBoxFile.Enabled = false;
                lblOpsStatus.Text = "Preparing to run...";
                lblOpsStatus.Visible = true;
                pictureBox1.Visible = true;

            }
            else if (e.Status == "drivers loaded")
            {
                // Loading is done: the spinner is hidden and Stop and Terminate are enabled, while
                // editing and file controls stay locked until "grid stopped".
                buttonStartGrid.Enabled = true;
                buttonSendString.Enabled = false;
                buttonGridSingleStep.Enabled = false;
                buttonStopGrid.Enabled = true;
                buttonGridTerminate.Enabled = true;
                lblVersion.Enabled = true;
                buttonTerminate.Enabled = true;
                groupBoxEdit.Enabled = false;
                groupBoxFile.Enabled = false;
                pictureBox1.Visible = false;
                lblOpsStatus.Visible = false;
            }
        }

        /// <summary>
        /// Asks the current ScriptManager to stop loading. Outside a load the manager is null and
        /// the catch block shows the generic message.
        /// </summary>
        private void btnCancelFileLoad_Click(object sender, EventArgs e)
        {
            try
            {
                m_scriptManager.CancelFileLoad();
            }
            catch (Exception ex)
            {
                var msg = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                MessageBox.Show(this, msg, "System Error");
            }
        }

        /// <summary>
        /// Adds one parsed script line to the bound list. A call from another thread is sent to the
        /// UI thread with Invoke, which waits, so lines arrive in the order sent. Fields 0, 2, 4
        /// and 6 are used. Field 0 must be an integer, or Int32.Parse throws FormatException.
        /// Backticks are stripped from field 2, so `ZR` becomes ZR.
        /// </summary>
        public void AddGridLine(string[] scriptFields) {
            if (this.dataGrid.InvokeRequired )
            {
                AddGridLineDelegate handleGridLine = new AddGridLineDelegate(AddGridLine);
                this.Invoke(handleGridLine,new object[] { scriptFields } );
            }
            else
            {
                this.m_dataGridLines.Add(new DataGridLine(Int32.Parse(scriptFields[0]), scriptFields[2].Replace("`", ""), scriptFields[4], scriptFields[6], "", true, ""));
            }
            
        }

        /// <summary>
        /// Adds six columns, bound by property name, in this order: Row, Command String, Addr.,
        /// Comment, Status, Response. AutoGenerateColumns is off so no others appear. CMD_COLUMN
        /// and enableCell rely on these positions, and Row, Status and Response are read-only.
        /// </summary>
        private void ConfigDataGrid()
        {
            this.dataGrid.AutoGenerateColumns = false;
            var rowColumn = new DataGridViewTextBoxColumn();
            rowColumn.DataPropertyName = "Row";
            rowColumn.HeaderText = "Row";
            rowColumn.Width = 50;
            rowColumn.ReadOnly = true;
            

            var cmdColumn = new DataGridViewTextBoxColumn();
            cmdColumn.DataPropertyName = "CmdStr";
            cmdColumn.HeaderText = "Command String";
            cmdColumn.Width = 350;

            var addrColumn = new DataGridViewTextBoxColumn();
            addrColumn.DataPropertyName = "Addr";
            addrColumn.HeaderText = "Addr.";
            addrColumn.Width = 50;

            var cmtColumn = new DataGridViewTextBoxColumn();
            cmtColumn.DataPropertyName = "Comment";
            cmtColumn.HeaderText = "Comment";
            cmtColumn.Width = 350;

            var statusColumn = new DataGridViewTextBoxColumn();
            statusColumn.DataPropertyName = "Status";
            statusColumn.HeaderText = "Status";
            statusColumn.Width = 75;
            statusColumn.ReadOnly = true;

            var responseColumn = new DataGridViewTextBoxColumn();
            responseColumn.DataPropertyName = "Response";
            responseColumn.HeaderText = "Response";
            responseColumn.Width = 300;
            responseColumn.ReadOnly = true;

            this.dataGrid.Columns.Add(rowColumn);
            this.dataGrid.Columns.Add(cmdColumn);
            this.dataGrid.Columns.Add(addrColumn);
            this.dataGrid.Columns.Add(cmtColumn);
            this.dataGrid.Columns.Add(statusColumn);
            this.dataGrid.Columns.Add(responseColumn);

            // Copies leave out header text, which mnuCopySelectedCells_Click relies on.
            this.dataGrid.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;

            // CONTEXT MENU
            m_contextMenu = new ContextMenuStrip();
            // Clear, Copy, Delete, Enable and Disable are parents with no click handler of their
            // own; the actions sit in their drop-down items. Insert New Row is a top-level action.
            ToolStripMenuItem itemCopy = new ToolStripMenuItem("Copy");
            ToolStripMenuItem itemClear = new ToolStripMenuItem("Clear");
            ToolStripMenuItem itemDelete = new ToolStripMenuItem("Delete");
            ToolStripMenuItem itemEnable = new ToolStripMenuItem("Enable");
            ToolStripMenuItem itemDisable = new ToolStripMenuItem("Disable");

            ToolStripMenuItem itemCopySelectedRows = new ToolStripMenuItem("Copy Selected Cells");
            ToolStripMenuItem itemDeleteSelectedRows = new ToolStripMenuItem("Delete Selected Rows");
            ToolStripMenuItem itemInsertNewRow = new ToolStripMenuItem("Insert New Row");
            ToolStripMenuItem itemCopyToNewRow = new ToolStripMenuItem("Copy Current Row To First Blank Row");
            ToolStripMenuItem itemDeleteCurrentRow = new ToolStripMenuItem("Delete Current Row");

            ToolStripMenuItem itemClearCurrentRow = new ToolStripMenuItem("Clear Current Row");
            ToolStripMenuItem itemDisableSelectedRows = new ToolStripMenuItem("Disable Selected Rows");
            ToolStripMenuItem itemDisableCurrentRow = new ToolStripMenuItem("Disable Current Row");

            ToolStripMenuItem itemEnableSelectedRows = new ToolStripMenuItem("Enable Selected Rows");
            ToolStripMenuItem itemEnableCurrentRow = new ToolStripMenuItem("Enable Current Row");
            ToolStripMenuItem itemEnableAllRows = new ToolStripMenuItem("Enable All Rows");

            ToolStripMenuItem itemClearStatusAndResponse = new ToolStripMenuItem("Clear All Status and Responses");

            itemCopySelectedRows.Click += new EventHandler(mnuCopySelectedCells_Click);
            itemDeleteSelectedRows.Click += new EventHandler(mnuDeleteSelectedRows_Click);
            itemInsertNewRow.Click += new EventHandler(mnuInsertNewRow_Click);
            itemCopyToNewRow.Click += new EventHandler(mnuCopyToNewRow_Click);

            itemDeleteCurrentRow.Click += new EventHandler(mnuDeleteCurrentRow_Click);
            itemClearCurrentRow.Click += new EventHandler(mnuClearCurrentRow_Click);

            itemDisableSelectedRows.Click += new EventHandler(mnuDisableSelectedRows_Click);
            itemDisableCurrentRow.Click += new EventHandler(mnuDisableCurrentRow_Click);

            itemEnableSelectedRows.Click += new EventHandler(mnuEnableSelectedRows_Click);
            itemEnableCurrentRow.Click += new EventHandler(mnuEnableCurrentRow_Click);
            itemEnableAllRows.Click += new EventHandler(mnuEnableAllRows_Click);

            itemClearStatusAndResponse.Click += new EventHandler(mnuClearStatusAndResponse_Click);

            m_contextMenu.Items.AddRange(new ToolStripItem[] { itemClear, itemEnable, itemDisable, itemCopy, itemDelete, itemInsertNewRow });
            itemClear.DropDownItems.AddRange(new ToolStripItem[] { itemClearStatusAndResponse, itemClearCurrentRow });
            itemCopy.DropDownItems.AddRange(new ToolStripItem[] { itemCopySelectedRows, itemCopyToNewRow });
            itemDelete.DropDownItems.AddRange(new ToolStripItem[] { itemDeleteCurrentRow, itemDeleteSelectedRows });
            itemEnable.DropDownItems.AddRange(new ToolStripItem[] { itemEnableCurrentRow, itemEnableSelectedRows, itemEnableAllRows });
            itemDisable.DropDownItems.AddRange(new ToolStripItem[] { itemDisableCurrentRow, itemDisableSelectedRows });

            // Both events refresh the total-lines label from the list count.
            dataGrid.RowsAdded += new DataGridViewRowsAddedEventHandler(DataGridView_RowsAdded);
            dataGrid.RowsRemoved += new DataGridViewRowsRemovedEventHandler(DataGridView_RowsRemoved);
            // Mono raises no RowsAdded for bound rows, so the count also follows the list itself.
            m_dataGridLines.ListChanged += delegate { DataGridView_RowsAdded(null, null); };
            // Replaces any menu on the grid with the one built here, and the mouse-down handler
            // enables or disables it by where the right-click lands.
            dataGrid.ContextMenuStrip = m_contextMenu;
            dataGrid.MouseDown += new MouseEventHandler(dataGridView_MouseDown);
            dataGrid.DataError += new DataGridViewDataErrorEventHandler(dataGridView_DataError);

            // Initialize and attach data-bound BindingList
            this.m_dataGridLines.AllowEdit = true;
            // Binding is the last step, after the columns exist, so the list maps onto the columns
            // defined above.
            this.dataGrid.AutoResizeRows(DataGridViewAutoSizeRowsMode.AllCells);
            this.dataGrid.DataSource = this.m_dataGridLines;
        }

        /// <summary>
        /// Runs the line at m_row as a one-line run, then moves the cursor down unless it is on the
        /// last line. Lines are checked case-insensitively for "verify" and then for "loop"
        /// anywhere in the command. A verify line is checked here without the device. A loop line
        /// replays earlier lines. Any other line is sent as is.
        /// </summary>
        private void DataGridSingleStep()
        {
            if (RunStateEvent != null)
            {
                RunStateEvent(this, new RunStateEventArgs("grid started", m_adminMode));
            }

            // Checked before "loop", so a command containing both words is treated as a verify. A
            // verify with no value after the keyword throws IndexOutOfRangeException into the
            // caller's catch block.
            if (m_dataGridLines[m_row].CmdStr.ToLower().Contains("verify") == true)
            {
                // The value is the token right after the keyword. Empty fields are dropped, so
                // "verify,0" and "verify, 0" both give fields[1] = "0".
                char[] delimChars = { ' ', ',', ';' };
                String[] verifyCmdStrFields = m_dataGridLines[m_row].CmdStr.Split(delimChars, StringSplitOptions.RemoveEmptyEntries);

                // Compares against the Response of the row directly above, trimmed, with the
                // expected value trimmed and stripped of quotes. For example, a reply of "0 "
                // matches verify "0". On the first row there is none, so it fails.
                if (m_row > 0 && m_dataGridLines[m_row - 1].Response.Trim() == verifyCmdStrFields[1].Trim().Replace("\"", ""))
                {
                    m_dataGridLines[m_row].Status = "OK";
                }
                else
                {
                    m_dataGridLines[m_row].Status = "Failed";
                    dataGrid.Rows[m_row].DefaultCellStyle.BackColor = Color.Red;
                }
                // Stays put on the last line, so stepping again there repeats that line.
                if (m_row != (m_dataGridLines.Count - 1))
                {
                    m_row++;
                    dataGrid.CurrentCell = dataGrid.Rows[m_row].Cells[0];
                }
                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("grid stopped", m_adminMode));
                }
                return;
            }


            PumpDriver driver = new PumpDriver();
            driver.SerialPort = m_serialPort;
            // The loop syntax is a start row and a repeat count: "loop 2 3" on the line at index 5
            // replays lines at indexes 1 to 4 three times. A non-numeric start throws
            // FormatException at Int32.Parse before the range check.
            if (m_dataGridLines[m_row].CmdStr.ToLower().Contains("loop") == true)
            {
                char[] delimChars = { ' ', ',', ';' };
                String[] loopCmdStrFields = m_dataGridLines[m_row].CmdStr.Split(delimChars, StringSplitOptions.RemoveEmptyEntries);
                int first = Int32.Parse(loopCmdStrFields[1]);

                // The start row must be from 1 to Count - 1. With 10 lines, 1 to 9 pass and 10
                // fails.
                if (Convert.ToInt32(loopCmdStrFields[1]) >= m_dataGridLines.Count() || Convert.ToInt32(loopCmdStrFields[1]) < 1)
                {
                    m_dataGridLines[m_row].Status = "Failed";
                    m_dataGridLines[m_row].Response = "Invalid range";
                    dataGrid.Rows[m_row].DefaultCellStyle.BackColor = Color.Red;
                    // A bad range marks the line failed and moves the cursor on. The current cell
                    // moves only if a next line exists.
                    m_row++;
                    if (m_row != m_dataGridLines.Count)
                    {
                        dataGrid.CurrentCell = dataGrid.Rows[m_row].Cells[0];
                    }
                    if (RunStateEvent != null)
                    {
                        RunStateEvent(this, new RunStateEventArgs("grid stopped", m_adminMode));
                    }
                    driver = null;
                    return;
                }

                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("drivers loading", m_adminMode));
                    Application.DoEvents();
                }

                // The count may be quoted, since quotes are removed before parsing. The same
                // driver is loaded once per repeat with first - 1 and m_row - 1, which are 1 and 4
                // in the example above. The first line's address is used, not the loop line's.
                for (int i = 0; i < Int32.Parse(loopCmdStrFields[2].Replace("\"", "")); i++)
                {
                    driver.LoadFromGrid(m_dataGridLines, m_dataGridLines[0].Addr, first - 1, m_row - 1);
                    while (driver.IsBusy)
                    {
                        Application.DoEvents();
                    }
                }
            }
            else
            {
                // A plain line is loaded alone, by its index, using the first line's address.
                driver.LoadFromGrid(m_dataGridLines, m_dataGridLines[0].Addr, m_row, null);
                while (driver.IsBusy)
                {
                    Application.DoEvents();
                }
            }

            // give UI a chance to update while waiting for threads to start
            if (RunStateEvent != null)
            {
                RunStateEvent(this, new RunStateEventArgs("drivers loaded", m_adminMode));
                Application.DoEvents();
            }

            m_dispatcher = new Dispatcher();
            m_dispatcher.PumpDrivers.Clear();
            m_dispatcher.PumpDrivers.Add(driver);
            // With the flag false, the "grid stopped" state below waits until the dispatcher
            // reports all drivers finished.
            allDriversFinished = false; // must be set before calling RunSequential
            m_dispatcher.RunSequential();

            // wait for event from one of the drivers before continuing
            while (m_dispatcher.IsBusy)
            {
                Application.DoEvents();
            }


            if (RunStateEvent != null)
            {
                RunStateEvent(this, new RunStateEventArgs("grid stopped", m_adminMode));
            }
            m_dispatcher = null;
            // Runs after "grid stopped", so the cursor moves only once the step has fully ended.
            // The transaction handler may already have set m_row to this line.
            if (m_row != (m_dataGridLines.Count - 1))
            {
                m_row++;
                dataGrid.CurrentCell = dataGrid.Rows[m_row].Cells[0];
            }
        }

        /// <summary>
        /// An instance property over a static field, so every MainForm sees and changes the same
        /// value.
        /// </summary>
        public bool AdminMode
        {
            get { return m_adminMode; }
            set { m_adminMode = value;}
        }

        /// <summary>
        /// The iteration label is shown only with Repeat Forever checked, and it starts from the
        /// current count.
        /// </summary>
        private void checkBoxLoopForever_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxLoopForever.Checked)
            {
                lblIterationsCount.Text = "Total iterations: " + m_iterationsCount;
                lblIterationsCount.Visible = true;
            }
            else
            {
                lblIterationsCount.Visible = false;
            }
        }

    }
}
