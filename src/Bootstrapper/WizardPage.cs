using System;
using System.Windows.Forms;

// ReSharper disable InconsistentNaming

namespace Bootstrapper
{
    public partial class WizardPage : Form
    {
        public string helpId;

        /// <summary>
        /// A null link hides the matching footer button, but only at first Load.
        /// </summary>
        public WizardPage previousPage;
        public WizardPage nextPage;



        public WizardPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The direction is recorded even when there is no previous page, because SkipPage reads it
        /// later.
        /// </summary>
        protected virtual void previousButton_Click(object sender, EventArgs e)
        {
            WizardFrame.isNavigationDirNext = false;

            if (this.previousPage != null)
            {
                this.Hide();

                this.previousPage.Show();
            }
        }

        protected virtual void nextButton_Click(object sender, EventArgs e)
        {
            WizardFrame.isNavigationDirNext = true;

            if (this.nextPage != null)
            {
                this.Hide();

                this.nextPage.Show();
            }
        }

        /// <summary>
        /// Keeps the frame-wide flag in step with this page's button.
        /// </summary>
        protected void SetQuitButtonEnabledFlag(bool flag)
        {
            quitButton.Enabled = flag;
            WizardFrame.isQuitButtonEnabled = flag;
        }

        /// <summary>
        /// A skipped page passes the user on in the direction they were moving. The neighbour in
        /// that direction must not be null. The switch waits until the showing that called it is
        /// done: under Mono a page hidden while it is still being shown stays drawn.
        /// </summary>
        protected void SkipPage()
        {
            BeginInvoke(new MethodInvoker(PassOn));
        }

        void PassOn()
        {
            this.Hide();

            if(WizardFrame.isNavigationDirNext)
            {
                this.nextPage.Show();
            }
            else
            {
                this.previousPage.Show();
            }
        }

        protected virtual void quitButton_Click(object sender, EventArgs e)
        {
            WizardFrame.frame.Close();
        }

        /// <summary>
        /// Load fires only once per form, so links set after the first show do not change button
        /// visibility.
        /// </summary>
        private void WizardPage_Load(object sender, EventArgs e)
        {
            // The frame's help button is turned on only when a help handler exists and this page
            // has a helpId.
            if (WizardFrame.frame != null && WizardFrame.helpDelegate != null && helpId != null)
                WizardFrame.frame.HelpButton = true;

            if (this.previousPage == null)
            {
                this.previousButton.Visible = false;
            }
            if (this.nextPage == null)
            {
                this.nextButton.Visible = false;
            }
        }

        protected void WizardPage_VisibleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Passes the current language code and this page's helpId to the help handler.
        /// </summary>
        public void ButtonHelp_Click(object sender, EventArgs e)
        {
            if (WizardFrame.helpDelegate != null)
                WizardFrame.helpDelegate(WizardFrame.translationTable.currentLanguage.langXmlCode, helpId);
        }
    }
}
