using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Servers;
using Summoner;
using UnityEngine;

/// <summary>
/// A fresh world for one test: the application's folders in a temporary directory, the game's
/// singletons reset, and a file server serving a copy of ServerData/.
/// </summary>
public sealed class World : IDisposable
{
    public readonly string Root;
    public readonly string ServerRoot;
    public readonly FileServer Server;

    public World()
    {
        Root = Path.Combine(Path.GetTempPath(), "summoner-" + Guid.NewGuid().ToString("N"));
        ServerRoot = Path.Combine(Root, "ServerData");
        Directory.CreateDirectory(ServerRoot);
        foreach (string file in Directory.GetFiles(Path.Combine(RepoRoot, "ServerData")))
            File.Copy(file, Path.Combine(ServerRoot, Path.GetFileName(file)));
        Server = new FileServer(ServerRoot, FileServer.FreePort());
        Reset();
    }

    /// <summary>A new start of the application on the same folders.</summary>
    public void Reset()
    {
        Scene.New();
        Application.dataPath = Path.Combine(Root, "Assets");
        Application.persistentDataPath = Path.Combine(Root, "persistent");
        Application.temporaryCachePath = Path.Combine(Root, "cache");
        AssetPath.NetPath = Server.Url;
        AssetPath.UpdatePath = Server.Url;
        AssetPath.UseResources = false;
        Prefabs.RegisterAll();
        foreach (Type t in new[] { typeof(AssetObtainer), typeof(AssetBundleManager), typeof(ProtocolManager), typeof(Summoner.UI.UIRouter) })
            t.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (string field in new[] { "_started", "_ready", "_onReady" })
            typeof(AssetManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, field == "_onReady" ? null : (object)false);
    }

    public static string RepoRoot
    {
        get
        {
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Summoner.sln"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    /// <summary>Registers the asset and serves it as a bundle listed in the catalogue.</summary>
    public void AddBundle(string name, UnityEngine.Object asset, string type = "UnityEngine.GameObject")
    {
        Engine.RegisterAsset(name, asset);
        string file = Path.Combine(ServerRoot, name.ToLower() + ".unity3d");
        using (var zip = System.IO.Compression.ZipFile.Open(file, System.IO.Compression.ZipArchiveMode.Create))
            zip.CreateEntry(name);
        File.WriteAllText(file + ".manifest", "ManifestFileVersion: 0\n");
        AddToCatalogue(name, type, "Assets/Prefabs/" + name + ".prefab", file);
    }

    /// <summary>Lists a file of ServerData/ in the catalogue (or updates its entry), with its Md5.</summary>
    public void AddToCatalogue(string name, string type, string pathInEditor, string file)
    {
        string catalogue = Path.Combine(ServerRoot, "assetinfos.json");
        JObject info = JObject.Parse(File.ReadAllText(catalogue));
        var assets = (JArray)info["assets"];
        assets.Where(a => (string)a["Name"] == name).ToList().ForEach(a => a.Remove());
        string md5 = BitConverter.ToString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(file))).Replace("-", "").ToLower();
        assets.Add(new JObject { ["assetName"] = name, ["type"] = type, ["Name"] = name, ["pathInEditor"] = pathInEditor, ["Md5"] = md5 });
        File.WriteAllText(catalogue, info.ToString());
    }

    /// <summary>Starts the asset system and opens the panel on a new canvas, as DefualtUILauncher does.</summary>
    public RectTransform OpenPanel(string panel)
    {
        InitAssets();
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        Summoner.UI.UIRouter.Instance.InitPanel(canvas.transform, null, panel);
        return (RectTransform)canvas.transform;
    }

    /// <summary>Starts the asset system (hot update included) and waits for its callback.</summary>
    public void InitAssets()
    {
        bool ready = false;
        AssetManager.Init(() => ready = true);
        Scene.Until(() => ready);
    }

    public void Dispose()
    {
        Engine.Reset();
        Server.Dispose();
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}
