/*
 * Welcome page offering up to four task buttons, chosen at construction from WizardFrame flags and
 * laid out to suit how many there are. The task for each button is stored in buttonTask at the
 * same index as the button, so a click looks up its task and DoButtonTask shows the matching page.
 * Button captions come from the translation table each time the page becomes visible or the
 * language changes. The language combo box, filled on Load, switches WizardFrame's current
 * language and re-translates both the frame and these captions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Bootstrapper
{
    public partial class WelcomePage : WizardPage
    {
        /// <summary>
        /// Actions a welcome button can stand for; buttonTask maps each button index to one of
        /// them.
        /// </summary>
        public enum ButtonTask { NONE, START_FROM_STICK, INSTALL_PRODUCT, UPDATE_PRODUCT, UNINSTALL_PRODUCT, INSTALL_CODEMETER_SERVER, UPDATE_STICK, ACTIVATE_LICENSE};
        /// <summary>
        /// Number of filled buttonTask slots, which is also the number of visible buttons. The
        /// constructor always adds install or update and adds up to three conditional tasks, so
        /// this is 1 to 4, matching the array size.
        /// </summary>
        private int numOfbuttonTasks = 0;
        /// <summary>
        /// Slots past numOfbuttonTasks keep the default NONE; their buttons are hidden by the
        /// arrange methods.
        /// </summary>
        private ButtonTask[] buttonTask = new ButtonTask[4];
        /// <summary>
        /// Indexed views of the designer controls, kept parallel to buttonTask so SetTexts can loop
        /// by index.
        /// </summary>
        private Button[] button;
        private Label[] buttonInfo; 

        /// <summary>
        /// When true, the next time the page becomes visible it clears itself and calls
        /// nextButton_Click once, as if Next had been pressed.
        /// </summary>
        public bool autoNext = false;

        public WelcomePage()
        {
            InitializeComponent();
            this.infoLabel.Visible = false;
            this.nextButton.Visible = false;
            button = new Button[] { this.button0, this.button1, this.button2, this.button3 };
            buttonInfo = new Label[] { this.button0InfoTxt, this.button1InfoTxt, this.button2InfoTxt, this.button3InfoTxt };

            // Tasks fill buttons from the top in this order, so a start-from-stick button, when
            // present, is always button0.
            if (WizardFrame.startFromStick)
                buttonTask[numOfbuttonTasks++] = ButtonTask.START_FROM_STICK;

            // Exactly one of update or install is always added, so there is never zero buttons.
            if (WizardFrame.productInstalled)
                buttonTask[numOfbuttonTasks++] = ButtonTask.UPDATE_PRODUCT;
            else
                buttonTask[numOfbuttonTasks++] = ButtonTask.INSTALL_PRODUCT;

            if (WizardFrame.installLicenseServerTaskAvailable)
                buttonTask[numOfbuttonTasks++] = ButtonTask.INSTALL_CODEMETER_SERVER;

            if (WizardFrame.useActivationWizard)
                buttonTask[numOfbuttonTasks++] = ButtonTask.ACTIVATE_LICENSE;

            // A count of 4 reaches the final else; a count of 0 cannot occur because of the
            // install or update task above.
            if (numOfbuttonTasks == 1)
                Arrange1VisibleButton();
            else if (numOfbuttonTasks == 2)
                Arrange2VisibleButtons();
            else if (numOfbuttonTasks == 3)
                Arrange3VisibleButtons();
            else
                Arrange4VisibleButtons();

            this.headerLabel.Text = "~TabPageWelcome";
            // This label is not a translation key; it names the choice in several languages at
            // once.
            this.languageslabel.Text = "Language / Sprache / Idioma / Langue";
        }

        /// <summary>
        /// Layouts for fewer buttons spread the rows over the main panel and enlarge info labels
        /// from the designer's 45 px to 56 px. Buttons beyond the count are hidden.
        /// </summary>
        private void Arrange1VisibleButton()
        {
            button0.Location = new System.Drawing.Point(12, 46);
            button0.Size = new System.Drawing.Size(211, 23);

            button0InfoTxt.Location = new System.Drawing.Point(241, 29);
            button0InfoTxt.Size = new System.Drawing.Size(247, 56);

            this.button1.Visible = false;
            this.button1InfoTxt.Visible = false;

            this.button2.Visible = false;
            this.button2InfoTxt.Visible = false;

            this.button3.Visible = false;
            this.button3InfoTxt.Visible = false;
        }

        /// <summary>
        /// The two rows sit at y 46 and 132, 86 px apart. Each label starts 17 px above its button,
        /// which centres the 56 px label on the 23 px button.
        /// </summary>
        private void Arrange2VisibleButtons()
        {
            button0.Location = new System.Drawing.Point(12, 46);
            button0.Size = new System.Drawing.Size(211, 23);

            button0InfoTxt.Location = new System.Drawing.Point(241, 29);
            button0InfoTxt.Size = new System.Drawing.Size(247, 56);

            button1.Location = new System.Drawing.Point(12, 132);
            button1.Size = new System.Drawing.Size(211, 23);

            button1InfoTxt.Location = new System.Drawing.Point(241, 115);
            button1InfoTxt.Size = new System.Drawing.Size(247, 56);

            this.button2.Visible = false;
            this.button2InfoTxt.Visible = false;

            this.button3.Visible = false;
            this.button3InfoTxt.Visible = false;
        }

        /// <summary>
        /// The three rows sit at y 26, 96 and 166, 70 px apart, with the same 17 px label offset.
        /// </summary>
        private void Arrange3VisibleButtons()
        {
            button0.Location = new System.Drawing.Point(12, 26);
            button0.Size = new System.Drawing.Size(211, 23);

            button0InfoTxt.Location = new System.Drawing.Point(241, 9);
            button0InfoTxt.Size = new System.Drawing.Size(247, 56);

            button1.Location = new System.Drawing.Point(12, 96);
            button1.Size = new System.Drawing.Size(211, 23);

            button1InfoTxt.Location = new System.Drawing.Point(241, 79);
            button1InfoTxt.Size = new System.Drawing.Size(247, 56);

            button2.Location = new System.Drawing.Point(12, 166);
            button2.Size = new System.Drawing.Size(211, 23);

            button2InfoTxt.Location = new System.Drawing.Point(241, 149);
            button2InfoTxt.Size = new System.Drawing.Size(247, 56);

            this.button3.Visible = false;
            this.button3InfoTxt.Visible = false;
        }

        /// <summary>
        /// Repeats the designer layout: rows at 12, 69, 126 and 183 (57 px apart), with 45 px
        /// labels starting 11 px above each button.
        /// </summary>
        private void Arrange4VisibleButtons()
        {
            button0.Location = new System.Drawing.Point(12, 12);
            button0.Size = new System.Drawing.Size(211, 23);

            button0InfoTxt.Location = new System.Drawing.Point(241, 1);
            button0InfoTxt.Size = new System.Drawing.Size(247, 45);

            button1.Location = new System.Drawing.Point(12, 69);
            button1.Size = new System.Drawing.Size(211, 23);

            button1InfoTxt.Location = new System.Drawing.Point(241, 58);
            button1InfoTxt.Size = new System.Drawing.Size(247, 45);

            this.button2.Location = new System.Drawing.Point(12, 126);
            this.button2.Size = new System.Drawing.Size(211, 23);

            this.button2InfoTxt.Location = new System.Drawing.Point(241, 115);
            this.button2InfoTxt.Size = new System.Drawing.Size(247, 45);

            this.button3.Location = new System.Drawing.Point(12, 183);
            this.button3.Size = new System.Drawing.Size(211, 23);

            this.button3InfoTxt.Location = new System.Drawing.Point(241, 172);
            this.button3InfoTxt.Size = new System.Drawing.Size(247, 45);
        }

        /// <summary>
        /// Sets the caption and info text of the first numOfbuttonTasks buttons in the current
        /// language. The product name is translated separately and substituted for the literal
        /// product word inside each translated string.
        /// </summary>
        private void SetTexts()
        {
            string productName = WizardFrame.GetTranslation(WizardFrame.productName);

            for (int i = 0; i < numOfbuttonTasks; i++)
            {
                Button b = button[i];
                Label l = buttonInfo[i];

                if (this.buttonTask[i] == ButtonTask.INSTALL_PRODUCT)
                {
                    b.Text = WizardFrame.GetTranslation("~ButtonInstallFluidDraw").Replace("FluidDraw", productName);
                    l.Text = WizardFrame.GetTranslation("~InfoInstallsFluidDraw").Replace("FluidDraw", productName);
                }
                else if (this.buttonTask[i] == ButtonTask.UPDATE_PRODUCT)
                {
                    // Update reuses the install strings, substituting the product name followed by
                    // " Update" for the product word.
                    b.Text = WizardFrame.GetTranslation("~ButtonInstallFluidDraw").Replace("FluidDraw", productName + " Update");
                    l.Text = WizardFrame.GetTranslation("~InfoInstallsFluidDraw").Replace("FluidDraw", productName + " Update");
                }
                else if (this.buttonTask[i] == ButtonTask.UNINSTALL_PRODUCT)
                {
                    b.Text = WizardFrame.GetTranslation("~ButtonUninstallFluidDraw").Replace("FluidDraw", productName);
                    l.Text = WizardFrame.GetTranslation("~InfoUninstallsFluidDraw").Replace("FluidDraw", productName);
                }
                else if (this.buttonTask[i] == ButtonTask.INSTALL_CODEMETER_SERVER)
                {
                    b.Text = WizardFrame.GetTranslation("~ButtonInstallLicenseServer");
                    l.Text = WizardFrame.GetTranslation("~InstallLicenseServerInfoText");
                }
                else if (this.buttonTask[i] == ButtonTask.ACTIVATE_LICENSE)
                {
                    // Trailing dots are trimmed from the button caption only, not from the info
                    // text.
                    b.Text = WizardFrame.GetTranslation("~ButtonActivateLicense").TrimEnd('.');
                    l.Text = WizardFrame.GetTranslation("~ActivateLicenseInfoText");
                }
            }
        }

        private void languageComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // The combo items are the Languages array in the same order (added in
            // WelcomePage_Load), so SelectedIndex indexes it directly. Any exception is swallowed,
            // leaving whichever language was assigned last.
            try
            {
                // set internal language to english - so that, if one of the following translations fail, english is the default fallback
                WizardFrame.translationTable.currentLanguage = WizardFrame.translationTable.Languages[WizardFrame.translationTable.IndexOfEnglish];

                // switch to selected language
                if ((this.languageComboBox.SelectedIndex >= 0) && (this.languageComboBox.SelectedIndex < WizardFrame.translationTable.Languages.Length))
                    WizardFrame.translationTable.currentLanguage = WizardFrame.translationTable.Languages[this.languageComboBox.SelectedIndex];

                // Refreshes the frame's translated texts first, then this page's button captions.
                WizardFrame.frame.ChangeLanguage();
                this.SetTexts();
            }
            catch { }

        }

        /// <summary>
        /// Runs on both show and hide; only showing does anything.
        /// </summary>
        private void WelcomePage_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                // This is set before SkipPage, because PassOn reads it to move forward to nextPage
                // rather than back.
                WizardFrame.isNavigationDirNext = true;
                // With the command-line uninstall flag, the page marks uninstallation and passes
                // straight on without showing its buttons.
                if (WizardFrame.cl_uninstall)
                {
                    WizardFrame.uninstallProduct = true;
                    this.SkipPage();
                }
                else
                {
                    // Captions are refreshed on every show so they match the current language.
                    SetTexts();

                    if (autoNext == true)
                    {
                        // The flag is cleared before advancing, so returning to this page later
                        // does not advance again.
                        autoNext = false;

                        nextButton_Click(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the combo with the language list, selects English, then reselects the language
        /// that was current before Load.
        /// </summary>
        private void WelcomePage_Load(object sender, EventArgs e)
        {
            if (WizardFrame.translationTable.Languages != null)
            {
                // The code must be read first. Each SelectedIndex assignment raises
                // SelectedValueChanged, which changes currentLanguage, so selecting English would
                // overwrite it. A null current language gives a null code.
                string oldCode = WizardFrame.translationTable.currentLanguage?.langXmlCode;
                this.languageComboBox.Items.AddRange(WizardFrame.translationTable.Languages);
                // set english as default
                this.languageComboBox.SelectedIndex = WizardFrame.translationTable.IndexOfEnglish;
                // now select current language again
                for (int i = 0; i < WizardFrame.translationTable.Languages.Length; i++)
                {
                    // If no code matches, English stays selected; with duplicate codes, the last
                    // match wins.
                    if (WizardFrame.translationTable.Languages[i].langXmlCode == oldCode)
                    {
                        this.languageComboBox.SelectedIndex = i;
                    }
                }
            }
        }

        /// <summary>
        /// Each branch shows a fixed WizardFrame page rather than following nextPage.
        /// </summary>
        private void DoButtonTask(ButtonTask task)
        {
            WizardFrame.isNavigationDirNext = true;

            // Reset first so an earlier uninstall choice does not carry over into install or
            // update.
            WizardFrame.uninstallProduct = false;
            if (task == ButtonTask.INSTALL_PRODUCT)
            {
                WizardFrame.licenseAgreementPage.Show();
                this.Hide();
            }
            else if (task == ButtonTask.UPDATE_PRODUCT)
            {
                // For an all-users installation, update needs an administrator. Otherwise a
                // warning is shown and this page stays visible.
                if ((WizardFrame.allUsersInstallation == true) && (EvsaZa.Tools.IsUserAdmin() == false))
                    MessageBox.Show(WizardFrame.GetTranslation("~MessageProductNeedsAministrativePrivileges").Replace("ProductX", WizardFrame.GetTranslation(WizardFrame.productName)), WizardFrame.frame.Text, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                {
                    WizardFrame.licenseAgreementPage.Show();
                    this.Hide();
                }
            }
            else if (task == ButtonTask.UNINSTALL_PRODUCT)
            {
                if ((WizardFrame.allUsersInstallation == true) && (EvsaZa.Tools.IsUserAdmin() == false))
                    MessageBox.Show(WizardFrame.GetTranslation("~MessageUninstallNeedsAministrativePrivileges").Replace("FluidDraw", WizardFrame.GetTranslation(WizardFrame.productName)), WizardFrame.frame.Text, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                {
                    // Uninstall goes through the same license agreement page as install and
                    // differs from it only by this flag.
                    WizardFrame.uninstallProduct = true;
                    WizardFrame.licenseAgreementPage.Show();
                    this.Hide();
                }
            }
            else if (task == ButtonTask.INSTALL_CODEMETER_SERVER)
            {
                // The license-server task needs administrator rights even when
                // allUsersInstallation is false. The early return keeps this page shown.
                if (EvsaZa.Tools.IsUserAdmin() == false)
                {
                    MessageBox.Show(WizardFrame.GetTranslation("~MessageProductNeedsAministrativePrivileges").Replace("ProductX", "CodeMeter"), WizardFrame.frame.Text, System.Windows.Forms.MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                this.Hide();
                WizardFrame.codeMeterAsServerInstallationPage.Show();
            }
            else if (task == ButtonTask.ACTIVATE_LICENSE)
            {
                // License activation has no administrator check.
                this.Hide();
                WizardFrame.codeMeterForActivationInstallationPage.Show();
            }
        }

        private void button0_Click(object sender, EventArgs e)
        {
            // Each click handler runs the task stored at its button's own index.
            this.DoButtonTask(buttonTask[0]);
        }
        private void button1_Click(object sender, EventArgs e)
        {
            this.DoButtonTask(buttonTask[1]);
        }
        private void button2_Click(object sender, EventArgs e)
        {
            this.DoButtonTask(buttonTask[2]);
        }
        private void button3_Click(object sender, EventArgs e)
        {
            this.DoButtonTask(buttonTask[3]);
        }
    }
}
