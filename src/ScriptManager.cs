/*
 * Loads a tab-separated script file into MainForm's grid and saves grid lines back to a file, each
 * on a BackgroundWorker. Each operation announces its start and end through the static
 * RunStateEvent, and IsBusy is cleared when it ends. Loading hands each line to
 * MainForm.AddGridLine, asks the user whether to skip a bad line, and can be stopped through
 * CancelFileLoad. The completion handlers dispose the worker and close the stream that was passed
 * in.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using log4net;


namespace GartaRel
{
    class ScriptManager
    {
        private MainForm m_mainForm;
        private static readonly ILog ErrorLogger = LogManager.GetLogger("ErrorLogger");
        StreamReader m_scriptFileInputStraem;
        StreamWriter m_scriptFileOutputStream;
   
        BackgroundWorker m_scriptLoader;
        BackgroundWorker m_scriptWriter;
   
        public bool IsBusy;
        /// <summary>
        /// Stays false unless a load reads to the end of the file. A load stopped by CancelFileLoad
        /// or by the error dialog sets it false.
        /// </summary>
        public bool LoadingCompleted = false;
      

        /// <summary>
        /// Static, so every ScriptManager raises the same event. The statuses are file loading,
        /// file loaded, saving file started and saving file stopped.
        /// </summary>
        public static event MainForm.RunStateEventHandler RunStateEvent;
       
        public ScriptManager(MainForm mainForm)
        {
            m_mainForm = mainForm;
        }

        /// <summary>
        /// Takes ownership of the reader, which the completion handler closes. A new worker is made
        /// on each call, and RunStateEvent is raised on the calling thread before the worker
        /// starts.
        /// </summary>
        public void LoadScriptFileToGrid(StreamReader scriptFile)
        {
            m_scriptFileInputStraem = scriptFile;
          //File must be loaded on a background thread.
            m_scriptLoader = new BackgroundWorker();
            m_scriptLoader.WorkerSupportsCancellation = true;
            m_scriptLoader.DoWork += new DoWorkEventHandler(scriptLoader_DoWork);
            m_scriptLoader.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(scriptLoader_RunWorkerCompleted);
            IsBusy = true;
            m_canceled = false; // an earlier load may have been cancelled
            if (RunStateEvent != null)
            {
                RunStateEvent(this, new RunStateEventArgs("file loading", m_mainForm.AdminMode));
            }
            m_scriptLoader.RunWorkerAsync(this);
        }

         bool m_canceled = false;
        /// <summary>
        /// Reads until end of file or cancellation. Each line must split on tabs into at least two
        /// fields, or it counts as an error. The counter counts only lines handed to AddGridLine,
        /// and after every 50 of them the worker sleeps 50 ms.
        /// </summary>
        void scriptLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            string lineRead;
            string [] gridLine;
            IsBusy = true;
           
            Int32 counter = 0;
            BackgroundWorker worker = sender as BackgroundWorker;
            while (true)
             {
                try
                {               
                   // Cancellation is checked once per line, before the next read, so a pending
                   // CancelFileLoad takes effect after the current line.
                   if(worker.CancellationPending)
                    {
                        m_canceled = true;
                        break;
                    }
                    lineRead = m_scriptFileInputStraem.ReadLine();
                    
                    if (lineRead == null)
                    {
                        break;
                    }

                    gridLine = lineRead.Split('\t');

                    if (gridLine.Count() < 2)
                    {
                        throw new Exception("Invalid script format");
                    }

                    m_mainForm.AddGridLine(gridLine);
                    counter++;
                    if (counter % 50 == 0)//give the GUI a chance to update.
                    {
                        Thread.Sleep(50);
                    }
                    
                }//end try
                catch (Exception exception)
                {
                    ErrorLogger.Error(exception.Message + exception.StackTrace);

                   // Shows the dialog on the UI thread, as a second UI thread can break painting;
                   // OK skips the bad line and Cancel ends loading as canceled.
                   if ((DialogResult)m_mainForm.Invoke(new Func<DialogResult>(() => MessageBox.Show(m_mainForm, "There was an error reading line " + (counter + 1) + " in the script file. If you would like to continue reading from this file, click the OK button.", "Warning", MessageBoxButtons.OKCancel))) == DialogResult.OK)
                   {
                       continue;
                   }
                   else
                   {
                       m_canceled = true;
                       break;
                   }
                }//end catch

            }
            
        }

        /// <summary>
        /// BackgroundWorker raises this through the synchronization context captured by
        /// RunWorkerAsync, so it runs on the UI thread when the load was started there. It runs for
        /// both finished and cancelled loads and raises file loaded in either case.
        /// </summary>
        void scriptLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            
              if (m_canceled)
                {
                    LoadingCompleted = false;
                
                }
                else
                {
                    LoadingCompleted = true;
                    
                }                

                worker.Dispose();
                m_scriptFileInputStraem.Close();
                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("file loaded", m_mainForm.AdminMode));
                }
                IsBusy = false;
       
        }

        

        /// <summary>
        /// Takes ownership of the writer, which is closed when writing ends. RunStateEvent is
        /// raised before the worker starts.
        /// </summary>
        public void SaveGridToScriptFile(BindingList<DataGridLine> gridLines, StreamWriter scriptFile)
        {
            m_scriptFileOutputStream = scriptFile;
            m_dataGridLines = gridLines;
            m_scriptWriter = new BackgroundWorker();
            m_scriptWriter.WorkerSupportsCancellation = true;
            m_scriptWriter.DoWork += new DoWorkEventHandler(scriptWriter_DoWork);
            m_scriptWriter.RunWorkerCompleted += new RunWorkerCompletedEventHandler(scriptWriter_RunWorkerCompleted);
            if (RunStateEvent != null)
            {
                RunStateEvent(this, new RunStateEventArgs("saving file started", m_mainForm.AdminMode));
            }
            m_scriptWriter.RunWorkerAsync(this);
        }

        private BindingList<DataGridLine> m_dataGridLines;
        void scriptWriter_DoWork(object sender, DoWorkEventArgs e)
        {
            IsBusy = true;
            try
            {
                string scriptLine;
                // Fields are joined by double tabs, with a backquote before the command. Row 3,
                // command R, address 1, an empty comment and response OK give 3, two tabs, `R, two
                // tabs, 1, four tabs, OK. When the loader splits such a line on single tabs, each
                // double tab leaves an empty field between values.
                foreach (DataGridLine gridLine in m_dataGridLines)
                {
                    scriptLine = gridLine.Row + "\t\t`"
                    + gridLine.CmdStr + "\t\t" + gridLine.Addr + "\t\t"
                    + gridLine.Comment + "\t\t" + gridLine.Response;
                    m_scriptFileOutputStream.WriteLine(scriptLine);
                }//End for
            }
            catch (Exception exception)
            {
                const string exceptionMessage = "An unexpected error has occurred, please try your operation again.";
                m_scriptFileOutputStream.Close();
                if (RunStateEvent != null)
                {
                    RunStateEvent(this, new RunStateEventArgs("saving file stopped", m_mainForm.AdminMode));
                }
                IsBusy = false;
                ErrorLogger.Error(exception.Message + exception.StackTrace);

                MessageBox.Show(m_mainForm, exceptionMessage, "System Error");
            
            }

        }

        void scriptWriter_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            worker.Dispose();
            m_scriptFileOutputStream.Close();
            if (RunStateEvent != null)
            {
                RunStateEvent(this, new RunStateEventArgs("saving file stopped", m_mainForm.AdminMode));
            }
            IsBusy = false;
        }

        /// <summary>
        /// LoadScriptFileToGrid must have run first, since m_scriptLoader is null until then.
        /// CancelAsync only sets CancellationPending; the worker stops at its next check, and the
        /// completion handler then records the load as cancelled.
        /// </summary>
        public void CancelFileLoad()
        {
            if (m_scriptLoader.IsBusy)
            {
                m_scriptLoader.CancelAsync();
            }
        }

     
    }
}
