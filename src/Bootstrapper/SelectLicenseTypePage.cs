/*
 * Wizard page where the user picks one of three license modes: a ticket typed into five boxes, an
 * online license identified by group and user names, or an undefined type. The radio buttons write
 * WizardFrame.licenseType. SetEnabledFlags then enables the matching inputs, sets
 * WizardFrame.codeMeterNeeded and calls CheckTicketAndOnlineLicensesTextBoxes. That check
 * validates the inputs, stores a complete ticket in WizardFrame.ticket and gates the Next button.
 * Every text box change re-runs it, and the ticket boxes move focus forward as each one fills,
 * while Next clears whatever the chosen mode does not use.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvsaZa;

namespace Bootstrapper
{
    /// <summary>
    /// License type setup page
    /// </summary>
    public class SelectLicenseTypePage : WizardPage
    {
        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;

        private TextBox TB_user;

        private Label Label_user;

        private TextBox TB_group;

        private Label Label_group;

        /// <summary>
        /// RB_option1 selects the ticket mode, RB_option2 the online mode and RB_option3 the
        /// undefined mode, as mapped in RadioButton_CheckedChanged; only the first two have a
        /// CheckedChanged handler wired.
        /// </summary>
        public RadioButton RB_option1;
        public RadioButton RB_option2;
        public RadioButton RB_option3;
        private Label dash4;
        private Label dash3;
        private Label dash2;
        private Label dash1;
        /// <summary>
        /// The five ticket segment boxes run left to right from TB_ticket1 to TB_ticket5; a segment
        /// counts only at exactly five characters after trimming.
        /// </summary>
        private TextBox TB_ticket4;
        private TextBox TB_ticket5;
        private TextBox TB_ticket3;
        private TextBox TB_ticket2;
        private TextBox TB_ticket1;
        private Label Label_warning;
        #endregion

        //-----------------------------------------------------------------------------
        /// <summary>
        /// constructor
        /// </summary>
        public SelectLicenseTypePage()
        {
            InitializeComponent();
            headerLabel.Text = "~ChooseLicensingType";
            infoLabel.Text = "~InstructionChooseLicensingType";
        }

        #region UI helper methods

        //-----------------------------------------------------------------------------
        private bool CheckTicketAndOnlineLicensesTextBoxes()
        {
            // Returns whether all five ticket boxes are complete, whatever the mode, and as side
            // effects sets WizardFrame.ticket and the Next button state for the current
            // licenseType.
            bool allTextBoxesHasValidLength = false;
            // Each box is trimmed before its length is checked, so ' ABCDE ' counts as five; the
            // joined ticket is written only when all five pass, otherwise WizardFrame.ticket keeps
            // its last value.
            if (TB_ticket1.Text.Trim().Length == 5 &&
                TB_ticket2.Text.Trim().Length == 5 &&
                TB_ticket3.Text.Trim().Length == 5 &&
                TB_ticket4.Text.Trim().Length == 5 &&
                TB_ticket5.Text.Trim().Length == 5)
            {
                allTextBoxesHasValidLength = true;
                WizardFrame.ticket = CombineTicketFromTextboxes();
            }
            else
            {
                allTextBoxesHasValidLength = false;
            }
            if (WizardFrame.licenseType == WizardFrame.LicenseType.OnlineLicense)
            {
                // Both names need at least four characters after trimming, because the test is
                // length greater than 3; for example, group 'abcd' with user 'abc' fails on the
                // user.
                if (TB_group.Text.Trim().Length > 3 && TB_user.Text.Trim().Length > 3)
                {
                    Label_warning.Hide();
                    nextButton.Enabled = true;
                }
                else
                {
                    // The user field is named if it is short, otherwise the group field, so when
                    // both are too short only the user field is reported.
                    string field =
                        WizardFrame.GetTranslation(TB_user.Text.Trim().Length < 4 ? "~User_Display_Name" : "~Groupname");
                    string strMessage = WizardFrame.GetTranslation("~The_0_should_consist_of_at_least_1_characters_");
                    // Both placeholder styles, '#0#'/'#1#' and '{0}'/'{1}', are replaced, so the
                    // translated template may use either; the field name goes in single quotes and
                    // the minimum length as 4.
                    strMessage = strMessage.Replace("#1#", "4");
                    strMessage = strMessage.Replace("{1}", "4");
                    strMessage = strMessage.Replace("#0#", "'" + field + "'");
                    strMessage = strMessage.Replace("{0}", "'" + field + "'");
                    Label_warning.Text = strMessage;
                    Label_warning.Show();
                    nextButton.Enabled = false;
                }
            }
            else if (WizardFrame.licenseType == WizardFrame.LicenseType.TicketFullVersion)
            {
                // In ticket mode Next is enabled only when all five segments are complete, and
                // focus then jumps to Next.
                nextButton.Enabled = allTextBoxesHasValidLength;
                if (allTextBoxesHasValidLength)
                {
                    nextButton.Focus();
                }
            }
            else
            {
                nextButton.Enabled = true;
                nextButton.Focus();
            }
            return allTextBoxesHasValidLength;
        }
        //-----------------------------------------------------------------------------
        private void SetEnabledFlags()
        {
            if (WizardFrame.licenseType == WizardFrame.LicenseType.OnlineLicense)
            {
                TB_ticket1.Enabled = false;
                TB_ticket2.Enabled = false;
                TB_ticket3.Enabled = false;
                TB_ticket4.Enabled = false;
                TB_ticket5.Enabled = false;

                Label_group.Enabled = true;
                Label_user.Enabled = true;
                TB_group.Enabled = true;
                TB_user.Enabled = true;
                
                // Next starts disabled, and the check below enables it again if the names already
                // present are long enough.
                nextButton.Enabled = false;  // until valid user name and group name are inserted

                // Only the online mode sets codeMeterNeeded to false; the undefined and ticket
                // modes set it to true.
                WizardFrame.codeMeterNeeded = false;
                CheckTicketAndOnlineLicensesTextBoxes();
            }
            else if (WizardFrame.licenseType == WizardFrame.LicenseType.Undefined)
            {
                TB_ticket1.Enabled = false;
                TB_ticket2.Enabled = false;
                TB_ticket3.Enabled = false;
                TB_ticket4.Enabled = false;
                TB_ticket5.Enabled = false;

                Label_group.Enabled = false;
                Label_user.Enabled = false;
                TB_group.Enabled = false;
                TB_user.Enabled = false;

                nextButton.Enabled = true;
                nextButton.Focus();

                WizardFrame.codeMeterNeeded = true;
            }
            else
            {
                TB_ticket1.Enabled = true;
                TB_ticket2.Enabled = true;
                TB_ticket3.Enabled = true;
                TB_ticket4.Enabled = true;
                TB_ticket5.Enabled = true;

                Label_group.Enabled = false;
                Label_user.Enabled = false;
                TB_group.Enabled = false;
                TB_user.Enabled = false;

                WizardFrame.codeMeterNeeded = true;
                CheckTicketAndOnlineLicensesTextBoxes();
            }
        }
        //-----------------------------------------------------------------------------
        private string CombineTicketFromTextboxes()
        {
            // Joins the untrimmed box texts with dashes, e.g.
            // 'AAAAA','BBBBB','CCCCC','DDDDD','EEEEE' gives 'AAAAA-BBBBB-CCCCC-DDDDD-EEEEE'.
            return
                TB_ticket1.Text + "-" +
                TB_ticket2.Text + "-" +
                TB_ticket3.Text + "-" +
                TB_ticket4.Text + "-" +
                TB_ticket5.Text;
        }

        #endregion

        #region Events

        //-----------------------------------------------------------------------------
        private void SelectLicenseTypePage_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible)
                {
                    // When uninstalling, or when the product is already installed, codeMeterNeeded
                    // is cleared and the page is skipped without any license choice.
                    if (WizardFrame.cl_uninstall || WizardFrame.productInstalled)
                    {
                        WizardFrame.codeMeterNeeded = false;
                        SkipPage();
                        return;
                    }

                    if (WizardFrame.licenseType == WizardFrame.LicenseType.OnlineLicense)
                    {
                        // Setting Checked here can raise RadioButton_CheckedChanged for RB_option1
                        // and RB_option2, which rewrites licenseType from the buttons' states at
                        // that step; SetEnabledFlags below runs on whatever value licenseType
                        // holds at the end.
                        RB_option1.Checked = false;
                        RB_option2.Checked = true;
                        RB_option3.Checked = false;
                    }
                    else if (WizardFrame.licenseType == WizardFrame.LicenseType.Undefined)
                    {
                        RB_option1.Checked = false;
                        RB_option2.Checked = false;
                        RB_option3.Checked = true;
                    }
                    else
                    {
                        RB_option1.Checked = true;
                        RB_option2.Checked = false;
                        RB_option3.Checked = false;
                    }

                    SetEnabledFlags();
                }
            }
            catch
            {
            }
        }

        //-----------------------------------------------------------------------------
        private void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The handler ignores which button raised it and reads all three states. Because
            // RB_option3 has no handler, a switch to it is seen only through a sibling's
            // CheckedChanged, and with no button checked the result falls to TicketFullVersion.
            if (RB_option2.Checked)
            {
                WizardFrame.licenseType = WizardFrame.LicenseType.OnlineLicense;
            }
            else if (RB_option3.Checked)
            {
                WizardFrame.licenseType = WizardFrame.LicenseType.Undefined;
            }
            else
            {
                WizardFrame.licenseType = WizardFrame.LicenseType.TicketFullVersion;
            }

            SetEnabledFlags();
        }

        //-----------------------------------------------------------------------------
        private void TB_ticket1_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // A first box longer than five characters is taken as a pasted full ticket: it is
                // split on '-' and the trimmed parts are spread over the boxes, so
                // 'AAAAA-BBBBB-CCCCC-DDDDD-EEEEE' puts five characters in each; parts beyond the
                // fifth are ignored.
                if (TB_ticket1.Text.Length > 5)
                {
                    string[] ticketSegments = TB_ticket1.Text.Split('-');

                    for (int segmentNr = 0; segmentNr < ticketSegments.Length; segmentNr++)
                    {
                        switch (segmentNr)
                        {
                            case 0:
                                // Assigning TB_ticket1.Text raises this handler again with the
                                // first part, which ends there once that part is five characters
                                // or fewer; filling the other boxes runs their handlers too,
                                // moving focus.
                                TB_ticket1.Text = ticketSegments[0].Trim();
                                break;
                            case 1:
                                TB_ticket2.Text = ticketSegments[1].Trim();
                                break;
                            case 2:
                                TB_ticket3.Text = ticketSegments[2].Trim();
                                break;
                            case 3:
                                TB_ticket4.Text = ticketSegments[3].Trim();
                                break;
                            case 4:
                                TB_ticket5.Text = ticketSegments[4].Trim();
                                break;
                        }
                    }
                }

                // Focus advances to the second box only while the ticket is incomplete and this
                // segment has five characters; a complete ticket leaves focus where the check put
                // it.
                if (!CheckTicketAndOnlineLicensesTextBoxes() && TB_ticket1.Text.Trim().Length == 5)
                {
                    TB_ticket2.Focus();
                }
            }
            catch
            {
            }
        }
        //-----------------------------------------------------------------------------
        private void TB_ticket2_TextChanged(object sender, EventArgs e)
        {
            CheckTicketAndOnlineLicensesTextBoxes();
            if (TB_ticket2.Text.Trim().Length == 5)
            {
                TB_ticket3.Focus();
            }
        }
        //-----------------------------------------------------------------------------
        private void TB_ticket3_TextChanged(object sender, EventArgs e)
        {
            CheckTicketAndOnlineLicensesTextBoxes();
            if (TB_ticket3.Text.Trim().Length == 5)
            {
                TB_ticket4.Focus();
            }
        }
        //-----------------------------------------------------------------------------
        private void TB_ticket4_TextChanged(object sender, EventArgs e)
        {
            CheckTicketAndOnlineLicensesTextBoxes();
            if (TB_ticket4.Text.Trim().Length == 5)
            {
                TB_ticket5.Focus();
            }
        }
        //-----------------------------------------------------------------------------
        private void TB_ticket5_TextChanged(object sender, EventArgs e)
        {
            // The last box has nowhere to move; in ticket mode a complete ticket moves focus to
            // Next through the check.
            CheckTicketAndOnlineLicensesTextBoxes();
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// go to next setup stage
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void nextButton_Click(object sender, EventArgs e)
        {
            try
            {
                // WizardFrame.ticket may have been set by a complete ticket typed while another
                // mode was selected, so it is blanked unless the ticket mode is chosen.
                if (WizardFrame.licenseType != WizardFrame.LicenseType.TicketFullVersion)
                {
                    WizardFrame.ticket = "";
                }

                if (WizardFrame.licenseType == WizardFrame.LicenseType.OnlineLicense)
                {
                    // The online names are stored untrimmed, as typed, and are blanked for every
                    // other mode.
                    WizardFrame.onlineGroup = TB_group.Text;
                    WizardFrame.onlineUser = TB_user.Text;
                }
                else
                {
                    WizardFrame.onlineGroup = "";
                    WizardFrame.onlineUser = "";
                }

                base.nextButton_Click(sender, e);
            }
            catch
            {
            }
        }

        #endregion

        //-----------------------------------------------------------------------------
        private void TB_group_TextChanged(object sender, EventArgs e)
        {
            // This handler is also wired to TB_user.TextChanged in InitializeComponent, so both
            // online name boxes share this check.
            CheckTicketAndOnlineLicensesTextBoxes();
        }

        #region internal helper methods

        //-----------------------------------------------------------------------------
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if ((components != null))
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.RB_option1 = new System.Windows.Forms.RadioButton();
            this.RB_option2 = new System.Windows.Forms.RadioButton();
            this.RB_option3 = new System.Windows.Forms.RadioButton();
            this.dash4 = new System.Windows.Forms.Label();
            this.dash3 = new System.Windows.Forms.Label();
            this.dash2 = new System.Windows.Forms.Label();
            this.dash1 = new System.Windows.Forms.Label();
            this.TB_ticket4 = new System.Windows.Forms.TextBox();
            this.TB_ticket5 = new System.Windows.Forms.TextBox();
            this.TB_ticket3 = new System.Windows.Forms.TextBox();
            this.TB_ticket2 = new System.Windows.Forms.TextBox();
            this.TB_ticket1 = new System.Windows.Forms.TextBox();
            this.Label_group = new System.Windows.Forms.Label();
            this.TB_group = new System.Windows.Forms.TextBox();
            this.TB_user = new System.Windows.Forms.TextBox();
            this.Label_user = new System.Windows.Forms.Label();
            this.Label_warning = new System.Windows.Forms.Label();
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.Label_warning);
            this.mainPanel.Controls.Add(this.TB_user);
            this.mainPanel.Controls.Add(this.Label_user);
            this.mainPanel.Controls.Add(this.TB_group);
            this.mainPanel.Controls.Add(this.Label_group);
            this.mainPanel.Controls.Add(this.dash4);
            this.mainPanel.Controls.Add(this.dash3);
            this.mainPanel.Controls.Add(this.dash2);
            this.mainPanel.Controls.Add(this.dash1);
            this.mainPanel.Controls.Add(this.TB_ticket4);
            this.mainPanel.Controls.Add(this.TB_ticket5);
            this.mainPanel.Controls.Add(this.TB_ticket3);
            this.mainPanel.Controls.Add(this.TB_ticket2);
            this.mainPanel.Controls.Add(this.TB_ticket1);
            this.mainPanel.Controls.Add(this.RB_option3);
            this.mainPanel.Controls.Add(this.RB_option2);
            this.mainPanel.Controls.Add(this.RB_option1);
            // 
            // RB_option1
            // 
            this.RB_option1.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.RB_option1.Checked = true;
            this.RB_option1.Location = new System.Drawing.Point(29, 8);
            this.RB_option1.Name = "RB_option1";
            this.RB_option1.Size = new System.Drawing.Size(442, 27);
            this.RB_option1.TabIndex = 0;
            this.RB_option1.TabStop = true;
            this.RB_option1.Text = "~OptionFullVersionWithTicketNumber";
            this.RB_option1.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.RB_option1.UseVisualStyleBackColor = true;
            this.RB_option1.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // RB_option2
            // 
            this.RB_option2.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.RB_option2.Location = new System.Drawing.Point(29, 83);
            this.RB_option2.Name = "RB_option2";
            this.RB_option2.Size = new System.Drawing.Size(442, 27);
            this.RB_option2.TabIndex = 1;
            this.RB_option2.Text = "~OptionOnlineLicense";
            this.RB_option2.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.RB_option2.UseVisualStyleBackColor = true;
            this.RB_option2.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
            // 
            // RB_option3
            // 
            this.RB_option3.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.RB_option3.Location = new System.Drawing.Point(29, 186);
            this.RB_option3.Name = "RB_option3";
            this.RB_option3.Size = new System.Drawing.Size(442, 27);
            this.RB_option3.TabIndex = 2;
            this.RB_option3.Text = "~OptionLicenseTypeUndefined";
            this.RB_option3.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.RB_option3.UseVisualStyleBackColor = true;
            // 
            // dash4
            // 
            this.dash4.AutoSize = true;
            this.dash4.Location = new System.Drawing.Point(384, 44);
            this.dash4.Name = "dash4";
            this.dash4.Size = new System.Drawing.Size(10, 13);
            this.dash4.TabIndex = 17;
            this.dash4.Text = "-";
            this.dash4.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dash3
            // 
            this.dash3.AutoSize = true;
            this.dash3.Location = new System.Drawing.Point(292, 44);
            this.dash3.Name = "dash3";
            this.dash3.Size = new System.Drawing.Size(10, 13);
            this.dash3.TabIndex = 16;
            this.dash3.Text = "-";
            this.dash3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dash2
            // 
            this.dash2.AutoSize = true;
            this.dash2.Location = new System.Drawing.Point(200, 44);
            this.dash2.Name = "dash2";
            this.dash2.Size = new System.Drawing.Size(10, 13);
            this.dash2.TabIndex = 15;
            this.dash2.Text = "-";
            this.dash2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dash1
            // 
            this.dash1.AutoSize = true;
            this.dash1.Location = new System.Drawing.Point(108, 44);
            this.dash1.Name = "dash1";
            this.dash1.Size = new System.Drawing.Size(10, 13);
            this.dash1.TabIndex = 14;
            this.dash1.Text = "-";
            this.dash1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TB_ticket4
            // 
            this.TB_ticket4.Location = new System.Drawing.Point(305, 41);
            this.TB_ticket4.Name = "TB_ticket4";
            this.TB_ticket4.Size = new System.Drawing.Size(75, 20);
            this.TB_ticket4.TabIndex = 12;
            this.TB_ticket4.TextChanged += new System.EventHandler(this.TB_ticket4_TextChanged);
            // 
            // TB_ticket5
            // 
            this.TB_ticket5.Location = new System.Drawing.Point(397, 41);
            this.TB_ticket5.Name = "TB_ticket5";
            this.TB_ticket5.Size = new System.Drawing.Size(75, 20);
            this.TB_ticket5.TabIndex = 13;
            this.TB_ticket5.TextChanged += new System.EventHandler(this.TB_ticket5_TextChanged);
            // 
            // TB_ticket3
            // 
            this.TB_ticket3.Location = new System.Drawing.Point(213, 41);
            this.TB_ticket3.Name = "TB_ticket3";
            this.TB_ticket3.Size = new System.Drawing.Size(75, 20);
            this.TB_ticket3.TabIndex = 11;
            this.TB_ticket3.TextChanged += new System.EventHandler(this.TB_ticket3_TextChanged);
            // 
            // TB_ticket2
            // 
            this.TB_ticket2.Location = new System.Drawing.Point(121, 41);
            this.TB_ticket2.Name = "TB_ticket2";
            this.TB_ticket2.Size = new System.Drawing.Size(75, 20);
            this.TB_ticket2.TabIndex = 10;
            this.TB_ticket2.TextChanged += new System.EventHandler(this.TB_ticket2_TextChanged);
            // 
            // TB_ticket1
            // 
            this.TB_ticket1.Location = new System.Drawing.Point(29, 41);
            this.TB_ticket1.Name = "TB_ticket1";
            this.TB_ticket1.Size = new System.Drawing.Size(75, 20);
            this.TB_ticket1.TabIndex = 9;
            this.TB_ticket1.TextChanged += new System.EventHandler(this.TB_ticket1_TextChanged);
            // 
            // Label_group
            // 
            this.Label_group.Location = new System.Drawing.Point(29, 110);
            this.Label_group.Name = "Label_group";
            this.Label_group.Size = new System.Drawing.Size(178, 13);
            this.Label_group.TabIndex = 18;
            this.Label_group.Text = "~Groupname";
            this.Label_group.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // TB_group
            // 
            this.TB_group.Location = new System.Drawing.Point(213, 107);
            this.TB_group.Name = "TB_group";
            this.TB_group.Size = new System.Drawing.Size(258, 20);
            this.TB_group.TabIndex = 19;
            this.TB_group.TextChanged += new System.EventHandler(this.TB_group_TextChanged);
            // 
            // TB_user
            // 
            this.TB_user.Location = new System.Drawing.Point(213, 141);
            this.TB_user.Name = "TB_user";
            this.TB_user.Size = new System.Drawing.Size(258, 20);
            this.TB_user.TabIndex = 21;
            this.TB_user.TextChanged += new System.EventHandler(this.TB_group_TextChanged);
            // 
            // Label_user
            // 
            this.Label_user.Location = new System.Drawing.Point(29, 144);
            this.Label_user.Name = "Label_user";
            this.Label_user.Size = new System.Drawing.Size(178, 13);
            this.Label_user.TabIndex = 20;
            this.Label_user.Text = "~User_Display_Name";
            this.Label_user.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Label_warning
            // 
            this.Label_warning.ForeColor = System.Drawing.Color.Red;
            this.Label_warning.Location = new System.Drawing.Point(29, 170);
            this.Label_warning.Name = "Label_warning";
            this.Label_warning.Size = new System.Drawing.Size(441, 13);
            this.Label_warning.TabIndex = 22;
            this.Label_warning.Text = "~Warning";
            this.Label_warning.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Label_warning.Visible = false;
            // 
            // SelectLicenseTypePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 370);
            this.Name = "SelectLicenseTypePage";
            this.Text = "TicketOrProductIdPage";
            this.VisibleChanged += new System.EventHandler(this.SelectLicenseTypePage_VisibleChanged);
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
