/*
 * Shows communications traffic from PumpDriver and ComSetupForm in a four-column grid, and can
 * also write each shown line to the ComLogger log. Events arrive on any thread at
 * ComEvent_handler, which passes them to UpdateGrid on the UI thread. UpdateGrid escapes control
 * characters, drops query and busy traffic when that box is ticked, adds a ComMonitorGridLine and
 * trims the list to the configured maximum. Run-state events from MainForm disable the buttons
 * during a run, and admin-mode events show or hide the Time column. The four static subscriptions
 * made in the constructor are removed in FormClosed.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using log4net;

namespace GartaRel
{
    public partial class ComMonitorForm : Form
    {

        /// <summary>
        /// Named log4net loggers. Traffic lines go to ComLogger, and exceptions caught anywhere in
        /// the form go to ErrorLogger with their stack trace.
        /// </summary>
        private static readonly ILog comLogger = LogManager.GetLogger("ComLogger");
        private static readonly ILog ErrorLogger = LogManager.GetLogger("ErrorLogger");
        /// <summary>
        /// Bound as the grid's DataSource, so adding or removing an item here adds or removes a
        /// grid row. It is only changed on the UI thread.
        /// </summary>
        BindingList<ComMonitorGridLine> gridLinesList = new BindingList<ComMonitorGridLine>();
        /// <summary>
        /// Upper bound on the rows kept in gridLinesList, read once from application settings when
        /// the form is built.
        /// </summary>
        int m_maxGridLines;
        
        /// <summary>
        /// Set and cleared by the Log To File box. UpdateGrid writes a line to comLogger only while
        /// it is true.
        /// </summary>
        bool m_comLogging = false;
       
        /// <summary>
        /// Subscribes to static events on other classes and leaves them when it closes; events
        /// already under way are ignored, as the handlers check m_formClosing.
        /// </summary>
        public ComMonitorForm(MainForm mainForm, ComSetupForm comSetupForm)
        {

		
            try
            {

                InitializeComponent();

                 //EVENT SOURCE SUBSCRIPTIONS
                PumpDriver.ComEvent += new PumpDriver.ComEventHandler(ComEvent_handler);
                // ComSetupForm traffic goes to the same handler as PumpDriver traffic. All four
                // events are static, so each subscription keeps the form reachable until
                // FormClosed removes it.
                ComSetupForm.ComEvent += new ComSetupForm.ComEventHandler(ComEvent_handler);
                MainForm.RunStateEvent += new MainForm.RunStateEventHandler(RunStateEvent_handler);
                MainForm.AdminModeEvent += new MainForm.AdminModeChangedEventHandler(AdminModeChangedEvent_handler);
               
                m_mainForm = mainForm;
                m_comSetupForm = comSetupForm;

                // Read only here, so changing the setting later has no effect on an open monitor.
                m_maxGridLines = Properties.Settings.Default.MaxGridLines;

                //REGISTER EVENT HANDLERS
                this.FormClosing += new FormClosingEventHandler(ComMonitorForm_FormClosing);
                this.FormClosed += new FormClosedEventHandler(ComMonitorForm_FormClosed);

                //SET CONTROL PROPERTIES
                this.TopMost = true;
          
                // Places the monitor 50 pixels right of the main form's send button, found by
                // control name. If either name is missing, the lookup yields null and the catch
                // below reports the error.
                this.Left = m_mainForm.Controls["groupBoxSingleString"].Controls["buttonSendString"].Right + 50;

                // Without this, the grid would add a column for every public property of
                // ComMonitorGridLine, Ticks included. Only the four columns below are shown, each
                // bound by DataPropertyName.
                comMonitorGrid.AutoGenerateColumns = false;
                DataGridViewTextBoxColumn timeColumn = new DataGridViewTextBoxColumn();
                timeColumn.DataPropertyName = "Time";
                timeColumn.HeaderText = "Time";
                timeColumn.Width = 80;
                timeColumn.ReadOnly = true;

                DataGridViewTextBoxColumn rowColumn = new DataGridViewTextBoxColumn();
                rowColumn.DataPropertyName = "Row";
                rowColumn.HeaderText = "Row";
                rowColumn.Width = 40;
                rowColumn.ReadOnly = true;

                DataGridViewTextBoxColumn typeColumn = new DataGridViewTextBoxColumn();
                typeColumn.DataPropertyName = "Type";
                typeColumn.HeaderText = "Event";
                typeColumn.Width = 40;
                typeColumn.ReadOnly = true;

                DataGridViewTextBoxColumn dataColumn = new DataGridViewTextBoxColumn();
                dataColumn.DataPropertyName = "Data";
                dataColumn.HeaderText = "Data";
                dataColumn.Width = 260;
                dataColumn.ReadOnly = true;

                comMonitorGrid.Columns.Add(timeColumn);
                comMonitorGrid.Columns.Add(rowColumn);
                comMonitorGrid.Columns.Add(typeColumn);
                comMonitorGrid.Columns.Add(dataColumn);

                // Column 0 is Time. It is shown only in admin mode, which matches the log line
                // format in UpdateGrid, and AdminModeChangedEvent_handler toggles it later.
                if (!m_mainForm.AdminMode)
                {
                    comMonitorGrid.Columns[0].Visible = false;
                }
                
             

                comMonitorGrid.DataSource = gridLinesList;
                
            }
            catch (Exception exception)
            {
                // A failure during setup is logged and reported in a dialog instead of stopping
                // construction, so the form can still open with only part of its setup done.
                const string exceptionMessage = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(exception.Message + exception.StackTrace);


                MessageBox.Show(m_mainForm, exceptionMessage, "System Error");

            }

        }

        /// <summary>
        /// Any status other than the four start and stop strings below is ignored. Calls may come
        /// from a worker thread, so setControlsEnabled does the marshalling.
        /// </summary>
        private void RunStateEvent_handler(object sender, RunStateEventArgs e)
        {
            if (m_formClosing == true)
            {
                return;
            }

            // The controls are disabled while a grid run or a single string is under way, and
            // enabled again when it stops.
            if (e.Status == "grid started" || e.Status == "single string started")
            {
                setControlsEnabled(false);
            }

            else if (e.Status == "grid stopped" || e.Status == "single string stopped")
            {
                setControlsEnabled(true);
            }

        }

        /// <summary>
        /// Reads only AdminMode from the shared RunStateEventArgs type.
        /// </summary>
        private void AdminModeChangedEvent_handler(object sender, RunStateEventArgs e)
        {
            if (m_formClosing == true)
            {
                return;
            }
            // The subscription is made in the constructor before the columns are added, so an
            // early event may find no columns.
            if (comMonitorGrid.Columns.Count > 0)
            {

                comMonitorGrid.Columns[0].Visible = e.AdminMode;
            }
      

        }

        delegate void SetControlsEnabledCallback(bool state);
        /// <summary>
        /// One control's InvokeRequired answers for the whole form, because all its controls are
        /// created on the same thread. Invoke blocks the caller until the call has run there. The
        /// Ignore Query box is left enabled.
        /// </summary>
        private void setControlsEnabled(bool state)
        {
            if (cbLogComToFile.InvokeRequired)
            {

                SetControlsEnabledCallback del = new SetControlsEnabledCallback(setControlsEnabled);

                this.Invoke(del, state);
            }
            else
            {
                this.cbLogComToFile.Enabled = state;
                this.btnClearComMonitor.Enabled = state;
                this.btnDeletecomLogfFile.Enabled = state;
                this.btnViewcomLogFiles.Enabled = state;

            }
        }



        delegate void SetTopMostCallBack(bool state);
        /// <summary>
        /// Public so that other forms and threads can change the stacking. A call off the UI thread
        /// re-enters this method through Invoke and waits for it to finish.
        /// </summary>
        public void SetTopMost(bool state)
        {
            if (this.InvokeRequired)
            {

                SetTopMostCallBack del = new SetTopMostCallBack(SetTopMost);

                this.Invoke(del, state);
            }
            else
            {
                this.TopMost = state;

            }

        }


        delegate void CloseFormCallBack(); 
        /// <summary>
        /// Uses the same marshalling as SetTopMost. Closing runs FormClosed, which removes the
        /// static subscriptions.
        /// </summary>
        public void CloseForm()
        {
            if (this.InvokeRequired)
            {

                CloseFormCallBack del = new CloseFormCallBack(CloseForm);

                this.Invoke(del);
            }
            else
            {
                this.Close();

            }

        }


        delegate void UpdateGridCallBack(ComEventArgs e);
        private void ComEvent_handler(object sender, ComEventArgs e)
        {
            if (m_formClosing == true)
            {
                return;
            }

            // Calls from another thread are marshalled to UpdateGrid; an event raised on the UI
            // thread itself is shown at once.
            if (comMonitorGrid.InvokeRequired)
            {
                // Invoke is synchronous, so the thread that raised the event waits until the row
                // has been added. Failures of the marshalling itself are caught here; UpdateGrid
                // catches its own.
                try
                {

                    UpdateGridCallBack del = new UpdateGridCallBack(UpdateGrid);

                    this.Invoke(del, e);
                }
                catch (Exception exception)
                {
                    const string exceptionMessage = "An unexpected error has occurred, please try your operation again.";
                    ErrorLogger.Error(exception.Message + exception.StackTrace);

                    MessageBox.Show(m_mainForm, exceptionMessage, "System Error");

                }
            }
            else
            {
                UpdateGrid(e);
            }

        }

        /// <summary>
        /// Runs on the UI thread only. It filters the line, adds it to the bound list, trims the
        /// list, moves the current cell to the new row and optionally logs the line. Any exception
        /// is logged and shown in a dialog, so it never reaches the event source.
        /// </summary>
        private void UpdateGrid(ComEventArgs e)
        {
            try
            {
                string printableData = replaceNonPrintableChars(e.Data);
                // The match runs on the escaped text, so the patterns are written in the <XX> form
                // that replaceNonPrintableChars produces.
                if (m_ignoreQueries)
                {
                    if (printableData.Contains("Q<0D>") || printableData.Contains("@<03>"))
                    {
                        return;
                    }
                }
                ComMonitorGridLine monitorGridLine = new ComMonitorGridLine(e.Ticks, e.Row.ToString(), e.Type, printableData);

                // Rows 0 and -1 are shown with a blank Row cell.
                if (e.Row == 0 || e.Row == -1)
                {
                    monitorGridLine.Row = "";
                }

                gridLinesList.Add(monitorGridLine);
                // One item is removed for each item added, which keeps the list at m_maxGridLines.
                // With a maximum of 100, the 101st line drops index 0 and leaves 100 rows.
                if (gridLinesList.Count > m_maxGridLines)
                {
                    gridLinesList.RemoveAt(0);
                }
                // Setting the current cell on the newest row scrolls the grid to it. Column 1
                // (Row) is used because setting the current cell to a hidden column throws, and
                // Time is hidden outside admin mode.
                comMonitorGrid.CurrentCell = comMonitorGrid.Rows[gridLinesList.Count - 1].Cells[1];
                if (m_comLogging)
                {
                    // The logged line carries the time only in admin mode, matching which grid
                    // columns are visible.
                    if (m_mainForm.AdminMode)
                    {
                        comLogger.Info(monitorGridLine.Time + " " + monitorGridLine.Row + " " + monitorGridLine.Type + " " + monitorGridLine.Data);
                    }
                    else
                    {
                        comLogger.Info(monitorGridLine.Row + " " + monitorGridLine.Type + " " + monitorGridLine.Data);
                    }
                }
            }
            catch (Exception exception)
            {
                const string exceptionMessage = "An unexpected error has occurred, please try your operation again.";
                ErrorLogger.Error(exception.Message + exception.StackTrace);

                MessageBox.Show(m_mainForm, exceptionMessage, "System Error");

            }
        }

        

        private void btnClearComMonitor_Click(object sender, EventArgs e)
        {
            // Clears only the display; the log file is left as it is.
            gridLinesList.Clear();
        }

        private void cbLogComToFile_CheckedChanged(object sender, EventArgs e)
        {

            // The marker lines go straight to comLogger, so both are written whatever the flag
            // held before.
            if (cbLogComToFile.Checked == true)
            {
                
                m_comLogging = true;
                comLogger.Info("Logging started: " + DateTime.Now);
            }
            else
            {
                comLogger.Info("Logging stopped: " + DateTime.Now);
                m_comLogging = false;
            }

        }


        private void btnClearcomLogfFile_Click(object sender, EventArgs e)
        {

            // Truncates the file to zero length, or creates it if absent. The relative path is
            // resolved against the process's current directory.
            File.WriteAllText("GartaRelComLog.txt", "");
            MessageBox.Show(m_mainForm, "Log file cleared.", "Info");
        }

        private void btnViewcomLogFiles_Click(object sender, EventArgs e)
        {

            // Each click opens a new, separate viewer window.
            ComLogFileViewerForm logFileViewer = new ComLogFileViewerForm();
            
            logFileViewer.Show();
            // Forms are looked up by Name in Application.OpenForms. The viewer's top edge is
            // aligned with the main form's top and its left edge with this monitor's left edge.
            logFileViewer.Top = Application.OpenForms["MainForm"].Top;
            logFileViewer.Left = Application.OpenForms["ComMonitorForm"].Left;
            logFileViewer.TopMost = true;
        }

        /// <summary>
        /// Replaces each character below 32 with its uppercase hex code, padded to two digits, in
        /// angle brackets; every other character is copied, 127 and above included. For example, a
        /// tab (9) formats as 9, is padded to 09 and becomes &lt;09&gt;, while 27 becomes
        /// &lt;1B&gt;. A null input throws, which UpdateGrid catches.
        /// </summary>
        private string replaceNonPrintableChars(string originalString)
        {
            StringBuilder modifiedString = new StringBuilder();
            
            for (int i = 0; i < originalString.Length; i++)
            {
                char c = originalString[i];
                int asciiNumber = Convert.ToInt32(c);
                if (asciiNumber < 32)
                {
                    string hex = String.Format("{0:X}", asciiNumber);
                    if (hex.Length < 2)
                    {
                        hex = "0" + hex;
                    }
                    modifiedString.Append("<" + hex + ">");
                }
                else
                {
                    modifiedString.Append(c);
                }
            }
            return modifiedString.ToString();        
        }

        private void ComMonitorForm_FormClosing(object sender, EventArgs e)
        {
            
            
        }

        /// <summary>
        /// Writes a stop marker if a log session is open. It then sets m_formClosing before
        /// unsubscribing, so an event already dispatched to a handler returns at once. Removal with
        /// a new delegate works because delegates compare equal by target and method. DoEvents then
        /// processes any messages still queued.
        /// </summary>
        private void ComMonitorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_comLogging)
            {
                comLogger.Info("Logging stopped:" + DateTime.Now);
                m_formClosing = true;
            }
            m_formClosing = true;
            PumpDriver.ComEvent -= new PumpDriver.ComEventHandler(ComEvent_handler);
            ComSetupForm.ComEvent -= new ComSetupForm.ComEventHandler(ComEvent_handler);
            MainForm.RunStateEvent -= new MainForm.RunStateEventHandler(RunStateEvent_handler);
            MainForm.AdminModeEvent -= new MainForm.AdminModeChangedEventHandler(AdminModeChangedEvent_handler);
            Application.DoEvents();
        }

        /// <summary>
        /// Read by all three event handlers. Once it is set to true, it is never cleared.
        /// </summary>
        bool m_formClosing = false;
        /// <summary>
        /// Mirrors the Ignore Query and Busy box and is read by UpdateGrid.
        /// </summary>
        bool m_ignoreQueries = false;
        private void cbIgnoreQueries_CheckedChanged(object sender, EventArgs e)
        {

            if (cbIgnoreQueries.Checked == true)
            {
                m_ignoreQueries = true;
            }
            else
            {
                m_ignoreQueries = false;
            }
        }
    }
}
