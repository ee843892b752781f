/*
 * Shows a modal warning dialog with a localized message and a don't-show-again checkbox. The
 * constructor is private, so the dialog is made only by ShowMessage, which shows it, reads the
 * checkbox and disposes it. A true result means the user left the box unchecked. The constructor
 * replaces the designer text with resource strings.
 */
using System.Windows.Forms;

namespace PTAnalyzer.Dialogs
{
    public class WarningDelayedData : DevExpress.XtraEditors.XtraForm
    {
        private System.ComponentModel.IContainer components = null;
        private Label lblWarningMessage;
        private CheckBox cbDontShow;

        private WarningDelayedData()
        {
            InitializeComponent();
            cbDontShow.Text = Properties.Resources.DontShowAgain;
            lblWarningMessage.Text = Properties.Resources.DelayedDataWarning;
            Text = Properties.Resources.Warning;
        }

        /// <summary>
        /// Returns true if we should show the message
        /// </summary>
        /// <returns></returns>
        public static bool ShowMessage()
        {
            using (WarningDelayedData warning = new WarningDelayedData())
            {
                warning.ShowDialog();
                // The checkbox is read inside the using block, before the form is disposed.
                return !warning.DontShowMessage;
            }
        }

        /// <summary>
        /// Returns true if the checkbox is checked
        /// </summary>
        public bool DontShowMessage
        {
            get
            {
                return cbDontShow.Checked;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WarningDelayedData));
            this.lblWarningMessage = new Label();
            this.cbDontShow = new CheckBox();
            this.SuspendLayout();
            // 
            // lblWarningMessage
            // 
            this.lblWarningMessage.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.lblWarningMessage.Location = new System.Drawing.Point(12, 9);
            this.lblWarningMessage.Name = "lblWarningMessage";
            this.lblWarningMessage.Size = new System.Drawing.Size(341, 117);
            this.lblWarningMessage.TabIndex = 0;
            this.lblWarningMessage.Text = resources.GetString("lblWarningMessage.Text");
            // 
            // cbDontShow
            // 
            this.cbDontShow.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.cbDontShow.AutoSize = true;
            this.cbDontShow.Location = new System.Drawing.Point(15, 140);
            this.cbDontShow.Name = "cbDontShow";
            this.cbDontShow.Size = new System.Drawing.Size(173, 17);
            this.cbDontShow.TabIndex = 1;
            this.cbDontShow.Text = "Don't show this message again";
            this.cbDontShow.UseVisualStyleBackColor = true;
            // 
            // WarningDelayedData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(365, 170);
            this.Controls.Add(this.cbDontShow);
            this.Controls.Add(this.lblWarningMessage);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WarningDelayedData";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Warning";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
