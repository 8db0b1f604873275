/*
 * Each test sets Application's platform and paths, sends Awake to a new FrameworkShellBehaviour,
 * and then checks what the start left in the shared singletons: created startup objects, started
 * modules, loaded menus and the resource root. Those singletons keep their lists across tests, so
 * Start returns only the objects it added, and module and menu checks use Contains where earlier
 * runs may have left entries. Plugin writes real DLLs, and a fresh Guid in each plugin name keeps
 * the AppDomain-wide name check in the plugin-folder test from matching another test's assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using DynamicDepend;
using FrameworkCore;
using FrameworkShell;
using FrameworkUI;
using Tomato.Modularity;
using UnityEngine;
using UnityEngine.SceneManagement;
using VLResFactory;
using Xunit;

// The stand-ins keep state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TestModule : IModule { }

public class ShellTests
{
    /// <summary>
    /// The test expects this folder's StreamingAssets/3DFramework/Config/Launcher.config to name
    /// exactly one startup object, a MenuBehaviour.
    /// </summary>
    static readonly string ShippedAssets = AppContext.BaseDirectory + "Assets";

    static string TempDir() => Directory.CreateTempSubdirectory().FullName;

    static List<VLComponent> Start(RuntimePlatform platform, string dataPath, string persistentDataPath = "")
    {
        Application.platform = platform;
        Application.dataPath = dataPath;
        Application.persistentDataPath = persistentDataPath;
        // gameObjects only grows, so skipping the earlier count returns just this start's objects:
        // after two earlier starts that made one object each, before is 2 and Skip(2) keeps only
        // the new ones.
        int before = FrameworkCoreSystem.Instance.gameObjects.Count;
        new FrameworkShellBehaviour().SendMessage("Awake");
        return FrameworkCoreSystem.Instance.gameObjects.Skip(before).ToList();
    }

    /// <summary>
    /// Get creates the Tomato.Bootstrapper once and then returns that same one, and each Run
    /// replaces its modules list, so these names come from the most recent start.
    /// </summary>
    static List<string> ModuleNames() =>
        ((Tomato.Bootstrapper)NDPluginsKit.TomatoModule.Bootstrapper.Instance.Get()).modules.Select(m => m.GetType().Name).ToList();

    static List<string> MenuNames() => MenuManager.Instance.menus.Select(t => t.Name).ToList();

    // A plugin DLL, name.dll in folder, holding one IModule class of that name.
    static string Plugin(string folder, string name)
    {
        var assembly = new PersistedAssemblyBuilder(new AssemblyName(name), typeof(object).Assembly);
        var type = assembly.DefineDynamicModule(name).DefineType(name, TypeAttributes.Public, typeof(object), new[] { typeof(IModule) });
        type.DefineDefaultConstructor(MethodAttributes.Public);
        type.CreateType();
        Directory.CreateDirectory(folder);
        // After += the variable holds the path of the saved DLL itself, and that path is what the
        // method returns.
        assembly.Save(folder += "/" + name + ".dll");
        return folder;
    }

    [Fact]
    public void Splash_LoadsMainOnceOverTwoUpdates()
    {
        var loaded = new List<string>();
        SceneManager.sceneLoaded += loaded.Add;
        var splash = new FrameworkSplahBehaviour();
        splash.SendMessage("Update");
        // The second Update must not load Main again.
        splash.SendMessage("Update");
        Assert.Equal(new[] { "Main" }, loaded);
    }

    [Fact]
    public void DesktopStart_CreatesMenuBehaviour_StartsModulesAndLoadsMenus()
    {
        var created = Start(RuntimePlatform.WindowsPlayer, ShippedAssets, TempDir());
        Assert.IsType<MenuBehaviour>(Assert.Single(created));
        Assert.Contains(nameof(TestModule), ModuleNames());
        Assert.Contains(nameof(TestModule), MenuNames());
        Assert.Equal(ShippedAssets + "/StreamingAssets/", ResFactory.Instance.rootPath);
        // On a desktop player nothing is copied into the persistent folder, unlike the Android
        // start in the mobile test.
        Assert.Empty(Directory.GetFileSystemEntries(Application.persistentDataPath));
    }

    [Fact]
    public void MenuBehaviour_LoadsMenusOnlyWhenEnabled()
    {
        Start(RuntimePlatform.WindowsEditor, TempDir());
        // Start registers the filter types first; clearing the menus afterwards means only the
        // OnVLAwake calls below can refill them.
        MenuManager.Instance.menus.Clear();
        var menu = new MenuBehaviour { enabled = false };
        menu.SendMessage("OnVLAwake");
        Assert.Empty(MenuNames());
        menu.enabled = true;
        menu.SendMessage("OnVLAwake");
        Assert.Contains(nameof(TestModule), MenuNames());
    }

    [Fact]
    public void MobileStart_SeedsPersistentLauncherConfig_AndLaterStartsReadIt()
    {
        string persistent = TempDir(), copy = persistent + "/3DFramework/Config/Launcher.config";
        Assert.Single(Start(RuntimePlatform.Android, ShippedAssets, persistent));
        Assert.Equal(persistent + "/", ResFactory.Instance.rootPath);
        // Replacing the seeded copy with an empty object list and expecting no objects from the
        // next start shows that later starts read the persistent copy and do not overwrite it.
        File.WriteAllText(copy, "{ \"objects\": [] }");
        Assert.Empty(Start(RuntimePlatform.IPhonePlayer, ShippedAssets, persistent));
    }

    [Fact]
    public void StartWithoutLauncherConfig_CompletesAndCreatesNothing()
    {
        // With no Launcher.config, ReadTemplateFile gives null, and CreateGameObject logs a
        // message and returns without creating anything.
        Assert.Empty(Start(RuntimePlatform.WindowsPlayer, TempDir()));
    }

    [Fact]
    public void PluginFolder_IsScannedOnPlayersOnly_WithoutIgnoredAssemblies()
    {
        // Players are expected to scan dataPath/Managed/Plugins, and Android to scan
        // persistent/Plugins; the copied Launcher.config lets the start run on an otherwise empty
        // dataPath.
        string dataPath = TempDir(), persistent = TempDir(), id = Guid.NewGuid().ToString("N");
        string kept = "Kept" + id, ignored = "Ignored" + id, android = "Android" + id, config = dataPath + "/StreamingAssets/";
        Plugin(dataPath + "/Managed/Plugins", kept);
        Plugin(dataPath + "/Managed/Plugins", ignored);
        Plugin(persistent + "/Plugins", android);
        Directory.CreateDirectory(config + "AssemblyMgr");
        File.WriteAllText(config + "AssemblyMgr/IgnoreConfig.json", "{ \"ignoreList\": [\"" + ignored + "\"] }");
        Directory.CreateDirectory(config + "3DFramework/Config");
        File.Copy(ShippedAssets + "/StreamingAssets/3DFramework/Config/Launcher.config", config + "3DFramework/Config/Launcher.config");

        Start(RuntimePlatform.WindowsEditor, dataPath);
        Assert.DoesNotContain(kept, ModuleNames());

        Start(RuntimePlatform.WindowsPlayer, dataPath);
        Assert.Contains(kept, ModuleNames());
        Assert.Contains(kept, MenuNames());
        Assert.DoesNotContain(ignored, ModuleNames());
        // AddAssembly(folder) drops ignored names before Assembly.LoadFrom, so the ignored DLL
        // must never appear among the loaded assemblies.
        Assert.DoesNotContain(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == ignored);

        Start(RuntimePlatform.Android, dataPath, persistent);
        Assert.Contains(android, MenuNames());
    }

    [Fact]
    public void GetIgnoreList_ReadsWindowsAndAndroid_ElseGivesEmptyList()
    {
        Application.dataPath = TempDir();
        string file = Application.streamingAssetsPath + "/AssemblyMgr/IgnoreConfig.json";
        Application.platform = RuntimePlatform.WindowsPlayer;
        Assert.Empty(FrameworkAssemblyUtil.GetIgnoreList());
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        foreach (string json in new[] { "", "{ not json", "{ \"other\": 1 }" })
        {
            File.WriteAllText(file, json);
            // Empty, malformed and key-less files each give an empty list instead of an exception.
            Assert.Empty(FrameworkAssemblyUtil.GetIgnoreList());
        }
        File.WriteAllText(file, "{ \"ignoreList\": [\"A\"] }");
        Assert.Equal(new[] { "A" }, FrameworkAssemblyUtil.GetIgnoreList());
        Application.platform = RuntimePlatform.Android;
        Assert.Equal(new[] { "A" }, FrameworkAssemblyUtil.GetIgnoreList());
        Application.platform = RuntimePlatform.IPhonePlayer;
        // On iPhone the list is empty even though the file is present.
        Assert.Empty(FrameworkAssemblyUtil.GetIgnoreList());
    }

    [Fact]
    public void ImportedPlugin_ReachesMenus()
    {
        Start(RuntimePlatform.WindowsPlayer, TempDir());
        string name = "Imported" + Guid.NewGuid().ToString("N");
        // Import only adds the assembly and invokes AfterImportAction, so the menu can appear only
        // if the earlier start has set that action to reload the menus.
        PluginImportUtil.Import(Plugin(TempDir(), name));
        Assert.Contains(name, MenuNames());
    }
}
