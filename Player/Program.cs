// The start: loads the first scene of the scene list, runs the frame loop, and turns typed commands
// (show, click, type, key, mouse, call, wait, quit) into the user's pointer and keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Player
{
    /// <summary>
    /// The loop sleeps away what is left of each 1/60 s after the frame and its commands; a pass
    /// that took 5 ms sleeps (16.67 - 5) ms, cast down to 11.
    /// </summary>
    const float FrameTime = 1f / 60f;

    // Every exit destroys the objects, so what they run stops (LocalServerSP's thread in InGameSceneSP.OnDestroy).
    public static int Main(string[] args)
    {
        // Engine.Reset runs whether Loop returns or throws.
        try { return Loop(); }
        finally { Engine.Reset(); }
    }

    static int Loop()
    {
        // The list is filled before BuildScene(0), which builds its first entry, Intro.
        Scenes.Register();
        Engine.BuildScene(0, LoadSceneMode.Single);
        Queue<string> lines = new Queue<string>();
        bool eof = false;
        // Console.In.ReadLine blocks, so input is read on its own thread and handed over through
        // the queue.
        Thread reader = new Thread(() =>
        {
            string l;
            while ((l = Console.In.ReadLine()) != null) lock (lines) lines.Enqueue(l);
            // eof is set under the same lock as the queue, so the loop ends only once every queued
            // line has run.
            lock (lines) eof = true;
        }) { IsBackground = true };
        reader.Start();
        float waitUntil = 0f;
        // Keys pressed by "key", each with the time at which it is released.
        List<KeyValuePair<KeyCode, float>> held = new List<KeyValuePair<KeyCode, float>>();
        while (!Application.IsQuitting)
        {
            float start = Time.realtimeSinceStartup;
            Engine.Frame();
            // A copy is walked because entries are removed from held inside the loop. A "key"
            // command runs after this pass's Frame, so even a zero hold is down for at least one
            // Frame.
            foreach (var k in held.ToArray())
                if (Time.realtimeSinceStartup >= k.Value) { Input.SetKey(k.Key, false); held.Remove(k); }
            // Commands run one after another in the same pass until one sets waitUntil in the
            // future. Run returns 0 for every command but wait, so the next line runs at once.
            while (Time.realtimeSinceStartup >= waitUntil)
            {
                string line = null;
                lock (lines) { if (lines.Count > 0) line = lines.Dequeue(); else if (eof) return 0; }
                if (line == null) break;
                // A failed command only prints its error; waitUntil keeps its old, already passed
                // value, so the next line still runs.
                try { waitUntil = Run(line.Trim(), held); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
                if (Application.IsQuitting) return 0;
            }
            // A pass longer than FrameTime gives a negative sleep, and the next frame starts at
            // once.
            int sleep = (int)((FrameTime - (Time.realtimeSinceStartup - start)) * 1000);
            if (sleep > 0) Thread.Sleep(sleep);
        }
        return 0;
    }

    // Runs one command; returns the time until which the next command waits.
    static float Run(string line, List<KeyValuePair<KeyCode, float>> held)
    {
        // At most three pieces, so "type" keeps the spaces of its text: "type Name hello world"
        // gives p[2] = "hello world".
        string[] p = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return 0f;
        switch (p[0])
        {
            // show and click take the rest of the line as one path, so a path may contain spaces.
            // A bare "show" prints every scene.
            case "show": Show(p.Length > 1 ? Find(line.Substring(5).Trim()) : null); break;
            case "click": PointerInput.Click(Find(line.Substring(5).Trim())); break;
            case "type": PointerInput.Type(Find(Arg(p, 1)), p.Length > 2 ? p[2] : ""); break;
            case "key":
                {
                    // The key name is parsed without regard to case, so "key return 0.5" holds
                    // Return for 0.5. An unknown name throws, and Loop prints the error.
                    KeyCode k = (KeyCode)Enum.Parse(typeof(KeyCode), Arg(p, 1), true);
                    Input.SetKey(k, true);
                    held.Add(new KeyValuePair<KeyCode, float>(k, Time.realtimeSinceStartup + (p.Length > 2 ? float.Parse(p[2]) : 0f)));
                    break;
                }
            case "mouse":
                {
                    string[] xy = (line.Substring(5).Trim()).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    Input.mousePosition = new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0);
                    break;
                }
            case "call":
                {
                    // The last word is the method and the words before it are the path: "call
                    // Lobby/Home Refresh".
                    string[] a = line.Substring(4).Trim().Split(' ');
                    GameObject go = Find(string.Join(" ", a.Take(a.Length - 1)));
                    // Any stops at the first component whose method is found and run.
                    if (!go.GetComponents<MonoBehaviour>().Any(m => Invoke(m, a[a.Length - 1])))
                        Console.WriteLine("error: no method " + a[a.Length - 1] + " on " + go.name);
                    break;
                }
            // The absolute end time, which Loop stores in waitUntil.
            case "wait": return Time.realtimeSinceStartup + float.Parse(Arg(p, 1));
            // If Quit does not set IsQuitting, the objects are reset before the process exits.
            case "quit": Application.Quit(); if (!Application.IsQuitting) { Engine.Reset(); Environment.Exit(0); } break;
            default: Console.WriteLine("error: unknown command " + p[0]); break;
        }
        return 0f;
    }

    static string Arg(string[] p, int i)
    {
        if (p.Length <= i) throw new ArgumentException("missing argument");
        return p[i];
    }

    // As GameObject.Find; a name may end in #n to take the n-th (from 0) active object of that name there.
    static GameObject Find(string path)
    {
        // A path without '#' goes straight to GameObject.Find. With '#', each segment is looked up
        // among the objects the previous segment left.
        GameObject go = path.Contains('#') ? null : GameObject.Find(path);
        if (go == null && path.Contains('#'))
        {
            IEnumerable<GameObject> at = Engine.AllObjects();
            foreach (string part in path.Trim('/').Split('/'))
            {
                string[] n = part.Split('#');
                // For "Popups/Button#1", the first active Popups is found among all objects, and
                // the walk narrows to it and its direct children. Then the second active child
                // named Button is taken. A segment that matches nothing empties the walk, so go
                // becomes null.
                at = at.Where(g => g.name == n[0] && g.activeInHierarchy).Skip(n.Length > 1 ? int.Parse(n[1]) : 0).Take(1)
                    .SelectMany(g => g.transform.Cast<Transform>().Select(t => t.gameObject).Prepend(g)).ToList();
                go = at.FirstOrDefault();
                // Skipping the matched object itself leaves only its children for the next
                // segment.
                at = at.Skip(1);
            }
        }
        if (go == null) throw new ArgumentException("no active object at " + path);
        return go;
    }

    static bool Invoke(MonoBehaviour m, string method)
    {
        // Only parameterless instance methods match, public or not. A false result lets the caller
        // try the next component.
        var mi = m.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        if (mi == null) return false;
        mi.Invoke(m, null);
        return true;
    }

    /// <summary>Prints the active objects (of one path, or of every scene) with their texts.</summary>
    public static void Show(GameObject from, TextWriter w = null)
    {
        w = w ?? Console.Out;
        if (from != null) { Print(from.transform, 0, w); return; }
        // Roots are grouped under a "[scene]" header and indented one level beneath it.
        foreach (var g in Engine.Roots.GroupBy(r => r.scene.name))
        {
            w.WriteLine("[" + g.Key + "]");
            foreach (GameObject r in g) Print(r.transform, 1, w);
        }
    }

    static void Print(Transform t, int depth, TextWriter w)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!t.gameObject.activeInHierarchy) return;
        string texts = "";
        foreach (Component c in t.GetComponents<Component>())
        {
            // Any component with a readable string property named text adds its value in quotes,
            // so a label prints as: Text "OK".
            var prop = c.GetType().GetProperty("text", typeof(string));
            if (prop != null && prop.CanRead) texts += " \"" + prop.GetValue(c) + "\"";
        }
        w.WriteLine(new string(' ', depth * 2) + t.gameObject.name + texts);
        foreach (Transform c in t) Print(c, depth + 1, w);
    }
}
