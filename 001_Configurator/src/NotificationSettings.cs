/*
 * Edits which files are watched and, for each file, its list of search-string filters with their
 * email recipients and subject, then writes the result back to Config.xml. The constructor loads
 * the config and copies it into two working dictionaries keyed by full path: dFiles holds the
 * filters and dEncodings holds the encoding names, while lbFiles and lbSearchString show the same
 * entries. The event handlers change only these working copies and the controls, and nothing
 * reaches disk until Apply rebuilds the config's file list from dFiles and dEncodings and
 * serializes it. IsAddMode switches the filter buttons between browse mode (Create Filter /
 * Remove) and entry mode (Add / Cancel).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using FileMonitor;

namespace Configurator
{
    public partial class NotificationSettings : System.Windows.Forms.Form
    {

        /// <summary>
        /// Working copy of the filters per watched file, keyed by full path. Each lbFiles item is
        /// added and removed together with its key here. The Filter objects in these lists are the
        /// same objects shown in lbSearchString, so removing by reference works on both.
        /// </summary>
        private Dictionary<string, List<Filter>> dFiles = new Dictionary<string, List<Filter>>();
        /// <summary>
        /// Encoding name per full path. Apply reads encodings from here, not from the ViewedFile
        /// list items.
        /// </summary>
        private Dictionary<string, string> dEncodings = new Dictionary<string, string>();

        /// <summary>
        /// ToString returns Value, so lbSearchString shows only the search string of each filter.
        /// </summary>
        private class Filter
        {
            public string Value;
            public string EmailTo;
            public string EmailCC;
            public string EmailBCC;
            public string Subject;
            
            public override string ToString()
            {
                return Value;
            }
        }

        /// <summary>
        /// Dialog-local display item, separate from FileMonitor.ViewedFile. ToString shows only the
        /// file name, so two files with the same name in different folders look alike in the list.
        /// </summary>
        private class ViewedFile
        {
            public string FileName;
            public string FullPath;
            public string Encoding;

            public override string ToString()
            {
                return FileName;
            }
        }

        public NotificationSettings()
        {
            InitializeComponent();
            CenterToParent();
            // LoadConfig may disable btnApply, so it must run after InitializeComponent has
            // created the button.
            oConfig = LoadConfig();
            // Stays disabled until a file is selected; lbFiles_SelectedIndexChanged enables it.
            cbEncodings.Enabled = false;
            
            foreach (System.Text.EncodingInfo oEncodingInfo in System.Text.Encoding.GetEncodings())
            {
                // These names include "utf-8", which equals Encoding.UTF8.HeaderName, so the UTF-8
                // fallback used elsewhere matches an item in this list.
                cbEncodings.Items.Add(oEncodingInfo.Name);
            }

            if (oConfig.ListFile != null && oConfig.ListFile.ViewedFile != null)
            {
                foreach (FileMonitor.ViewedFile oFile in oConfig.ListFile.ViewedFile)
                {
                    // A path that appears twice in the config keeps only its first entry, which
                    // also keeps dEncodings.Add from throwing on a duplicate key.
                    if (!dFiles.ContainsKey(oFile.PathToFile))
                    {
                        ViewedFile oViewedFile = new ViewedFile();
                        oViewedFile.FileName = System.IO.Path.GetFileName(oFile.PathToFile);
                        oViewedFile.FullPath = oFile.PathToFile;
                        oViewedFile.Encoding = oFile.EncodingName;
                        dEncodings.Add(oFile.PathToFile, oFile.EncodingName);
                        lbFiles.Items.Add(oViewedFile);
                        dFiles.Add(oViewedFile.FullPath, new List<Filter>());

                        if (oFile.SearchStrings != null)
                        {
                            foreach (SearchString oSearchString in oFile.SearchStrings)
                            {
                                Filter oFilter = new Filter();
                                oFilter.EmailTo = oSearchString.EmailTo;
                                oFilter.EmailCC = oSearchString.EmailCC;
                                oFilter.EmailBCC = oSearchString.EmailBCC;
                                oFilter.Subject = oSearchString.Subject;
                                oFilter.Value = oSearchString.Value;
                                dFiles[oViewedFile.FullPath].Add(oFilter);
                            }
                        }
                    }
                }
            }
        }

        private void btnAddFile_Click(object sender, EventArgs e)
        {
            DialogResult oResult = openFileDialog.ShowDialog();
            // Picking a path that is already listed does nothing, not even a selection change.
            if (oResult == System.Windows.Forms.DialogResult.OK && !dFiles.ContainsKey(openFileDialog.FileName))
            {
                ViewedFile oFile = new ViewedFile();
                oFile.FileName = System.IO.Path.GetFileName(openFileDialog.FileName);
                oFile.FullPath = openFileDialog.FileName;
                tbPathToFile.Text = openFileDialog.FileName;
                dFiles.Add(tbPathToFile.Text, new List<Filter>());
                lbFiles.Items.Add(oFile);
                // Selecting the new item runs lbFiles_SelectedIndexChanged. Because Encoding is
                // still null, that handler gives the file UTF-8.
                lbFiles.SelectedItem = oFile;
            }
        }

        private void lbFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The filter list is rebuilt on every file switch, including when the selection
            // becomes empty after a removal.
            lbSearchString.Items.Clear();
            if (dFiles.Count > 0)
            {
                ViewedFile oFile = lbFiles.SelectedItem as ViewedFile;
                cbEncodings.Enabled = true;
                if (oFile != null)
                {
                    btnRemoveFile.Enabled = true;
                    btnAddFilter.Enabled = true;
                    // This finds the same key as indexing dFiles by FullPath directly. It relies
                    // on every lbFiles item having a matching key.
                    List<Filter> oFilters = dFiles[dFiles.Keys.First(x => x == oFile.FullPath)];
                    if (oFilters.Count > 0)
                    {
                        lbSearchString.Items.AddRange(oFilters.ToArray());
                    }

                    // The boxes are cleared, but their enabled state and IsAddMode are left as
                    // they were.
                    tbSearchString.Text = string.Empty;
                    tbSubject.Text = string.Empty;
                    tbEmailTo.Text = string.Empty;
                    tbEmailCC.Text = string.Empty;
                    tbEmailBCC.Text = string.Empty;
                    tbPathToFile.Text = oFile.FullPath;
                    try
                    {
                        // Encoding.GetEncoding throws for an unknown name, so an empty name and an
                        // unknown one both end with UTF-8. For example, a stored "foo" reaches the
                        // catch, "utf-8" gets selected, and the combo handler writes "utf-8" into
                        // dEncodings in place of "foo".
                        if (!string.IsNullOrEmpty(oFile.Encoding) && System.Text.Encoding.GetEncoding(oFile.Encoding) != null)
                        {
                            cbEncodings.SelectedItem = oFile.Encoding;
                        }
                        else
                        {
                            oFile.Encoding = System.Text.Encoding.UTF8.HeaderName;
                            cbEncodings.SelectedItem = System.Text.Encoding.UTF8.HeaderName;
                        }
                    }
                    catch (Exception)
                    {
                        oFile.Encoding = System.Text.Encoding.UTF8.HeaderName;
                        cbEncodings.SelectedItem = System.Text.Encoding.UTF8.HeaderName;
                    }
                }
            }

        }

        private void btnRemoveFile_Click(object sender, EventArgs e)
        {
            ViewedFile oFile = lbFiles.SelectedItem as ViewedFile;
            // This assumes a file is selected. The button is enabled only by
            // lbFiles_SelectedIndexChanged when a selection exists.
            dFiles.Remove(oFile.FullPath);
            lbFiles.Items.Remove(oFile);
            lbSearchString.Items.Clear();
            // Leaves entry mode, so a half-typed filter is dropped together with its file.
            IsAddMode = false;
            btnRemoveFilter.Text = "Remove";
            btnAddFilter.Text = "Create Filter";
            tbSearchString.Enabled = false;
            tbSubject.Enabled = false;
            tbEmailTo.Enabled = false;
            tbEmailCC.Enabled = false;
            tbEmailBCC.Enabled = false;
            tbSearchString.Text = string.Empty;
            tbSubject.Text = string.Empty;
            tbEmailTo.Text = string.Empty;
            tbEmailCC.Text = string.Empty;
            tbEmailBCC.Text = string.Empty;
            // With no files left, every control returns to the state it had after construction.
            // The path's entry stays in dEncodings, but Apply writes only paths that are still in
            // dFiles.
            if (dFiles.Count == 0)
            {
                btnRemoveFile.Enabled = false;
                tbPathToFile.Text = string.Empty;
                btnAddFilter.Enabled = false;
                tbSearchString.Enabled = false;
                tbEmailTo.Enabled = false;
                tbEmailCC.Enabled = false;
                tbEmailBCC.Enabled = false;
                tbSubject.Enabled = false;
                lbSearchString.Items.Clear();
                btnRemoveFilter.Enabled = false;
                cbEncodings.Enabled = false;
                cbEncodings.Text = string.Empty;
            }
            else
            {
                // Selecting the first remaining file runs lbFiles_SelectedIndexChanged, which
                // loads that file's filters, path and encoding.
                lbFiles.SelectedIndex = 0;
                tbSearchString.Enabled = false;
                tbEmailTo.Enabled = false;
                tbEmailCC.Enabled = false;
                tbEmailBCC.Enabled = false;
                tbSubject.Enabled = false;
            }
        }

        private void lbSearchString_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsAddMode)
            {
                // In entry mode, clicking a listed filter must not overwrite the boxes being typed
                // into.
                return;
            }

            Filter oFilter = lbSearchString.SelectedItem as Filter;
            if (oFilter != null)
            {
                tbSearchString.Text = oFilter.Value;
                tbSubject.Text = oFilter.Subject;
                tbEmailTo.Text = oFilter.EmailTo;
                tbEmailCC.Text = oFilter.EmailCC;
                tbEmailBCC.Text = oFilter.EmailBCC;
                btnRemoveFilter.Enabled = true;
            }
        }

        private void btnAddFilter_Click(object sender, EventArgs e)
        {
            // The first click enters entry mode. The second click, now labelled Add, tries to
            // save.
            IsAddMode = !IsAddMode;
            if (IsAddMode)
            {
                tbSearchString.Text = string.Empty;
                tbSubject.Text = string.Empty;
                tbEmailTo.Text = string.Empty;
                tbEmailCC.Text = string.Empty;
                tbEmailBCC.Text = string.Empty;
                tbSearchString.Enabled = true;
                tbSubject.Enabled = true;
                tbEmailTo.Enabled = true;
                tbEmailCC.Enabled = true;
                tbEmailBCC.Enabled = true;
                btnRemoveFilter.Text = "Cancel";
                btnAddFilter.Text = "Add";
                btnRemoveFilter.Enabled = true;
            }
            else
            {
                // An empty search string is refused and the dialog stays in add mode.
                IsAddMode = string.IsNullOrEmpty(tbSearchString.Text);
                // Leaving entry mode only happens when the search string is non-empty.
                if (!IsAddMode)
                {
                    btnRemoveFilter.Text = "Remove";
                    btnAddFilter.Text = "Create Filter";
                    tbSearchString.Enabled = false;
                    tbSubject.Enabled = false;
                    tbEmailTo.Enabled = false;
                    tbEmailCC.Enabled = false;
                    tbEmailBCC.Enabled = false;
                    ViewedFile oFile = lbFiles.SelectedItem as ViewedFile;
                    if (oFile != null)
                    {
                        List<Filter> oFilters = dFiles[oFile.FullPath];
                        // The match is case-sensitive, and a duplicate is dropped silently while
                        // the dialog still leaves entry mode. For example, with "ERROR" already
                        // listed, adding "ERROR" changes nothing, but adding "error" creates a
                        // second filter.
                        if (oFilters.FirstOrDefault(x => x.Value == tbSearchString.Text) == null)
                        {
                            Filter oFilter = new Filter();
                            oFilter.Value = tbSearchString.Text;
                            oFilter.Subject = tbSubject.Text;
                            oFilter.EmailTo = tbEmailTo.Text;
                            oFilter.EmailCC = tbEmailCC.Text;
                            oFilter.EmailBCC = tbEmailBCC.Text;
                            lbSearchString.Items.Add(oFilter);
                            // IsAddMode is already false here, so the selection handler fills the
                            // boxes from the new filter and enables Remove.
                            lbSearchString.SelectedItem = oFilter;
                            dFiles[oFile.FullPath].Add(oFilter);
                        }
                    }
                }
            }
        }

        private void btnRemoveFilter_Click(object sender, EventArgs e)
        {
            // In entry mode this button is labelled Cancel. It discards the typed values instead
            // of removing anything.
            if (IsAddMode)
            {
                btnRemoveFilter.Text = "Remove";
                btnAddFilter.Text = "Create Filter";
                IsAddMode = false;
                tbSearchString.Enabled = false;
                tbSubject.Enabled = false;
                tbEmailTo.Enabled = false;
                tbEmailCC.Enabled = false;
                tbEmailBCC.Enabled = false;
                // Remove is available again only while a listed filter is selected.
                btnRemoveFilter.Enabled = lbSearchString.Items.Count > 0 && lbSearchString.SelectedItem != null ? true : false;
                tbSearchString.Text = string.Empty;
                tbSubject.Text = string.Empty;
                tbEmailTo.Text = string.Empty;
                tbEmailCC.Text = string.Empty;
                tbEmailBCC.Text = string.Empty;
            }
            else
            {
                ViewedFile oFile = lbFiles.SelectedItem as ViewedFile;
                Filter oFilter = lbSearchString.SelectedItem as Filter;
                if (oFile != null && oFilter != null)
                {
                    // The same Filter object sits in both the dictionary list and the list box, so
                    // both removals hit the same entry.
                    dFiles[oFile.FullPath].Remove(oFilter);
                    lbSearchString.Items.Remove(oFilter);
                    if (lbSearchString.Items.Count == 0)
                    {
                        btnRemoveFilter.Enabled = false;
                        tbSearchString.Enabled = false;
                        tbSubject.Enabled = false;
                        tbEmailTo.Enabled = false;
                        tbEmailCC.Enabled = false;
                        tbEmailBCC.Enabled = false;
                        tbSearchString.Text = string.Empty;
                        tbSubject.Text = string.Empty;
                        tbEmailTo.Text = string.Empty;
                        tbEmailCC.Text = string.Empty;
                        tbEmailBCC.Text = string.Empty;
                    }
                    else
                    {
                        // Selecting the first remaining filter runs
                        // lbSearchString_SelectedIndexChanged, which refreshes the boxes.
                        lbSearchString.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Reads Config.xml from the current working directory, not the program folder. A read or
        /// parse error is shown and an empty Config is returned, with Apply turned off so that the
        /// file is not overwritten.
        /// </summary>
        private Config LoadConfig()
        {
            // When Config.xml is missing, this empty Config is returned with no error, so the
            // dialog starts with no files.
            Config oConfig = new Config();
            try
            {
                if (File.Exists("Config.xml"))
                {
                    using (FileStream ms = new FileStream("Config.xml", FileMode.Open, FileAccess.Read))
                    {
                        XmlReader reader = XmlReader.Create(ms);
                        XmlSerializer ser = new XmlSerializer(typeof(Config));
                        oConfig = (Config)ser.Deserialize(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                // Disabling Apply keeps the empty config from replacing an unreadable file.
                btnApply.Enabled = false;
                MessageBox.Show("Config.xml can not be read: " + ex.Message, Text);
            }
            return oConfig;
        }

        private void SaveConfig()
        {
            XmlSerializer ser = new XmlSerializer(typeof(Config));
            // Opening the writer truncates Config.xml before serializing. The relative path
            // resolves against the working directory, the same as in LoadConfig.
            using (TextWriter writer = new StreamWriter("Config.xml"))
            {
                try
                {
                    ser.Serialize(writer, oConfig);
                }
                catch(Exception)
                {
                }
            }
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // The file list is rebuilt from scratch, so removed files disappear. Other parts of
            // the loaded Config are written back unchanged.
            oConfig.ListFile = new ViewedFiles();
            oConfig.ListFile.ViewedFile = new List<FileMonitor.ViewedFile>();
            foreach (string sPath in dFiles.Keys)
            {
                FileMonitor.ViewedFile oFile = new FileMonitor.ViewedFile();
                oFile.PathToFile = sPath;
                string sEncoding;
                // A path with no recorded encoding gets "utf-8". This covers a new file whose
                // UTF-8 selection raised no combo change because "utf-8" was already selected.
                oFile.EncodingName = dEncodings.TryGetValue(sPath, out sEncoding) ? sEncoding : System.Text.Encoding.UTF8.HeaderName;
                oFile.SearchStrings = new List<SearchString>();
                foreach (Filter oFilter in dFiles[sPath])
                {
                    SearchString oSearchString = new SearchString();
                    oSearchString.Value = oFilter.Value;
                    oSearchString.Subject = oFilter.Subject;
                    oSearchString.EmailTo = oFilter.EmailTo;
                    oSearchString.EmailCC = oFilter.EmailCC;
                    oSearchString.EmailBCC = oFilter.EmailBCC;
                    oFile.SearchStrings.Add(oSearchString);
                }
                oConfig.ListFile.ViewedFile.Add(oFile);
            }
            // btnApply has DialogResult OK, so when the form is shown as a dialog it closes after
            // this handler.
            SaveConfig();
        }

        private void cbEncodings_SelectedIndexChanged(object sender, EventArgs e)
        {
            // When the last file is removed, cbEncodings.Text is cleared while no file is
            // selected, so this guard skips recording.
            ViewedFile oFile = lbFiles.SelectedItem as ViewedFile;
            if (oFile != null)
            {
                // The name is stored on the list item, which lbFiles_SelectedIndexChanged
                // re-selects later. It is also stored in dEncodings, which is what Apply saves.
                oFile.Encoding = cbEncodings.SelectedItem as string;
                if (dEncodings.ContainsKey(oFile.FullPath))
                {
                    dEncodings[oFile.FullPath] = oFile.Encoding;
                }
                else
                {
                    dEncodings.Add(oFile.FullPath, oFile.Encoding);
                }
            }
        }
    }
}
