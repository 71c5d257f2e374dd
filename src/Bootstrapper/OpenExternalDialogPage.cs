using System.ComponentModel;
using System.Windows.Forms;

namespace Bootstrapper
{
    /// <summary>
    /// Base page for steps that hand control to a separate dialog.
    /// </summary>
    public class OpenExternalDialogPage : WizardPage
    {
        /// <summary>
        /// When true, derived pages skip themselves on becoming visible instead of opening their
        /// dialog. CodemeterActivationWizardDialog also sets it briefly while re-showing the frame.
        /// </summary>
        public bool skip = false;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        public OpenExternalDialogPage()
        {
            InitializeComponent();
        }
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

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.header.SuspendLayout();
            this.footer.SuspendLayout();
            this.infoPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // OpenExternalDialogPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(500, 370);
            this.Name = "OpenExternalDialogPage";
            this.header.ResumeLayout(false);
            this.header.PerformLayout();
            this.footer.ResumeLayout(false);
            this.footer.PerformLayout();
            this.infoPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
