using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

// Both programs read Config.xml, config.xml and SupportInfo.xml from the working folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs each test in a fresh temporary working folder.
    /// </summary>
    public abstract class TestFolder : IDisposable
    {
        protected readonly string Folder;
        private readonly string previous;

        protected TestFolder()
        {
            previous = Environment.CurrentDirectory;
            Folder = Path.Combine(Path.GetTempPath(), "fmtest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
        }

        /// <summary>
        /// The Windows form of a path in the folder, as config.xml holds it; MONO_IOMAP=all opens it.
        /// </summary>
        protected string WinPath(string name)
        {
            return Path.Combine(Folder, name).Replace('/', '\\');
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Debian's aiosmtpd on the port that the tests' App.config gives the mail; it prints each
    /// message that it receives.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        private const string Separator = "---------- MESSAGE FOLLOWS ----------";
        private Process server;
        private readonly StringBuilder output = new StringBuilder();

        public SmtpSink()
        {
            Start();
        }

        public void Start()
        {
            int port = new SmtpClient().Port;
            ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3", "-u -m aiosmtpd -n -l 127.0.0.1:" + port);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            server = Process.Start(info);
            server.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            server.BeginOutputReadLine();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string[] Messages
        {
            get { lock (output) return output.ToString().Split(new[] { Separator }, StringSplitOptions.None).Skip(1).ToArray(); }
        }

        /// <summary>
        /// The messages received after the first <paramref name="skip"/>, once there are
        /// <paramref name="count"/> of them or ten seconds have passed.
        /// </summary>
        public string[] WaitFor(int skip, int count)
        {
            for (int i = 0; i < 100 && Messages.Length < skip + count; i++)
                Thread.Sleep(100);
            Thread.Sleep(200);
            return Messages.Skip(skip).ToArray();
        }

        public void Stop()
        {
            server.Kill();
            server.WaitForExit();
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
