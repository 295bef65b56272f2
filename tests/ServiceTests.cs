/*
 * Runs the FileMonitor service against real files and a local SMTP sink. ProgramTests starts the
 * service assembly under mono as a child process and checks what command-line switches print.
 * ServiceTests write config.xml into a fresh folder, call StartService and Stop in-process, and
 * then inspect the mails received, the merged output file and SupportInfo.xml. One SmtpSink serves
 * the whole class, so each test first notes how many messages already exist and waits only for new
 * ones.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using FileMonitor;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        private static string Run(string argument)
        {
            // The assembly path is quoted so that a path with spaces stays one argument.
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(FileMonitorService).Assembly.Location + "\" " + argument);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            using (Process process = Process.Start(info))
            {
                // One empty line goes to standard input. Output is read to the end before
                // WaitForExit, so a full output pipe cannot leave both processes waiting.
                process.StandardInput.WriteLine();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void SwitchesArePrintedAndAnUnknownOneGetsTheHint()
        {
            Assert.Equal("/d - console\n/i - install\n/u - remove\n", Run("/*"));
            Assert.Equal("Run with key \"/*\" for help.\n", Run("/x"));
        }
    }

    /// <summary>
    /// Drives the service as console mode does: StartService, then Stop.
    /// </summary>
    public class ServiceTests : TestFolder, IClassFixture<SmtpSink>
    {
        private readonly SmtpSink smtp;

        public ServiceTests(SmtpSink smtp)
        {
            this.smtp = smtp;
        }

        private void WriteConfig(int interval)
        {
            // WinPath turns the paths into the Windows form stored in the file. The ERROR filter
            // carries a CC and the WARN filter has another recipient. The collector joins a UTF-8
            // input and a windows-1251 input into all.log.
            File.WriteAllText("config.xml", string.Format(@"<?xml version=""1.0"" encoding=""utf-8""?>
<UserSettings>
  <TimeIntervalBeetwenSendMessage>{0}</TimeIntervalBeetwenSendMessage>
  <Files>
    <ViewedFile Path=""{1}"" Encoding=""utf-8"">
      <SearchString Value=""ERROR""><EmailTo>ops@localhost</EmailTo><EmailCC>cc@localhost</EmailCC><Subject>Errors</Subject></SearchString>
      <SearchString Value=""WARN""><EmailTo>dev@localhost</EmailTo><Subject>Warnings</Subject></SearchString>
    </ViewedFile>
  </Files>
  <Collector>
    <InputFile Path=""{2}"" Encoding=""utf-8"" />
    <InputFile Path=""{3}"" Encoding=""windows-1251"" />
    <OutputFile>{4}</OutputFile>
  </Collector>
  <AdministratorMail>admin@localhost</AdministratorMail>
</UserSettings>", interval, WinPath("app.log"), WinPath("in1.log"), WinPath("in2.log"), WinPath("all.log")));
        }

        private static void StartAndStop()
        {
            FileMonitorService service = new FileMonitorService();
            service.StartService();
            service.Stop();
        }

        [Fact]
        public void MatchingLinesAreMailedNumbered()
        {
            WriteConfig(3600);
            File.WriteAllText("app.log", "start\r\nERROR disk full\r\nall good\r\nWARN low memory\r\nERROR net down\r\n");
            int seen = smtp.Messages.Length;

            FileMonitorService service = new FileMonitorService();
            service.StartService();
            // Opening app.log with FileShare.None throws if a conflicting handle is still open, so
            // the test only passes if the service is not holding the log open at this point.
            File.Open("app.log", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            service.Stop();

            // Four mails are expected: the start and stop notices plus one mail per filter.
            // Numbering runs across filters in file order, so the ERROR lines get 1 and 2 and the
            // WARN line gets 3. Lines that match nothing are never sent.
            string[] mails = smtp.WaitFor(seen, 4);
            string errors = mails.Single(m => m.Contains("To: ops@localhost"));
            Assert.Contains("Subject: [File Monitor Service] Errors", errors);
            Assert.Contains("Cc: cc@localhost", errors);
            Assert.Contains("1. ERROR disk full\n2. ERROR net down\n", errors);
            Assert.DoesNotContain("all good", errors);
            Assert.DoesNotContain("WARN", errors);
            string warnings = mails.Single(m => m.Contains("To: dev@localhost"));
            Assert.Contains("Subject: [File Monitor Service] Warnings", warnings);
            Assert.Contains("3. WARN low memory\n", warnings);
        }

        [Fact]
        public void LargeFilesAreReadWholeBlockAfterBlock()
        {
            WriteConfig(3600);
            // The first line is 110000 copies of one character that takes two bytes in UTF-8, so
            // 220000 bytes. It is followed by 6000 ERROR lines, which the mail must number 1 to
            // 6000 with no line counted twice.
            StringBuilder log = new StringBuilder(new string('я', 110000) + "\r\n");
            StringBuilder input = new StringBuilder();
            for (int i = 1; i <= 6000; i++)
            {
                log.Append("всё хорошо\r\nERROR " + i + "\r\n");
                input.Append("строка " + i + "\n");
            }
            File.WriteAllText("app.log", log.ToString());
            File.WriteAllText("in1.log", input.ToString());
            File.WriteAllText("in2.log", new string('x', 110000) + "\nконец\n", Encoding.GetEncoding("windows-1251"));
            int seen = smtp.Messages.Length;

            StartAndStop();

            string errors = smtp.WaitFor(seen, 3).Single(m => m.Contains("To: ops@localhost"));
            Assert.Contains("\n1. ERROR 1\n", errors);
            Assert.Contains("\n6000. ERROR 6000\n", errors);
            Assert.DoesNotContain("6001.", errors);
            // all.log must hold in1 and then in2 in full, in that order.
            Assert.Equal(input + new string('x', 110000) + "\nконец\n", File.ReadAllText("all.log"));
        }

        [Fact]
        public void CollectorDecodesEachInputInItsEncoding()
        {
            WriteConfig(3600);
            File.WriteAllText("in1.log", "первая строка\n");
            File.WriteAllText("in2.log", "вторая строка\n", Encoding.GetEncoding("windows-1251"));

            StartAndStop();

            // all.log, read as UTF-8, equals both texts, so the windows-1251 input was decoded
            // with its own encoding.
            Assert.Equal("первая строка\nвторая строка\n", File.ReadAllText("all.log"));
        }

        [Fact]
        public void RestartReadsOnlyWhatIsNew()
        {
            WriteConfig(3600);
            File.WriteAllText("app.log", "ERROR old\r\n");
            File.WriteAllText("in1.log", "old line\n");
            StartAndStop();
            // The first run saves SupportInfo.xml. The second run, on a new service object, starts
            // from the offsets it holds.
            Assert.True(File.Exists("SupportInfo.xml"));

            File.AppendAllText("app.log", "ERROR new\r\n");
            File.AppendAllText("in1.log", "new line\n");
            int seen = smtp.Messages.Length;
            StartAndStop();

            string errors = smtp.WaitFor(seen, 3).Single(m => m.Contains("To: ops@localhost"));
            Assert.Contains("1. ERROR new\n", errors);
            Assert.DoesNotContain("ERROR old", errors);
            // "old line" appears once, so the second run appended only what was added after the
            // first.
            Assert.Equal("old line\nnew line\n", File.ReadAllText("all.log"));
        }

        [Fact]
        public void MatchesThatFailToBeMailedAreMailedOnTheNextTick()
        {
            WriteConfig(1);
            File.WriteAllText("app.log", "ERROR disk full\r\n");
            // With the sink down, the first send fails. The finally block restarts the sink even
            // if StartService throws, so later tests in the class still have a server.
            smtp.Stop();
            int seen = smtp.Messages.Length;
            FileMonitorService service = new FileMonitorService();
            try
            {
                service.StartService();
                Thread.Sleep(1500);
            }
            finally
            {
                smtp.Start();
            }
            string[] mails = smtp.WaitFor(seen, 1);
            // Stop is called only after the mail arrived, so delivery came from a tick while the
            // service ran, not from stopping.
            service.Stop();

            Assert.Contains("1. ERROR disk full\n", mails.Single(m => m.Contains("To: ops@localhost")));
        }

        [Fact]
        public void AdministratorIsMailedAtStartAndStop()
        {
            WriteConfig(3600);
            int seen = smtp.Messages.Length;

            StartAndStop();

            string[] mails = smtp.WaitFor(seen, 2);
            // WaitFor pauses 200 ms more after the second message arrives, so an unexpected third
            // mail would show up here.
            Assert.Equal(2, mails.Length);
            Assert.All(mails, m => Assert.Contains("To: admin@localhost", m));
            Assert.Contains("Subject: [File Monitor Service] Service started successfully", mails[0]);
            Assert.Contains("SupportInfo.xml not found. Files offsets reset to zero.", mails[0]);
            Assert.Contains("File Offset: 0", mails[0]);
            Assert.Contains("Subject: [File Monitor Service] Service stopped", mails[1]);
        }

        [Fact]
        public void WithoutConfigTheServiceLogsAndStopsAndMailsNothing()
        {
            // No config is written in this folder. The listener captures Trace output, and it is
            // removed in finally so that it does not stay attached for later tests.
            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            int seen = smtp.Messages.Length;
            try
            {
                StartAndStop();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains("Config.xml not found", log.ToString());
            Assert.Contains("Service stopped", log.ToString());
            Assert.Empty(smtp.WaitFor(seen, 0));
        }

        [Fact]
        public void ZeroIntervalMailsServiceNotStartedAndSavesNothing()
        {
            WriteConfig(0);
            int seen = smtp.Messages.Length;

            StartAndStop();

            string mail = smtp.WaitFor(seen, 1).Single();
            Assert.Contains("To: admin@localhost", mail);
            Assert.Contains("Subject: [File Monitor Service] Service not started", mail);
            Assert.Contains("Don't set time interval beetwen sending message", mail);
            // A zero interval ends startup before any offsets are saved.
            Assert.False(File.Exists("SupportInfo.xml"));
        }
    }
}
