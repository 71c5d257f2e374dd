/*
 * Wizard page where the user chooses between a full installation and a network-client link. The
 * choice lives in WizardFrame.fullInstallation, so it survives moving back and forth between
 * pages. Next either takes the normal next step or jumps straight to the installed-product folder
 * page.
 */
using System;
using System.Drawing;

namespace Bootstrapper
{
	/// <summary>
	/// Wizard page for setup routine
	/// </summary>
	public class FullInstallOrLinkPage : TwoOptionsPage
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public FullInstallOrLinkPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			headerLabel.Text = "~SelectInstallationType";
			infoLabel.Text = "~InstructionInstallAppOrLink";
			option1RadioButton.Text = "~OptionFullInstallation";
			option2RadioButton.Text = "~OptionJustNetworkClientInstallation";
		}

		private void FullInstallOrLinkPage_VisibleChanged(object sender, EventArgs e)
		{
			try
			{
				if(Visible)
				{
					// An existing product or a command-line uninstall leaves nothing to choose, so
					// the page is skipped.
					if(WizardFrame.productInstalled || WizardFrame.cl_uninstall)
					{	
						SkipPage();
						return;
					}
					// Both buttons are set from the stored flag, so a returning user sees their
					// earlier choice.
					option1RadioButton.Checked = WizardFrame.fullInstallation;
					
					option2RadioButton.Checked = !WizardFrame.fullInstallation;
				}
			}
			catch
			{
			}
		}

		private void option1RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// The flag follows option 1 alone, and only this button's event is wired.
			WizardFrame.fullInstallation = option1RadioButton.Checked;
		}

		protected override void nextButton_Click(object sender, EventArgs e)
		{
			try
			{
				if(WizardFrame.fullInstallation)
				{
					base.nextButton_Click(sender, e);
				}
				else
				{
					// The network-client path bypasses the base navigation and hides this page
					// itself.
					WizardFrame.selectInstalledProductFolderPage.Show();
					this.Hide();
				}
			}
			catch
			{
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.header.SuspendLayout();
			this.footer.SuspendLayout();
			this.infoPanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// option1RadioButton
			// 
			this.option1RadioButton.CheckedChanged += new System.EventHandler(this.option1RadioButton_CheckedChanged);
			// 
			// FullInstallOrLinkPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(500, 370);
			this.Name = "FullInstallOrLinkPage";
			this.VisibleChanged += new System.EventHandler(this.FullInstallOrLinkPage_VisibleChanged);
			this.header.ResumeLayout(false);
			this.header.PerformLayout();
			this.footer.ResumeLayout(false);
			this.footer.PerformLayout();
			this.infoPanel.ResumeLayout(false);
			this.mainPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
