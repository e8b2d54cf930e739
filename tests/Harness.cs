using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace GartaRel.Tests
{
    /// <summary>
    /// Starts the one MainForm of the run on its own UI thread, as Program.Main does, and gives the
    /// tests ways to click, read and wait on it.
    /// </summary>
    [SetUpFixture]
    public class Harness
    {
        public static MainForm Window;
        /// <summary>
        /// The process id keeps parallel test runs from sharing one port path.
        /// </summary>
        public static string PumpPort = "/tmp/ttyPUMPtest" + Process.GetCurrentProcess().Id;
        static Process m_standIn;
        static Thread m_ui;
        public static string StartScript, StartTotalLines, StartComLabel;
        public static int StartRows;

        [OneTimeSetUp]
        public void Start()
        {
            Directory.SetCurrentDirectory(TestContext.CurrentContext.TestDirectory);
            StartScript = Path.GetFullPath("start.txt");
            // Three rows, one per line, with fields separated by double tabs.
            File.WriteAllText(StartScript, "1\t\t`ZR\t\t1\t\tinit\t\t\n2\t\t`A100R\t\t1\t\tmove\t\t\n3\t\t`?\t\t1\t\tpos\t\t\n");
            m_standIn = Process.Start("python3", "../../../../stubs/pump_standin.py " + PumpPort);
            // Polls at most 100 times, 50 ms apart (about 5 s), for the port path to exist, then
            // goes on without failing if it never does.
            for (int i = 0; i < 100 && !File.Exists(PumpPort); i++)
            {
                Thread.Sleep(50);
            }
            // Saved before the window is built, so anything the window reads from settings at
            // startup already sees the script, port, 9600 baud and address "1".
            var settings = Properties.Settings.Default;
            settings.LastScriptFilePath = StartScript;
            settings.LastUsedComPort = PumpPort;
            settings.LastUsedBaudRate = 9600;
            settings.LastUsedDevAddr = "1";
            settings.Save();

            var shown = new ManualResetEvent(false);
            m_ui = new Thread(() =>
            {
                Application.EnableVisualStyles();
                Window = new MainForm();
                // Posting through BeginInvoke sets the event only after the Shown handlers have
                // returned and the message loop runs again.
                Window.Shown += (s, e) => Window.BeginInvoke(new MethodInvoker(() => shown.Set()));
                Application.Run(Window);
            });
            // Windows Forms needs a single-threaded apartment; as a background thread it cannot
            // keep the test process alive.
            m_ui.SetApartmentState(ApartmentState.STA);
            m_ui.IsBackground = true;
            m_ui.Start();
            Assert.IsTrue(shown.WaitOne(60000), "main window did not open");
            // Baseline values that tests can compare against after they change the window.
            StartRows = Ui(() => Window.m_dataGridLines.Count);
            StartTotalLines = Ui(() => Find<Label>("lblTotalLines").Text);
            StartComLabel = Ui(() => Find<Label>("lblComSettings").Text);
        }

        [OneTimeTearDown]
        public void Stop()
        {
            Window.BeginInvoke(new MethodInvoker(() => Application.ExitThread()));
            // The window is gone before the test agent ends, as when Program.Main returns.
            m_ui.Join(10000);
            m_standIn.Kill();
        }

        public static T Ui<T>(Func<T> f)
        {
            // Invoke blocks until f has run on the UI thread, and its boxed result is cast back to
            // T.
            return (T)Window.Invoke(f);
        }

        public static void Ui(Action a)
        {
            Window.Invoke(a);
        }

        /// <summary>Queues a click without waiting: the handlers wait in DoEvents loops.</summary>
        public static void Click(string name)
        {
            Window.BeginInvoke(new MethodInvoker(() => Find<Button>(name).PerformClick()));
        }

        public static T Field<T>(object target, string name)
        {
            // A Type argument reads a static field, with a null instance; any other object reads
            // the field on that object.
            var type = target as Type ?? target.GetType();
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).GetValue(target is Type ? null : target);
        }

        /// <summary>Fills the grid with rows of (command, address), all enabled.</summary>
        public static void SetGrid(params string[] rows)
        {
            Ui(() =>
            {
                Window.m_dataGridLines.Clear();
                for (int i = 0; i < rows.Length; i += 2)
                {
                    Window.m_dataGridLines.Add(new DataGridLine(i / 2 + 1, rows[i], rows[i + 1]));
                }
            });
        }

        public static string Status(int row)
        {
            return Ui(() => Window.m_dataGridLines[row].Status + " : " + Window.m_dataGridLines[row].Response);
        }

        /// <summary>Clicks a button that starts a run and waits until the window is idle again.</summary>
        public static void Run(string button)
        {
            Click(button);
            WaitForIdle();
        }

        /// <summary>Waits until no run is under way and the window's buttons are back.</summary>
        public static void WaitForIdle()
        {
            // Idle needs all three: the file group and send button enabled again, and the private
            // m_dispatcher field cleared.
            WaitFor(() => Find<GroupBox>("groupBoxFile").Enabled && Find<Button>("buttonSendString").Enabled && Field<object>(Window, "m_dispatcher") == null, "the run to end", 60000);
        }

        /// <summary>Sends one string from the Single String box and returns the status box.</summary>
        public static string Send(string command)
        {
            Ui(() => Find<TextBox>("textBoxCmdString").Text = command);
            Run("buttonSendString");
            return Ui(() => Find<TextBox>("textBoxStatus").Text);
        }

        static Form WaitForForm(string typeName)
        {
            Form form = null;
            // The match is by type name and needs the form to be visible; the assignment inside
            // the lambda hands the form found back out.
            WaitFor(() => (form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible)) != null, typeName);
            return form;
        }

        /// <summary>Types a path into the open or save dialog and clicks its button.</summary>
        public static void AnswerFileDialog(string path, string button)
        {
            Form dialog = WaitForForm("DialogForm");
            Window.BeginInvoke(new MethodInvoker(() =>
            {
                // Only plain ComboBox controls are counted, not subclasses, and the path goes into
                // the second of them.
                dialog.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = path;
                dialog.Controls.OfType<Button>().First(b => b.Text == button).PerformClick();
            }));
        }

        /// <summary>Clicks a button of the message box on screen and returns its text.</summary>
        public static string AnswerMessageBox(string button)
        {
            Form box = WaitForForm("MessageBoxForm");
            // The message text is read by joining all of the box's private string fields with
            // spaces.
            string text = string.Join(" ", box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box)));
            box.Invoke(new MethodInvoker(() => box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick()));
            return text;
        }

        public static T Find<T>(string name) where T : Control
        {
            // Searches nested controls too; First throws if no control has that name.
            return (T)Window.Controls.Find(name, true).First();
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(target, args);
        }

        public static void WaitFor(Func<bool> condition, string what, int ms = 20000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            // Each check runs on the UI thread. Past the deadline, the failure lists every open
            // form's type name and caption.
            while (!Ui(condition))
            {
                if (DateTime.Now > end)
                {
                    Assert.Fail("timed out waiting for " + what + "; open: " + string.Join(", ", Ui(() => Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + " " + f.Text).ToArray())));
                }
                Thread.Sleep(50);
            }
        }
    }
}
