/*
 * Modal notice that futures options can only be viewed and analyzed here. With no control box, the
 * caller reads DialogResult: Cancel from the continue button, OK from the guide button.
 */
using System.Windows.Forms;
using System.ComponentModel;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

namespace PTAnalyzer
{
	public class NoTradingFutureOptionsForm : DevExpress.XtraEditors.XtraForm
	{
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private DevExpress.XtraEditors.SimpleButton simpleButton1;
		private DevExpress.XtraEditors.SimpleButton simpleButton2;
		
		public NoTradingFutureOptionsForm()
		{

			InitializeComponent();
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Layout is suspended while the three controls are configured, then resumed once at the
		/// end.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
			this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
			this.SuspendLayout();
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(20, 12);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(561, 38);
			this.labelControl1.TabIndex = 0;
			this.labelControl1.Text =
				"For futures options, OptionStation Pro only supports viewing data and analysis.\r" +
				"\nYou can place your futures options trades using QuadaRo FuturesPlus.";
			// 
			// simpleButton1
			// 
			this.simpleButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.simpleButton1.Location = new System.Drawing.Point(20, 89);
			this.simpleButton1.Name = "simpleButton1";
			this.simpleButton1.Size = new System.Drawing.Size(276, 29);
			this.simpleButton1.TabIndex = 1;
			this.simpleButton1.Text = "Continue with OptionStation Pro";
			// 
			// simpleButton2
			// 
			this.simpleButton2.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.simpleButton2.Location = new System.Drawing.Point(303, 89);
			this.simpleButton2.Name = "simpleButton2";
			this.simpleButton2.Size = new System.Drawing.Size(276, 29);
			this.simpleButton2.TabIndex = 2;
			this.simpleButton2.Text = "View the FuturesPlus Guide";
			// 
			// NoTradingFutureOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(603, 160);
			this.ControlBox = false;
			this.Controls.Add(this.simpleButton2);
			this.Controls.Add(this.simpleButton1);
			this.Controls.Add(this.labelControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "NoTradingFutureOptionsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Futures Options Trading Not Supported";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
