/*
 * GraphAnalyzer hosts the analyzer window inside a parent process. Show sets the thread culture
 * from the platform's UI locale, adjusts the default price format, applies a font from a settings
 * file, builds the model and view, and shows the view either on its own or owned by a parent
 * window handle. SetGroups builds a symbol-linking helper from the form and handle captured in
 * Show, so it belongs after Show; until it runs, OnSymbolContextChange does nothing. Closing the
 * view logs the window, disposes the model and sends a message to the stored parent handle.
 */
using DevExpress.Skins;
using DevExpress.UserSkins;
using PTAControls.Controls;
using SystemDrawing = System.Drawing;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using PTAnalyzer.Interops;
using PTAnalyzer.Utils;
using System.Windows.Forms;
using AnalyzerInterface;
using TradeStation.SemanticLogging.Platform;
using TradeStation.SemanticLogging;

namespace PTAnalyzer
{
    public class GraphAnalyzer : IGraphAnalyzer
    {
        #region Fields

        /// <summary>
        /// Native call into orshr20.dll; its result is treated as a locale ID when Show builds the
        /// thread culture.
        /// </summary>
        [DllImport("orshr20.dll", EntryPoint = "GetUILCID")]
        public static extern int GetUILCID();

        private AnalyzerModel _model;
        private AnalyzerView _form;
        private SplashForm _splashForm;
        /// <summary>
        /// Parent handle given to Show, zero when the view runs standalone; later handed to the
        /// symbol-linking helper and used as the target of the close message.
        /// </summary>
        private IntPtr _windowHandle;

        /// <summary>
        /// Stays null until SetGroups runs.
        /// </summary>
        private SymbolLinkingHelper _symbolLinkingHelper;

        #endregion

        #region Constructors
        public GraphAnalyzer()
        {
            // Registers the skin assembly before any form is built, so its skins can be applied to
            // the view.
            SkinManager.Default.RegisterAssembly(typeof(SkinProject1).Assembly);
        }

        #endregion

        #region Methods
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Need this applicaion to runs forever until user explicitly close.")]
        public void OnSymbolContextChange(string sGroup, string sSymbol)
        {
            // Symbol changes that arrive before SetGroups are dropped silently.
            if (_symbolLinkingHelper != null)
            {
                _symbolLinkingHelper.OnSymbolContextChange(sGroup, sSymbol);
            }
        }

        public void SetGroups(string sGroups)
        {
            // Each call replaces the helper with a new one, built from whatever form and handle
            // are set at this moment.
            _symbolLinkingHelper = new SymbolLinkingHelper(_form, _windowHandle);
            _symbolLinkingHelper.SetGroups(sGroups);
        }

        /// <summary>
        /// This method reads setting file and if new font is found, applies it to the forms.
        /// </summary>
        private void SetApplicationFont(string sProgramPath)
        {
            // Resets first, so every early return below leaves the default font instead of one
            // from an earlier run.
            FontsHelper.ResetCurrentFont();
            string settingsPath;
            if (!String.IsNullOrEmpty(sProgramPath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(sProgramPath);
                // The settings folder is an OSPro sibling of the program folder, e.g. "C:\X\Prog"
                // gives "C:\X\OSPro"; a root path has no parent and falls back to a path relative
                // to the current directory.
                settingsPath = directoryInfo.Parent != null
                                   ? directoryInfo.Parent.FullName + "\\OSPro"
                                   : "..\\OSPro";
            }
            else
            {
                settingsPath = "..\\OSPro";
            }          
            string settingsFile = Path.Combine(settingsPath, "PTASettings.xml");
            if (!File.Exists(settingsFile))
                return;

            var dataset = new PTAControls.Controls.SettingsControl.SettingsDataSet();
            // Read errors are logged and swallowed, and EndLoadData runs in finally so the table
            // leaves load mode even after a failure; any rows already read are still checked
            // below.
            try
            {
                dataset.Settings.BeginLoadData();
                dataset.ReadXml(settingsFile);
            }
            catch(Exception e)
            {
                LogHelper.For(this).Error("Exception Reading Font", e);
            }
            finally
            {
                dataset.Settings.EndLoadData();
            }
            // Only the first settings row is used, and a missing, null or empty font keeps the
            // reset default.
            if (dataset.Settings.Count == 0 || dataset.Settings[0].IsFontNull() || String.IsNullOrEmpty(dataset.Settings[0].Font)) 
                return;
            var font = FontsHelper.FontFromString(dataset.Settings[0].Font);
            // A font string that cannot be parsed yields null, which also keeps the default.
            if (font == null)
                return;

            FontsHelper.SetCurrentFont(font);
        }

        private void SetPriceDecimals()
        {
            // Only the zh-CN culture changes the default base code; every other culture keeps the
            // existing one.
            var culture = Constants.CurrentCulture.Name;
            if (culture == "zh-CN")
            {
                FormattersFactory.DefaultBaseCode = 111;
            }
        }

        public int Show(IntPtr hWndParent, string sPath)
        {
            try
            {
                // If the locale ID cannot be read or turned into a culture, the error is logged
                // and the culture is left as it was, and Constants.CurrentCulture is not updated.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(GetUILCID());
                Constants.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception gettting locale", ex);
            }
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            // Must run after the culture is set, because it reads Constants.CurrentCulture.
            SetPriceDecimals();
            LogHelper.GetLogger("APPLICATION STARTED").InfoFormat("Version: {0}, FileVersion: {1}", ApplicationInfo.Version, ApplicationInfo.FileVersion);
            LogHelper.For(this).DebugFormat("Application FileName: {0}", ApplicationInfo.FileName);
            // The font is set before the view is constructed.
            SetApplicationFont(sPath);
            // The order bar's colours, durations, order types and countries come from the
            // platform's customization, read once at start.
            new CustomizationApi().ReadSettings();
            _model = new AnalyzerModel();
            // The splash shows only while the view is constructed and is closed before the view
            // appears.
            _splashForm = new SplashForm();
            _splashForm.Show();
            _form = new AnalyzerView(_model, sPath);
            // Handlers are attached before Show so the Load event reaches MainFormLoad.
            _form.FormClosing += FormClosing;
            _form.Load += MainFormLoad;
            _form.Closed += FormClosed;

            if(_splashForm!= null)
            {
                _splashForm.Close();
            }
            _windowHandle = hWndParent;
            if (hWndParent == IntPtr.Zero)
            {
                _form.Show();
            }
            else
            {
                // Wraps the parent handle so the view is owned by the host's window.
                _form.Show(NativeWindow.FromHandle(hWndParent));
            }
            _form.SetWindowHandle(hWndParent);
            // Stored in shared state so other code can reach the host window.
            AppWindowHandles.MainWindowHandle = hWndParent;
            return 1;

        }

        private void FormClosed(object sender, EventArgs e)
        {
            // Notifies the host window through the handle saved in Show.
            NativeInterops.SendMessage(_windowHandle, 1028, 0, 0);
            LogHelper.GetLogger("APPLICATION CLOSED").Info("\n\n");
        }

        public void Close()
        {
            // Needs Show to have run first, since _form is created there.
            _form.Close();
        }

        private void FormClosing(object sender, FormClosingEventArgs e)
        {
            var form = sender as Form;
            if(form != null)
            {
                OptionStationEventSource.Log.WindowDestroyed((int)form.Handle, form.Text, form.Top, form.Left, form.Width, form.Height);
            } 
            // The model is disposed when closing starts, before the Closed handler sends its
            // message.
            _model.Dispose();

        }
        private void MainFormLoad(object sender, EventArgs e)
        {
            var form = sender as Form;
            if(form != null)
            {
                OptionStationEventSource.Log.WindowCreated((int)form.Handle, form.Text, form.Top, form.Left, form.Width, form.Height);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Null until Show has run.
        /// </summary>
        public AnalyzerView Form { get { return _form; } }
        #endregion
    }

}
