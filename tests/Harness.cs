using System;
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
        public static string StartScript, StartTotalLines, StartComLabel;
        public static int StartRows;

        [OneTimeSetUp]
        public void Start()
        {
            Directory.SetCurrentDirectory(TestContext.CurrentContext.TestDirectory);
            StartScript = Path.GetFullPath("start.txt");
            File.WriteAllText(StartScript, "1\t\t`ZR\t\t1\t\tinit\t\t\n2\t\t`A100R\t\t1\t\tmove\t\t\n3\t\t`?\t\t1\t\tpos\t\t\n");
            var settings = Properties.Settings.Default;
            settings.LastScriptFilePath = StartScript;
            settings.LastUsedComPort = "/nonexistent/ttyNONE";
            settings.LastUsedBaudRate = 9600;
            settings.LastUsedDevAddr = "1";
            settings.Save();

            var shown = new ManualResetEvent(false);
            var ui = new Thread(() =>
            {
                Application.EnableVisualStyles();
                Window = new MainForm();
                Window.Shown += (s, e) => Window.BeginInvoke(new MethodInvoker(() => shown.Set()));
                Application.Run(Window);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.IsTrue(shown.WaitOne(60000), "main window did not open");
            StartRows = Ui(() => Window.m_dataGridLines.Count);
            StartTotalLines = Ui(() => Find<Label>("lblTotalLines").Text);
            StartComLabel = Ui(() => Find<Label>("lblComSettings").Text);
        }

        [OneTimeTearDown]
        public void Stop()
        {
            Window.BeginInvoke(new MethodInvoker(() => Application.ExitThread()));
        }

        public static T Ui<T>(Func<T> f)
        {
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

        public static T Find<T>(string name) where T : Control
        {
            return (T)Window.Controls.Find(name, true).First();
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).Invoke(target, args);
        }

        public static void WaitFor(Func<bool> condition, string what, int ms = 20000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!Ui(condition))
            {
                if (DateTime.Now > end)
                {
                    Assert.Fail("timed out waiting for " + what);
                }
                Thread.Sleep(50);
            }
        }
    }
}
