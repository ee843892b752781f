// Stand-in for the UI suite's splash screen manager and wait forms.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager : Component
    {
        private readonly Form _parent;
        private readonly Type _waitFormType;
        private Form _form;

        /// <summary>
        /// The fade flags are ignored here, so the wait form appears and closes at once, unlike the
        /// suite's manager, which fades it when they are true.
        /// </summary>
        public SplashScreenManager(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut)
        {
            _parent = parentForm;
            _waitFormType = splashFormType;
        }

        public bool IsSplashFormVisible => _form != null && !_form.IsDisposed && _form.Visible;

        public void ShowWaitForm()
        {
            if (IsSplashFormVisible)
            {
                return;
            }
            // The form is shown on the calling thread here, while the suite's manager runs its
            // wait form on a separate thread.
            _form = (Form)Activator.CreateInstance(_waitFormType);
            _form.StartPosition = FormStartPosition.Manual;
            _form.ShowInTaskbar = false;
            Rectangle area = _parent != null && _parent.Width > 0 ? _parent.Bounds : Screen.PrimaryScreen.WorkingArea;
            _form.Location = new Point(area.X + (area.Width - _form.Width) / 2, area.Y + (area.Height - _form.Height) / 2);
            if (_parent != null && _parent.IsHandleCreated)
            {
                _form.Show(_parent);
            }
            else
            {
                _form.Show();
            }
            _form.Refresh();
        }

        public void CloseWaitForm()
        {
            _form?.Close();
            _form?.Dispose();
            _form = null;
        }
    }

    public class SplashScreen : XtraForm
    {
        public SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
        }
    }
}

namespace DevExpress.XtraWaitForm
{
    // A small form without a control box showing a caption and a description.
    public class WaitForm : XtraForm
    {
        private string _caption = "Please Wait", _description = "Loading ...";

        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            Text = "";
            ClientSize = new Size(240, 60);
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public virtual void SetDescription(string description)
        {
            _description = description;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int half = ClientSize.Height / 2;
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(e.Graphics, _caption, bold, new Rectangle(16, 0, ClientSize.Width - 16, half), ForeColor, TextFormatFlags.Bottom);
            }
            TextRenderer.DrawText(e.Graphics, _description, Font, new Rectangle(16, half, ClientSize.Width - 16, half), ForeColor, TextFormatFlags.Top);
        }
    }
}
