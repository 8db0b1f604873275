// The start: does the Unity player's part (platform, paths, building scene "Main", sending the
// engine's messages), then imports each plugin DLL given as an argument.
using System.IO;
using DynamicDepend;
using FrameworkShell;
using UnityEngine;
using UnityEngine.SceneManagement;

Application.platform = RuntimePlatform.WindowsPlayer;
Application.dataPath = Path.GetFullPath("Assets");
SceneManager.sceneLoaded += scene =>
{
    if (scene == "Main")
        new FrameworkShellBehaviour().SendMessage("Awake");
};
new FrameworkSplahBehaviour().SendMessage("Update");
foreach (var dll in args)
    PluginImportUtil.Import(Path.GetFullPath(dll));
