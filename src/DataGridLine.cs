/*
 * Holds one command-grid row (row number, command string, address, comment, response, status and
 * enabled flag) and raises PropertyChanged when any of these except Row is set, so a bound view
 * can refresh that cell.
 */
using System.ComponentModel;

namespace GartaRel
{
    public class DataGridLine : System.ComponentModel.INotifyPropertyChanged
    {
        //Private variables for DataGrid Class
        private string m_status;
        private int m_row;
        private string m_cmdStr;
        private string m_addr;
        private string m_comment;
        private string m_resp;
        private bool m_enabled;



        /// <summary>
        /// Fields are written directly rather than through the properties, so building a line
        /// raises no PropertyChanged; omitted arguments give empty text and an enabled line.
        /// </summary>
        public DataGridLine(int row, string cmdStr, string addr, string comment = "", string resp = "", bool enable = true, string status = "")
        {
            this.m_row = row;
            this.m_cmdStr = cmdStr;
            this.m_addr = addr;
            this.m_comment = comment;
            this.m_resp = resp;
            this.m_status = status;
            this.m_enabled = enable;
        }


        /// <summary>
        /// Unlike the other setters this raises no notification, so a bound view does not learn of
        /// a changed row number.
        /// </summary>
        public int Row { get { return m_row; } set { m_row = value; } }

        public string Status 
        { get { return m_status; }
          set { m_status = value;
          // The name passed must match the property name exactly for bound controls to react, and
          // it is raised even when the value is unchanged.
          _NotifyPropertyChanged("Status");
          }

        }

        public string Comment { get { return m_comment; }
                                set { m_comment = value;
                                _NotifyPropertyChanged("Comment");
                                }
        }

        public string Response
        {
            get { return m_resp; }
            set { m_resp = value;
            _NotifyPropertyChanged("Response");
            }
        }

        public string CmdStr 
        { get { return m_cmdStr; }
          set { m_cmdStr = value;
          _NotifyPropertyChanged("CmdStr");
          }
        }

        public string Addr 
        { get { return m_addr; }
          set {  m_addr = value;
          _NotifyPropertyChanged("Addr");
          }
        }
        public bool Enabled { get { return m_enabled; }
        set {  m_enabled = value;
        _NotifyPropertyChanged("Enabled");
        }
        }



        public event PropertyChangedEventHandler PropertyChanged;

        private void _NotifyPropertyChanged(string name)
        {
            // With no subscribers, setting a property just stores the value.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }




    }
}
