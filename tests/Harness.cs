using System.Diagnostics;
using System.Reflection;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs a test body on its own Windows Forms UI thread. Message boxes are closed as they open and
    /// their texts kept in Messages; OnForm may handle any other modal form (a file dialog).
    /// </summary>
    public static class Ui
    {
        public static List<string> Messages { get; } = new List<string>();
        public static Func<Form, bool>? OnForm { get; set; }

        public static void Run(Func<Task> body, int timeoutMs = 60000)
        {
            Messages.Clear();
            Exception? err = null;
            var t = new Thread(() =>
            {
                var host = new Form { ShowInTaskbar = false, Text = "host" };
                // Mono posts every await continuation to one static control, made on the first UI
                // thread: point it at a control of this thread.
                var invoker = new Control();
                invoker.CreateControl();
                typeof(WindowsFormsSynchronizationContext).GetField("invoke_control", BindingFlags.NonPublic | BindingFlags.Static)?.SetValue(null, invoker);
                var closer = new System.Windows.Forms.Timer { Interval = 50 };
                closer.Tick += (s, e) => CloseModals(host);
                host.Load += async (s, e) =>
                {
                    closer.Start();
                    try { await body(); }
                    catch (Exception ex) { err = ex; }
                    closer.Stop();
                    host.Close();
                };
                Application.Run(host);
            });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            Assert.True(t.Join(timeoutMs), "UI test timed out");
            OnForm = null;
            if (err != null) throw new Exception("UI test failed: " + err.Message, err);
        }

        static void CloseModals(Form host)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f == host) continue;
                var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(f));
                    f.Close();
                }
                else if (OnForm != null && OnForm(f)) { }
            }
        }

        /// <summary>
        /// Waits on the UI thread until cond holds or the time is up.
        /// </summary>
        public static async Task<bool> Until(Func<bool> cond, int timeoutMs = 5000)
        {
            var sw = Stopwatch.StartNew();
            while (!cond())
            {
                if (sw.ElapsedMilliseconds > timeoutMs) return false;
                await Task.Delay(10);
            }
            return true;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }
    }

    /// <summary>
    /// A socat pseudo-terminal pair: the code under test opens Path, and a simulated device answers
    /// on the other end. Each rule replies once its trigger has arrived, consuming the input up to
    /// the trigger's end.
    /// </summary>
    public sealed class Pty : IDisposable
    {
        static int count;
        readonly Process socat;
        readonly FileStream peer;
        readonly List<(string trigger, Func<byte[]> reply)> rules = new List<(string, Func<byte[]>)>();
        readonly StringBuilder pending = new StringBuilder();
        readonly StringBuilder received = new StringBuilder();
        public string Path { get; }

        public Pty(string? path = null)
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pty" + Process.GetCurrentProcess().Id + "_" + Interlocked.Increment(ref count));
            Directory.CreateDirectory(dir);
            Path = path ?? System.IO.Path.Combine(dir, "dev");
            string peerPath = System.IO.Path.Combine(dir, "peer");
            if (File.Exists(Path)) File.Delete(Path);
            socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={Path} pty,raw,echo=0,link={peerPath}") { UseShellExecute = false });
            var sw = Stopwatch.StartNew();
            while (!(File.Exists(Path) && File.Exists(peerPath)) && sw.ElapsedMilliseconds < 5000) Thread.Sleep(10);
            peer = new FileStream(peerPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        public Pty On(string trigger, string reply) { return On(trigger, () => Encoding.GetEncoding(28591).GetBytes(reply)); }
        public Pty On(string trigger, Func<byte[]> reply) { lock (rules) rules.Add((trigger, reply)); return this; }

        /// <summary>
        /// Everything the device has received so far, one char a byte.
        /// </summary>
        public string Received { get { lock (rules) return received.ToString(); } }

        public void Send(string text) { Send(Encoding.GetEncoding(28591).GetBytes(text)); }
        public void Send(byte[] data) { peer.Write(data, 0, data.Length); peer.Flush(); }

        public bool WaitFor(string text, int timeoutMs = 5000)
        {
            var sw = Stopwatch.StartNew();
            while (!Received.Contains(text))
            {
                if (sw.ElapsedMilliseconds > timeoutMs) return false;
                Thread.Sleep(5);
            }
            return true;
        }

        void ReadLoop()
        {
            var buf = new byte[4096];
            try
            {
                int n;
                while ((n = peer.Read(buf, 0, buf.Length)) > 0)
                {
                    var replies = new List<byte[]>();
                    lock (rules)
                    {
                        for (int i = 0; i < n; i++) { pending.Append((char)buf[i]); received.Append((char)buf[i]); }
                        bool hit = true;
                        while (hit)
                        {
                            hit = false;
                            string s = pending.ToString();
                            foreach (var r in rules)
                            {
                                int at = s.IndexOf(r.trigger, StringComparison.Ordinal);
                                if (at < 0) continue;
                                pending.Remove(0, at + r.trigger.Length);
                                replies.Add(r.reply());
                                hit = true;
                                break;
                            }
                        }
                    }
                    foreach (var b in replies) Send(b);
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            try { socat.Kill(); socat.WaitForExit(2000); } catch (Exception) { }
            try { peer.Dispose(); } catch (Exception) { }
            // socat killed outright leaves its links behind; a stale one in /dev would show up in Com Scan.
            try { File.Delete(Path); } catch (Exception) { }
        }
    }
}
