using System;

namespace GartaRel
{
    /// <summary>
    /// Carries a run state change: the status string the handlers compare, and whether admin mode
    /// is on.
    /// </summary>
    public class RunStateEventArgs : EventArgs
    {
        public string Status { get; set; }
        public bool AdminMode { get; set; }

        public RunStateEventArgs(string status, bool adminMode)
        {
            Status = status;
            AdminMode = adminMode;
        }
    }


}
