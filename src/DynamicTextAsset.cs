using System;
using UnityEngine;

/// <summary>
/// A table named in the inspector. Its text comes from the downloaded "tables" bundle once
/// Initialize has run, otherwise from the built-in Resources/Tables.
/// </summary>
[Serializable]
public class DynamicTextAsset
{
    public string name;

    private static AssetBundle s_Bundle;

    public static void Initialize(AssetBundle bundle)
    {
        s_Bundle = bundle;
    }

    public string text
    {
        get
        {
            TextAsset asset = null;
            if (s_Bundle != null)
            {
                asset = s_Bundle.LoadAsset<TextAsset>(name);
            }
            // A table missing from the bundle falls back to the built-in one.
            if (asset == null)
            {
                asset = Resources.Load<TextAsset>("Tables/" + name);
            }
            return asset != null ? asset.text : string.Empty;
        }
    }
}
