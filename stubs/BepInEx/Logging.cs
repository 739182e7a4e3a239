// Stand-in for BepInEx: logging, plain, for this mod's code to run.
using System;

namespace BepInEx.Logging;

/// <summary>
/// Three plain levels; BepInEx's LogLevel is a flags enum with more.
/// </summary>
public enum LogLevel { Error, Warning, Message }

public static class Logger
{
    public static event Action<LogLevel, string, object> onLog;

    public static ManualLogSource CreateLogSource(string sourceName) => new() { name = sourceName };

    internal static void Write(LogLevel level, string source, object data) => onLog?.Invoke(level, source, data);
}

public class ManualLogSource
{
    internal string name;

    public void LogError(object data) => Logger.Write(LogLevel.Error, name, data);
    public void LogWarning(object data) => Logger.Write(LogLevel.Warning, name, data);
    public void LogMessage(object data) => Logger.Write(LogLevel.Message, name, data);
}
