/*
 * Dialog that shows e.ToString(), which holds the exception's type, message and stack trace, in a
 * read-only, scrollable text box without word wrap. When it is opened with ShowDialog, OK closes
 * it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PTAnalyzer.Dialogs
{
    /// <summary>
    /// Shows an exception that reached the window: its message and its stack trace.
    /// </summary>
    public class ExceptionDialog : DevExpress.XtraEditors.XtraForm
    {
        private readonly TextBox txtException;

        public ExceptionDialog()
        {
            Text = Properties.Resources.OptionStationProException;
            Size = new Size(560, 360);
            StartPosition = FormStartPosition.CenterParent;
            txtException = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, WordWrap = false };
            Button btnOk = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            // The button is added after the fill box so that it docks first at the bottom and the
            // box takes the rest.
            Controls.Add(txtException);
            Controls.Add(btnOk);
            AcceptButton = btnOk;
        }

        public void SetException(Exception e)
        {
            txtException.Text = e.ToString();
        }
    }
}
