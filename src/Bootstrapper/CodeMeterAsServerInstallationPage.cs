/*
 * Reuses the CodeMeter activation installation page with the inherited licenseServerInstallation
 * flag switched on.
 */
using System.Windows.Forms;

namespace Bootstrapper
{
    public class CodeMeterAsServerInstallationPage : CodeMeterForActivationInstallationPage
    {
    
        public CodeMeterAsServerInstallationPage()
        {
            licenseServerInstallation = true;
        }
    }
}
