using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PJAppSrv.Tests
{
    // The panel in the home that stubs/start lays out (run/home), with the stand-ins it builds.
    static class Panel
    {
        /// <summary>
        /// Resolves five levels above the test binaries' folder; every test shares this one home
        /// and its files.
        /// </summary>
        public static readonly string Home = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../run/home"));

        /// <summary>
        /// Under Mono, "__Internal" resolves against the running executable, so this call works
        /// only when the tests run on Mono.
        /// </summary>
        [DllImport("__Internal")]
        static extern int mono_runtime_set_main_args(int argc, string[] argv);

        /// <summary>
        /// These libc calls let Prints point file descriptor 1 at a file, which child processes
        /// inherit; redirecting Console would not reach them.
        /// </summary>
        [DllImport("libc")]
        static extern int dup(int fd);

        [DllImport("libc")]
        static extern int dup2(int fd, int fd2);

        [DllImport("libc")]
        static extern int open(string path, int flags, int mode);

        [DllImport("libc")]
        static extern int close(int fd);

        static Panel()
        {
            // under Mono, Application.ExecutablePath is the first command line argument: the panel's exe in the home
            mono_runtime_set_main_args(1, new[] { Path.Combine(Home, "PJAppSrv", "PJAppSrv.exe") });
            // the tests' own settings, with the key that the bundle's installer creates
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Home, "..", "test-registry"));
            // The key must exist before the first getRegValue, which shows an error box and calls
            // Application.Exit when the key cannot be opened.
            Registry.LocalMachine.CreateSubKey("SOFTWARE\\Brirolin\\PJAppSrv_v3").Close();
        }

        // The stored settings that keep a start from asking: the home of an earlier start, no stored paths,
        // the MySQL notice seen, no update check.
        public static void Settle()
        {
            MainForm.setRegValue("RootPath", Home);
            foreach (string name in new[] { "PhpManual", "MySqlManual", "MySqlGuiAdmin" })
                MainForm.setRegValue(name, "");
            MainForm.setRegValue("MySQLPassPopupShowed", "1");
            MainForm.setRegValue("CheckForUpdates", "0");
        }

        // A new panel. Mono's NotifyIcon(IContainer) does not join the container: its tray icon goes with the
        // panel here, else its finalizer blocks the test run's end.
        public static MainForm New()
        {
            MainForm panel = new MainForm();
            // The field is found by name through reflection, so renaming notifyIcon1 breaks every
            // test.
            panel.Disposed += (s, e) => Field<NotifyIcon>(panel, "notifyIcon1").Dispose();
            return panel;
        }

        // A panel after its MainForm_Load.
        public static MainForm Start()
        {
            Settle();
            MainForm panel = New();
            Call(panel, "MainForm_Load");
            return panel;
        }

        public static void Call(object target, string handler, EventArgs e = null)
        {
            // Handlers get a null sender and EventArgs.Empty unless e is given; a wrong name fails
            // with a null reference, not a clear message.
            target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { null, e ?? EventArgs.Empty });
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        // Handles the next modal window that opens on this thread with answer; its caption goes in the timer's Tag.
        public static System.Windows.Forms.Timer OnNextDialog(Action<Form> answer)
        {
            // A Forms timer ticks only while this thread pumps messages, so it fires inside
            // ShowDialog, MessageBox or DoEvents, every 100 ms.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f.Modal && f.Visible)
                    {
                        // Stopped before answer runs, so a window that answer itself opens is not
                        // taken as well.
                        timer.Stop();
                        timer.Tag = f.Text;
                        answer(f);
                        return;
                    }
            };
            timer.Start();
            return timer;
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // Up to 100 tries with 100 ms sleeps, about 10 s; the tries are counted, so time spent
            // blocked inside DoEvents uses none of them.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            return condition();
        }

        public static bool Running(string name)
        {
            return Process.GetProcessesByName(name).Length > 0;
        }

        // Kills the servers that the panel started, by their ids.
        public static void Kill(MainForm panel)
        {
            foreach (string launcher in new[] { "apacheLauncher", "mysqlLauncher" })
                try
                {
                    // Kill throws InvalidOperationException when the launcher never started or has
                    // already exited.
                    Field<Process>(panel, launcher).Kill();
                }
                catch (InvalidOperationException)
                {
                }
            WaitFor(() => !Running("pjapache") && !Running("pjmysqld"));
        }

        // Whether a program that action starts prints expected on the standard output it inherits.
        public static bool Prints(Action action, string expected)
        {
            string log = Path.GetTempFileName();
            // The flag values are the Linux ones; mode 420 is octal 0644.
            int saved = dup(1), file = open(log, 1 | 64 | 512, 420); // O_WRONLY | O_CREAT | O_TRUNC
            // Descriptor 1 now refers to the file, so the original descriptor is no longer needed.
            dup2(file, 1);
            close(file);
            try
            {
                action();
                return WaitFor(() => File.ReadAllText(log).Contains(expected));
            }
            finally
            {
                // Standard output is restored even when action or the wait throws.
                dup2(saved, 1);
                close(saved);
            }
        }
    }
}
