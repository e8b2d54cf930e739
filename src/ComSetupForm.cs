using System;
using System.IO.Ports;
using System.Windows.Forms;
using log4net;

namespace GartaRel
{
    /// <summary>
    /// Chooses the serial port, baud rate and device address, and owns the one SerialPort that
    /// every PumpDriver uses. Kept for the life of the program: closing only hides it.
    /// </summary>
    public partial class ComSetupForm : Form
    {
        public delegate void ComEventHandler(object sender, ComEventArgs e);
        public static event ComEventHandler ComEvent;

        private static readonly ILog ErrorLogger = LogManager.GetLogger("ErrorLogger");

        /// <summary>
        /// The same object is reopened by InitDeviceCom, so drivers that copied it keep working.
        /// </summary>
        public SerialPort serialPort = new SerialPort();

        private bool m_hideOnClose;

        public ComSetupForm(MainForm mainForm, bool hideOnClose)
        {
            InitializeComponent();
            m_hideOnClose = hideOnClose;
            comboBoxComPort.Items.AddRange(InstalledComPorts);
            FormClosing += new FormClosingEventHandler(ComSetupForm_FormClosing);
        }

        public string[] InstalledComPorts
        {
            get { return SerialPort.GetPortNames(); }
        }

        public void SetComPort(string port)
        {
            comboBoxComPort.Text = port;
        }

        public void SetBaudRate(string baudRate)
        {
            comboBoxBaudRate.Text = baudRate;
        }

        public void SetDevAddr(string devAddr)
        {
            comboBoxDevAddr.Text = devAddr;
        }

        public string GetComPort()
        {
            return comboBoxComPort.Text.Trim();
        }

        public int GetBaudRate()
        {
            return Int32.Parse(comboBoxBaudRate.Text);
        }

        public string GetDevAddr()
        {
            return comboBoxDevAddr.Text.Trim();
        }

        /// <summary>
        /// (Re)opens serialPort with the chosen port and baud rate, 8N1. A reply frame ends in CR
        /// LF, so one ReadLine reads one frame. If the port can't be opened it stays closed.
        /// </summary>
        public void InitDeviceCom()
        {
            string result;
            try
            {
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                serialPort.PortName = GetComPort();
                serialPort.BaudRate = GetBaudRate();
                serialPort.DataBits = 8;
                serialPort.Parity = Parity.None;
                serialPort.StopBits = StopBits.One;
                serialPort.ReadTimeout = 1000;
                serialPort.NewLine = "\n";
                serialPort.Open();
                result = serialPort.PortName + " opened";
            }
            catch (Exception ex)
            {
                ErrorLogger.Error(ex.Message + ex.StackTrace);
                result = GetComPort() + " failed to open: " + ex.Message;
            }
            if (ComEvent != null)
            {
                ComEvent(this, new ComEventArgs(0, DateTime.Now.Ticks, "port", result));
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            InitDeviceCom();
            MainForm.UpdateUserSettings();
            Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            Hide();
        }

        private void ComSetupForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_hideOnClose && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
