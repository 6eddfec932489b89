/*
 * Tags loader-created GameObjects with their asset key and pooled flag, and reacts when one is
 * destroyed without going through the loader.
 */
using UnityEngine;

namespace Summoner
{
public class DestroyTip : MonoBehaviour
{
    string _asset;
    public string AssetName
    {
        get
        {
            return _asset;
        }
        set
        {
            _asset = value;
        }
    }
    bool _pooled = false;
    public bool Pooled
    {
        get
        {
            return _pooled;
        }
        set
        {
            _pooled = value;
        }
    }

    bool _canDestoryed = false;
    public bool CanDestoryed
    {
        get
        {
            return _canDestoryed;
        }
        set
        {
            _canDestoryed = value;
        }
    }

    void OnDestroy()
    {
        // DeleteAsset sets CanDestoryed before destroying, so only other destroys reach here:
        // unpooled ones log a warning, and pooled ones are passed to AssetManager.DeleteAsset.
        if (!CanDestoryed)
        {
            if (!Pooled)
            {
                ULogger.LogWarning(string.Format("Can not destory this gameObject {0} yourself !", gameObject.name));
            }
            else
            {
                AssetManager.DeleteAsset(this.gameObject);
            }
        }
    }
}
}
