/*
 * Drives serial-connected pumps through a list of PumpTransaction rows taken from the main form's
 * command grid. LoadFromGrid fills the shared pumpTransactions list on a background worker.
 * RunAllTransSequentially then walks that list on a second worker: it sends each command, polls
 * the pump with "Q" until the row completes, and raises PumpTransactionEvent so the grid can
 * update. RunNextIncompleteTrans instead advances the first incomplete row by one step per call.
 * Stop, termination and error-stop flags arrive through static events from MainForm and
 * Dispatcher, and the workers check them between steps. ProcessResponse turns each reply's status
 * character into the row's Status, Response and Completed values.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using GartaRel.Properties;
using System.ComponentModel;
using System.IO;
using log4net;



namespace GartaRel
{
    public class PumpDriver
    {
        //To enable logging, add the following to the config file (PumpCommander.exe.config)
        //<log4net>
        //  <root>
        //    <level value="ALL"/>
        //    <appender-ref ref="console"/>
        //    <appender-ref ref="file"/>
        //  </root>
        //  <appender name="console" type="log4net.Appender.ConsoleAppender">
        //    <layout type="log4net.Layout.PatternLayout">
        //      <threshold value="INFO" />
        //      <conversionPattern value="%m%n"/>
        //    </layout>
        //  </appender>
        //  <appender name="file" type="log4net.Appender.FileAppender">
        //    <param name="File" value="MyTest.log" />
        //    <layout type="log4net.Layout.PatternLayout">
        //      <threshold value="ERROR" />
        //      <conversionPattern value="%date [%thread] %-5level %logger [%property{NDC}] - %message%newline"/>
        //    </layout>
        //  </appender>


        static readonly log4net.ILog ErrorLogger = LogManager.GetLogger("ErrorLogger");
        /// <summary>
        /// Supplied through the SerialPort property. CommandThePump and PollThePump check IsOpen
        /// before every write, and a closed port fails the current row with "Port closed" instead
        /// of throwing.
        /// </summary>
        SerialPort serialPort;
        /// <summary>
        /// IsBusy is set to true when a load or run starts and set to false by the completion
        /// handlers. IsFinished tells a caller that a run or a step sequence has ended.
        /// </summary>
        public bool IsBusy, IsFinished;
        /// <summary>
        /// Static, so every PumpDriver instance reports to the same subscribers. Each raw frame
        /// sent or received is reported with a 1-based row number (GridIndex + 1), a tick
        /// timestamp, and "send" or "rcv".
        /// </summary>
        public static event ComEventHandler ComEvent;
        /// <summary>
        /// Mirrors the checkBoxLoopForever box. While it stays true, the sequential worker repeats
        /// the whole list.
        /// </summary>
        public bool IsLooping;

        /// <summary>
        /// Created once and reused by every RunNextIncompleteTrans call.
        /// BackgroundWorker.RunWorkerAsync throws InvalidOperationException while the worker is
        /// still busy, so a caller must wait for IsBusy to clear before asking for the next step.
        /// </summary>
        BackgroundWorker parallelPumpDriverWorker = new BackgroundWorker();
        /// <summary>
        /// A new worker is built for each sequential run, and its completion handler disposes it.
        /// </summary>
        BackgroundWorker pumpDriverWorker;
        public static event EventHandler PumpErrorEvent;
        public static event EventHandler IterationCompletedEvent;
        public static event MainForm.PumpTransactionEventHandler PumpTransactionEvent;

        Form m_mainForm;
        /// <summary>
        /// Holds the last value reported by checkBoxStopOnError; the sequential worker reads it
        /// after a failed row.
        /// </summary>
        bool stopOnError;
        /// <summary>
        /// These three flags are set by MainForm and Dispatcher events and are read by the workers
        /// between steps. A raised flag takes effect only at the next check, not in the middle of a
        /// serial read.
        /// </summary>
        bool userStopIsRequested;
        bool terminationIsRequested;
        bool errorStopIsRequested;
        string pumpAddress;
        /// <summary>
        /// Set by RunNextIncompleteTrans; ProcessSpecialCommand then refuses LOOP rows.
        /// </summary>
        bool runningParallel;

        /// <summary>
        /// The list that both run modes walk. The loader appends to it without clearing it first.
        /// </summary>
        List<PumpTransaction> pumpTransactions = new List<PumpTransaction>();
        public delegate void ComEventHandler(object sender, ComEventArgs e);

        /// <summary>
        /// Requires an open form named "MainForm" that holds groupBoxStringSequencer, then
        /// groupBoxExecution, then the two named check boxes. The lookups chain through these
        /// names, so a renamed control makes this constructor throw.
        /// </summary>
        public PumpDriver()
        {
            this.parallelPumpDriverWorker.WorkerSupportsCancellation = true;
            this.parallelPumpDriverWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(parallelPumpDriverWorker_RunWorkerCompleted);
            this.parallelPumpDriverWorker.DoWork += new DoWorkEventHandler(parallelPumpDriverWorker_DoWork);

            // Application.OpenForms is indexed here by form name, so the driver finds the main
            // form without being given a reference to it.
            m_mainForm = System.Windows.Forms.Application.OpenForms["MainForm"];
            CheckBox cb = (((m_mainForm.Controls["groupBoxStringSequencer"].Controls["groupBoxExecution"]).Controls["checkBoxStopOnError"]) as CheckBox);
            cb.CheckedChanged += new System.EventHandler(this.cbStopOnError_CheckedChanged);
            CheckBox cb2 = (((m_mainForm.Controls["groupBoxStringSequencer"].Controls["groupBoxExecution"]).Controls["checkBoxLoopForever"]) as CheckBox);
            cb2.CheckedChanged += new System.EventHandler(this.cbLoopForever_CheckedChanged);


            // These are static events, so each new PumpDriver adds its own handlers, and those
            // handlers keep the instance reachable.
            MainForm.StopNextCommandEvent += new MainForm.StopNextCommandEventHandler(MainForm_StopNextCommandEvent);
            MainForm.TerminationRequestedEvent += new MainForm.TerminationRequestedEventHandler(MainForm_TerminationRequestedEvent);
            Dispatcher.ErrorStopEvent += new EventHandler(Dispatcher_ErrorStopEventHandler);

        }

        /// <summary>
        /// Loader inputs are kept in fields because the loader worker's DoWork takes no argument.
        /// </summary>
        private BindingList<DataGridLine> m_gridList;
        private int? m_startingIndex;
        private int? m_endingIndex;
        private string m_pumpAddress;

        public SerialPort SerialPort
        {
            get { return serialPort;  }
            set { serialPort = value;  }
        }

        public List<PumpTransaction> PumpTransactions
        {
            get { return pumpTransactions; }
            set { pumpTransactions = value; }
        }
        /// <summary>
        /// Only raises the flag; the running worker sees it at its next check and then sends TR
        /// through TerminateTransaction.
        /// </summary>
        private void MainForm_TerminationRequestedEvent(object sender, EventArgs e)
        {
            terminationIsRequested = true;
        }

        /// <summary>
        /// A user stop lets the current row finish and then ends the run. In the parallel mode, the
        /// pump is polled until that row completes.
        /// </summary>
        private void MainForm_StopNextCommandEvent(object sender, EventArgs e)
        {
            userStopIsRequested = true;
        }
        private void PumpDriver_PumpError(object sender, EventArgs e)
        {
            if (StopOnError)
            {
                pumpDriverWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Copies the box's checked state into StopOnError.
        /// </summary>
        private void cbStopOnError_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb.Checked)
            {
                this.StopOnError = true;
            }
            else
            {
                this.StopOnError = false;
            }
        }
        /// <summary>
        /// An error stop ends the run after the current row, with no extra polling.
        /// </summary>
        private void Dispatcher_ErrorStopEventHandler(object sender, EventArgs e)
        {
            errorStopIsRequested = true;
        }
        /// <summary>
        /// Copies the box's checked state into IsLooping, which the sequential loop rechecks after
        /// each full pass.
        /// </summary>
        private void cbLoopForever_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb.Checked)
            {
                IsLooping = true;
            }
            else
            {
                IsLooping = false;
            }
        }

        //---------------------------------------------------------------------
        //  All
        //---------------------------------------------------------------------
        public void RunAllTransSequentially()
        {
            // The flags are set before the worker starts, so a caller that polls IsBusy right
            // after this call already sees the run as busy.
            IsBusy = true;
            IsFinished = false;
            pumpDriverWorker = new BackgroundWorker();
            pumpDriverWorker.WorkerSupportsCancellation = true;
            pumpDriverWorker.DoWork += new DoWorkEventHandler(this.sequentialPumpDriverWorker_DoWork);
            pumpDriverWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(sequentialPumpDriverWorker_RunWorkerCompleted);
            // The list is passed as the worker argument; DoWork reads the same list object through
            // e.Argument.
            pumpDriverWorker.RunWorkerAsync(pumpTransactions);
        }

        private void sequentialPumpDriverWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            List<PumpTransaction> pumpTransactions = e.Argument as List<PumpTransaction>;
            // A do-while, so the list runs at least once. It repeats only while IsLooping holds
            // and neither a user stop nor an error stop has been raised.
            do
            {
                // Clears every row's status, response and Completed flag, so each pass sends every
                // row again instead of skipping rows finished on the previous pass.
                ResetAllTransactions();
                foreach (PumpTransaction trans in pumpTransactions)
                {
                    // A special row (LOOP or VERIFY) is handled locally, and its failure rules
                    // differ from a pump row's: a user stop or an error stop also ends the pass
                    // here.
                    if (trans.IsSpecialCommand)
                    {
                        if (terminationIsRequested)
                        {
                            TerminateTransaction(trans);
                            IsBusy = false;
                            IsFinished = true;
                            // This break leaves only the foreach; the termination check after the
                            // loop then returns without raising IterationCompletedEvent.
                            break;
                        }

                        ProcessSpecialCommand(trans);

                        if (trans.Status == "Failed")
                        {
                            if (PumpErrorEvent != null)
                            {
                                PumpErrorEvent(this, new EventArgs());
                            }
                            // Pumps the message queue so that the handlers and the grid can react
                            // to the error before the stop decision is made.
                            Application.DoEvents();
                            if (stopOnError || userStopIsRequested)
                            {
                                break;
                            }
                            if (errorStopIsRequested)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (terminationIsRequested)
                        {
                            TerminateTransaction(trans);
                            IsBusy = false;
                            IsFinished = true;
                            break;
                        }

                        // Sends the row and reads one reply. A multipump command, a timeout, a
                        // closed port or a final status marks the row Completed; a Busy reply
                        // leaves it open for polling.
                        CommandThePump(trans);

                        if (PumpTransactionEvent != null)
                        {
                            PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
                        }
                        // Termination is checked again after the send, so a row whose command was
                        // already sent is still ended with TR.
                        if (terminationIsRequested)
                        {
                            TerminateTransaction(trans);
                            IsBusy = false;
                            IsFinished = true;
                            break;
                        }

                        // Polls with "Q" until a reply other than '@' (busy), or a timeout, marks
                        // the row Completed. A pump that stays busy keeps this loop running.
                        while (!trans.Completed)
                        {
                            if (terminationIsRequested)
                            {
                                TerminateTransaction(trans);
                                IsBusy = false;
                                IsFinished = true;
                                // This break leaves only the polling loop; the termination check
                                // below then ends the pass.
                                break;
                            }

                            PollThePump(trans);

                            // The grid event is raised only when the row reports a status change,
                            // so repeated Busy polls do not flood the UI.
                            if (trans.StatusChanged)
                            {
                                if (PumpTransactionEvent != null)
                                {
                                    PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
                                }
                            }
                        }
                    }

                    if (terminationIsRequested)
                    {
                        TerminateTransaction(trans);
                        IsBusy = false;
                        IsFinished = true;
                        break;
                    }
                    // Failures of special rows were handled above, so this branch covers pump rows
                    // only, and only stopOnError ends the pass here.
                    if (trans.Status == "Failed" && !trans.IsSpecialCommand)
                    {
                        if (PumpErrorEvent != null)
                        {
                            PumpErrorEvent(this, new EventArgs());
                        }
                        Application.DoEvents();
                        if (stopOnError) // is stopOnError user setting
                        {
                            break;
                        }
                    }
                    // A user stop or error stop raised during the row ends the pass after that row
                    // has completed.
                    if (userStopIsRequested || errorStopIsRequested)
                    {
                        Application.DoEvents();
                        break;
                    }
                }
                if (terminationIsRequested)
                {
                    return;
                }
                // Raised once per completed pass, but not on termination, which returns before
                // this point.
                if (IterationCompletedEvent != null)
                {
                    IterationCompletedEvent(this, new EventArgs());
                }
            } while (this.IsLooping && !userStopIsRequested && !errorStopIsRequested);
        }

        /// <summary>
        /// Runs whether DoWork ended normally, returned early or threw. The per-run worker is
        /// disposed here, and RunAllTransSequentially creates a fresh one next time.
        /// </summary>
        private void sequentialPumpDriverWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker w = sender as BackgroundWorker;
            // A fault inside the worker is logged and shown, not passed off as a finished run.
            if (e.Error != null)
            {
                ShowWorkerError(e.Error);
            }
            IsBusy = false;
            IsFinished = true;
            w.Dispose();
        }



        //---------------------------------------------------------------------
        //  NEXT
        //---------------------------------------------------------------------
        public void RunNextIncompleteTrans()
        {
            // Each call advances one step of the first incomplete row; the caller is expected to
            // call again until IsFinished becomes true. Setting runningParallel makes LOOP rows
            // fail from then on.
            IsBusy = true;
            runningParallel = true;
            parallelPumpDriverWorker.RunWorkerAsync(pumpTransactions);

        }

        private void parallelPumpDriverWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This local hides the field of the same name but refers to the same list object.
            List<PumpTransaction> pumpTransactions = e.Argument as List<PumpTransaction>;

            // find the the next trans in the table that isn't completed
            PumpTransaction trans = pumpTransactions.Find(delegate(PumpTransaction t) { return t.Completed == false; });

            // Every row is complete, so IsFinished is set. IsBusy is cleared later by the
            // completion handler.
            if (trans == null)
            {
                IsFinished = true;
                return;
            }

            if (terminationIsRequested)
            {
                TerminateTransaction(trans);
                IsBusy = false;
                IsFinished = true;
                return;
            }

            // On a user stop, the current row is polled until it completes before the driver
            // finishes. An error stop finishes at once without polling.
            if (userStopIsRequested || errorStopIsRequested)
            {
                if (userStopIsRequested)
                {
                    while (!trans.Completed)
                    {

                        PollThePump(trans);
                        if (trans.StatusChanged)
                        {
                            if (PumpTransactionEvent != null)
                            {
                                PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
                            }
                            Application.DoEvents();
                        }
                    }
                }
                IsBusy = false;
                IsFinished = true;
                return;
            }

            // A special row is processed in one step and then forced to Completed, so Find moves
            // past it on the next call even if ProcessSpecialCommand left it open.
            if (trans.IsSpecialCommand)
            {
                ProcessSpecialCommand(trans);
                // An unknown special command does nothing and is passed over, as in a sequential run.
                trans.Completed = true;
                if (trans.StatusChanged)
                {
                    if (PumpTransactionEvent != null)
                    {
                        PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
                    }

                }
                Application.DoEvents();

                // The failure is reported, but the parallel run is not stopped here; the next call
                // moves on to the next incomplete row.
                if (trans.Status == "Failed")
                {
                    if (PumpErrorEvent != null)
                    {
                        PumpErrorEvent(this, new EventArgs());
                    }
                    Application.DoEvents();
                }
                if (userStopIsRequested || errorStopIsRequested)
                {
                    IsBusy = false;
                    IsFinished = true;
                }
            }
            else if (trans.IsStarted == false)  // this is the 1st time through 
            {
                CommandThePump(trans);
                if (trans.StatusChanged)
                {
                    if (PumpTransactionEvent != null)
                    {
                        PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
                        Application.DoEvents();  //allows the grid to update
                    }
                }
                if (terminationIsRequested)
                {
                    TerminateTransaction(trans);
                    IsBusy = false;
                    IsFinished = true;
                    return;
                }
                if (trans.Status == "Failed")
                {
                    if (PumpErrorEvent != null)
                    {
                        PumpErrorEvent(this, new EventArgs());
                    }
                    Application.DoEvents();
                }
                // A stop raised during the send is handled as above: poll to completion on a user
                // stop, then finish.
                if (userStopIsRequested || errorStopIsRequested)
                {
                    if (userStopIsRequested)
                    {
                        while (!trans.Completed)
                        {

                            PollThePump(trans);
                            if (trans.StatusChanged)
                            {
                                if (PumpTransactionEvent != null)
                                {
                                    PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
                                }
                                Application.DoEvents();  //allows the grid to update
                            }
                        }
                    }
                    IsBusy = false;
                    IsFinished = true;
                    return;
                }
            }
            else
            {
                // The row has already been sent and is still open; each call either handles a
                // pending stop or polls once.
                if (userStopIsRequested || errorStopIsRequested)
                {
                    if (userStopIsRequested)
                    {
                        while (!trans.Completed)
                        {
                            PollThePump(trans);
                            // In this stop-drain loop, the grid event is raised after every poll,
                            // not only on a status change.
                            if (PumpTransactionEvent != null)
                            {
                                PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
                            }
                            Application.DoEvents();
                        }
                    }
                    IsBusy = false;
                    IsFinished = true;
                    return;
                }
                else
                {
                    // A single "Q" poll per call. A Busy reply leaves the row incomplete, so the
                    // next call returns to it.
                    PollThePump(trans);
                    if (trans.StatusChanged)
                    {
                        if (PumpTransactionEvent != null)
                        {
                            PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
                        }
                        Application.DoEvents();  //allows the grid to update
                    }
                    if (trans.Status == "Failed")
                    {
                        if (PumpErrorEvent != null)
                        {
                            PumpErrorEvent(this, new EventArgs());
                        }
                        Application.DoEvents();
                    }
                    if (userStopIsRequested || errorStopIsRequested)
                    {
                        if (userStopIsRequested)
                        {
                            while (!trans.Completed)
                            {
                                PollThePump(trans);
                                if (PumpTransactionEvent != null)
                                {
                                    PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
                                }
                                Application.DoEvents();
                            }
                        }
                        IsBusy = false;
                        IsFinished = true;
                        return;
                    }
                    // Termination is checked last here, after the poll's reply has been processed.
                    if (terminationIsRequested)
                    {
                        TerminateTransaction(trans);
                        IsBusy = false;
                        IsFinished = true;
                    }
                }
            }
        }
        /// <summary>
        /// Leaves IsFinished unchanged unless the step failed with an exception; otherwise only the
        /// DoWork paths set it.
        /// </summary>
        private void parallelPumpDriverWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A step that throws would throw again on every pass, so this driver ends here.
            if (e.Error != null)
            {
                ShowWorkerError(e.Error);
                IsFinished = true;
            }
            // Clears IsBusy so the next RunNextIncompleteTrans call can start the reused worker
            // again.
            IsBusy = false;
        }

        //---------------------------------------------------------------------------
        //  COMMS - PumpDriver
        //---------------------------------------------------------------------------

        //-------------------------------
        // sends the current trans once
        //-------------------------------
        private void CommandThePump(PumpTransaction currentTrans)
        {
            //send the command
            //evaluate the response
            string sentCmd;
            string resp = "";

            // IsStarted sends the parallel worker to the polling branch on later calls. StartTime
            // is set even when the port turns out to be closed.
            currentTrans.IsStarted = true;  // for this trans but not the *this* time through the workers DoWork
            currentTrans.StartTime = DateTime.Now;
            // Note - Addr contains ONLY the pump addr char, not SOM '/' and not EOM '\r'
            if (serialPort.IsOpen == false)
            {
                currentTrans.Completed = true;
                currentTrans.Status = "Failed";
                currentTrans.Response = "Port closed";
                currentTrans.LastProcessedTime = DateTime.Now;
                return;
            }

            // The frame is "/" + address + command + CR; for example, address "1" with command
            // "?8" builds "/1?8" followed by CR.
            sentCmd = "/";
            sentCmd = sentCmd + currentTrans.Addr;
            sentCmd = sentCmd + currentTrans.CmdStr;  // e.g. /1?8\r or, for MP mode, /MIA55R\r
            sentCmd = sentCmd + (char)13;  // add the "\r" for sending

            // Both buffers are emptied first, so leftover bytes from an earlier exchange are not
            // read as the reply to this command.
            this.serialPort.DiscardInBuffer();
            this.serialPort.DiscardOutBuffer();

            this.serialPort.WriteLine(sentCmd);  // .WriteLine() adds the "\r"

            if (ComEvent != null)
            {
                // GridIndex is 0-based, so one is added to report the grid row number the user
                // sees.
                ComEvent(this, new ComEventArgs(currentTrans.GridIndex + 1, System.DateTime.Now.Ticks, "send", sentCmd));
                Application.DoEvents();
            }

            // A multipump command gets no reply read at all; the row is marked OK and Completed as
            // soon as the frame is written.
            if (currentTrans.IsMultipump)   // multipump command
            {
                // no action
                currentTrans.Completed = true;
                currentTrans.Status = "OK";
                currentTrans.HasStatus = true;
                currentTrans.LastProcessedTime = DateTime.Now;
            }
            else  //not a multipump command. Recieve and respond
            {
                bool timedOut = false;
                try
                {
                    // SerialPort.ReadLine blocks until the port's NewLine text arrives or
                    // ReadTimeout expires; expiry throws the TimeoutException handled below.
                    resp = serialPort.ReadLine();  // resp is one line from the rcv buffer. Echo is " " if no resp from pump.
                    if (ComEvent != null)
                    {
                        ComEvent(this, new ComEventArgs(currentTrans.GridIndex + 1, System.DateTime.Now.Ticks, "rcv", resp));
                        Application.DoEvents();
                    }
                }
                catch (TimeoutException)
                {
                    // A timeout is final: the row becomes Failed and Completed, so the polling
                    // loops stop on it.
                    currentTrans.HasStatus = true;
                    currentTrans.Completed = true;
                    currentTrans.Status = "Failed";
                    currentTrans.Response = "Timed out";
                    currentTrans.LastProcessedTime = DateTime.Now;
                    timedOut = true;
                }
                if (timedOut == true) 
                { 
                    return; 

                } // don't process response since a timeout
                else
                {
                    // Only a reply that was actually read is decoded; ProcessResponse sets the
                    // row's status fields.
                    ProcessResponse(currentTrans, resp);
                }
            }
        }

        //-------------------------------
        // polling query
        //-------------------------------
        private void PollThePump(PumpTransaction currentTrans)
        {

            string sentCmd;
            string resp = "";
            // The poll frame is "/" + address + "Q" + CR; for address 1 this is "/1Q" followed by
            // CR.
            sentCmd = "/" + currentTrans.Addr.ToString() + "Q" + (char)13;  // <= '\r' used for sending
            
            // Polling a closed port fails the row the same way CommandThePump does, which ends any
            // polling loop on that row.
            if (serialPort.IsOpen == false)
            {
                currentTrans.Completed = true;
                currentTrans.Status = "Failed";
                currentTrans.Response = "Port closed";
                currentTrans.LastProcessedTime = DateTime.Now;
                return;
            }

            // Only the output buffer is discarded before the poll is written; the input buffer is
            // left as it is.
            this.serialPort.DiscardOutBuffer();
            this.serialPort.WriteLine(sentCmd);  // For NET4.0, add the "\r"

            if (ComEvent != null)
            {
                ComEvent(this, new ComEventArgs(currentTrans.GridIndex + 1, System.DateTime.Now.Ticks, "send", sentCmd));
                Application.DoEvents();
            }

            //read the response

            bool timedOut = false;
            try
            {
                resp = this.serialPort.ReadLine();  // resp is one line from the rcv buffer. Echo is " " if no resp from pump.
                if (ComEvent != null)
                {
                    ComEvent(this, new ComEventArgs(currentTrans.GridIndex + 1, System.DateTime.Now.Ticks, "rcv", resp));
                    Application.DoEvents();
                }
            }
            catch (TimeoutException)
            {
                // A poll timeout fails and completes the row, which ends every polling loop that
                // waits on it.
                currentTrans.HasStatus = true;
                currentTrans.Completed = true;
                currentTrans.Status = "Failed";
                currentTrans.Response = "Timed out";
                currentTrans.LastProcessedTime = DateTime.Now;
                timedOut = true;
            }
            if (timedOut == true) 
            {
                return; 

            }   // don't process response since a timeout
            else
            {
                // The poll reply is decoded like a command reply: '@' keeps the row open, '`'
                // completes it as OK, and any other status completes it as Failed.
                ProcessResponse(currentTrans, resp);
            }
        }
        
        //-------------------------------
        // retry while busy
        //-------------------------------
        private void RunTransToCompletion(PumpTransaction trans)
        {
            // supports the 'LOOP' special command
            
            trans.Completed = false;
            // Completed is cleared first so that a row finished earlier is sent again. The row is
            // then driven to completion here instead of by the worker.
            CommandThePump(trans);
            if (PumpTransactionEvent != null)
            {
                PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
            }

            // Termination is checked before each poll, so a busy pump can still be ended with TR
            // while this row is repeated.
            while (!trans.Completed)
            {
                if (terminationIsRequested)
                {
                    TerminateTransaction(trans);
                    break;
                }
                PollThePump(trans);
                if (trans.StatusChanged)
                {
                    if (PumpTransactionEvent != null)
                    {
                        PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
                    }
                }
            }
        }

        //---------------
        // decodeResponse
        //----------------
        private void ProcessResponse(PumpTransaction trans, string resp)
        {
            // invalidPart collects any characters that arrive before the first '/'; prevResp keeps
            // the reply unchanged for the error text.
            var invalidPart = String.Empty;
            string prevResp = resp;

            //strip down the received value so that it starts with the SOM '/' char
            // assigns any ltrs existing ahead of SOM to InvalidPart, then strips them (makes bad resp into good one), and writes to log file.
            if ((resp != "") && (resp.Substring(0, 1) != "/"))  // if resp is empty, '.Substring()' will thow an index error exception.
            {
                char[] charArray = resp.ToCharArray();
                for (int i = 0; i < charArray.Length; i++)
                {
                    if (charArray[i] != '/')
                    {
                        invalidPart += charArray[i];  // if LTRS exist ahead of the Som char, add them to invalidPart var
                    }
                    else
                    {
                        resp = resp.TrimStart(invalidPart.ToCharArray());  // Returns a new string that is this string instance with all occurrences of the characters passed found at the start removed.
                        break;
                    }
                }
            }

            // Any stripped prefix is logged with the saved port, baud rate and device address, so
            // line noise can be matched to a connection.
            if (invalidPart.Length > 0)
            {
                ErrorLogger.Warn("Com setting = " + Settings.Default.LastUsedComPort + ":" + Settings.Default.LastUsedBaudRate + ":Adr " + Settings.Default.LastUsedDevAddr + ". Response received with data ahead of SOM char. Data = " + invalidPart);
            }

            // Skips the '/' and the one address character, so value[0] is the status character. For
            // the reply "/0`5" + ETX, value is "`5" + ETX. A reply too short to hold a status, such
            // as a blank line, is padded with spaces and so fails as an unknown status.
            var value = resp.PadRight(3).Substring(2).ToCharArray(); 
            // the rest of the below code assumes the SOM char of the received resp string has been stripped off.

            if (value[0] == '@')  //busy
            {
                trans.HasStatus = true;
                trans.Status = "Busy";
                trans.LastProcessedTime = DateTime.Now;
                return;

            }
            else if (value[0] == '`')              //ACK
            {
                // The ACK branch keeps only the data between '`' and ETX as the Response. For
                // example, value "`5" + ETX gives Response "5", and "`" + ETX gives "".
                resp = "";  // so that echo that pump sends back strings between ` and <ETX> char
                int i = 1;
                // value holds chars, and they are compared with the number 3, the ETX character
                // code.
                if (value[i] != 3)  //3 is ETX
                {    
                    while (value[i] != 3)  // add any data within `<data><ETX>
                    {
                        resp = resp + value[i++].ToString();
                    }
                    
                }
                trans.HasStatus = true;
                trans.Completed = true;
                trans.Status = "OK";
                trans.Response = resp;
                trans.LastProcessedTime = DateTime.Now;
                return;
            }
            else if (value[0] == 'A' || value[0] == 'a')                      //A   Initialization Fail (lower case for checksum errors)
            {
                resp = "Initialization fail";
            }
            else if (value[0] == 'B' || value[0] == 'b')                   //B   Invalid Command
            { 
                resp = "Invalid Command";
            }
            else if (value[0] == 'C' || value[0] == 'c')                    //C   Invalid Argument
            {    
                resp = "Invalid Argument";
            }
            else if (value[0] == 'D' || value[0] == 'd')                    //D   Invalid CheckSum
            {    
                resp = "Invalid CheckSum";
            }
            else if (value[0] == 'F' || value[0] == 'f')                    //F   Pump Fault
            {    
                resp = "Pump Fault";
            }   
            else if (value[0] == 'G' || value[0] == 'g')                    //G   Plunger Not Initialized
            {    
                resp = "Pump Not Initialized";
            }   
            else if (value[0] == 'H' || value[0] == 'h')                    //H   Pump Fault, Can buss
            {    
                resp = "Pump Fault, CAN buss";
            }   
            else if (value[0] == 'I' || value[0] == 'i')                      //I   Plunger Overload
            {    
                resp = "Plunger Overload";
            }   
            else if (value[0] == 'J' || value[0] == 'j')                      //J   Valve Overload
            {    
                resp = "Valve Overload";
            }   
            else if (value[0] == 'K' || value[0] == 'k')                      //K   Plunger Move Not Allowed
            {    
                resp = "Plunger Move Not Allowed";
            }   
            else if (value[0] == 'O' || value[0] == 'o')                      //O   Command Overflow
            {    
                resp = "Command Overflow";
            }   
            else                    // old program code defaulted to "!"   Command Buffer Full
            {
                // Any status character that does not match a branch ends up here. For example,
                // "abc" gives value "c", and Response becomes "Fail:Error Code c rcv = abc".
                resp = "Fail:Error Code";  //If we get here we will not send acknowledgement bytes in COMM thread and pump will reissue the command until it gets a good response.
                // prevResp is the reply as it was received, before any stripping.
                resp = resp + " " + value[0] + " rcv = " + prevResp;
            }
    
            // All branches except Busy and ACK reach this point, so every error status completes
            // the row as Failed, with the message text as its Response.
            trans.HasStatus = true;
            trans.Completed = true;
            trans.Status = "Failed";
            trans.Response = resp;
            trans.LastProcessedTime = DateTime.Now;
        }

        //****************** Special Command Handling **************************
        public void ProcessSpecialCommand(PumpTransaction specialTrans)  // e.g. "VERIFY, 4Abc" or "LOOP, 1, 20"
        {
            // The command text is upper-cased, stripped of surrounding quotes and split on spaces,
            // commas and semicolons. For example, "\"loop, 1, 20\"" becomes LOOP, 1, 20.
            string specialCmd = specialTrans.CmdStr;
            specialCmd = specialCmd.ToUpper();
            specialCmd = specialCmd.TrimStart('\"');
            specialCmd = specialCmd.TrimEnd('\"');
            var delimiters = new char[] { ' ', ',', ';' };
            // DefaultIfEmpty makes a blank command yield one empty entry, so substrings[0] exists
            // and matches neither LOOP nor VERIFY.
            string[] substrings = specialCmd.Split(delimiters, StringSplitOptions.RemoveEmptyEntries).DefaultIfEmpty("").ToArray();  // eg LOOP, 1, 2

            if (substrings[0] == "LOOP")
            {
                // LOOP re-runs earlier rows in a blocking loop, which the one-step-per-call
                // parallel mode does not support, so the row is failed at once.
                if (runningParallel)
                {
                    specialTrans.Completed = true;
                    specialTrans.StartTime = DateTime.Now;
                    specialTrans.LastProcessedTime = DateTime.Now;
                    specialTrans.Status = "Failed";
                    specialTrans.Response = "Not supported in parallel mode.";
                    if (PumpTransactionEvent != null)
                    {
                        PumpTransactionEvent(this, new PumpTransactionEventArgs(specialTrans.GridIndex, specialTrans.Status, specialTrans.Response));
                    }
                    return;
                }
                // The start row must be between 1 and the loaded row count minus 1; for example,
                // with 5 loaded rows, only 1 to 4 are accepted.
                if (Convert.ToInt32(substrings[1]) >= pumpTransactions.Count || Convert.ToInt32(substrings[1]) < 1)
                {
                    specialTrans.StartTime = DateTime.Now;
                    specialTrans.LastProcessedTime = DateTime.Now;
                    specialTrans.Status = "Failed";
                    specialTrans.Response = "Invalid Row";
                    specialTrans.Completed = true;
                    if (PumpTransactionEvent != null)
                    {
                        PumpTransactionEvent(this, new PumpTransactionEventArgs(specialTrans.GridIndex, specialTrans.Status, specialTrans.Response));
                    }
                    return;
                }
                // The third field is the iteration count; a count of 0 or below runs the block no
                // times and leaves the LOOP row open.
                int iterations = int.Parse(substrings[2]);
                int loopStart = int.Parse(substrings[1]);
                // Each iteration re-runs the loaded rows from grid index loopStart-1 up to just
                // before this LOOP's GridIndex. For example, "LOOP,2,3" on grid row 5 runs grid
                // indices 1 to 3 three times; a disabled row among them is not loaded and is skipped.
                for (int i = 0; i < iterations; i++)
                {
                    // A user stop ends the whole LOOP at once. Termination also sends TR for the
                    // LOOP row before returning.
                    if (userStopIsRequested)
                    {
                        return;
                    }
                    if (terminationIsRequested)
                    {
                        TerminateTransaction(specialTrans);
                        IsBusy = false;
                        IsFinished = true;
                        return;
                    }
                    // j walks grid indices, not list positions, from loopStart - 1 up to the index
                    // just before the LOOP row.
                    for (int j = loopStart - 1; j < specialTrans.GridIndex; j++)
                    {
                        if (userStopIsRequested)
                        {
                            break;
                        }

                        if (terminationIsRequested)
                        {
                            TerminateTransaction(specialTrans);
                            IsBusy = false;
                            IsFinished = true;
                            break;
                        }


                        // Rows are looked up by GridIndex because disabled grid lines are not
                        // loaded; a missing index is skipped.
                        PumpTransaction loopTrans = pumpTransactions.Find(delegate(PumpTransaction t) { return t.GridIndex == j; });
                        if (loopTrans == null)
                        {
                            continue;
                        }
                        if (terminationIsRequested)
                        {
                            loopTrans.Status = "Terminated";
                            loopTrans.Completed = true;
                            if (PumpTransactionEvent != null)
                            {
                                PumpTransactionEvent(this, new PumpTransactionEventArgs(loopTrans.GridIndex, loopTrans.Status, loopTrans.Response));
                            }
                            break;
                        }
                        // A VERIFY row in the block is checked again, not sent to the pump.
                        if (loopTrans.IsSpecialCommand)
                        {
                            // A nested special row calls this method again; a nested LOOP would
                            // repeat its own block inside this one.
                            ProcessSpecialCommand(loopTrans);
                        }
                        else
                        {
                            // Each pump row is re-sent and polled until done before the next row
                            // in the block starts.
                            RunTransToCompletion(loopTrans);
                        }
                        if (PumpTransactionEvent != null)
                        {
                            PumpTransactionEvent(this, new PumpTransactionEventArgs(loopTrans.GridIndex, loopTrans.Status, loopTrans.Response));
                        }

                    }
                }
            }
            else if (substrings[0] == "VERIFY")
            {
                // VERIFY is always marked Completed; only its Status shows whether the check
                // passed.
                specialTrans.StartTime = DateTime.Now;
                specialTrans.LastProcessedTime = DateTime.Now;
                specialTrans.Completed = true;
                // The first loaded row has no row before it to check, so it fails.
                if (specialTrans.OrdinalPosition == 0)
                {
                    specialTrans.Status = "Failed";
                }
                else
                {
                    // OrdinalPosition - 1 selects the row loaded just before this one, not the row
                    // just above it in the grid. For example, "VERIFY, 4ABC" passes when that
                    // row's Response is "4ABC".
                    PumpTransaction lastTrans = pumpTransactions[specialTrans.OrdinalPosition - 1];
                    // The expected text has been upper-cased, so a pump Response containing
                    // lower-case letters never matches. "VERIFY," expects an empty Response.
                    if (lastTrans.Response.Trim() == (substrings.Length > 1 ? substrings[1] : "").Trim())
                    {
                        specialTrans.Status = "OK";
                    }
                    else
                    {
                        specialTrans.Status = "Failed";
                    }
                }
                if (PumpTransactionEvent != null)
                {
                    PumpTransactionEvent(this, new PumpTransactionEventArgs(specialTrans.GridIndex, specialTrans.Status, specialTrans.Response));
                }
            }
        }

        //**************************** helpers *******************************

        private void ShowWorkerError(Exception error)
        {
            // Logs the message and stack trace, then posts the dialog to the main form with
            // BeginInvoke, so the dialog is shown on that form's thread without blocking the
            // caller.
            ErrorLogger.Error(error.Message + error.StackTrace);
            m_mainForm.BeginInvoke(new MethodInvoker(delegate { MessageBox.Show(m_mainForm, "An unexpected error has occurred, please try your operation again.", "System Error"); }));
        }

        private void TerminateTransaction(PumpTransaction trans)
        {
            // Sends a one-off "TR" command through CommandThePump, addressed "_" and carrying this
            // row's grid index. Its reply is decoded into that throwaway transaction, not into the
            // row being terminated.
            CommandThePump(new PumpTransaction(0, trans.GridIndex, "TR", "_"));
            // The terminated row is then marked Terminated and Completed with an empty Response,
            // which ends every polling loop waiting on it.
            trans.Status = "Terminated";
            trans.LastProcessedTime = DateTime.Now;
            trans.Completed = true;
            trans.Response = "";
            if (PumpTransactionEvent != null)
            {
                PumpTransactionEvent(this, new PumpTransactionEventArgs(trans.GridIndex, trans.Status, trans.Response));
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Clears only the per-row state. The stop, termination and error-stop flags are left
        /// unchanged.
        /// </summary>
        public void ResetAllTransactions()
        {
            foreach (var t in pumpTransactions)
            {
                t.IsStarted = false;
                t.HasStatus = false;
                t.Status = "";
                t.Response = "";
                t.Completed = false;
            }
        }

        /// <summary>
        /// Read by PumpDriver_PumpError; the worker loops read the backing field stopOnError
        /// directly.
        /// </summary>
        public bool StopOnError
        {
            get { return stopOnError; }
            set { stopOnError = value; }
        }


        public string PumpAddress
        {
            get { return pumpAddress; }
            set { pumpAddress = value; }
        }

        //---------------------------------------------------------------------
        //  LOAD
        //---------------------------------------------------------------------

        public void LoadFromGrid(BindingList<DataGridLine> gridLines, string pumpAddress = null, int? startingIndex = null, int? endingIndex = null)
        {

            // The arguments are kept in fields for the loader worker, which reads them after this
            // call returns.
            m_gridList = gridLines;
            m_pumpAddress = pumpAddress;    //when not null, then only load the commands for this pump
            m_startingIndex = startingIndex;
            m_endingIndex = endingIndex;
            var transLoaderWorker = new BackgroundWorker();
            transLoaderWorker.WorkerSupportsCancellation = true;
            transLoaderWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.transLoaderWorker_RunWorkerCompleted);
            transLoaderWorker.DoWork += new DoWorkEventHandler(transLoaderWorker_DoWork);
            // IsBusy stays true until transLoaderWorker_RunWorkerCompleted clears it, so a caller
            // must wait for that before running the list.
            IsBusy = true;
            transLoaderWorker.RunWorkerAsync();
        }

        /// <summary>
        /// OrdinalPosition is the line's position among the loaded lines, its index in
        /// PumpTransactions, which VERIFY uses to find the row before it. GridIndex is always Row - 1.
        /// </summary>
        private void transLoaderWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            PumpTransaction trans;
            var indx = -1;
            // Without a pump address, every enabled line is loaded and the index range is ignored.
            // OrdinalPosition is the list count at the time each row is added.
            if (m_pumpAddress == null)
            {
                foreach (DataGridLine line in m_gridList)
                {
                    // On every 50th row number, such as rows 50 and 100, the loader sleeps 100 ms
                    // and pumps messages so the form can redraw.
                    if ((line.Row % 50) == 0)  //to allow redrawing
                    {
                        System.Threading.Thread.Sleep(100);
                        Application.DoEvents();
                    }
                    if (line.Enabled)
                    {
                        trans = new PumpTransaction(pumpTransactions.Count, line.Row - 1, line.CmdStr, line.Addr);
                        pumpTransactions.Add(trans);
                    }
                }
            }
            else
            {
                // With only a starting index, exactly one line is loaded, given OrdinalPosition 0
                // and not filtered by address.
                if (m_startingIndex != null && m_endingIndex == null)
                {
                    var l = m_gridList[m_startingIndex.Value];
                    if (l.Enabled)
                    {
                        trans = new PumpTransaction(0, l.Row - 1, l.CmdStr, l.Addr);
                        pumpTransactions.Add(trans);
                    }
                }
                else if (m_startingIndex != null && m_endingIndex != null)
                {
                    // The range is inclusive and indexes the grid list from 0; for example,
                    // indices 2 to 4 load up to three lines, and the pump address is not checked
                    // in this branch.
                    for (int i = m_startingIndex.Value; i <= m_endingIndex.Value; i++)
                    {
                        DataGridLine l = m_gridList[i];
                        if ((l.Row % 50) == 0)  //to allow redrawing
                        {
                            System.Threading.Thread.Sleep(100);
                            Application.DoEvents();
                        }
                        if (l.Enabled)
                        {
                            trans = new PumpTransaction(pumpTransactions.Count, l.Row - 1, l.CmdStr, l.Addr);
                            pumpTransactions.Add(trans);
                        }
                    }
                }
                else if (m_pumpAddress != null)
                {
                    foreach (DataGridLine line in m_gridList)
                    {
                        if ((line.Row % 50) == 0)  //to allow redrawing
                        {
                            System.Threading.Thread.Sleep(100);
                            Application.DoEvents();
                        }
                        if (line.Enabled && (line.Addr == m_pumpAddress))  //only load commands that are directed to this pump
                        {
                            indx = indx + 1;
                            trans = new PumpTransaction(indx, line.Row - 1, line.CmdStr, line.Addr);
                            pumpTransactions.Add(trans);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears IsBusy when loading ends, including when the loader threw, and disposes the
        /// one-off loader worker.
        /// </summary>
        private void transLoaderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsBusy = false;
            BackgroundWorker w = sender as BackgroundWorker;
            w.Dispose();
        }

    }
}
