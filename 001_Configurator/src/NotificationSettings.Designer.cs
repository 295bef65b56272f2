using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using FileMonitor;

namespace Configurator
{
    partial class NotificationSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NotificationSettings));
            this.lbFiles = new System.Windows.Forms.ListBox();
            this.lblPathToFile = new System.Windows.Forms.Label();
            this.tbPathToFile = new System.Windows.Forms.TextBox();
            this.btnAddFile = new System.Windows.Forms.Button();
            this.btnRemoveFile = new System.Windows.Forms.Button();
            this.lbSearchString = new System.Windows.Forms.ListBox();
            this.tbSearchString = new System.Windows.Forms.TextBox();
            this.lblValue = new System.Windows.Forms.Label();
            this.tbEmailTo = new System.Windows.Forms.TextBox();
            this.lblEmail = new System.Windows.Forms.Label();
            this.tbEmailCC = new System.Windows.Forms.TextBox();
            this.lblEmailCopy = new System.Windows.Forms.Label();
            this.tbEmailBCC = new System.Windows.Forms.TextBox();
            this.lblEmailBCC = new System.Windows.Forms.Label();
            this.tbSubject = new System.Windows.Forms.TextBox();
            this.lblEmailSubject = new System.Windows.Forms.Label();
            this.btnRemoveFilter = new System.Windows.Forms.Button();
            this.btnAddFilter = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.btnApply = new System.Windows.Forms.Button();
            this.cbEncodings = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbFiles
            // 
            this.lbFiles.FormattingEnabled = true;
            this.lbFiles.Location = new System.Drawing.Point(13, 13);
            this.lbFiles.Name = "lbFiles";
            this.lbFiles.Size = new System.Drawing.Size(262, 160);
            this.lbFiles.TabIndex = 0;
            this.lbFiles.SelectedIndexChanged += new System.EventHandler(this.lbFiles_SelectedIndexChanged);
            // 
            // lblPathToFile
            // 
            this.lblPathToFile.AutoSize = true;
            this.lblPathToFile.Location = new System.Drawing.Point(13, 180);
            this.lblPathToFile.Name = "lblPathToFile";
            this.lblPathToFile.Size = new System.Drawing.Size(67, 13);
            this.lblPathToFile.TabIndex = 1;
            this.lblPathToFile.Text = "Path To File:";
            // 
            // tbPathToFile
            // 
            this.tbPathToFile.Enabled = false;
            this.tbPathToFile.Location = new System.Drawing.Point(13, 196);
            this.tbPathToFile.Name = "tbPathToFile";
            this.tbPathToFile.Size = new System.Drawing.Size(262, 20);
            this.tbPathToFile.TabIndex = 2;
            // 
            // btnAddFile
            // 
            this.btnAddFile.Location = new System.Drawing.Point(143, 280);
            this.btnAddFile.Name = "btnAddFile";
            this.btnAddFile.Size = new System.Drawing.Size(102, 32);
            this.btnAddFile.TabIndex = 3;
            this.btnAddFile.Text = "Add File";
            this.btnAddFile.UseVisualStyleBackColor = true;
            this.btnAddFile.Click += new System.EventHandler(this.btnAddFile_Click);
            // 
            // btnRemoveFile
            // 
            this.btnRemoveFile.Enabled = false;
            this.btnRemoveFile.Location = new System.Drawing.Point(35, 280);
            this.btnRemoveFile.Name = "btnRemoveFile";
            this.btnRemoveFile.Size = new System.Drawing.Size(102, 32);
            this.btnRemoveFile.TabIndex = 4;
            this.btnRemoveFile.Text = "Remove";
            this.btnRemoveFile.UseVisualStyleBackColor = true;
            this.btnRemoveFile.Click += new System.EventHandler(this.btnRemoveFile_Click);
            // 
            // lbSearchString
            // 
            this.lbSearchString.FormattingEnabled = true;
            this.lbSearchString.Location = new System.Drawing.Point(294, 13);
            this.lbSearchString.Name = "lbSearchString";
            this.lbSearchString.Size = new System.Drawing.Size(262, 160);
            this.lbSearchString.TabIndex = 5;
            this.lbSearchString.SelectedIndexChanged += new System.EventHandler(this.lbSearchString_SelectedIndexChanged);
            // 
            // tbSearchString
            // 
            this.tbSearchString.Enabled = false;
            this.tbSearchString.Location = new System.Drawing.Point(294, 196);
            this.tbSearchString.Name = "tbSearchString";
            this.tbSearchString.Size = new System.Drawing.Size(262, 20);
            this.tbSearchString.TabIndex = 7;
            // 
            // lblValue
            // 
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new System.Drawing.Point(294, 180);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(101, 13);
            this.lblValue.TabIndex = 6;
            this.lblValue.Text = "Search String Value";
            // 
            // tbEmailTo
            // 
            this.tbEmailTo.Enabled = false;
            this.tbEmailTo.Location = new System.Drawing.Point(294, 238);
            this.tbEmailTo.Name = "tbEmailTo";
            this.tbEmailTo.Size = new System.Drawing.Size(262, 20);
            this.tbEmailTo.TabIndex = 9;
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.Location = new System.Drawing.Point(294, 222);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(166, 13);
            this.lblEmail.TabIndex = 8;
            this.lblEmail.Text = "Recipient of the Notification Email";
            // 
            // tbEmailCC
            // 
            this.tbEmailCC.Enabled = false;
            this.tbEmailCC.Location = new System.Drawing.Point(294, 280);
            this.tbEmailCC.Name = "tbEmailCC";
            this.tbEmailCC.Size = new System.Drawing.Size(262, 20);
            this.tbEmailCC.TabIndex = 11;
            // 
            // lblEmailCopy
            // 
            this.lblEmailCopy.AutoSize = true;
            this.lblEmailCopy.Location = new System.Drawing.Point(294, 264);
            this.lblEmailCopy.Name = "lblEmailCopy";
            this.lblEmailCopy.Size = new System.Drawing.Size(183, 13);
            this.lblEmailCopy.TabIndex = 10;
            this.lblEmailCopy.Text = "CC Recipient of the Notification Email";
            // 
            // tbEmailBCC
            // 
            this.tbEmailBCC.Enabled = false;
            this.tbEmailBCC.Location = new System.Drawing.Point(294, 321);
            this.tbEmailBCC.Name = "tbEmailBCC";
            this.tbEmailBCC.Size = new System.Drawing.Size(262, 20);
            this.tbEmailBCC.TabIndex = 13;
            // 
            // lblEmailBCC
            // 
            this.lblEmailBCC.AutoSize = true;
            this.lblEmailBCC.Location = new System.Drawing.Point(294, 305);
            this.lblEmailBCC.Name = "lblEmailBCC";
            this.lblEmailBCC.Size = new System.Drawing.Size(190, 13);
            this.lblEmailBCC.TabIndex = 12;
            this.lblEmailBCC.Text = "BCC Recipient of the Notification Email";
            // 
            // tbSubject
            // 
            this.tbSubject.Enabled = false;
            this.tbSubject.Location = new System.Drawing.Point(294, 362);
            this.tbSubject.Name = "tbSubject";
            this.tbSubject.Size = new System.Drawing.Size(262, 20);
            this.tbSubject.TabIndex = 17;
            // 
            // lblEmailSubject
            // 
            this.lblEmailSubject.AutoSize = true;
            this.lblEmailSubject.Location = new System.Drawing.Point(294, 346);
            this.lblEmailSubject.Name = "lblEmailSubject";
            this.lblEmailSubject.Size = new System.Drawing.Size(71, 13);
            this.lblEmailSubject.TabIndex = 16;
            this.lblEmailSubject.Text = "Email Subject";
            // 
            // btnRemoveFilter
            // 
            this.btnRemoveFilter.Enabled = false;
            this.btnRemoveFilter.Location = new System.Drawing.Point(308, 397);
            this.btnRemoveFilter.Name = "btnRemoveFilter";
            this.btnRemoveFilter.Size = new System.Drawing.Size(102, 32);
            this.btnRemoveFilter.TabIndex = 19;
            this.btnRemoveFilter.Text = "Remove";
            this.btnRemoveFilter.UseVisualStyleBackColor = true;
            this.btnRemoveFilter.Click += new System.EventHandler(this.btnRemoveFilter_Click);
            // 
            // btnAddFilter
            // 
            this.btnAddFilter.Enabled = false;
            this.btnAddFilter.Location = new System.Drawing.Point(437, 397);
            this.btnAddFilter.Name = "btnAddFilter";
            this.btnAddFilter.Size = new System.Drawing.Size(102, 32);
            this.btnAddFilter.TabIndex = 18;
            this.btnAddFilter.Text = "Create Filter";
            this.btnAddFilter.UseVisualStyleBackColor = true;
            this.btnAddFilter.Click += new System.EventHandler(this.btnAddFilter_Click);
            // 
            // btnApply
            // 
            this.btnApply.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnApply.Location = new System.Drawing.Point(292, 445);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(102, 32);
            this.btnApply.TabIndex = 20;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // cbEncodings
            // 
            this.cbEncodings.FormattingEnabled = true;
            this.cbEncodings.Location = new System.Drawing.Point(13, 237);
            this.cbEncodings.Name = "cbEncodings";
            this.cbEncodings.Size = new System.Drawing.Size(262, 21);
            this.cbEncodings.TabIndex = 21;
            this.cbEncodings.SelectedIndexChanged += new System.EventHandler(this.cbEncodings_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 222);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 22;
            this.label1.Text = "Encoding:";
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Location = new System.Drawing.Point(184, 445);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(102, 32);
            this.button1.TabIndex = 23;
            this.button1.Text = "Cancel";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // NotificationSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(568, 489);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbEncodings);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnRemoveFilter);
            this.Controls.Add(this.btnAddFilter);
            this.Controls.Add(this.tbSubject);
            this.Controls.Add(this.lblEmailSubject);
            this.Controls.Add(this.tbEmailBCC);
            this.Controls.Add(this.lblEmailBCC);
            this.Controls.Add(this.tbEmailCC);
            this.Controls.Add(this.lblEmailCopy);
            this.Controls.Add(this.tbEmailTo);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.tbSearchString);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lbSearchString);
            this.Controls.Add(this.btnRemoveFile);
            this.Controls.Add(this.btnAddFile);
            this.Controls.Add(this.tbPathToFile);
            this.Controls.Add(this.lblPathToFile);
            this.Controls.Add(this.lbFiles);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "NotificationSettings";
            this.Text = "Notifications Settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListBox lbFiles;
        private System.Windows.Forms.Label lblPathToFile;
        private System.Windows.Forms.TextBox tbPathToFile;
        private System.Windows.Forms.Button btnAddFile;
        private System.Windows.Forms.Button btnRemoveFile;
        private System.Windows.Forms.ListBox lbSearchString;
        private System.Windows.Forms.TextBox tbSearchString;
        private System.Windows.Forms.Label lblValue;
        private System.Windows.Forms.TextBox tbEmailTo;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.TextBox tbEmailCC;
        private System.Windows.Forms.Label lblEmailCopy;
        private System.Windows.Forms.TextBox tbEmailBCC;
        private System.Windows.Forms.Label lblEmailBCC;
        private System.Windows.Forms.TextBox tbSubject;
        private System.Windows.Forms.Label lblEmailSubject;
        private System.Windows.Forms.Button btnRemoveFilter;
        private System.Windows.Forms.Button btnAddFilter;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.Button btnApply;
        private bool IsAddMode;
        private Config oConfig;
        private ComboBox cbEncodings;
        private Label label1;
        private Button button1;
    }
}
