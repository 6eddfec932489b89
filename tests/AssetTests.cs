/*
 * Drives the asset system end to end against a local test server: the hot-update download plan and
 * its resumption after a failure, loading and pooling of bundles, configs and sprites, and the
 * fallback to Resources. Each test opens a World, which the code shows providing a server root, a
 * catalogue (assetinfos.json), helpers to add bundles or catalogue entries, and Reset to start the
 * asset system again from the documents folder. Downloads are checked through the server's
 * "[Server] GET" log lines, which Scene.Capture collects. The last test uses GameObjectPoolCtr
 * directly, with no World, to check its counts, caps and naming.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Summoner;
using UnityEngine;
using Xunit;

public class AssetTests
{
    public class Marker : MonoBehaviour
    {
        public int value;
    }

    private static GameObject Prefab(int value)
    {
        var go = new GameObject("Cube");
        go.AddComponent<Marker>().value = value;
        new GameObject("Child").transform.SetParent(go.transform);
        return go;
    }

    /// <summary>
    /// Keeps only lines that start with "[Server] GET" and takes their third space-separated token
    /// without its query string, so "[Server] GET /cube.unity3d?x ..." gives "/cube.unity3d". Order
    /// is kept, so tests can compare the exact download sequence.
    /// </summary>
    private static string[] Requests(string output)
    {
        return output.Split('\n').Where(l => l.StartsWith("[Server] GET")).Select(l => l.Split(' ')[2].Split('?')[0]).ToArray();
    }

    [Fact]
    public void Hot_update_downloads_everything_once_then_only_what_changed()
    {
        using (var world = new World())
        {
            // On the first start nothing is local yet, so every catalogued file must be fetched
            // once.
            string first = Scene.Capture(world.InitAssets);
            var listed = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(world.ServerRoot, "assetinfos.json")));
            var expected = new List<string> { "/assetinfos.json" };
            // Builds the expected order from the catalogue itself: text assets are fetched under
            // their lower-cased name plus the extension of pathInEditor, and any other asset as a
            // .unity3d bundle followed by its .manifest.
            foreach (var asset in listed["assets"])
            {
                string name = ((string)asset["assetName"]).ToLower();
                if ((string)asset["type"] == "UnityEngine.TextAsset") expected.Add("/" + name + Path.GetExtension((string)asset["pathInEditor"]));
                else expected.AddRange(new[] { "/" + name + ".unity3d", "/" + name + ".unity3d.manifest" });
            }
            // The shared StreamingAssets manifest pair comes last, after all assets.
            expected.AddRange(new[] { "/StreamingAssets", "/StreamingAssets.manifest" });
            Assert.Equal(expected, Requests(first));
            foreach (string file in expected)
                Assert.True(File.Exists(AssetPath.DocumentsPath + file), file);

            // With the catalogue version unchanged, a restart fetches only the catalogue.
            world.Reset();
            Assert.Equal(new[] { "/assetinfos.json" }, Requests(Scene.Capture(world.InitAssets)));

            File.WriteAllText(Path.Combine(world.ServerRoot, "login.json"), "{\"group\":\"login\",\"ver\":2,\"protocols\":[]}");
            world.AddToCatalogue("login", "UnityEngine.TextAsset", "Assets/AssetConfig/login.json", Path.Combine(world.ServerRoot, "login.json"));
            string catalogue = Path.Combine(world.ServerRoot, "assetinfos.json");
            // Bumping the version from "1.0" to "1.1" after adding login.json means only the new
            // file and the StreamingAssets pair come down again, not the bundles already held.
            File.WriteAllText(catalogue, File.ReadAllText(catalogue).Replace("\"1.0\"", "\"1.1\""));
            world.Reset();
            Assert.Equal(new[] { "/assetinfos.json", "/login.json", "/StreamingAssets", "/StreamingAssets.manifest" }, Requests(Scene.Capture(world.InitAssets)));
            // The downloaded copy must be the one now read, so the config shows "ver":2.
            Assert.Contains("\"ver\":2", AssetManager.LoadConfigSync("login"));
        }
    }

    [Fact]
    public void A_failed_download_stops_the_update_and_the_next_start_resumes_it()
    {
        using (var world = new World())
        {
            world.InitAssets();
            world.AddBundle("Late", Prefab(2));
            string catalogue = Path.Combine(world.ServerRoot, "assetinfos.json");
            // A new bundle plus a version bump makes late.unity3d part of the next update; moving
            // it aside on the server makes that download fail.
            File.WriteAllText(catalogue, File.ReadAllText(catalogue).Replace("\"1.0\"", "\"1.1\""));
            string late = Path.Combine(world.ServerRoot, "late.unity3d");
            File.Move(late, late + ".away");
            world.Reset();
            bool ready = false;
            string output = Scene.Capture(() =>
            {
                AssetManager.Init(() => ready = true);
                var clock = System.Diagnostics.Stopwatch.StartNew();
                // Pumps frames for about one second instead of waiting on a condition, since the
                // Init callback is expected never to fire.
                while (clock.ElapsedMilliseconds < 1000) { Scene.Frames(1); System.Threading.Thread.Sleep(2); }
            });
            Assert.Contains("[Error] Download " + world.Server.Url + "/late.unity3d failed", output);
            Assert.False(ready);

            // With the file back, a fresh start has to fetch late.unity3d again and store it in
            // the documents folder.
            File.Move(late + ".away", late);
            world.Reset();
            Assert.Contains("/late.unity3d", Requests(Scene.Capture(world.InitAssets)));
            Assert.True(File.Exists(Path.Combine(AssetPath.DocumentsPath, "late.unity3d")));
        }
    }

    [Fact]
    public void AssetManager_loads_bundle_assets_configs_and_pooled_prefabs()
    {
        using (var world = new World())
        {
            world.AddBundle("Cube", Prefab(7));
            world.AddBundle("Ball", Prefab(8));
            var atlas = ScriptableObject.CreateInstance<AtlasObject>();
            var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            sprite.name = "star";
            atlas.tileSprites.Add(sprite);
            world.AddBundle("Atlas", atlas, "Summoner.AtlasObject");
            world.InitAssets();

            GameObject cube = AssetManager.LoadGameObjectSync("Cube");
            Assert.Equal(7, cube.GetComponent<Marker>().value);
            Assert.Equal("Child", cube.transform.Children()[0].name);
            Assert.Contains("\"protocols\"", AssetManager.LoadConfigSync("protocols"));
            // Missing names give null rather than throwing, for both configs and raw bytes.
            Assert.Null(AssetManager.LoadConfigSync("missing"));
            Assert.Null(AssetManager.LoadBytesSync("missing"));
            Assert.Same(sprite, AssetManager.FetchSpriteSync("Atlas", "star"));

            GameObject pooled = AssetManager.LoadGameObjectPooledSync("Cube");
            // Renting from the pool registers the name, so HasPooledObject is true while the
            // object is out.
            Assert.True(AssetManager.HasPooledObject("Cube"));
            Assert.True(pooled.activeSelf);
            // Deleting a pooled object deactivates it and keeps it, and the next rent hands back
            // that same instance.
            AssetManager.DeleteAsset(pooled);
            Assert.False(pooled.activeSelf);
            Assert.Same(pooled, AssetManager.LoadGameObjectPooledSync("Cube"));

            GameObject ball = null;
            // Starts an unrelated async load first, so the pooled async load of Ball runs while
            // another load is queued.
            AssetObtainer.instance.LoadAssetAsync("Cube", null);
            AssetManager.LoadGameObjectPooledAsync("Ball", go => ball = go);
            Scene.Until(() => ball != null);
            Assert.Equal(8, ball.GetComponent<Marker>().value);
            Assert.True(AssetManager.HasPooledObject("Ball"));
            AssetManager.ClearObjectPool("Ball");
            Assert.False(AssetManager.HasPooledObject("Ball"));
        }
    }

    [Fact]
    public void The_update_check_compares_versions_as_numbers_and_always_calls_back()
    {
        using (var world = new World())
        {
            bool done = false;
            // An empty mission list must still call back, and synchronously, since done is checked
            // right away.
            PartialLoadMgr.instance.PartialLoadMissions(new List<AssetInfo>(), () => done = true);
            Assert.True(done);

            string catalogue = Path.Combine(world.ServerRoot, "assetinfos.json");
            // The local version becomes 1.9; the next server version, 1.10, only counts as newer
            // if parts are compared as numbers (10 > 9), since as text "1.10" sorts before "1.9".
            File.WriteAllText(catalogue, File.ReadAllText(catalogue).Replace("\"1.0\"", "\"1.9\""));
            world.InitAssets();
            File.WriteAllText(Path.Combine(world.ServerRoot, "login.json"), "{\"group\":\"login\",\"ver\":3,\"protocols\":[]}");
            world.AddToCatalogue("login", "UnityEngine.TextAsset", "Assets/AssetConfig/login.json", Path.Combine(world.ServerRoot, "login.json"));
            File.WriteAllText(catalogue, File.ReadAllText(catalogue).Replace("\"1.9\"", "\"1.10\""));
            world.Reset();
            Assert.Contains("/login.json", Requests(Scene.Capture(world.InitAssets)));

            // 1.2 is below the local 1.10, which must log the version error instead of
            // downloading.
            File.WriteAllText(catalogue, File.ReadAllText(catalogue).Replace("\"1.10\"", "\"1.2\""));
            world.Reset();
            Assert.Contains("[Error] the local version number is wrong !", Scene.Capture(world.InitAssets));

            // With the server gone, start-up still completes from local files, and the last
            // downloaded login config (ver 3) is what loads.
            world.Server.Dispose();
            world.Reset();
            Scene.Capture(world.InitAssets);
            Assert.Contains("\"ver\":3", AssetManager.LoadConfigSync("login"));
        }
    }

    [Fact]
    public void Failed_loads_call_back_with_null()
    {
        using (var world = new World())
        {
            world.AddBundle("Gone", Prefab(1));
            world.InitAssets();
            // The bundle is listed and was downloaded, but its local file is gone, so loading it
            // must fail.
            File.Delete(Path.Combine(AssetPath.DocumentsPath, "gone.unity3d"));
            bool called = false;
            // Both values start non-null, so a null after the wait shows that each callback really
            // ran and passed null.
            GameObject result = new GameObject("not yet");
            byte[] bytes = new byte[1];
            Scene.Capture(() =>
            {
                AssetManager.LoadGameObjectPooledAsync("Gone", go => { called = true; result = go; });
                AssetManager.LoadDB("missing", b => bytes = b);
                Scene.Until(() => called && bytes == null);
            });
            Assert.Null(result);
        }
    }

    [Fact]
    public void UseResources_loads_the_same_assets_from_Resources()
    {
        using (var world = new World())
        {
            world.AddBundle("Cube", Prefab(7));
            world.InitAssets();
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources"));
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources", "protocols.json"), "{\"protocols\":[]}");
            // Deleting the downloaded bundle makes sure the loads below can only succeed through
            // Resources.
            File.Delete(Path.Combine(AssetPath.DocumentsPath, "cube.unity3d"));
            AssetPath.UseResources = true;

            Assert.Equal(7, AssetManager.LoadGameObjectSync("Cube").GetComponent<Marker>().value);
            Assert.Equal(7, AssetManager.LoadGameObjectPooledSync("Cube").GetComponent<Marker>().value);
            Assert.Equal("{\"protocols\":[]}", AssetManager.LoadConfigSync("protocols"));
            byte[] bytes = null;
            AssetManager.LoadDB("protocols", b => bytes = b);
            Assert.Equal("{\"protocols\":[]}", System.Text.Encoding.UTF8.GetString(bytes));
        }
    }

    [Fact]
    public void DestroyTip_hands_a_pooled_object_back_and_warns_about_a_plain_one()
    {
        using (var world = new World())
        {
            world.AddBundle("Cube", Prefab(7));
            world.AddBundle("Ball", Prefab(8));
            world.InitAssets();
            GameObject pooled = AssetManager.LoadGameObjectPooledSync("Cube");
            GameObject plain = AssetManager.LoadGameObjectSync("Cube");
            // DestroyTip on an object that never came from the pool gives the "destroy yourself"
            // warning when it is destroyed.
            plain.AddComponent<DestroyTip>();
            GameObject queued = null;
            AssetManager.LoadGameObjectPooledAsync("Ball", go => queued = go);
            Scene.Until(() => queued != null);
            string output = Scene.Capture(() =>
            {
                // All three are destroyed in one frame: the pooled Cube and the async-pooled Ball
                // must go back to the pool, and only the plain Cube clone warns.
                Object.Destroy(queued);
                Object.Destroy(pooled);
                Object.Destroy(plain);
                Scene.Frames(1);
            });
            Assert.Contains("[Warning] Cube return to pool", output);
            Assert.Contains("[Warning] Can not destory this gameObject Cube(Clone) yourself !", output);
            Assert.Contains("[Warning] Ball return to pool", output);
            Assert.DoesNotContain("Ball(Clone) yourself", output);
        }
    }

    [Fact]
    public void ProtocolManager_reads_each_listed_protocol_module()
    {
        using (var world = new World())
        {
            world.InitAssets();
            ProtocolFeature login = ProtocolManager.instance.Group2proto["login"];
            // Field order from the login module is kept, for both client and server formats.
            Assert.Equal(new[] { "account", "password" }, login.GetClientProtocolFormat("login").Select(p => p.name));
            Assert.Equal(new[] { "result", "token" }, login.GetServerProtocolFormat("login").Select(p => p.name));
            Assert.True(login.UseSecure("login"));
            Assert.False(login.UseSecure("heartbeat"));
        }
    }

    [Fact]
    public void AvroTest_scene_starts_the_asset_system_and_ends_cleanly()
    {
        using (var world = new World())
        {
            // The server URL serves as both net path and update path; 30 frames are enough for the
            // scene to start and draw its first GUI frame without any error.
            string output = Scene.Play("Summoner.DB.AvroTest", "--net-path", world.Server.Url, "--update-path", world.Server.Url, "--frames", "30");
            Assert.Contains("[GUI frame 1] Label \"\"", output);
            Assert.DoesNotContain("[Error]", output);
        }
    }

    [Fact]
    public void GameObjectPoolCtr_prepools_rents_returns_and_deletes()
    {
        Scene.New();
        var pools = new GameObjectPoolCtr();
        GameObject prefab = Prefab(3);
        // Two instances are made up front; the third argument acts as the cap, shown below where
        // returning three more clones still leaves 3.
        pools.PrePooled(prefab, 2, 3);
        Assert.Equal(2, pools.GetPoolCount("Cube"));
        GameObject a = pools.RentPooledObject("Cube");
        Assert.True(a.activeSelf);
        // Rented instances carry the pool's name, not the "(Clone)" suffix.
        Assert.Equal("Cube", a.name);
        Assert.Equal(1, pools.GetPoolCount("Cube"));
        // Renting an unknown name logs an error and gives null rather than throwing.
        Assert.Contains("[Error] there is no Nothing object in the pool", Scene.Capture(() => Assert.Null(pools.RentPooledObject("Nothing"))));
        pools.ReturnToPool(a);
        Assert.Equal(2, pools.GetPoolCount("Cube"));
        for (int i = 0; i < 3; i++) pools.ReturnToPool(Object.Instantiate(prefab));
        Assert.Equal(3, pools.GetPoolCount("Cube"));

        // Deleting everything also destroys the prefab it was given, once a frame has passed,
        // which is why the prefab then compares equal to null.
        pools.DeleteAllPooledObjects();
        Scene.Frames(1);
        Assert.False(pools.HasPooledObject("Cube"));
        Assert.True(prefab == null);

        pools.PrePooled(Prefab(4), 1);
        pools.DeletePooledObject("Cube");
        Assert.Equal(0, pools.GetPoolCount("Cube"));

        GameObject orc = Prefab(5);
        orc.name = "Orc (Big)";
        // Prepooling the same prefab twice adds to one pool (2 objects) and leaves the prefab
        // alive; a name with spaces and brackets is kept as is.
        pools.PrePooled(orc, 1);
        pools.PrePooled(orc, 1);
        Scene.Frames(1);
        Assert.False(orc == null);
        Assert.Equal(2, pools.GetPoolCount("Orc (Big)"));
        GameObject big = pools.RentPooledObject("Orc (Big)");
        Assert.Equal("Orc (Big)", big.name);
        pools.ReturnToPool(big);
        Assert.Equal(2, pools.GetPoolCount("Orc (Big)"));
    }
}
