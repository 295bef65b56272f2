/*
 * Shows a small start window whose two buttons each open one settings dialog modally. The using
 * blocks dispose each dialog once ShowDialog returns, so every click builds and shows a new
 * dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Configurator
{
    /// <summary>
    /// Start window: opens the notification and merge settings dialogs.
    /// </summary>
    public class Main : Form
    {
        private Button btnNotificationSettings;
        private Button btnMergeSettings;

        private void InitializeComponent()
        {
            this.btnNotificationSettings = new Button();
            this.btnMergeSettings = new Button();
            this.SuspendLayout();
            // 
            // btnNotificationSettings
            // 
            this.btnNotificationSettings.Location = new Point(16, 16);
            this.btnNotificationSettings.Name = "btnNotificationSettings";
            this.btnNotificationSettings.Size = new Size(160, 32);
            this.btnNotificationSettings.TabIndex = 0;
            this.btnNotificationSettings.Text = "Notification Settings";
            this.btnNotificationSettings.UseVisualStyleBackColor = true;
            this.btnNotificationSettings.Click += new EventHandler(this.btnNotificationSettings_Click);
            // 
            // btnMergeSettings
            // 
            this.btnMergeSettings.Location = new Point(16, 56);
            this.btnMergeSettings.Name = "btnMergeSettings";
            this.btnMergeSettings.Size = new Size(160, 32);
            this.btnMergeSettings.TabIndex = 1;
            this.btnMergeSettings.Text = "Merge Settings";
            this.btnMergeSettings.UseVisualStyleBackColor = true;
            this.btnMergeSettings.Click += new EventHandler(this.btnMergeSettings_Click);
            // 
            // Main
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(192, 104);
            this.Controls.Add(this.btnMergeSettings);
            this.Controls.Add(this.btnNotificationSettings);
            this.Name = "Main";
            this.Text = "Configurator";
            this.ResumeLayout(false);
        }

        public Main()
        {
            InitializeComponent();
        }

        private void btnNotificationSettings_Click(object sender, EventArgs e)
        {
            using (NotificationSettings oForm = new NotificationSettings())
            {
                oForm.ShowDialog();
            }
        }

        private void btnMergeSettings_Click(object sender, EventArgs e)
        {
            using (MergeSettings oForm = new MergeSettings())
            {
                oForm.ShowDialog();
            }
        }
    }
}
