/*
 * Checks the Configurator's dialogs end to end. TestFolder's constructor runs first, so the sample
 * settings written here land in a fresh folder. Each test shows a form, finds controls by name,
 * types text and clicks buttons. After the form is disposed, the test reads the saved file back
 * through the service's own loader. OpenedBy closes windows from a WinForms timer, so that calls
 * which block in ShowDialog can return.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Configurator;
using FileMonitor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Shows the Configurator's windows and drives them through their own controls.
    /// </summary>
    public class ConfiguratorTests : TestFolder
    {
        /// <summary>
        /// Two watched files and two collectors, so a test can check that editing one section
        /// leaves the others as they were.
        /// </summary>
        private const string ConfigXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<UserSettings>
  <TimeIntervalBeetwenSendMessage>90</TimeIntervalBeetwenSendMessage>
  <Files>
    <ViewedFile Path=""\logs\app.log"" Encoding=""utf-8"">
      <SearchString Value=""ERROR""><EmailTo>ops@localhost</EmailTo><Subject>Errors</Subject></SearchString>
      <SearchString Value=""FATAL""><EmailTo>ops@localhost</EmailTo><Subject>Fatal</Subject></SearchString>
    </ViewedFile>
    <ViewedFile Path=""\logs\web.log"" Encoding=""windows-1251"">
      <SearchString Value=""500""><EmailTo>web@localhost</EmailTo></SearchString>
    </ViewedFile>
  </Files>
  <Collector>
    <InputFile Path=""\logs\a.log"" Encoding=""utf-8"" />
    <InputFile Path=""\logs\b.log"" Encoding=""windows-1251"" />
    <OutputFile>\logs\ab.log</OutputFile>
  </Collector>
  <Collector>
    <InputFile Path=""\logs\c.log"" Encoding=""utf-8"" />
    <OutputFile>\logs\c-all.log</OutputFile>
  </Collector>
  <AdministratorMail>admin@localhost</AdministratorMail>
</UserSettings>";

        public ConfiguratorTests()
        {
            File.WriteAllText("Config.xml", ConfigXml);
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested containers too. Single throws unless exactly one control has the
            // name, so a renamed or duplicated control fails the test at once.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void Click(Form form, string name)
        {
            // PerformClick raises Click only when the button can be selected, which needs its form
            // to be visible, so every test shows its form first.
            Find<Button>(form, name).PerformClick();
        }

        /// <summary>
        /// What the service reads back: on Windows Config.xml and config.xml are one file.
        /// </summary>
        private static Config ReadByService()
        {
            // The Configurator saves Config.xml while the loader opens config.xml. On a
            // case-sensitive file system, this copy hands the loader the file just saved and
            // replaces any earlier copy.
            File.Copy("Config.xml", "config.xml", true);
            return Config.LoadConfig();
        }

        private static string[] Values(FileMonitor.ViewedFile file)
        {
            return file.SearchStrings.Select(s => s.Value).ToArray();
        }

        private static void AddFilter(Form form, string value)
        {
            // The first click puts the dialog into add mode. The second click, made with a
            // non-empty search string, appends the filter to the selected file.
            Click(form, "btnAddFilter");
            Find<TextBox>(form, "tbSearchString").Text = value;
            Find<TextBox>(form, "tbEmailTo").Text = "to@localhost";
            Find<TextBox>(form, "tbEmailCC").Text = "cc@localhost";
            Find<TextBox>(form, "tbEmailBCC").Text = "bcc@localhost";
            Find<TextBox>(form, "tbSubject").Text = value + " found";
            Click(form, "btnAddFilter");
        }

        [Fact]
        public void NotificationSettingsApplyWritesTheEditedFilters()
        {
            using (NotificationSettings form = new NotificationSettings())
            {
                form.Show();
                Find<ListBox>(form, "lbFiles").SelectedIndex = 0;
                AddFilter(form, "TIMEOUT");
                AddFilter(form, "DENIED");
                // After the two adds the list reads ERROR, FATAL, TIMEOUT, DENIED. Removing index
                // 1 drops FATAL, which leaves the three values asserted below.
                Find<ListBox>(form, "lbSearchString").SelectedIndex = 1;
                Click(form, "btnRemoveFilter");
                Click(form, "btnApply");
            }

            Config config = ReadByService();
            FileMonitor.ViewedFile app = config.ListFile.ViewedFile[0];
            Assert.Equal(new[] { "ERROR", "TIMEOUT", "DENIED" }, Values(app));
            SearchString denied = app.SearchStrings[2];
            Assert.Equal(new[] { "to@localhost", "cc@localhost", "bcc@localhost", "DENIED found" },
                new[] { denied.EmailTo, denied.EmailCC, denied.EmailBCC, denied.Subject });
            // The second file, the collectors, the interval and the administrator mail were never
            // edited, and they must survive Apply unchanged.
            Assert.Equal(new[] { "500" }, Values(config.ListFile.ViewedFile[1]));
            Assert.Equal("windows-1251", config.ListFile.ViewedFile[1].EncodingName);
            Assert.Equal(new[] { @"\logs\ab.log", @"\logs\c-all.log" }, config.Collector.Select(c => c.OutputFile));
            Assert.Equal(90, config.TimeIntervalBeetwenSendMessage);
            Assert.Equal("admin@localhost", config.AdministartorMail);
        }

        [Fact]
        public void AnEmptySearchStringKeepsTheDialogInAddMode()
        {
            using (NotificationSettings form = new NotificationSettings())
            {
                form.Show();
                ListBox filters = Find<ListBox>(form, "lbSearchString");
                Find<ListBox>(form, "lbFiles").SelectedIndex = 0;
                filters.SelectedIndex = 0;

                // Add, then Add with an empty search string, then Remove. The dialog stays in add
                // mode and Remove only leaves it, so nothing is added and the selected ERROR is
                // not removed.
                Click(form, "btnAddFilter");
                Click(form, "btnAddFilter");
                Click(form, "btnRemoveFilter");
                Assert.Equal(new[] { "ERROR", "FATAL" }, filters.Items.Cast<object>().Select(o => o.ToString()));

                // Two clicks with no text keep the dialog in add mode. Once text is typed, the
                // third click appends TIMEOUT at the end.
                Click(form, "btnAddFilter");
                Click(form, "btnAddFilter");
                Find<TextBox>(form, "tbSearchString").Text = "TIMEOUT";
                Click(form, "btnAddFilter");
                Assert.Equal(new[] { "ERROR", "FATAL", "TIMEOUT" }, filters.Items.Cast<object>().Select(o => o.ToString()));
            }
        }

        [Fact]
        public void MergeSettingsApplyWritesTheEditedCollectors()
        {
            using (MergeSettings form = new MergeSettings())
            {
                form.Show();
                ListBox outputs = Find<ListBox>(form, "lbOutputFiles");
                // The first click enters add mode. The second click, with a folder but no file
                // name, does not complete the add: the list keeps its two outputs and the remove
                // button reads Cancel.
                Click(form, "btnAddOutputFile");
                Find<TextBox>(form, "tbFolder").Text = Folder;
                Click(form, "btnAddOutputFile");
                Assert.Equal(2, outputs.Items.Count);
                Assert.Equal("Cancel", Find<Button>(form, "btnRemoveOutputFile").Text);

                Find<TextBox>(form, "tbOutputFileName").Text = "merged.log";
                // With folder and file name both given, the add completes and appends a collector
                // whose output is Path.Combine(Folder, "merged.log") and which has no inputs.
                Click(form, "btnAddOutputFile");
                // Selecting the first collector lists a.log and b.log as its inputs. Removing
                // index 0 leaves only b.log, still with windows-1251.
                outputs.SelectedIndex = 0;
                Find<ListBox>(form, "lbInputFiles").SelectedIndex = 0;
                Click(form, "btnRemoveInputFile");
                Click(form, "btnApply");
            }

            Config config = ReadByService();
            Assert.Equal(new[] { @"\logs\ab.log", @"\logs\c-all.log", Path.Combine(Folder, "merged.log") },
                config.Collector.Select(c => c.OutputFile));
            Assert.Equal(new[] { @"\logs\b.log|windows-1251" },
                config.Collector[0].InputFiles.Select(f => f.PathToFile + "|" + f.EncodingName));
            Assert.Equal(new[] { @"\logs\c.log" }, config.Collector[1].InputFiles.Select(f => f.PathToFile));
            Assert.Empty(config.Collector[2].InputFiles);
            Assert.Equal(new[] { "ERROR", "FATAL" }, Values(config.ListFile.ViewedFile[0]));
            Assert.Equal(2, config.ListFile.ViewedFile.Count);
            Assert.Equal(90, config.TimeIntervalBeetwenSendMessage);
            Assert.Equal("admin@localhost", config.AdministartorMail);
        }

        [Fact]
        public void MainOpensEachSettingsDialog()
        {
            using (Main main = new Main())
            {
                main.Show();
                // Click blocks in ShowDialog until OpenedBy's timer closes the dialog, and the
                // form that was closed tells which dialog the button opened.
                Assert.IsType<NotificationSettings>(OpenedBy(main, () => Click(main, "btnNotificationSettings")));
                Assert.IsType<MergeSettings>(OpenedBy(main, () => Click(main, "btnMergeSettings")));
            }
        }

        [Fact]
        public void AnUnreadableConfigIsReportedAndNotOverwritten()
        {
            File.WriteAllText("Config.xml", "<UserSettings><Files>");
            Form notification = null;
            Form merge = null;

            // With main null no form is excluded, so any window opened while a constructor runs is
            // closed and returned. A non-null result means each dialog showed a window while being
            // built from the broken file.
            Assert.NotNull(OpenedBy(null, () => notification = new NotificationSettings()));
            Assert.NotNull(OpenedBy(null, () => merge = new MergeSettings()));
            foreach (Form form in new[] { notification, merge })
            {
                using (form)
                {
                    form.Show();
                    Click(form, "btnApply");
                }
            }

            // Apply on forms whose settings failed to load must leave the broken file exactly as
            // it was.
            Assert.Equal("<UserSettings><Files>", File.ReadAllText("Config.xml"));
        }

        /// <summary>
        /// Runs the action and closes, from a timer, the window that it opens, so that its
        /// ShowDialog returns.
        /// </summary>
        private static Form OpenedBy(Form main, Action open)
        {
            Form opened = null;
            using (Timer timer = new Timer())
            {
                timer.Interval = 200;
                timer.Tick += (s, e) =>
                {
                    // WinForms timer ticks run on the UI thread inside the message loop that
                    // ShowDialog keeps pumping, so this code runs while open() is still blocked.
                    // The timer stops after closing the first form other than main. If open()
                    // returns without a loop pumping, no tick runs and the result is null.
                    opened = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != main);
                    if (opened != null)
                    {
                        timer.Stop();
                        opened.Close();
                    }
                };
                timer.Start();
                open();
            }
            return opened;
        }
    }
}
