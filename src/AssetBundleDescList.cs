using System;

/// <summary>
/// The bundle list file: {"bundles":[{"name":"tables","hash":"...","size":123}]}.
/// </summary>
[Serializable]
public class AssetBundleDescList
{
    public AssetBundleDesc[] bundles = new AssetBundleDesc[0];

    /// <summary>
    /// Null when the list has no bundle of that name.
    /// </summary>
    public string GetHash(string name)
    {
        foreach (var item in bundles)
        {
            if (item.name == name)
            {
                return item.hash;
            }
        }
        return null;
    }
}

[Serializable]
public class AssetBundleDesc
{
    public string name;
    public string hash; // 32 hex digits, read with Hash128.Parse
    public int size;    // bytes
}
