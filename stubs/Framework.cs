// Small working replacements for the maker's framework libraries (AssemblyManager, FrameworkCore,
// FrameworkUI, Tomato, NDPluginsKit, DynamicDepend, ResTransfer, VLResFactory), written from their
// callers in src/: only the members those call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AssemblyManager;
using FrameworkShell;
using Newtonsoft.Json;
using Tomato.Modularity;
using UnityEngine;

namespace AssemblyManager
{
    public class AssemblyMgr
    {
        public static readonly AssemblyMgr Instance = new AssemblyMgr();
        readonly List<Type> filterTypes = new List<Type>();
        readonly List<Assembly> assemblies = new List<Assembly>();

        public void AddFilterType(Type type)
        {
            if (!filterTypes.Contains(type))
                filterTypes.Add(type);
        }

        // Assemblies named in the ignore list are neither kept nor, from a folder, loaded.
        public void AddAssembly(List<Assembly> list) => Add(list, FrameworkAssemblyUtil.GetIgnoreList());

        public void AddAssembly(string folder)
        {
            if (!Directory.Exists(folder))
                return;
            var ignoreList = FrameworkAssemblyUtil.GetIgnoreList();
            Add(Directory.GetFiles(folder, "*.dll")
                .Where(dll => !ignoreList.Contains(Path.GetFileNameWithoutExtension(dll)))
                .Select(Assembly.LoadFrom).ToList(), ignoreList);
        }

        void Add(List<Assembly> list, List<string> ignoreList) =>
            assemblies.AddRange(list.Where(a => !assemblies.Contains(a) && !ignoreList.Contains(a.GetName().Name)));

        // The concrete types of the kept assemblies that implement filterType, once it is a filter type.
        public List<Type> GetTypes(Type filterType)
        {
            if (!filterTypes.Contains(filterType))
                return new List<Type>();
            return assemblies.SelectMany(a => a.GetTypes())
                .Where(t => t.IsClass && !t.IsAbstract && filterType.IsAssignableFrom(t)).ToList();
        }
    }
}

namespace FrameworkCore
{
    public class VLComponent : MonoBehaviour { }

    // The startup objects of Launcher.config, by full type name.
    public class VLPrefabDataMgr
    {
        public List<string> objects = new List<string>();

        public static VLPrefabDataMgr ReadTemplateFile(string path) =>
            File.Exists(path) ? JsonConvert.DeserializeObject<VLPrefabDataMgr>(File.ReadAllText(path)) : null;

        public void WriteFile(string path, object options)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(this));
        }
    }

    public class FrameworkCoreSystem
    {
        public static readonly FrameworkCoreSystem Instance = new FrameworkCoreSystem();
        public readonly List<VLComponent> gameObjects = new List<VLComponent>();

        public void Init() { }

        public void CreateGameObject(VLPrefabDataMgr data)
        {
            if (data == null)
            {
                Debug.Log("No Launcher.config: no startup object created");
                return;
            }
            foreach (var name in data.objects)
            {
                var component = (VLComponent)Activator.CreateInstance(Type.GetType(name, true));
                gameObjects.Add(component);
                Debug.Log("Startup object: " + name);
                component.SendMessage("OnVLAwake");
            }
        }
    }
}

namespace FrameworkUI
{
    // Plain: no UI is drawn here.
    public class FrameworkUIManager
    {
        static readonly FrameworkUIManager instance = new FrameworkUIManager();
        public static FrameworkUIManager GetInstance() => instance;
        public void Init() { }
    }

    public class MenuManager
    {
        public static readonly MenuManager Instance = new MenuManager();
        public List<Type> menus = new List<Type>();

        public void LoadAllMenus(Type filterType)
        {
            menus = AssemblyMgr.Instance.GetTypes(filterType);
            Debug.Log("Menus: " + string.Join(", ", menus.Select(t => t.FullName)));
        }
    }
}

namespace Tomato.Modularity
{
    public interface IModule { }
}

namespace Tomato
{
    public class Bootstrapper
    {
        public List<IModule> modules = new List<IModule>();

        public void Run()
        {
            modules = AssemblyMgr.Instance.GetTypes(typeof(IModule)).Select(t => (IModule)Activator.CreateInstance(t)).ToList();
            Debug.Log("Modules started: " + string.Join(", ", modules.Select(m => m.GetType().FullName)));
        }
    }
}

namespace NDPluginsKit.TomatoModule
{
    public class Bootstrapper
    {
        public static readonly Bootstrapper Instance = new Bootstrapper();
        Tomato.Bootstrapper bootstrapper;
        public object Get() => bootstrapper ??= new Tomato.Bootstrapper();
    }
}

namespace NDPluginsKit.UISystem { }

namespace DynamicDepend
{
    public static class PluginImportUtil
    {
        public static Action AfterImportAction;

        public static void Import(string dllPath)
        {
            AssemblyMgr.Instance.AddAssembly(new List<Assembly> { Assembly.LoadFrom(dllPath) });
            AfterImportAction?.Invoke();
        }
    }
}

namespace ResTransfer
{
    public class ResTransferCompontent
    {
        public static readonly ResTransferCompontent Instance = new ResTransferCompontent();
        public string rootPath;
        public void Init(string rootPath, object options) { this.rootPath = rootPath; }
    }
}

namespace VLResFactory
{
    public class ResFactory
    {
        public static readonly ResFactory Instance = new ResFactory();
        public string rootPath;
        public void Init(string rootPath, bool useCache, string cacheName, int cacheSize) { this.rootPath = rootPath; }
    }
}
