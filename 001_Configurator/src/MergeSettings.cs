/*
 * Edits which input files, each with an encoding name, belong to each output file, and stores the
 * result in Config.xml. The constructor deserializes the config and fills dOutputFiles, which maps
 * each output path to its input entries, while the output list box shows those outputs. Selecting
 * an output rebuilds the input list from that dictionary entry. Adding or removing files, or
 * picking an encoding, changes the same ViewedFile objects held in the dictionary. Apply rebuilds
 * the Collector array from the dictionary and serializes it. IsAddOutputMode switches the output
 * buttons between normal use and a two-click add with a Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using FileMonitor;

namespace Configurator
{
    public class MergeSettings : Form
    {
        private IContainer components;
        private ListBox lbOutputFiles;
        private ListBox lbInputFiles;
        private Label lblOutputFiles;
        private Label label1;
        private Label label2;
        private TextBox tbFolder;
        private Button btnApply;
        private Button btnBrowse;
        private TextBox tbOutputFileName;
        private Label lblFileName;
        private Button btnAddOutputFile;
        private Button btnRemoveOutputFile;
        private FolderBrowserDialog folderBrowserDialog;
        private Label lblPathToFile;
        private TextBox tbPathToFile;
        private Button btnRemoveInputFile;
        private Button btnAddInputFile;
        private OpenFileDialog openFileDialog;
        private Button button1;
        private Label label3;
        private ComboBox cbEncodings;

        /// <summary>
        /// When true, the add-output button confirms a new output, the remove button acts as
        /// Cancel, and output selection changes are ignored.
        /// </summary>
        private bool IsAddOutputMode;
        /// <summary>
        /// Loaded once in the constructor; on Apply its Collector array is replaced as a whole and
        /// then written back.
        /// </summary>
        private Config oConfig;
        /// <summary>
        /// Keyed by the output's full path, so it stays in step with the ViewedFile items in
        /// lbOutputFiles. Each list keeps the inputs in the order they are added, and Apply writes
        /// them in that order.
        /// </summary>
        private Dictionary<string, List<ViewedFile>> dOutputFiles;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// btnApply carries DialogResult.OK and button1 carries DialogResult.Cancel, so either one
        /// closes the form when it is shown modally; Apply's Click handler saves before the form
        /// closes. The folder, name, browse, path and input buttons start disabled; the handlers
        /// below enable them.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MergeSettings));
            this.lbOutputFiles = new ListBox();
            this.lbInputFiles = new ListBox();
            this.lblOutputFiles = new Label();
            this.label1 = new Label();
            this.label2 = new Label();
            this.tbFolder = new TextBox();
            this.btnApply = new Button();
            this.btnBrowse = new Button();
            this.tbOutputFileName = new TextBox();
            this.lblFileName = new Label();
            this.btnAddOutputFile = new Button();
            this.btnRemoveOutputFile = new Button();
            this.folderBrowserDialog = new FolderBrowserDialog();
            this.lblPathToFile = new Label();
            this.tbPathToFile = new TextBox();
            this.btnRemoveInputFile = new Button();
            this.btnAddInputFile = new Button();
            this.openFileDialog = new OpenFileDialog();
            this.button1 = new Button();
            this.label3 = new Label();
            this.cbEncodings = new ComboBox();
            this.SuspendLayout();
            // 
            // lbOutputFiles
            // 
            this.lbOutputFiles.FormattingEnabled = true;
            this.lbOutputFiles.Location = new Point(16, 30);
            this.lbOutputFiles.Name = "lbOutputFiles";
            this.lbOutputFiles.Size = new Size(262, 160);
            this.lbOutputFiles.TabIndex = 0;
            this.lbOutputFiles.SelectedIndexChanged += new EventHandler(this.lbOutputFiles_SelectedIndexChanged);
            // 
            // lbInputFiles
            // 
            this.lbInputFiles.FormattingEnabled = true;
            this.lbInputFiles.Location = new Point(298, 30);
            this.lbInputFiles.Name = "lbInputFiles";
            this.lbInputFiles.Size = new Size(262, 160);
            this.lbInputFiles.TabIndex = 1;
            this.lbInputFiles.SelectedIndexChanged += new EventHandler(this.lbInputFiles_SelectedIndexChanged);
            // 
            // lblOutputFiles
            // 
            this.lblOutputFiles.AutoSize = true;
            this.lblOutputFiles.Location = new Point(13, 11);
            this.lblOutputFiles.Name = "lblOutputFiles";
            this.lblOutputFiles.Size = new Size(63, 13);
            this.lblOutputFiles.TabIndex = 2;
            this.lblOutputFiles.Text = "Output Files";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(295, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(55, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Input Files";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(13, 201);
            this.label2.Name = "label2";
            this.label2.Size = new Size(36, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Folder";
            // 
            // tbFolder
            // 
            this.tbFolder.Enabled = false;
            this.tbFolder.Location = new Point(16, 218);
            this.tbFolder.Name = "tbFolder";
            this.tbFolder.Size = new Size(262, 20);
            this.tbFolder.TabIndex = 5;
            // 
            // btnApply
            // 
            this.btnApply.DialogResult = DialogResult.OK;
            this.btnApply.Location = new Point(287, 423);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new Size(102, 32);
            this.btnApply.TabIndex = 21;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new EventHandler(this.btnApply_Click);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Enabled = false;
            this.btnBrowse.Location = new Point(176, 244);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(102, 32);
            this.btnBrowse.TabIndex = 22;
            this.btnBrowse.Text = "Browse..";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            // 
            // tbOutputFileName
            // 
            this.tbOutputFileName.Enabled = false;
            this.tbOutputFileName.Location = new Point(16, 293);
            this.tbOutputFileName.Name = "tbOutputFileName";
            this.tbOutputFileName.Size = new Size(262, 20);
            this.tbOutputFileName.TabIndex = 23;
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new Point(13, 274);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new Size(54, 13);
            this.lblFileName.TabIndex = 24;
            this.lblFileName.Text = "File Name";
            // 
            // btnAddOutputFile
            // 
            this.btnAddOutputFile.Location = new Point(176, 319);
            this.btnAddOutputFile.Name = "btnAddOutputFile";
            this.btnAddOutputFile.Size = new Size(102, 32);
            this.btnAddOutputFile.TabIndex = 25;
            this.btnAddOutputFile.Text = "Add File";
            this.btnAddOutputFile.UseVisualStyleBackColor = true;
            this.btnAddOutputFile.Click += new EventHandler(this.btnAddOutputFile_Click);
            // 
            // btnRemoveOutputFile
            // 
            this.btnRemoveOutputFile.Enabled = false;
            this.btnRemoveOutputFile.Location = new Point(68, 319);
            this.btnRemoveOutputFile.Name = "btnRemoveOutputFile";
            this.btnRemoveOutputFile.Size = new Size(102, 32);
            this.btnRemoveOutputFile.TabIndex = 26;
            this.btnRemoveOutputFile.Text = "Remove File";
            this.btnRemoveOutputFile.UseVisualStyleBackColor = true;
            this.btnRemoveOutputFile.Click += new EventHandler(this.btnRemoveOutputFile_Click);
            // 
            // lblPathToFile
            // 
            this.lblPathToFile.AutoSize = true;
            this.lblPathToFile.Location = new Point(295, 202);
            this.lblPathToFile.Name = "lblPathToFile";
            this.lblPathToFile.Size = new Size(64, 13);
            this.lblPathToFile.TabIndex = 27;
            this.lblPathToFile.Text = "Path To File";
            // 
            // tbPathToFile
            // 
            this.tbPathToFile.Enabled = false;
            this.tbPathToFile.Location = new Point(298, 218);
            this.tbPathToFile.Name = "tbPathToFile";
            this.tbPathToFile.Size = new Size(262, 20);
            this.tbPathToFile.TabIndex = 28;
            // 
            // btnRemoveInputFile
            // 
            this.btnRemoveInputFile.Enabled = false;
            this.btnRemoveInputFile.Location = new Point(350, 293);
            this.btnRemoveInputFile.Name = "btnRemoveInputFile";
            this.btnRemoveInputFile.Size = new Size(102, 32);
            this.btnRemoveInputFile.TabIndex = 30;
            this.btnRemoveInputFile.Text = "Remove File";
            this.btnRemoveInputFile.UseVisualStyleBackColor = true;
            this.btnRemoveInputFile.Click += new EventHandler(this.btnRemoveInputFile_Click);
            // 
            // btnAddInputFile
            // 
            this.btnAddInputFile.Enabled = false;
            this.btnAddInputFile.Location = new Point(458, 293);
            this.btnAddInputFile.Name = "btnAddInputFile";
            this.btnAddInputFile.Size = new Size(102, 32);
            this.btnAddInputFile.TabIndex = 29;
            this.btnAddInputFile.Text = "Add File";
            this.btnAddInputFile.UseVisualStyleBackColor = true;
            this.btnAddInputFile.Click += new EventHandler(this.btnAddInputFile_Click);
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.Cancel;
            this.button1.Location = new Point(179, 423);
            this.button1.Name = "button1";
            this.button1.Size = new Size(102, 32);
            this.button1.TabIndex = 31;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(298, 248);
            this.label3.Name = "label3";
            this.label3.Size = new Size(55, 13);
            this.label3.TabIndex = 33;
            this.label3.Text = "Encoding:";
            // 
            // cbEncodings
            // 
            this.cbEncodings.FormattingEnabled = true;
            this.cbEncodings.Location = new Point(298, 263);
            this.cbEncodings.Name = "cbEncodings";
            this.cbEncodings.Size = new Size(262, 21);
            this.cbEncodings.TabIndex = 32;
            this.cbEncodings.SelectedIndexChanged += new EventHandler(this.cbEncodings_SelectedIndexChanged);
            // 
            // MergeSettings
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(581, 476);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbEncodings);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnRemoveInputFile);
            this.Controls.Add(this.btnAddInputFile);
            this.Controls.Add(this.tbPathToFile);
            this.Controls.Add(this.lblPathToFile);
            this.Controls.Add(this.btnRemoveOutputFile);
            this.Controls.Add(this.btnAddOutputFile);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.tbOutputFileName);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.tbFolder);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblOutputFiles);
            this.Controls.Add(this.lbInputFiles);
            this.Controls.Add(this.lbOutputFiles);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "MergeSettings";
            this.Text = "Merge Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public MergeSettings()
        {
            InitializeComponent();
            CenterToParent();
            // This must come after InitializeComponent, because a load failure disables btnApply,
            // which has to exist by then.
            oConfig = LoadConfig();
            cbEncodings.Enabled = false;

            // The combo items are the EncodingInfo.Name strings, so stored encoding names are
            // matched against these plain strings later.
            foreach (EncodingInfo eInfo in Encoding.GetEncodings())
            {
                cbEncodings.Items.Add(eInfo.Name);
            }

            dOutputFiles = new Dictionary<string, List<ViewedFile>>();

            // Collector can be null when Config.xml was absent and the default Config was kept.
            if (this.oConfig.Collector != null)
            {
                foreach(Collector oCollector in oConfig.Collector)
                {
                    // Dictionary.Add throws if two collectors name the same output path, which
                    // aborts construction of the form.
                    dOutputFiles.Add(oCollector.OutputFile, new List<ViewedFile>());

                    string fileName = Path.GetFileName(oCollector.OutputFile);
                    ViewedFile outputF = new ViewedFile
                    {
                        FileName = fileName,
                        FullPath = oCollector.OutputFile
                    };
                    this.lbOutputFiles.Items.Add(outputF);

                    foreach (SourceFile sFile in oCollector.InputFiles)
                    {
                        ViewedFile inputF = new ViewedFile
                        {
                            FullPath = sFile.PathToFile,
                            FileName = Path.GetFileName(sFile.PathToFile),
                            Encoding = sFile.EncodingName
                        };
                        dOutputFiles[oCollector.OutputFile].Add(inputF);
                    }
                }
            }
        }

        /// <summary>
        /// Works in two clicks. The first click clears and enables the folder and name fields and
        /// turns the remove button into Cancel. The second click confirms only if both fields are
        /// non-empty and the combined path, for example "C:\out" plus "a.txt" giving
        /// "C:\out\a.txt", is not already a key. Otherwise nothing changes and add mode stays on.
        /// </summary>
        private void btnAddOutputFile_Click(object sender, EventArgs e)
        {
            if (this.IsAddOutputMode)
            {
                if (!string.IsNullOrEmpty(this.tbFolder.Text) && !string.IsNullOrEmpty(this.tbOutputFileName.Text))
                {
                    ViewedFile vFile = new ViewedFile
                    {
                        FileName = this.tbOutputFileName.Text,
                        FullPath = Path.Combine(this.tbFolder.Text, this.tbOutputFileName.Text)
                    };
                    if (!this.dOutputFiles.ContainsKey(vFile.FullPath))
                    {
                        this.btnBrowse.Enabled = false;
                        this.tbOutputFileName.Enabled = false;
                        this.btnRemoveOutputFile.Text = "Remove File";
                        // Add mode is turned off before the new item is selected below, so the
                        // selection handler runs in full and shows the new, empty input list.
                        this.IsAddOutputMode = false;
                        this.lbOutputFiles.Items.Add(vFile);
                        this.dOutputFiles.Add(vFile.FullPath, new List<ViewedFile>());
                        lbOutputFiles.SelectedItem = vFile;
                    }
                }
            }
            else
            {
                this.btnRemoveOutputFile.Text = "Cancel";
                this.btnBrowse.Enabled = true;
                this.tbOutputFileName.Enabled = true;
                this.tbFolder.Text = string.Empty;
                this.tbOutputFileName.Text = string.Empty;
                this.btnRemoveOutputFile.Enabled = true;
                this.IsAddOutputMode = true;
            }
        }

        /// <summary>
        /// In add mode this acts as Cancel and only resets the fields. Otherwise it removes the
        /// selected output together with its whole input list from the dictionary.
        /// </summary>
        private void btnRemoveOutputFile_Click(object sender, EventArgs e)
        {
            if (this.IsAddOutputMode)
            {
                this.IsAddOutputMode = false;
                this.btnBrowse.Enabled = false;
                this.tbOutputFileName.Enabled = false;
                this.btnRemoveOutputFile.Text = "Remove File";
                this.tbFolder.Text = string.Empty;
                this.tbOutputFileName.Text = string.Empty;
            }
            else
            {
                ViewedFile vFile = this.lbOutputFiles.SelectedItem as ViewedFile;
                if (vFile != null)
                {
                    this.lbOutputFiles.Items.Remove(vFile);
                    this.dOutputFiles.Remove(vFile.FullPath);
                    // Once no outputs remain, the controls that act on the current output are
                    // disabled and its fields are cleared.
                    if (this.lbOutputFiles.Items.Count == 0)
                    {
                        this.btnRemoveOutputFile.Enabled = false;
                        this.btnRemoveInputFile.Enabled = false;
                        this.btnRemoveOutputFile.Enabled = false;
                        this.tbFolder.Text = string.Empty;
                        this.tbPathToFile.Text = string.Empty;
                        this.tbOutputFileName.Text = string.Empty;
                        this.btnAddInputFile.Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// The dialog result is not checked, so whatever SelectedPath holds afterwards is copied
        /// into the folder box.
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            this.folderBrowserDialog.ShowDialog();
            this.tbFolder.Text = this.folderBrowserDialog.SelectedPath;
        }

        private void lbOutputFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            // While a new output is being entered, returning here keeps the typed folder and name
            // from being overwritten by the selected output's values.
            if (this.IsAddOutputMode)
                return;

            this.lbInputFiles.Items.Clear();
            if (this.dOutputFiles.Count > 0)
            {
                ViewedFile vFile = this.lbOutputFiles.SelectedItem as ViewedFile;

                if (vFile != null)
                {
                    this.btnRemoveOutputFile.Enabled = true;
                    this.btnAddInputFile.Enabled = true;
                    // The list box receives the same ViewedFile objects stored in the dictionary,
                    // so encoding changes made through it persist when the selection changes.
                    this.lbInputFiles.Items.AddRange(this.dOutputFiles[vFile.FullPath].ToArray());
                    this.tbFolder.Text = Path.GetDirectoryName(vFile.FullPath);
                    this.tbOutputFileName.Text = vFile.FileName;
                    this.tbPathToFile.Text = string.Empty;

                    if (this.lbInputFiles.Items.Count == 0)                    
                        this.btnRemoveInputFile.Enabled = false;                    
                    else
                        this.btnRemoveInputFile.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Appends the chosen file to the selected output's list and to the list box. Its Encoding
        /// starts as null.
        /// </summary>
        private void btnAddInputFile_Click(object sender, EventArgs e)
        {
            ViewedFile vFile = this.lbOutputFiles.SelectedItem as ViewedFile;
            if (vFile != null)
            {
                DialogResult dr = this.openFileDialog.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    ViewedFile vFileNew = new ViewedFile
                    {
                        FileName = Path.GetFileName(this.openFileDialog.FileName),
                        FullPath = this.openFileDialog.FileName
                    };
                    this.lbInputFiles.Items.Add(vFileNew);
                    this.dOutputFiles[vFile.FullPath].Add(vFileNew);
                    // Selecting the new entry runs lbInputFiles_SelectedIndexChanged, which finds
                    // no encoding and assigns UTF-8.
                    this.lbInputFiles.SelectedItem = vFileNew;
                    this.btnRemoveInputFile.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Shows the selected input's path and encoding. When the input has no encoding name yet,
        /// or Encoding.GetEncoding rejects the stored name by throwing, the input falls back to
        /// UTF-8 and the ViewedFile is changed to match.
        /// </summary>
        private void lbInputFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.cbEncodings.Enabled = this.lbInputFiles.Items.Count > 0 && this.lbInputFiles.SelectedItem != null;
            ViewedFile vFile = this.lbInputFiles.SelectedItem as ViewedFile;
            if (vFile != null)
            {
                this.tbPathToFile.Text = vFile.FullPath;

                try
                {
                    if (!string.IsNullOrEmpty(vFile.Encoding) && Encoding.GetEncoding(vFile.Encoding) != null)
                    {
                        this.cbEncodings.SelectedItem = vFile.Encoding;
                    }
                    else
                    {
                        // HeaderName for UTF-8 is "utf-8", which also appears among the
                        // EncodingInfo names in the combo, so the selection below can match an
                        // item.
                        vFile.Encoding = Encoding.UTF8.HeaderName;
                        this.cbEncodings.SelectedItem = Encoding.UTF8.HeaderName;
                    }
                }
                catch (Exception)
                {
                    vFile.Encoding = Encoding.UTF8.HeaderName;
                    this.cbEncodings.SelectedItem = Encoding.UTF8.HeaderName;
                }
            }
        }

        /// <summary>
        /// Needs both an input and its output to be selected. The entry is removed by reference
        /// from both the dictionary list and the list box.
        /// </summary>
        private void btnRemoveInputFile_Click(object sender, EventArgs e)
        {
            ViewedFile vFile = this.lbInputFiles.SelectedItem as ViewedFile;
            ViewedFile vFileOut = this.lbOutputFiles.SelectedItem as ViewedFile;
            if (vFile != null && vFileOut != null)
            {
                this.dOutputFiles[vFileOut.FullPath].Remove(vFile);
                this.lbInputFiles.Items.Remove(vFile);
                this.tbPathToFile.Text = string.Empty;

                if (this.lbInputFiles.Items.Count == 0)
                {
                    this.btnRemoveInputFile.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Builds an array sized to the current number of outputs and fills it in order, with one
        /// Collector per key. Each ViewedFile becomes a SourceFile carrying its path and encoding
        /// name.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            this.oConfig.Collector = new Collector[this.dOutputFiles.Count];
            int index = 0;

            foreach (string output in dOutputFiles.Keys)
            {
                Collector col = new Collector();
                col.OutputFile = output;
                col.InputFiles = new List<SourceFile>();
                foreach (ViewedFile vFile in dOutputFiles[output])
                {
                    SourceFile oSource = new SourceFile
                    {
                        EncodingName = vFile.Encoding,
                        PathToFile = vFile.FullPath
                    };
                    col.InputFiles.Add(oSource);
                }
                this.oConfig.Collector[index] = col;
                index++;
            }

            SaveConfig();
        }

        /// <summary>
        /// Reads Config.xml from the current working directory. If the file is missing, the freshly
        /// created Config is returned unchanged.
        /// </summary>
        private Config LoadConfig()
        {
            Config oConfig = new Config();

            try
            {
                if (File.Exists("Config.xml"))
                {
                    using (FileStream oFileStream = new FileStream("Config.xml", FileMode.Open, FileAccess.Read))
                    {
                        XmlReader reader = XmlReader.Create(oFileStream);
                        XmlSerializer oSerializer = new XmlSerializer(typeof(Config));
                        oConfig = (Config)oSerializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                this.btnApply.Enabled = false;
                MessageBox.Show("Config.xml can not be read: " + ex.Message, this.Text);
            }

            // A read or parse failure leaves the new, empty Config in place, and Apply off so
            // that the file is not overwritten.
            return oConfig;
        }

        /// <summary>
        /// StreamWriter creates or overwrites Config.xml in the current directory. Errors from
        /// Serialize are caught and ignored here, but an error opening the file happens outside the
        /// try and reaches btnApply_Click.
        /// </summary>
        private void SaveConfig()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Config));
            using (TextWriter writer = new StreamWriter("Config.xml"))
            {
                try
                {
                    serializer.Serialize(writer, this.oConfig);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Writes the chosen name into the selected ViewedFile, the same object held in
        /// dOutputFiles, so Apply saves it. It also records the name by path in dEncodings,
        /// replacing any earlier entry.
        /// </summary>
        private void cbEncodings_SelectedIndexChanged(object sender, EventArgs e)
        {
            ViewedFile vFile = this.lbInputFiles.SelectedItem as ViewedFile;

            if (vFile != null)
            {
                vFile.Encoding = this.cbEncodings.SelectedItem as string;
                if (dEncodings.ContainsKey(vFile.FullPath))
                    dEncodings[vFile.FullPath] = vFile.Encoding;
                else
                    dEncodings.Add(vFile.FullPath, vFile.Encoding);
            }
        }


        /// <summary>
        /// Maps an input's full path to the last encoding name chosen for it in the combo.
        /// </summary>
        private Dictionary<string, string> dEncodings = new Dictionary<string, string>();

        /// <summary>
        /// One list-box entry; ToString returns only FileName, so both list boxes show bare file
        /// names while FullPath serves as the identity and dictionary key.
        /// </summary>
        private class ViewedFile
        {
            public string FileName;
            public string FullPath;
            public string Encoding;

            public override string ToString()
            {
                return this.FileName;
            }
        }
    }
}
