/*
 * Wizard page that decides, each time it is shown, whether to offer installing the license
 * runtime, and otherwise skips itself. The show handler runs its checks in order, and the first
 * one that matches ends the handler. Next checks for admin rights, locks navigation and starts the
 * install on a BackgroundWorker. The worker stores the install return code in a field. The
 * completion handler, raised on the UI thread, reads that field, restores the controls, and then
 * advances, stays, or exits.
 */
using System;

namespace Bootstrapper
{
	/// <summary>
	/// Wizard page for setup routine
	/// </summary>
	public class CodeMeterInstallationPage : WizardPage
	{
		/// <summary>
		/// Changes three things: which version states make the page skip itself, the argument
		/// passed to InstallCodemeterRuntime, and whether a failed install lets the user continue.
		/// </summary>
		public bool licenseServerInstallation;

		/// <summary>
		/// Written by the worker and read by the completion handler. A negative value means
		/// failure. If InstallCodemeterRuntime throws, the field keeps its earlier value (0 at
		/// first), so the completion handler advances.
		/// </summary>
		private int installCodemeterRuntimeReturnCode;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		protected System.Windows.Forms.Label instructLabel;

		private System.Windows.Forms.ProgressBar progressBar;

		private System.ComponentModel.BackgroundWorker installRuntimeWorker;

		public CodeMeterInstallationPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public void CodeMeterInstallationPage_VisibleChanged(object sender, EventArgs e)
		{
			try
			{
				// The handler also runs when the page is hidden, and it only acts when the page is
				// shown.
				if (!this.Visible)
				{
					return;
				}
				
				// The labels are set before the skip checks, so they are already correct if the
				// page stays.
				headerLabel.Text = WizardFrame.GetTranslation("~InstallProductXDrivers").Replace("ProductX","CodeMeter");
				infoLabel.Text = WizardFrame.GetTranslation("~ProductXDriversAreRequired").Replace("ProductX","CodeMeter");
				instructLabel.Text = WizardFrame.GetTranslation("~ClickOnNextToInstallDrivers");

				// This command-line opt-out skips the page before any detection runs.
				if (WizardFrame.cl_no_codemeter_runtime)
				{
					SkipPage();
					return;
				}
				
				// Refreshes codeMeterNeeded and codemeterInstallationState, which the checks below
				// read.
				WizardFrame.CheckCodemeterInstallation();

				if (WizardFrame.uninstallProduct || WizardFrame.cl_uninstall ||	!WizardFrame.codeMeterNeeded)
				{
					SkipPage();
					return;
				}

				// Going back on Windows 7 skips silently; the Windows 7 dialog further down
				// appears only when moving forward.
				if (!WizardFrame.isNavigationDirNext 
					&& WizardFrame.windows7detected)
				{
					SkipPage();
					return;
				}

				// For a client install, an installed runtime that is current or newer than the
				// embedded one leaves nothing to install.
				if (!licenseServerInstallation 
					&& (WizardFrame.codemeterInstallationState == WizardFrame.CodeMeterInstallationState.UpToDate
					|| WizardFrame.codemeterInstallationState == WizardFrame.CodeMeterInstallationState.EmbeddedVersionIsOlder))
				{
					SkipPage();
					return;
				}

				if (WizardFrame.codemeterInstallationState == WizardFrame.CodeMeterInstallationState.EmbeddedVersionIsNewer
					&& !licenseServerInstallation
					&& !WizardFrame.uninstallProduct
					&& !WizardFrame.cl_uninstall)
				{
					// When the embedded version is newer, going back skips without asking. Going
					// forward asks the user, and "No" skips.
					if (!WizardFrame.isNavigationDirNext
						|| System.Windows.Forms.MessageBox.Show(
							WizardFrame.GetTranslation("~MessageNewerCodeMeterRuntimeAvailable"),
							WizardFrame.frame.Text,
							System.Windows.Forms.MessageBoxButtons.YesNo,
							System.Windows.Forms.MessageBoxIcon.Warning)
						== System.Windows.Forms.DialogResult.No)
					{
						SkipPage();
						return;
					}
				}

				// On Windows 7 going forward, every answer skips the page; "Yes" only opens the
				// download page first.
				if (WizardFrame.windows7detected && WizardFrame.isNavigationDirNext
				    		&& !WizardFrame.uninstallProduct
				    		&& !WizardFrame.cl_uninstall)
				{
					if (System.Windows.Forms.MessageBox.Show(
						WizardFrame.GetTranslation("~MessageRuntimeVersionDoesNotSupportWindows7") + System.Environment.NewLine + System.Environment.NewLine +
						WizardFrame.GetTranslation("~QuestionOpenWibuPage"), 
						WizardFrame.frame.Text,
						System.Windows.Forms.MessageBoxButtons.YesNoCancel, 
						System.Windows.Forms.MessageBoxIcon.Warning,
						System.Windows.Forms.MessageBoxDefaultButton.Button2) 
					    	== System.Windows.Forms.DialogResult.Yes)
					{
						// A failed opening (no browser) still ends in the step below.
						try { System.Diagnostics.Process.Start(WizardFrame.FindCodemeterRuntimeUrl()); } catch { }
					}
					SkipPage();
					return;
				}

				// A license server with a runtime newer than the embedded one shows two dialogs.
				// It then clears forward navigation and skips, so the page is never left open for
				// installing.
				if (WizardFrame.codemeterInstallationState == WizardFrame.CodeMeterInstallationState.EmbeddedVersionIsOlder
					&& licenseServerInstallation
				    && WizardFrame.isNavigationDirNext
					&& !WizardFrame.uninstallProduct
					&& !WizardFrame.cl_uninstall)
				{
					System.Windows.Forms.MessageBox.Show(
						WizardFrame.GetTranslation("~CodemeterRuntimeVersionTooOldForServer1"),
						WizardFrame.frame.Text,
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Warning);

					if (System.Windows.Forms.MessageBox.Show(
						WizardFrame.GetTranslation("~CodemeterRuntimeVersionTooOldForServer"),
						WizardFrame.frame.Text,
						System.Windows.Forms.MessageBoxButtons.YesNoCancel,
						System.Windows.Forms.MessageBoxIcon.Warning,
						System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
					{
						// A failed opening (no browser) still ends in the step below.
						try { System.Diagnostics.Process.Start(WizardFrame.FindCodemeterRuntimeUrl()); } catch { }
					}
					WizardFrame.isNavigationDirNext = false;
					SkipPage();
					return;
				}

			}
			catch
			{
			}

		}


		/// <summary>
		/// Without admin rights the page stays as it is, and nothing is started.
		/// </summary>
		protected override void nextButton_Click(object sender, EventArgs e)
		{
			try
			{
				// check if user has administrative privileges (is needed if software is already there for updating its code meter)
				if (!EvsaZa.Tools.IsUserAdmin())
				{
					System.Windows.Forms.MessageBox.Show(
						WizardFrame.GetTranslation("~MessageProductNeedsAministrativePrivileges").Replace("ProductX", "CodeMeter"),
						WizardFrame.frame.Text, 
						System.Windows.Forms.MessageBoxButtons.OK, 
						System.Windows.Forms.MessageBoxIcon.Warning);
					return;
				}

				headerLabel.Text = WizardFrame.GetTranslation("~InstallLicenseManagementSoftware");
				infoLabel.Text = WizardFrame.GetTranslation("~InstallsProductXLicenseManagementSoftware").Replace("ProductX","CodeMeter");
				instructLabel.Text = WizardFrame.GetTranslation("~InstallingProductXRuntime").Replace("ProductX","CodeMeter");
				// Both buttons stay disabled until the completion handler runs, which also stops a
				// second RunWorkerAsync while the worker is still busy.
				previousButton.Enabled = false;
				nextButton.Enabled = false;

				progressBar.Visible = true;
				progressBar.Enabled = true;

				installRuntimeWorker.RunWorkerAsync();
			}
			catch
			{
			}
		}

		private void installRuntimeWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			try
			{
				// Runs on a worker thread, so the result goes into the field rather than into any
				// control.
				installCodemeterRuntimeReturnCode = WizardFrame.InstallCodemeterRuntime(licenseServerInstallation, true);
			}
			catch
			{
			}
		}

		private void installRuntimeWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			previousButton.Enabled = true;
			nextButton.Enabled = true;
			progressBar.Visible = false;
			progressBar.Enabled = false;
			instructLabel.Text = "";

			// Example: a code of -2 prepends the disk-space text, and "#ErrorCode#" in the failure
			// text becomes "-2". Other negative codes get only the failure text.
			if(installCodemeterRuntimeReturnCode < 0)
			{
				string QuestionMessage = "";
				if (installCodemeterRuntimeReturnCode == -2)
				{
					QuestionMessage = WizardFrame.GetTranslation("~MessageNotEnoughDiskSpace").Replace("FileX","CodeMeter.exe") +  System.Environment.NewLine;
				}
				else if (installCodemeterRuntimeReturnCode == -5)
					{
						QuestionMessage = WizardFrame.GetTranslation("~MessageProductNeedsAministrativePrivileges").Replace("ProductX","CodeMeter") + System.Environment.NewLine;
					}
				

				if (licenseServerInstallation)
				{
					QuestionMessage += WizardFrame.GetTranslation("~CodeMeterInstallationFailed").Replace("#ErrorCode#",installCodemeterRuntimeReturnCode.ToString());
					// For a server install, only OK is offered, and the page stays with its
					// buttons enabled so the user can try again.
					System.Windows.Forms.MessageBox.Show(QuestionMessage, 
					    WizardFrame.frame.Text, 
					    System.Windows.Forms.MessageBoxButtons.OK, 
					    System.Windows.Forms.MessageBoxIcon.Exclamation);
					
				}
				else
				{
					QuestionMessage += WizardFrame.GetTranslation("~CodeMeterInstallationFailedContinue").Replace("#ErrorCode#",installCodemeterRuntimeReturnCode.ToString());
					System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(
						QuestionMessage,
						WizardFrame.frame.Text, 
					    System.Windows.Forms.MessageBoxButtons.YesNoCancel, 
						System.Windows.Forms.MessageBoxIcon.Exclamation, 
						System.Windows.Forms.MessageBoxDefaultButton.Button3);

					// "Yes" treats the runtime as installed and advances. "No" exits without the
					// cancel confirmation. "Cancel" keeps the page open.
					if (result == System.Windows.Forms.DialogResult.Yes)
					{
						installCodemeterRuntimeReturnCode = 0;
						WizardFrame.codemeterInstallationState = WizardFrame.CodeMeterInstallationState.UpToDate;
						base.nextButton_Click(sender, e);
					}
					else if (result == System.Windows.Forms.DialogResult.No)
					{
						WizardFrame.showCancelDialog = false;
						System.Windows.Forms.Application.Exit();
					}
				}
				return;
			}
			else
			{
				// A code of zero or more counts as success and follows the normal next-page step.
				base.nextButton_Click(sender, e);
			}
		}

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

		/// <summary>
		/// The progress bar starts hidden and in marquee style, and it is shown only while the
		/// worker runs. The worker events and the show handler are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			this.instructLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.installRuntimeWorker = new System.ComponentModel.BackgroundWorker();
			this.header.SuspendLayout();
			this.footer.SuspendLayout();
			this.infoPanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add(this.progressBar);
			this.mainPanel.Controls.Add(this.instructLabel);
			// 
			// headerLabel
			// 
			this.headerLabel.Size = new System.Drawing.Size(171, 16);
			this.headerLabel.Text = "~InstallProductXDrivers";
			// 
			// instructLabel
			// 
			this.instructLabel.Location = new System.Drawing.Point(3, 25);
			this.instructLabel.Name = "instructLabel";
			this.instructLabel.Size = new System.Drawing.Size(493, 53);
			this.instructLabel.TabIndex = 1;
			// 
			// progressBar
			// 
			this.progressBar.Enabled = false;
			this.progressBar.Location = new System.Drawing.Point(12, 182);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(476, 20);
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar.TabIndex = 12;
			this.progressBar.Visible = false;
			// 
			// installRuntimeWorker
			// 
			this.installRuntimeWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.installRuntimeWorker_DoWork);
			this.installRuntimeWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.installRuntimeWorker_RunWorkerCompleted);
			// 
			// CodeMeterInstallationPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(500, 370);
			this.Name = "CodeMeterInstallationPage";
			this.Text = "CodeMeterInstallationPage";
			this.VisibleChanged += new System.EventHandler(this.CodeMeterInstallationPage_VisibleChanged);
			this.header.ResumeLayout(false);
			this.header.PerformLayout();
			this.footer.ResumeLayout(false);
			this.footer.PerformLayout();
			this.infoPanel.ResumeLayout(false);
			this.mainPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
