namespace Bootstrapper
{
    partial class WelcomePage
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
            this.languageComboBox = new System.Windows.Forms.ComboBox();
            this.languageslabel = new System.Windows.Forms.Label();
            this.button0 = new System.Windows.Forms.Button();
            this.button0InfoTxt = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.button1InfoTxt = new System.Windows.Forms.Label();
            this.button2InfoTxt = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button3InfoTxt = new System.Windows.Forms.Label();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // footer
            // 
            this.footer.TabIndex = 1;
            // 
            // infoPanel
            // 
            this.infoPanel.Controls.Add(this.languageslabel);
            this.infoPanel.Controls.Add(this.languageComboBox);
            this.infoPanel.Controls.SetChildIndex(this.infoLabel, 0);
            this.infoPanel.Controls.SetChildIndex(this.languageComboBox, 0);
            this.infoPanel.Controls.SetChildIndex(this.languageslabel, 0);
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.button3InfoTxt);
            this.mainPanel.Controls.Add(this.button3);
            this.mainPanel.Controls.Add(this.button2InfoTxt);
            this.mainPanel.Controls.Add(this.button2);
            this.mainPanel.Controls.Add(this.button1InfoTxt);
            this.mainPanel.Controls.Add(this.button1);
            this.mainPanel.Controls.Add(this.button0InfoTxt);
            this.mainPanel.Controls.Add(this.button0);
            this.mainPanel.TabIndex = 0;
            // 
            // quitButton
            // 
            this.quitButton.TabIndex = 0;
            // 
            // languageComboBox
            // 
            this.languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.languageComboBox.FormattingEnabled = true;
            this.languageComboBox.Location = new System.Drawing.Point(12, 23);
            this.languageComboBox.Name = "languageComboBox";
            this.languageComboBox.Size = new System.Drawing.Size(211, 21);
            this.languageComboBox.TabIndex = 0;
            this.languageComboBox.SelectedValueChanged += new System.EventHandler(this.languageComboBox_SelectedValueChanged);
            // 
            // languageslabel
            // 
            this.languageslabel.AutoSize = true;
            this.languageslabel.Location = new System.Drawing.Point(241, 26);
            this.languageslabel.Name = "languageslabel";
            this.languageslabel.Size = new System.Drawing.Size(0, 13);
            this.languageslabel.TabIndex = 0;
            // 
            // button0
            // 
            this.button0.Location = new System.Drawing.Point(12, 12);
            this.button0.Name = "button0";
            this.button0.Size = new System.Drawing.Size(211, 23);
            this.button0.TabIndex = 0;
            this.button0.Text = "* Button 0 *";
            this.button0.UseVisualStyleBackColor = true;
            this.button0.Click += new System.EventHandler(this.button0_Click);
            // 
            // button0InfoTxt
            // 
            this.button0InfoTxt.Location = new System.Drawing.Point(241, 1);
            this.button0InfoTxt.Name = "button0InfoTxt";
            this.button0InfoTxt.Size = new System.Drawing.Size(247, 45);
            this.button0InfoTxt.TabIndex = 2;
            this.button0InfoTxt.Text = "* Button 0 Info Text *";
            this.button0InfoTxt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(12, 69);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(211, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "* Button 1 *";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button1InfoTxt
            // 
            this.button1InfoTxt.Location = new System.Drawing.Point(241, 58);
            this.button1InfoTxt.Name = "button1InfoTxt";
            this.button1InfoTxt.Size = new System.Drawing.Size(247, 45);
            this.button1InfoTxt.TabIndex = 3;
            this.button1InfoTxt.Text = "* Button 1 Info Text *";
            this.button1InfoTxt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button2InfoTxt
            // 
            this.button2InfoTxt.Location = new System.Drawing.Point(241, 115);
            this.button2InfoTxt.Name = "button2InfoTxt";
            this.button2InfoTxt.Size = new System.Drawing.Size(247, 45);
            this.button2InfoTxt.TabIndex = 5;
            this.button2InfoTxt.Text = "* Button 2 Info Text *";
            this.button2InfoTxt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(12, 126);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(211, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "* Button 2 *";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(12, 183);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(211, 23);
            this.button3.TabIndex = 3;
            this.button3.Text = "* Button 3 *";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // button3InfoTxt
            // 
            this.button3InfoTxt.Location = new System.Drawing.Point(241, 172);
            this.button3InfoTxt.Name = "button3InfoTxt";
            this.button3InfoTxt.Size = new System.Drawing.Size(247, 45);
            this.button3InfoTxt.TabIndex = 7;
            this.button3InfoTxt.Text = "* Button 3 Info Text *";
            this.button3InfoTxt.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // WelcomePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 370);
            this.Name = "WelcomePage";
            this.Load += new System.EventHandler(this.WelcomePage_Load);
            this.VisibleChanged += new System.EventHandler(this.WelcomePage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.infoPanel.PerformLayout();
            this.mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label languageslabel;
        private System.Windows.Forms.ComboBox languageComboBox;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label button0InfoTxt;
        private System.Windows.Forms.Button button0;
        private System.Windows.Forms.Label button1InfoTxt;
        private System.Windows.Forms.Label button2InfoTxt;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Label button3InfoTxt;
    }
}
