/*
 * Carries a transaction's grid row, status and response text to event listeners; the constructor
 * only stores its three arguments.
 */
using System;

namespace GartaRel
{
    public class PumpTransactionEventArgs : EventArgs
    {
      
        public string Status { get; set; }
        public string Response { get; set; }
        public int GridIndex { get; set; }
    
        public PumpTransactionEventArgs(int gridIndex, string status, string response)
        {
            GridIndex = gridIndex;
            Status = status;
            Response = response;
        }
    }

   
}
