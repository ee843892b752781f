using System.Drawing;
using System.Windows.Forms;
using PTAnalyzer.Properties;

namespace PTAnalyzer
{
    /// <summary>
    /// Shown by GraphAnalyzer.Show while the main window is being created.
    /// </summary>
    public class SplashForm : DevExpress.XtraSplashScreen.SplashScreen
    {
        public SplashForm()
        {
            Size = new Size(360, 120);
            Controls.Add(new Label
            {
                Text = Resources.SplashForm,
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = new Font(Font.FontFamily, 12)
            });
        }
    }
}
