// Stand-in for FluidToolsWizard.WizardFrame, the external licence activation wizard, which can't
// be had here. It shows the tickets and the language it was handed; activation is always refused.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FluidToolsWizard
{
    public class WizardFrame : Form
    {
        public delegate void HelpDelegateType(string lang, string helpId);

        public static List<string> ticketIds = new List<string>();

        private readonly Label infoLabel = new Label { Location = new Point(12, 12), Size = new Size(360, 90), Name = "infoLabel" };
        private readonly Label resultLabel = new Label { Location = new Point(12, 110), Size = new Size(360, 40), Name = "resultLabel" };
        private readonly Button activateButton = new Button { Text = "Activate", Location = new Point(12, 160), Size = new Size(100, 25), Name = "activateButton" };
        private readonly Button helpButton = new Button { Text = "Help", Location = new Point(160, 160), Size = new Size(80, 25), Name = "helpButton", Enabled = false };
        private readonly Button closeButton = new Button { Text = "Close", Location = new Point(272, 160), Size = new Size(100, 25), Name = "closeButton", DialogResult = DialogResult.Cancel };
        private HelpDelegateType helpDelegate;

        public string StartLang { get; set; }

        public bool CalledFromFluidSIM { get; set; }

        public HelpDelegateType HelpDelegate
        {
            set { helpDelegate = value; helpButton.Enabled = value != null; }
        }

        public WizardFrame()
        {
            Text = "Licence activation (stand-in)";
            ClientSize = new Size(384, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Controls.AddRange(new Control[] { infoLabel, resultLabel, activateButton, helpButton, closeButton });
            CancelButton = closeButton;
            activateButton.Click += (sender, e) => resultLabel.Text = "Activation refused: this is the activation wizard's stand-in.";
            helpButton.Click += (sender, e) => helpDelegate(StartLang, null);
            Load += (sender, e) => infoLabel.Text = "Language: " + StartLang + Environment.NewLine
                + "Tickets: " + (ticketIds.Count == 0 ? "(none)" : string.Join(", ", ticketIds));
        }
    }
}
