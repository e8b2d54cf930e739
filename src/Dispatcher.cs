using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

namespace GartaRel
{
    class Dispatcher
    {
        ///Members needed for Dispatcher Class

        private bool isBusy = false;
        public static bool IsCanceled = false;
        private bool runForever = false;
        private bool pumpError = false;
        private bool stopOnError = false;
        private bool stopIsRequested = false;
        private bool terminationIsRequested = false;
        private bool allDriversFinished = false;
        public static event EventHandler ErrorStopEvent;
        public static event EventHandler AllDriversFinishedEvent;
        public static event EventHandler IterationCompletedEvent;

      
        private List<PumpDriver> pumpDrivers = new List<PumpDriver>();
        private BackgroundWorker dispatchWorker = new BackgroundWorker();

        public Dispatcher()
        {
            dispatchWorker.WorkerSupportsCancellation = true;
            dispatchWorker.DoWork += new DoWorkEventHandler(dispatchWorker_DoWork);
            dispatchWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(dispatchWorker_RunWorkerCompleted);
            MainForm.StopNextCommandEvent += new MainForm.StopNextCommandEventHandler(MainForm_StopNextCommandEvent);
            MainForm.TerminationRequestedEvent += new MainForm.TerminationRequestedEventHandler(MainForm_TerminationRequestedEvent);
            
             Form form = Application.OpenForms["MainForm"];
             // Depends on MainForm being open and on these exact control names and nesting; a
             // renamed or moved box makes a lookup return null and the chained access throws.
             CheckBox cb = (CheckBox)form.Controls["groupBoxStringSequencer"].Controls["groupBoxExecution"].Controls["checkBoxLoopForever"];
             cb.CheckedChanged += new EventHandler(cbLoopForever_CheckedChanged);
             CheckBox cbse = (CheckBox)form.Controls["groupBoxStringSequencer"].Controls["groupBoxExecution"].Controls["checkBoxStopOnError"];
             cbse.CheckedChanged += new EventHandler(cbStopOnError_CheckedChanged);
             // The event is static, so an error from any driver sets pumpError here.
             PumpDriver.PumpErrorEvent += new EventHandler(PumpDriver_PumpErrorEvent);

        }


        /// <summary>
        /// Used to run only 1 driver while enforcing sequential commands.
        /// </summary>
        public void RunSequential()
        {
            // DoWork reads this list by position: index 0 is the driver list, index 1 the mode
            // string, compared exactly.
            List<object> dispatchArgs = new List<object>();
            dispatchArgs.Add(pumpDrivers);
            dispatchArgs.Add("sequential");


            isBusy = true;
            dispatchWorker.RunWorkerAsync(dispatchArgs);
        }


        /// <summary>
        /// Used to run one or more Tran's in different command strings.
        /// Cmds to a pump address cannot overlap due to a collision condition
        /// </summary>
        public void RunParellel()
        {
            List<object> dispatchArgs = new List<object>();
            dispatchArgs.Add(pumpDrivers);
            dispatchArgs.Add("parallel");

            isBusy = true;
            dispatchWorker.RunWorkerAsync(dispatchArgs);
        }


        /// <summary>
        /// This method runs on a background thread to carry out the operation.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dispatchWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            List<object> workerArgsReceived = e.Argument as List<object>;

            List<PumpDriver> localDrivers = workerArgsReceived[0] as List<PumpDriver>;

            string processType = workerArgsReceived[1] as string;

            //*** This is the Sequential Run mode. Only 1 pump driver
            if (processType == "sequential")
            {
                // Only the first driver runs in this mode; an empty list throws here.
                PumpDriver singleDriver = localDrivers[0];
                singleDriver.RunAllTransSequentially();

                // The completion event is raised only after the driver reports idle.
                while (singleDriver.IsBusy)
                {
                    Application.DoEvents();
                }
                //Send the Completion event
                if (AllDriversFinishedEvent != null)
                {
                    AllDriversFinishedEvent(this, new EventArgs());
                }

                Application.DoEvents();
                return;
            }
            //*** This is the Parallel Run mode. They operate on different addresses
            else if (processType == "parallel")
            {

                // Each pass gives every unfinished driver one transaction and waits for it to go
                // idle before moving on, so commands to one address never overlap. For example, A
                // with 3 transactions and B with 1 run A1, B1, A2, A3; the pass that finds both
                // finished ends the run or, when looping, starts again.
                while (true)
                {
                    //Start the 1st transaction on all the drivers.
                    foreach (PumpDriver driver in pumpDrivers)
                    {
                        // After a pump error with stop-on-error set, every remaining driver is
                        // marked finished, so the pass sends nothing more.
                        if (pumpError == true && stopOnError == true)
                        {
                            driver.IsFinished = true;
                        }

                        if (driver.IsFinished == false)
                        {
                            driver.RunNextIncompleteTrans();
                            while (driver.IsBusy)
                            {
                                Application.DoEvents();
                            }

                            //Bail out if Stop NExt is clicked
                            if (true == stopIsRequested)
                            {
                                break;
                            }

                        }

                    }
                    //Assume all drivers are finished, test it.
                    allDriversFinished = true;
                    foreach (PumpDriver driver in pumpDrivers)
                    {
                        if (driver.IsFinished == false)
                        {
                            allDriversFinished = false;
                            break;
                        }
                    }
                    //Now manage the loop 
                    if (true == allDriversFinished)
                    {
                        // An error stop or Stop Next reports completion and returns without
                        // resetting, leaving transaction states as they ended.
                        if ((pumpError == true && stopOnError == true) || true == stopIsRequested)
                        {
                            if (AllDriversFinishedEvent != null)
                            {
                                AllDriversFinishedEvent(this, new EventArgs());
                            }
                            return;
                        }
                        else
                        {
                            //Send the Complete event BEFORE resetting all transactions. Without looping
                            //it is sent once, after the loop below.
                            if (AllDriversFinishedEvent != null && true == runForever)
                            {
                                AllDriversFinishedEvent(this, new EventArgs());
                            }

                            if (true == runForever)
                            {   //Must reset the completed transactions to loop forever.
                                foreach (PumpDriver driver in pumpDrivers)
                                {
                                    driver.IsFinished = false;
                                    driver.ResetAllTransactions();
                                }

                                allDriversFinished = false;
                            }

                            //Let MainForm know that one iteration has completed.
                            if (IterationCompletedEvent != null)
                            {
                                IterationCompletedEvent(this, new EventArgs());
                            }

                            // runForever is read again here because a pump error, Stop Next or
                            // termination can clear it during the pass.
                            if (false == runForever)    //Don't loop forever. break out 
                            {
                                break;
                            }

                        }     //end of RunForever check        

                        //End of AllDriversFinished Test

                    }



                }


                // Reached only after a single pass that ended normally with looping off.
                if (AllDriversFinishedEvent != null)
                {
                    AllDriversFinishedEvent(this, new EventArgs());
                }



            }   //End of Parallel Execution if



        }


        /// <summary>
        /// This method will run on the main thread after the work is finished.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dispatchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Cleared only after DoWork returns, so IsBusy stays true through the final completion
            // events.
            isBusy = false;

            worker.Dispose();   // Cleanup the RunWorkerCompleted BackGround Worker handler
        }



        /// <summary>
        /// Public accessor PumpDrivers
        /// </summary>
        public List<PumpDriver> PumpDrivers
        {
            get { return pumpDrivers; }
            set { pumpDrivers = value; }
        }

        public bool IsBusy
        {
            get { return isBusy; }
        }

        public bool RunForever
        {
            get { return runForever; }
            set { runForever = value; }
        }

        public bool StopOnError
        {
            get { return stopOnError; }
            set { stopOnError = value; }
        }

        private void PumpDriver_PumpErrorEvent(object sender, EventArgs e)
        {
            // Once set it stays set; the parallel loop acts on it only when stopOnError is also
            // true.
            pumpError = true;

            if (stopOnError == true)
            {
                // Clearing runForever makes the parallel loop finish after the current pass
                // instead of resetting and starting again.
                runForever = false;
                //Send the Error to the Main Thread to it can abort
                if (ErrorStopEvent != null)
                {
                    ErrorStopEvent(this, new EventArgs());
                }

            }

        }

        //Receives the event from the MainFormClass.
        private void MainForm_TerminationRequestedEvent(object sender, EventArgs e)
        {
            this.terminationIsRequested = true;
            this.runForever = false;
        }

        /// <summary>
        /// runForever is also cleared so a looping run does not restart after stopping.
        /// </summary>
        private void MainForm_StopNextCommandEvent(object sender, EventArgs e)
        {
            this.stopIsRequested = true;
            runForever = false;
        }

        /// <summary>
        /// Can change mid-run; the worker sees the new value at its next check.
        /// </summary>
        private void cbStopOnError_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb.Checked == true)
            {
                StopOnError = true;
            }
            else
            {
                StopOnError = false;
            }

        }

        private void cbLoopForever_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (cb.Checked == true)
            {
                runForever = true;
            }
            else
            {
                runForever = false;
            }

        }

    }
}
