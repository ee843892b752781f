// Stand-in for the control library's global menu manager: the object that shows every popup menu (the main window's ribbon).
using DevExpress.Utils.Menu;

namespace PTAControls
{
    public static class GlobalMenuManager
    {
        public static IDXMenuManager MenuManager { get; set; }
    }
}
