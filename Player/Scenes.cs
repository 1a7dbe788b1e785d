// The scene list, in build order: each entry makes the src components of that scene and sets the
// values a scene file would have set. Serialized references are filled by the engine stand-in.
using System;
using UnityEngine;

public static class Scenes
{
    /// <summary>The stand-in web server, from the GAME_SERVER setting (host:port on this machine).</summary>
    public static string Server { get { return "http://" + (Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:5080"); } }

    static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

    public static void Register()
    {
        Engine.Scenes.Clear();
        Engine.Scenes.Add(new("Intro", () =>
        {
            Add<IntroUI>("IntroUI");
        }));
        Engine.Scenes.Add(new("Loading", () =>
        {
            new GameObject("LoadingUI");
        }));
    }
}
