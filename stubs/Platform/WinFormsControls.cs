// Stand-in for the platform's WinForms control bar and symbol-link button: a small strip of buttons at a form's top right.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TradeStation.WinForms.Controls
{
    /// <summary>A strip of small buttons shown at the top right corner of a form, one strip per form.</summary>
    public class ControlBarForm : FlowLayoutPanel
    {
        private static readonly Dictionary<Form, ControlBarForm> _instances = new Dictionary<Form, ControlBarForm>();
        private readonly Form _owner;

        private ControlBarForm(Form owner)
        {
            _owner = owner;
            FlowDirection = FlowDirection.RightToLeft;
            WrapContents = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(0);
            Margin = new Padding(0);
            Anchor = AnchorStyles.Top | AnchorStyles.Right;
            BackColor = Color.Transparent;
            owner.Controls.Add(this);
            BringToFront();
            PlaceAtCorner();
            owner.Resize += (s, e) => PlaceAtCorner();
            SizeChanged += (s, e) => PlaceAtCorner();
            owner.FormClosed += (s, e) => _instances.Remove(owner);
        }

        /// <summary>The form's strip, created on first use.</summary>
        public static ControlBarForm GetInstance(Form form)
        {
            ControlBarForm bar;
            if (!_instances.TryGetValue(form, out bar))
            {
                bar = new ControlBarForm(form);
                _instances[form] = bar;
            }
            return bar;
        }

        /// <summary>The buttons on the strip; adding one shows it.</summary>
        public ControlCollection Items
        {
            get { return Controls; }
        }

        private void PlaceAtCorner()
        {
            Location = new Point(System.Math.Max(0, _owner.ClientSize.Width - Width - 2), 2);
            // Already first among the form's controls, the strip is restacked so that its window shows above them.
            SendToBack();
            BringToFront();
        }
    }
}

namespace TradeStation.WinForms.Controls.Controls
{
    /// <summary>The symbol-link button: a small flat button with the group's colour; ShowCurves draws the link mark
    /// (the linked state). A right click opens its ContextMenuStrip.</summary>
    public class SymbolLinkButton : Button
    {
        private bool _showCurves;

        public SymbolLinkButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            Size = new Size(24, 20);
            Margin = new Padding(1);
            BackColor = Color.FromArgb(115, 117, 117);
            ForeColor = Color.White;
            Font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Bold);
            TextAlign = ContentAlignment.MiddleCenter;
            ImageAlign = ContentAlignment.MiddleCenter;
        }

        public bool ShowCurves
        {
            get { return _showCurves; }
            set
            {
                _showCurves = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!_showCurves)
            {
                return;
            }
            // Two small arcs at the right edge: the chain-link mark of a linked window.
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var pen = new Pen(ForeColor, 1.5f))
            {
                int x = Width - 8, y = 3, h = Height - 7;
                e.Graphics.DrawArc(pen, x, y, 5, h / 2, 180, 180);
                e.Graphics.DrawArc(pen, x, y + h / 2, 5, h / 2, 0, 180);
            }
        }
    }
}
