using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraWaitForm;
using PTAnalyzer.Properties;

namespace PTAnalyzer
{
    /// <summary>
    /// The wait form that the main window's splash screen manager shows while a chain loads.
    /// </summary>
    public class WaitForm1 : WaitForm
    {
        private readonly ProgressPanel progressPanel1;

        public WaitForm1()
        {
            progressPanel1 = new ProgressPanel { Dock = DockStyle.Fill, Description = Resources.Loading };
            Size = new Size(246, 73);
            Controls.Add(progressPanel1);
        }

        public override void SetCaption(string caption)
        {
            progressPanel1.Caption = caption;
        }

        public override void SetDescription(string description)
        {
            progressPanel1.Description = description;
        }
    }
}
