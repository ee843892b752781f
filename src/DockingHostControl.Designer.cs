namespace PTAnalyzer
{
    using System.Windows.Forms;

    public class DockingHostControl : DevExpress.XtraEditors.XtraUserControl
    {
        private System.ComponentModel.IContainer components;

        public DockingHostControl()
        {
            this.InitializeComponent();
            this.ResizeRedraw = true;
            this.DoubleBuffered = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // DockingHostControl
            //
            this.Appearance.BackColor = System.Drawing.Color.DarkGray;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DockingHostControl";
            this.Size = new System.Drawing.Size(171, 138);
            this.ResumeLayout(false);
        }
    }
}
