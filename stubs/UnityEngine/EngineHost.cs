// Stand-in for the Unity engine: the frame loop, time, keyboard input and the log, plain, for this mod's code to run.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public static class EngineHost
{
    public const float FrameTime = 1f / 60f;

    // After each fixed step's FixedUpdates, before the rigidbodies move.
    public static event Action onFixedStep;

    internal static readonly List<GameObject> scene = new();
    internal static readonly List<(Object obj, float time)> pendingDestroys = new();

    internal static void Enter(GameObject go)
    {
        go.inScene = true;
        scene.Add(go);
    }

    // Fixed steps while the scaled time allows, then Start/Update, particles, OnGUI and the due destroys.
    public static void Step()
    {
        Input.BeginFrame();
        float delta = FrameTime * Time.timeScale;
        Time.unscaledDeltaTime = FrameTime;
        Time.clock += delta;
        Time.deltaTime = Time.fixedDeltaTime;
        // Unity caps the fixed steps one frame may run through its maximum delta time; this loop
        // has no cap, so at timeScale 3 every frame runs three fixed steps.
        while (Time.fixedClock + Time.fixedDeltaTime <= Time.clock + 1e-6)
        {
            Time.time = (float)(Time.fixedClock += Time.fixedDeltaTime);
            Broadcast("FixedUpdate");
            onFixedStep?.Invoke();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                body.Integrate(Time.fixedDeltaTime);
        }
        Time.time = (float)Time.clock;
        Time.deltaTime = delta;
        Broadcast("Update");
        foreach (ParticleSystem ps in Object.FindObjectsOfType<ParticleSystem>())
            ps.Simulate(delta);
        GUI.BeginFrame();
        Broadcast("OnGUI");
        Predicate<(Object, float time)> isDue = p => p.time <= Time.time + 1e-6f;
        var due = pendingDestroys.FindAll(isDue);
        pendingDestroys.RemoveAll(isDue);
        due.ForEach(p => Object.DestroyImmediate(p.obj));
        Input.EndFrame();
    }

    public static void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--)
            Step();
    }

    // A stage change: every scene object not kept by DontDestroyOnLoad goes.
    public static void ClearScene()
    {
        foreach (GameObject go in scene.ToArray())
            if (go.transform.parent == null && !go.dontDestroy)
                go.DestroyNow();
    }

    static void Broadcast(string message)
    {
        foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
            if (b.enabled && b.Live)
            {
                if (!b.started)
                {
                    b.started = true;
                    b.Send("Start");
                }
                if (b.enabled && b.Live)
                    b.Send(message);
            }
    }
}

public static class Time
{
    internal static double clock, fixedClock;

    public static float deltaTime { get; internal set; } = EngineHost.FrameTime;
    public static float unscaledDeltaTime { get; internal set; } = EngineHost.FrameTime;
    /// <summary>
    /// Unity defaults to 0.02 s; here a fixed step is 1/60 s, one per frame at timeScale 1.
    /// </summary>
    public static float fixedDeltaTime { get; set; } = 1f / 60f;
    public static float timeScale { get; set; } = 1f;
    public static float time { get; internal set; }
}

public static class Input
{
    static readonly HashSet<KeyCode> pressed = new(), down = new();

    // Stand-in only: holds the key down for the next frame.
    public static void Press(KeyCode key) => pressed.Add(key);

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    /// <summary>
    /// Both read the same set, so a pressed key is down and held for one frame only; in Unity
    /// GetKey stays true for as long as a key is held.
    /// </summary>
    public static bool GetKey(KeyCode key) => down.Contains(key);

    internal static void BeginFrame()
    {
        down.UnionWith(pressed);
        pressed.Clear();
    }

    internal static void EndFrame() => down.Clear();
}

public enum KeyCode
{
    None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, F8
}

public static class Debug
{
    public static event Action<string> onLog;

    public static void Log(object message) => onLog?.Invoke(message?.ToString());
    public static void LogWarning(object message) => onLog?.Invoke("Warning: " + message);
    public static void LogError(object message) => onLog?.Invoke("Error: " + message);
    public static void LogException(Exception exception) => onLog?.Invoke("Exception: " + exception);
}
