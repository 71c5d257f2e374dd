namespace FileListDownloadCtrl
{
    partial class FileListDownloadControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxState = new System.Windows.Forms.GroupBox();
            this.progressBarOverall = new System.Windows.Forms.ProgressBar();
            this.labelOverall = new System.Windows.Forms.Label();
            this.progressBarCurrentFile = new System.Windows.Forms.ProgressBar();
            this.labelCurrentFileStatus = new System.Windows.Forms.Label();
            this.groupBoxState.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxState
            // 
            this.groupBoxState.Controls.Add(this.progressBarOverall);
            this.groupBoxState.Controls.Add(this.labelOverall);
            this.groupBoxState.Controls.Add(this.progressBarCurrentFile);
            this.groupBoxState.Controls.Add(this.labelCurrentFileStatus);
            this.groupBoxState.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxState.Location = new System.Drawing.Point(0, 0);
            this.groupBoxState.Name = "groupBoxState";
            this.groupBoxState.Size = new System.Drawing.Size(400, 150);
            this.groupBoxState.TabIndex = 8;
            this.groupBoxState.TabStop = false;
            this.groupBoxState.Text = "~LabelProgressStatus";
            // 
            // progressBarOverall
            // 
            this.progressBarOverall.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarOverall.Location = new System.Drawing.Point(18, 40);
            this.progressBarOverall.Name = "progressBarOverall";
            this.progressBarOverall.Size = new System.Drawing.Size(364, 23);
            this.progressBarOverall.TabIndex = 5;
            // 
            // labelOverall
            // 
            this.labelOverall.AutoSize = true;
            this.labelOverall.Location = new System.Drawing.Point(18, 24);
            this.labelOverall.Name = "labelOverall";
            this.labelOverall.Size = new System.Drawing.Size(85, 13);
            this.labelOverall.TabIndex = 6;
            this.labelOverall.Text = "Downloading file";
            // 
            // progressBarCurrentFile
            // 
            this.progressBarCurrentFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBarCurrentFile.Location = new System.Drawing.Point(18, 106);
            this.progressBarCurrentFile.Name = "progressBarCurrentFile";
            this.progressBarCurrentFile.Size = new System.Drawing.Size(364, 23);
            this.progressBarCurrentFile.TabIndex = 1;
            // 
            // labelCurrentFileStatus
            // 
            this.labelCurrentFileStatus.AutoSize = true;
            this.labelCurrentFileStatus.Location = new System.Drawing.Point(18, 75);
            this.labelCurrentFileStatus.Name = "labelCurrentFileStatus";
            this.labelCurrentFileStatus.Size = new System.Drawing.Size(26, 13);
            this.labelCurrentFileStatus.TabIndex = 2;
            this.labelCurrentFileStatus.Text = "File:";
            // 
            // FileListDownloadControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxState);
            this.MinimumSize = new System.Drawing.Size(400, 150);
            this.Name = "FileListDownloadControl";
            this.Size = new System.Drawing.Size(400, 150);
            this.Load += new System.EventHandler(this.FileListDownloadControl_Load);
            this.groupBoxState.ResumeLayout(false);
            this.groupBoxState.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxState;
        private System.Windows.Forms.ProgressBar progressBarOverall;
        private System.Windows.Forms.Label labelOverall;
        private System.Windows.Forms.ProgressBar progressBarCurrentFile;
        private System.Windows.Forms.Label labelCurrentFileStatus;
    }
}
