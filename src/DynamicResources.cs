using UnityEngine;

/// <summary>
/// Loads an asset from the downloaded "resources" bundle, or from Resources when the bundle is
/// missing or lacks it.
/// </summary>
public static class DynamicResources
{
    private static AssetBundle s_Bundle;

    public static void Initialize(AssetBundle bundle)
    {
        s_Bundle = bundle;
    }

    public static T Load<T>(string path) where T : Object
    {
        T asset = null;
        if (s_Bundle != null)
        {
            asset = s_Bundle.LoadAsset<T>(path);
        }
        if (asset == null)
        {
            asset = Resources.Load<T>(path);
        }
        return asset;
    }
}
