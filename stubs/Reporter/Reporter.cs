// Stand-in for Reporter, the third-party in-game log viewer (Unity Logs Viewer; global namespace).
// While enabled it collects the lines the engine's log writes, from any thread. OnGUIDraw (called
// from OnGUI, which may run several times a frame) prints on the console, the device's screen,
// each collected line not printed before (then forgets it), as "[Reporter] <line>".
//
// Where the lines come from: the engine stand-in has no Application.logMessageReceived; the
// Reporter subscribes to UnityEngine.Debug.LogWritten, raised with each line the log writes.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour
{
    private readonly object gate = new object();
    private readonly List<string> lines = new List<string>();
    private Action<string> handler;

    private void OnEnable()
    {
        if (handler != null) return;
        handler = Capture;
        Debug.LogWritten += handler;
    }

    private void OnDisable()
    {
        if (handler == null) return;
        Debug.LogWritten -= handler;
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
