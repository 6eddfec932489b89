/*
 * Decides at startup whether game assets must be fetched, and then runs the caller's callback.
 * TryCheckUpdate gets a local and a remote config: in the editor it skips all checks; on a first
 * run the fetched config becomes the remote one and an empty config stands in as local; otherwise
 * it reads the local file and loads the remote one. CheckUpdate compares the versions. If they are
 * equal, it finishes any load list left in PlayerPrefs. If the remote is newer, it diffs assets by
 * name and Md5, saves the remote config, and loads the changes. If the local is newer, it only
 * logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Summoner
{
    /// <summary>
    /// 更新功能
    /// </summary>
    public class UpdateFeature
    {
        /// <summary>
        /// 尝试检查是否需要更新
        /// </summary>
        public static void TryCheckUpdate(Action callback)
        {
            GameConfigInfo LocalGameConfig = null;
            GameConfigInfo RemoteGameConfig = null;
            // In the editor no config is read and the callback runs at once.
            if (AssetPath.IsEditor)
            {
                if (callback != null)
                {
                    callback();
                }
            }
            else if (!File.Exists(AssetPath.DocumentsPath + "/" + AssetPath.AssetConfigName.ToLower() + ".json"))
            {
                // First run: once the mission finishes, the file is read from the documents path
                // as the remote config. Its blank local counterpart has no assets and version " ",
                // so the remote reads as newer and every remote asset is queued.
                PartialLoadMgr.instance.PartialLoadMission(AssetPath.AssetConfigName.ToLower(), "json", delegate ()
                {
                    using (StreamReader streamReader = new StreamReader(AssetPath.DocumentsPath + "/" + AssetPath.AssetConfigName.ToLower() + ".json", Encoding.UTF8))
                    {
                        string content = streamReader.ReadToEnd();
                        RemoteGameConfig = JsonSerializer.UnpackJson<GameConfigInfo>(content);
                        streamReader.Close();
                        LocalGameConfig = new GameConfigInfo();
                        LocalGameConfig.assets = new List<AssetInfo>();
                        LocalGameConfig.version = " ";
                        CheckUpdate(LocalGameConfig, RemoteGameConfig, callback);
                    }
                });
            }
            else
            {
                // A local config exists: its version is compared with the config loaded from the
                // update path.
                using (StreamReader streamReader = new StreamReader(AssetPath.DocumentsPath + "/" + AssetPath.AssetConfigName.ToLower() + ".json", Encoding.UTF8))
                {
                    string content = streamReader.ReadToEnd();
                    LocalGameConfig = JsonSerializer.UnpackJson<GameConfigInfo>(content);
                    streamReader.Close();
                    AssetObtainer.instance.LoadConfigFullpath(AssetPath.UpdatePath + "/" + AssetPath.AssetConfigName.ToLower() + ".json", (str) =>
                    {
                        // An unreachable update server leaves the local config in force.
                        RemoteGameConfig = str == null ? LocalGameConfig : JsonSerializer.UnpackJson<GameConfigInfo>(str);
                        CheckUpdate(LocalGameConfig, RemoteGameConfig, callback);
                    });
                }
            }
        }
        
        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="LocalGameConfig">本地 GameConfig</param>
        /// <param name="RemoteGameConfig">远程 GameConfig</param>
        /// <param name="callback">回调</param>
        private static void CheckUpdate(GameConfigInfo LocalGameConfig, GameConfigInfo RemoteGameConfig, Action callback)
        {
            // Versions are compared part by part as numbers, so "1.10" is above "1.9".
            if (CompareVersion(RemoteGameConfig.version, LocalGameConfig.version) == 0)
            {
                // A non-empty UpdateList means an earlier update stopped before its loads
                // finished, so those assets are loaded again first. The key is deleted inside the
                // callback check, so with a null callback the list stays saved.
                string ppvalue = PlayerPrefs.GetString("UpdateList", "");
                if (string.IsNullOrEmpty(ppvalue))
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    List<AssetInfo> pendingAssets = JsonSerializer.UnpackJson<List<AssetInfo>>(ppvalue);
                    PartialLoadMgr.instance.PartialLoadMissions(pendingAssets, delegate ()
                    {
                        if (callback != null)
                        {
                            PlayerPrefs.DeleteKey("UpdateList");
                            callback();
                        }
                    });
                }
            }
            else if (CompareVersion(RemoteGameConfig.version, LocalGameConfig.version) > 0)
            {
                Dictionary<string, AssetInfo> Remote_Assets = new Dictionary<string, AssetInfo>();
                Dictionary<string, AssetInfo> Local_Assets = new Dictionary<string, AssetInfo>();
                List<AssetInfo> needUpdateAssets = new List<AssetInfo>();

                // Only the first asset of each name is kept; later duplicates are ignored.
                foreach (AssetInfo remoteAsset in RemoteGameConfig.assets)
                {
                    if (!Remote_Assets.ContainsKey(remoteAsset.Name))
                    {
                        Remote_Assets[remoteAsset.Name] = remoteAsset;
                    }
                }

                foreach (AssetInfo LocalAsset in LocalGameConfig.assets)
                {
                    if (!Local_Assets.ContainsKey(LocalAsset.Name))
                    {
                        Local_Assets[LocalAsset.Name] = LocalAsset;
                    }
                }
                // An asset is queued when its name is missing locally or its Md5 differs. Names
                // found only locally are neither queued nor removed.
                foreach (var val in Remote_Assets)
                {
                    if (!Local_Assets.ContainsKey(val.Key) || Local_Assets[val.Key].Md5 != val.Value.Md5)
                    {
                        needUpdateAssets.Add(val.Value);
                    }
                }
                // The new config is written first and the pending list is saved next. A run that
                // stops mid-load then finds equal versions and resumes from UpdateList instead of
                // diffing again.
                ReplaceFile(JsonSerializer.PackJson(RemoteGameConfig));
                if (needUpdateAssets.Count > 0)
                {
                    // Added only after the count check, so this entry is loaded only when at least
                    // one asset changed.
                    needUpdateAssets.Add(new AssetInfo() { assetName = "StreamingAssets" });
                    PlayerPrefs.SetString("UpdateList", JsonSerializer.PackJson(needUpdateAssets));
                    PartialLoadMgr.instance.PartialLoadMissions(needUpdateAssets, delegate ()
                    {
                        if (callback != null)
                        {
                            PlayerPrefs.DeleteKey("UpdateList");
                            callback();
                        }
                    });
                }
                else if (callback != null)
                {
                    callback();
                }
            }
            else
            {
                // A local version above the remote one is reported, and the local assets stay.
                Debug.LogError("the local version number is wrong !");
                if (callback != null)
                {
                    callback();
                }
			}
        }

        /// <summary>
        /// Compares dotted versions part by part as numbers; a missing part counts as 0 and a
        /// part that is not a number, such as the blank first-run version, as below 0.
        /// </summary>
        static int CompareVersion(string a, string b)
        {
            // A null version throws here, so both configs must carry a version string.
            string[] x = a.Split('.'), y = b.Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int p, q;
                // Trace "1.2" against "1.2.0": the missing third part reads as "0", so the result
                // is 0. A part too large for int fails to parse and counts as -1.
                p = int.TryParse(i < x.Length ? x[i] : "0", out p) ? p : -1;
                q = int.TryParse(i < y.Length ? y[i] : "0", out q) ? q : -1;
                if (p != q)
                    return p.CompareTo(q);
            }
            return 0;
        }

        /// <summary>
        /// 替换配置文件
        /// </summary>
        /// <param name="content">配置文件</param>
        private static void ReplaceFile(string content)
        {
            string path = AssetPath.DocumentsPath + "/" + AssetPath.AssetConfigName.ToLower() + ".json";

            // FileMode.Create replaces any existing file. GetBytes writes UTF-8 without a byte
            // order mark, which the UTF-8 StreamReader above reads.
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                byte[] data = Encoding.UTF8.GetBytes(content);
                fs.Write(data, 0, data.Length);
                fs.Flush();
                fs.Close();
            }
        }
    }
}
