/*
 * Marks CodeMeter as needed whenever this installation page is shown, ahead of the base page's own
 * visibility handling.
 */
using System;
using System.Windows.Forms;

namespace Bootstrapper
{
    public class CodeMeterForActivationInstallationPage : CodeMeterInstallationPage
    {
    
        public CodeMeterForActivationInstallationPage()
        {
            // Re-adding the base handler last makes it run after the flag is set, since event
            // handlers fire in subscription order.
            VisibleChanged -= CodeMeterInstallationPage_VisibleChanged;
            VisibleChanged += CodeMeterForActivationInstallationPage_VisibleChanged;
            VisibleChanged += CodeMeterInstallationPage_VisibleChanged;
           

        }

        private void CodeMeterForActivationInstallationPage_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                if (Visible)
                {
                    WizardFrame.codeMeterNeeded = true;

                }
            }
            catch { }
        }
    }
}
