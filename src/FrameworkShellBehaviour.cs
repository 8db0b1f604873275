/*
 * Boots the framework when its object wakes. It initializes the core system, registers the
 * assemblies already loaded with the assembly manager filtered to IModule, and on Windows and
 * Android players also loads plugin assemblies from a platform folder. It then initializes the UI
 * framework and runs the module bootstrapper. Next it picks a root folder for the resource factory
 * and transfer components and reads the launcher config, preferring a persistent copy on mobile.
 * It builds objects from that config and finally subscribes RefreshMenu to
 * PluginImportUtil.AfterImportAction.
 */
using AssemblyManager;
using DynamicDepend;
using FrameworkCore;
using FrameworkUI;
using NDPluginsKit;
using NDPluginsKit.UISystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ResTransfer;
using Tomato.Modularity;
using UnityEngine;
using VLResFactory;

namespace FrameworkShell
{
    public class FrameworkShellBehaviour : MonoBehaviour
    {
        //设置DLL文件存放路径，然后读取对应的启动对象
        private string dllImportPath = string.Empty;
        private const string DLLIMPORTNAME = "Launcher.config";
        void Awake()
        {
            // Keeps this object, and with it the event subscription made at the end of Awake,
            // alive across scene loads.
            DontDestroyOnLoad(this);
            FrameworkCoreSystem.Instance.Init();

            //添加需要获取的类型,在Debuglog窗口可以选择
            AssemblyMgr.Instance.AddFilterType(typeof(IModule));

            //加载时会执行Assembly.Load 此时会将DLL也加载
            // Registers every assembly already loaded, so modules in them are found before the
            // bootstrapper runs.
            AssemblyMgr.Instance.AddAssembly(new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies()));

            //是否自动添加黑名单中的程序集
            //对于添加黑名单的程序集 插件管理器和程序集管理器都不会对其进行加载和管理
            if (!Application.isEditor)
            {
                // In the editor this block is skipped, so only the assemblies already in the app
                // domain are registered.
                if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.Android)
                {
                    LoadBlackList();
                }
            }

            //初始化UI框架
            FrameworkUIManager.GetInstance().Init();

            //启动菜单
            try
            {
                ((Tomato.Bootstrapper)NDPluginsKit.TomatoModule.Bootstrapper.Instance.Get()).Run();
            }
            catch (Exception e)
            {
                // A bootstrapper failure is only logged and not rethrown, so resource and launcher
                // setup below still runs.
                Debug.LogError(e.Message);
            }

            //初始化资源转移系统
            string streamingPath = Application.streamingAssetsPath + "/";
            // On Android and iOS the streaming assets folder is read-only or packed, so the
            // writable persistent data folder becomes the resource root.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                streamingPath = Application.persistentDataPath + "/";
            }

            //初始化ResFactory
            ResFactory.Instance.Init(streamingPath, false, "ResManagerCache", 0);
            //初始化ResTransferCompontent
            ResTransferCompontent.Instance.Init(streamingPath, null);

            string configPath = null;
            string persistentConfigPath = null;
            // On mobile a copy in persistent data takes precedence; elsewhere persistentConfigPath stays null.
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                persistentConfigPath = Application.persistentDataPath + "/3DFramework/Config/Launcher.config";
                if (File.Exists(persistentConfigPath))
                {
                    configPath = persistentConfigPath;
                }
            }
            if (string.IsNullOrEmpty(configPath))
            {
                configPath = Application.streamingAssetsPath + "/3DFramework/Config/Launcher.config";
            }
            VLPrefabDataMgr launcherData = VLPrefabDataMgr.ReadTemplateFile(configPath);
            // The config is copied only when it was read, the platform is mobile
            // (persistentConfigPath is null elsewhere) and no persistent copy exists yet. On a
            // first mobile run, the streaming assets config is therefore written to persistent
            // data, and later runs read that copy instead.
            if (launcherData != null && persistentConfigPath != null && !File.Exists(persistentConfigPath))
            {
                launcherData.WriteFile(persistentConfigPath, null);
            }
            FrameworkCoreSystem.Instance.CreateGameObject(launcherData);

            PluginImportUtil.AfterImportAction += RefreshMenu;
        }
        private void RefreshMenu()
        {
            // Rescans for IModule types so that menus from newly imported plugins appear.
            MenuManager.Instance.LoadAllMenus(typeof(IModule));
        }

        /// <summary>
        /// Registers the assemblies in a platform-specific plugin folder: the Managed/Plugins
        /// folder under the data path on Windows, or the Plugins folder under persistent data on
        /// mobile.
        /// </summary>
        private void LoadBlackList()
        {

            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                AssemblyMgr.Instance.AddAssembly(Application.dataPath + @"/Managed/Plugins/");
            }
            else if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                AssemblyMgr.Instance.AddAssembly(Application.persistentDataPath + "/Plugins/");
            }

        }

    }
}
