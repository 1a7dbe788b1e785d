// Stand-in for the outside audio package (AudioToolkit): sound items that scenes set, and a sound manager that plays nothing.
using System;

namespace AC.Audio
{
    // A namespace reaches the assemblies that use it only through a type in it.
    static class PackageNamespace { }
}

// A sound as a scene sets it; the stand-in keeps no clips.
[Serializable]
public class AudioItem { }

public static class SoundManager
{
    // Nothing is played, so a null item and a disabled manager need no care.
    public static void PlayOnce(AudioItem item) { }
    public static void Enable(bool enable) { }
}
