// Stand-in for Reporter, the third-party in-game log viewer (Unity Logs Viewer; global namespace).
// While enabled it collects the lines the engine's log writes, from any thread. OnGUIDraw (called
// from OnGUI, which may run several times a frame) prints on the console, the device's screen,
// each collected line not printed before (then forgets it), as "[Reporter] <line>".
//
// Where the lines come from: the engine stand-in's Debug class writes to Console.Error and has no
// event for listeners, and it has no Application.logMessageReceived. The Reporter therefore
// subscribes to the event `public static event System.Action<string> LogWritten` of
// UnityEngine.Debug, raised with each line the log writes, as soon as the engine has it; it looks
// the event up by reflection so that it builds against the engine with or without it. Without the
// event it collects nothing.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    private static readonly EventInfo logEvent = typeof(Debug).GetEvent("LogWritten", BindingFlags.Public | BindingFlags.Static);

    private readonly object gate = new object();
    private readonly List<string> lines = new List<string>();
    private Action<string> handler;

    private void OnEnable()
    {
        if (logEvent == null || handler != null) return;
        handler = Capture;
        logEvent.AddEventHandler(null, handler);
    }

    private void OnDisable()
    {
        if (handler == null) return;
        logEvent.RemoveEventHandler(null, handler);
        handler = null;
    }

    private void Capture(string line)
    {
        lock (gate) lines.Add(line);
    }

    /// <summary>Prints the lines collected since the last call, each once.</summary>
    public void OnGUIDraw()
    {
        string[] fresh;
        lock (gate)
        {
            if (lines.Count == 0) return;
            fresh = lines.ToArray();
            lines.Clear();
        }
        foreach (string line in fresh)
        {
            Console.WriteLine("[Reporter] " + line);
        }
    }
}
