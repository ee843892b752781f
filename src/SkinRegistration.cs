/*
 * Component whose constructor registers the SkinProject1 skin assembly with the default skin
 * manager, as GraphAnalyzer's constructor also does.
 */
using DevExpress.Skins;
using DevExpress.UserSkins;
using System.ComponentModel;

namespace PTAnalyzer
{
    public class SkinRegistration : Component
    {
        public SkinRegistration()
        {
            SkinManager.Default.RegisterAssembly(typeof(SkinProject1).Assembly);
        }
    }
}
