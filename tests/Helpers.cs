using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CaptureDevice;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Stands where the motion server or a requester would: accepts connections on 127.0.0.1 and
    /// keeps what each one sends, while the test thread pumps the window messages.
    /// </summary>
    class Listener : IDisposable
    {
        /// <summary>
        /// Each accepted client and its received stream share one index, since poll adds them in
        /// pairs.
        /// </summary>
        private TcpListener listener;
        public ArrayList clients = new ArrayList();
        public ArrayList received = new ArrayList();

        public Listener(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
        }

        /// <summary>
        /// Reads the port actually bound, so a listener made with port 0 reports the one the system
        /// chose.
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public void poll()
        {
            // Pending is checked first so AcceptTcpClient never blocks the test thread.
            while (listener.Pending())
            {
                clients.Add(listener.AcceptTcpClient());
                received.Add(new MemoryStream());
            }
            for (int i = 0; i < clients.Count; i++)
            {
                Socket s = ((TcpClient)clients[i]).Client;
                // One 64 KB buffer per client per poll; each Receive copies out only the n bytes
                // it got.
                byte[] buffer = new byte[65536];
                // Receive is called only while data is waiting, so a silent client never blocks
                // the poll.
                while (s.Available > 0)
                {
                    int n = s.Receive(buffer);
                    ((MemoryStream)received[i]).Write(buffer, 0, n);
                }
            }
        }

        public string text(int i)
        {
            return Encoding.ASCII.GetString(bytes(i));
        }

        public byte[] bytes(int i)
        {
            return ((MemoryStream)received[i]).ToArray();
        }

        /// <summary>
        /// Every client's text ends with '|', so clients sending "a" and "b" give "a|b|".
        /// </summary>
        public string allText()
        {
            string all = "";
            for (int i = 0; i < received.Count; i++)
                all += text(i) + "|";
            return all;
        }

        public bool waitFor(Func<bool> done, int ms)
        {
            return Helpers.pump(delegate { poll(); return done(); }, ms);
        }

        public void Dispose()
        {
            foreach (TcpClient c in clients)
                c.Close();
            listener.Stop();
        }
    }

    static class Helpers
    {
        /// <summary>
        /// Checks done, then runs window messages and sleeps 20 ms until it holds; returns false
        /// once ms have passed.
        /// </summary>
        public static bool pump(Func<bool> done, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!done())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// The text of the message header that starts at the given offset, up to and with '^'.
        /// </summary>
        public static string header(string text, int start)
        {
            // "AB^C" from 0 gives "AB^"; with no '^' after start, IndexOf gives -1 and Substring
            // throws.
            return text.Substring(start, text.IndexOf('^', start) - start + 1);
        }

        public static CaptureDV newCapture(Form form, string mode, string location)
        {
            CaptureDV cap = new CaptureDV();
            form.Controls.Add(cap);
            form.Show();
            cap.CaptureMode = mode;
            cap.LocationName = location;
            cap.UserID = "u1";
            cap.DeviceName = Axvidgrab_NET.AxVideoGrabberNET.DeviceName;
            cap.MotionServerIPAddress = "127.0.0.1";
            return cap;
        }

        /// <summary>
        /// Sets back the one-minute start guard and the two-minute pan guard, rather than wait.
        /// </summary>
        public static void passGuards(CaptureDV cap)
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // GetField returns null for a renamed field, so these names must match the private
            // fields of CaptureDV.
            typeof(CaptureDV).GetField("startTime", flags).SetValue(cap, DateTime.Now.AddMinutes(-5));
            object pt = typeof(CaptureDV).GetField("pt", flags).GetValue(cap);
            // Five minutes back is past both the one-minute and the two-minute guard.
            pt.GetType().GetProperty("PanTime").SetValue(pt, DateTime.Now.AddMinutes(-5), null);
        }

        public static string tempDir()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets a new, empty
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
