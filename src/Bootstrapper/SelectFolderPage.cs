/*
 * Base page for choosing a folder. A text box holds the path, and the browse button opens a folder
 * dialog whose result is written back into that box. Subclasses set additionalPath to a subfolder
 * name, which is appended to a browsed folder unless the folder already ends with it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bootstrapper
{
    public class SelectFolderPage : WizardPage
    {
        private System.ComponentModel.IContainer components;
        protected Button browseButton;
        protected TextBox destFolderTextBox;
        protected Label locationLabel;
        /// <summary>
        /// When this is empty, browsed folders are used unchanged.
        /// </summary>
        protected string additionalPath = "";

        public SelectFolderPage()
        {
            InitializeComponent();
        }

        protected void folderButton_Click(object sender, System.EventArgs e)
        {
            // Errors from the dialog are swallowed, and the text box keeps its value.
            try
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    dialog.Description = headerLabel.Text;
                    // Starting the dialog at the typed path lets the user continue from the
                    // current value.
                    dialog.SelectedPath = destFolderTextBox.Text;

                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Trailing backslashes are trimmed so the join below uses exactly one.
                        // Example: "C:\Tools\" with additionalPath "App" becomes "C:\Tools\App",
                        // and "C:\Tools\App" is kept as is, but "C:\MyApp" becomes "C:\MyApp\App".
                        string path = dialog.SelectedPath.Trim().TrimEnd('\\');

                        // Trimmed like the path so that the EndsWith test compares like with like.
                        additionalPath = additionalPath.Trim().TrimEnd('\\');

                        if (!string.IsNullOrWhiteSpace(additionalPath) && !path.EndsWith(System.IO.Path.DirectorySeparatorChar + additionalPath))
                        {
                            path += "\\" + additionalPath;
                        }

                        destFolderTextBox.Text = path;
                    }
                }
            }
            catch { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
      this.browseButton = new System.Windows.Forms.Button();
      this.locationLabel = new System.Windows.Forms.Label();
      this.destFolderTextBox = new System.Windows.Forms.TextBox();
      this.header.SuspendLayout();
      this.footer.SuspendLayout();
      this.infoPanel.SuspendLayout();
      this.mainPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // mainPanel
      // 
      this.mainPanel.Controls.Add(this.destFolderTextBox);
      this.mainPanel.Controls.Add(this.locationLabel);
      this.mainPanel.Controls.Add(this.browseButton);
      // 
      // browseButton
      // 
      this.browseButton.Location = new System.Drawing.Point(369, 99);
      this.browseButton.Name = "browseButton";
      this.browseButton.Size = new System.Drawing.Size(121, 23);
      this.browseButton.TabIndex = 0;
      this.browseButton.Text = "~" + "ButtonBrowse";
      this.browseButton.UseVisualStyleBackColor = true;
      this.browseButton.Click += new System.EventHandler(this.folderButton_Click);
      // 
      // locationLabel
      // 
      this.locationLabel.AutoSize = true;
      this.locationLabel.Location = new System.Drawing.Point(12, 71);
      this.locationLabel.Name = "locationLabel";
      this.locationLabel.Size = new System.Drawing.Size(137, 13);
      this.locationLabel.TabIndex = 1;
      // 
      // destFolderTextBox
      // 
      this.destFolderTextBox.Location = new System.Drawing.Point(12, 101);
      this.destFolderTextBox.Name = "destFolderTextBox";
      this.destFolderTextBox.Size = new System.Drawing.Size(351, 20);
      this.destFolderTextBox.TabIndex = 2;
      // 
      // SelectFolderPage
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(500, 370);
      this.Name = "SelectFolderPage";
      this.header.ResumeLayout(false);
      this.header.PerformLayout();
      this.footer.ResumeLayout(false);
      this.footer.PerformLayout();
      this.infoPanel.ResumeLayout(false);
      this.mainPanel.ResumeLayout(false);
      this.mainPanel.PerformLayout();
      this.ResumeLayout(false);

    }
  }
}
