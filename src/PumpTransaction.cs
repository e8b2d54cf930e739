/*
 * Holds the state of one command sent to a pump: its grid row and order, the trimmed command and
 * address, the response, the status and timing flags. The constructor derives two flags from its
 * inputs. The Status setter records whether each assignment changed the value.
 */
using System;

namespace GartaRel
{
    public class PumpTransaction
    {
        string m_status;
        public bool StatusChanged = false;
        int m_gridIndex;
        public int OrdinalPosition;
        string m_cmdStr;
        string m_addr;
        string m_resp = "";
        bool started = false;
        bool completed = false;
        bool multipump = false;
        bool specialCommand = false;
        DateTime startTime;
        DateTime lastProcessedTime;
        bool hasStatus = false;

        public PumpTransaction()
        {
            
        }

        /// <summary>
        /// Both strings are trimmed, and a null throws. The first character of the address decides
        /// IsMultipump: a code above 64 sets it, so A (65) sets it and 1 (49) doesn't. An empty
        /// address throws IndexOutOfRangeException, and a character above 255 makes Convert.ToByte
        /// throw. A command that starts with a double quote is marked as a special command.
        /// </summary>
        public PumpTransaction(int ordinalPosition, int gridRow, string cmdStr, string addr)
        {
           
            m_gridIndex = gridRow;
            m_cmdStr = cmdStr.Trim();
            m_addr = addr.Trim();
            OrdinalPosition = ordinalPosition;
            
            char[] chr = m_addr.ToCharArray();
          
            byte asciiNumber = Convert.ToByte(chr[0]);
            if (asciiNumber > 64)
            {
                multipump = true;
            }

            if (m_cmdStr.StartsWith("\""))
            {
                specialCommand = true;
            }
        }

        public bool IsSpecialCommand
        {
            get { return specialCommand; }
            set { specialCommand = value; }
        }

        /// <summary>
        /// Fixed by the constructor; setting Addr later doesn't change it.
        /// </summary>
        public bool IsMultipump
        {
            get { return multipump; }
        }
        public int GridIndex
        {
            get { return m_gridIndex; }
            set { m_gridIndex = value; }
        }

        public string Status
        {
            get { return m_status; }
            set 
            { 
                // StatusChanged reflects only the latest assignment. Setting busy twice leaves it
                // true after the first assignment and false after the second.
                StatusChanged = false;
                if (value != m_status)
                {
                    StatusChanged = true;                  
                }

                m_status = value;             
                
            }
        }
        public string Response
        {
            get { return m_resp; }
            set { m_resp = value;}
        }
        public string CmdStr
        {
            get { return m_cmdStr; }
            set { 
            
                // As in the constructor, the quote test runs on the trimmed value, and a value
                // without a quote clears the flag.
                specialCommand = value.Trim().StartsWith("\"");
                m_cmdStr = value.Trim(); 
            
            }
        }
        public string Addr
        {
            get { return m_addr; }
            set { m_addr = value.Trim(); }
        }
       
        /// <summary>
        /// Same as Started; both read and write the same field.
        /// </summary>
        public bool IsStarted
        {
            get { return Started; }
            set { Started = value; }
        }

        public long ElapsedTime
        {
            // Milliseconds from StartTime to LastProcessedTime, truncated to long. If neither is
            // set, both are DateTime.MinValue and the result is 0. The result is negative if
            // LastProcessedTime is the earlier of the two.
            get { return (long)(lastProcessedTime - StartTime).TotalMilliseconds; }

        }

        public DateTime LastProcessedTime
        {
            get { return lastProcessedTime; }
            set { lastProcessedTime = value; }
        }


        public bool Started
        {
            get { return started; }
            set { started = value; }
        }

        public bool Completed
        {
            get { return completed; }
            set { completed = value; }
        }
        public bool HasStatus
        {
            get { return hasStatus; }
            set { hasStatus = value; }
        }
        public DateTime StartTime
        {
            get { return startTime; }
            set {startTime = value;}
        }

    }
}
