/*
 * When shown, this page hides the main wizard frame and runs the external FluidToolsWizard dialog
 * modally. It passes the dialog the current language, any ticket, and the FluidSIM and help
 * settings, then brings the main frame back. The inherited skip flag does two jobs: it makes the
 * page pass itself over when set at entry, and it is held true while the frame is re-shown.
 */
using System;
using System.Windows.Forms;

namespace Bootstrapper
{
    public class CodemeterActivationWizardDialog : OpenExternalDialogPage
    {
        public CodemeterActivationWizardDialog()
        {
            VisibleChanged += CodemeterActivationWizardDialog_VisibleChanged;
        }

        private void CodemeterActivationWizardDialog_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible)
                {
                    if (skip){
                        SkipPage();
                        return;

                    }
                    WizardFrame.frame.Hide();
                    using (FluidToolsWizard.WizardFrame wizard = new FluidToolsWizard.WizardFrame())
                    {
                        wizard.StartLang = WizardFrame.translationTable.currentLanguage.langXmlCode;
                        wizard.StartPosition = FormStartPosition.CenterScreen;
                        if (!String.IsNullOrWhiteSpace(WizardFrame.ticket))
                        {
                            // ticketIds is static on the dialog class, so it is cleared first;
                            // this keeps only the current ticket instead of collecting entries
                            // from earlier runs.
                            FluidToolsWizard.WizardFrame.ticketIds.Clear();
                            FluidToolsWizard.WizardFrame.ticketIds.Add(WizardFrame.ticket);
                        }
                        if (WizardFrame.isFluidsimInstallation)
                        {
                            wizard.CalledFromFluidSIM = true;
                        }
                        if (WizardFrame.isHelpPdfEmbedded)
                        {
                            wizard.HelpDelegate = new FluidToolsWizard.WizardFrame.HelpDelegateType(WizardFrame.HelpCallbackFn);
                        }
                        wizard.ShowDialog();
                    }
                    // A VisibleChanged raised on this page during the re-show then takes the
                    // SkipPage path instead of opening the dialog again. The caller's skip value
                    // is restored afterwards.
                    bool temp = skip;
                    skip = true;
                    WizardFrame.frame.Show();
                    WizardFrame.frame.BringToFront();
                    skip = temp;
                }
            }
            catch { }
        }

    }
}
