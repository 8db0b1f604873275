/*
 * Loads every IModule menu when the OnVLAwake hook runs, but only while this component is enabled.
 */
using FrameworkCore;
using FrameworkUI;
using Tomato.Modularity;

namespace FrameworkShell
{
    /// <summary>
    /// 菜单辅助类
    /// </summary>
    public class MenuBehaviour : VLComponent
    {
        private void OnVLAwake()
        {
            if (this.enabled)
                MenuManager.Instance.LoadAllMenus(typeof(IModule));
        }

    }
}
