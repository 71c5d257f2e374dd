namespace Bootstrapper
{
    partial class InstallPage
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.installAppWorker = new System.ComponentModel.BackgroundWorker();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.progressStatusTitleLabel = new System.Windows.Forms.Label();
            this.progressStatusLabel = new System.Windows.Forms.Label();
            this.startAppCheckBox = new System.Windows.Forms.CheckBox();
            this.determineProgressWorker = new System.ComponentModel.BackgroundWorker();
            this.logFileTextBox = new System.Windows.Forms.TextBox();
            this.installOnlyShortcutWorker = new System.ComponentModel.BackgroundWorker();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.startAppCheckBox);
            this.mainPanel.Controls.Add(this.progressStatusLabel);
            this.mainPanel.Controls.Add(this.progressStatusTitleLabel);
            this.mainPanel.Controls.Add(this.progressBar);
            this.mainPanel.Controls.Add(this.logFileTextBox);
            // 
            // installAppWorker
            // 
            this.installAppWorker.WorkerReportsProgress = true;
            this.installAppWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.installAppWorker_DoWork);
            this.installAppWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.installAppWorker_ProgressChanged);
            this.installAppWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.installAppWorker_RunWorkerCompleted);
            // 
            // progressBar
            // 
            this.progressBar.Enabled = false;
            this.progressBar.Location = new System.Drawing.Point(12, 182);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(476, 20);
            this.progressBar.TabIndex = 13;
            this.progressBar.Visible = false;
            // 
            // progressStatusTitleLabel
            // 
            this.progressStatusTitleLabel.Location = new System.Drawing.Point(12, 154);
            this.progressStatusTitleLabel.Name = "progressStatusTitleLabel";
            this.progressStatusTitleLabel.Size = new System.Drawing.Size(76, 23);
            this.progressStatusTitleLabel.TabIndex = 14;
            this.progressStatusTitleLabel.Text = "~LabelProgressStatus";
            this.progressStatusTitleLabel.Visible = false;
            // 
            // progressStatusLabel
            // 
            this.progressStatusLabel.AutoSize = true;
            this.progressStatusLabel.Location = new System.Drawing.Point(110, 154);
            this.progressStatusLabel.Name = "progressStatusLabel";
            this.progressStatusLabel.Size = new System.Drawing.Size(131, 13);
            this.progressStatusLabel.TabIndex = 15;
            this.progressStatusLabel.Text = "* ProgressTextInstallFiles *";
            this.progressStatusLabel.Visible = false;
            // 
            // startAppCheckBox
            // 
            this.startAppCheckBox.AutoSize = true;
            this.startAppCheckBox.Location = new System.Drawing.Point(15, 88);
            this.startAppCheckBox.Name = "startAppCheckBox";
            this.startAppCheckBox.Size = new System.Drawing.Size(117, 17);
            this.startAppCheckBox.TabIndex = 16;
            this.startAppCheckBox.Text = "* LaunchAppNow *";
            this.startAppCheckBox.UseVisualStyleBackColor = true;
            this.startAppCheckBox.Visible = false;
            // 
            // determineProgressWorker
            // 
            this.determineProgressWorker.WorkerReportsProgress = true;
            this.determineProgressWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.determineProgressWorker_DoWork);
            this.determineProgressWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.determineProgressWorker_ProgressChanged);
            // 
            // logFileTextBox
            // 
            this.logFileTextBox.Location = new System.Drawing.Point(7, 6);
            this.logFileTextBox.Multiline = true;
            this.logFileTextBox.Name = "logFileTextBox";
            this.logFileTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.logFileTextBox.Size = new System.Drawing.Size(483, 208);
            this.logFileTextBox.TabIndex = 17;
            this.logFileTextBox.Visible = false;
            // 
            // installOnlyShortcutWorker
            // 
            this.installOnlyShortcutWorker.WorkerReportsProgress = true;
            this.installOnlyShortcutWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.installOnlyShortcutWorker_DoWork);
            this.installOnlyShortcutWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.installOnlyShortcutWorker_RunWorkerCompleted);
            // 
            // InstallPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 370);
            this.Name = "InstallPage";
            this.Text = "ReadyToInstallPage";
            this.VisibleChanged += new System.EventHandler(this.InstallPage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.BackgroundWorker installAppWorker;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label progressStatusLabel;
        private System.Windows.Forms.Label progressStatusTitleLabel;
        private System.Windows.Forms.CheckBox startAppCheckBox;
        private System.ComponentModel.BackgroundWorker determineProgressWorker;
        private System.Windows.Forms.TextBox logFileTextBox;
        private System.ComponentModel.BackgroundWorker installOnlyShortcutWorker;
    }
}
