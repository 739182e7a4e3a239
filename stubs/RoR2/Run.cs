// Stand-in for Risk of Rain 2: the run and its stages, scenes, pausing, chat and language, plain, for this mod's code to run.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2;

public class SceneDef : ScriptableObject
{
    public string cachedName;
}

public class SceneCollection : ScriptableObject
{
    public struct SceneEntry
    {
        public SceneDef sceneDef;
    }

    public SceneEntry[] sceneEntries;
}

// The stages: two starting scenes, then a loop of the others.
public static class SceneCatalog
{
    static readonly SceneDef[] scenes = new[] { "golemplains", "blackbeach", "goolake", "frozenwall", "dampcavesimple", "skymeadow" }.Select(name =>
    {
        SceneDef scene = ScriptableObject.CreateInstance<SceneDef>();
        scene.name = scene.cachedName = name;
        return scene;
    }).ToArray();

    internal static readonly SceneCollection startingScenes = StartingScenes();

    // The order stages follow; the second starting scene stands in the first's place.
    internal static SceneDef[] loop => scenes.Where((s, i) => i != 1).ToArray();

    static SceneCollection StartingScenes()
    {
        SceneCollection collection = ScriptableObject.CreateInstance<SceneCollection>();
        collection.sceneEntries = scenes.Take(2).Select(d => new SceneCollection.SceneEntry { sceneDef = d }).ToArray();
        return collection;
    }

    public static SceneDef FindSceneDef(string name) => scenes.FirstOrDefault(s => s.cachedName == name);
}

public class Run : MonoBehaviour
{
    public static Run instance { get; private set; }

    public int stageClearCount;
    public SceneDef sceneDef { get; internal set; }
    public SceneCollection startingSceneGroup => SceneCatalog.startingScenes;

    void Awake() => instance = this;

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    // Clears the scene, counts a clear, builds the next stage and respawns the players.
    public void AdvanceStage(SceneDef nextScene)
    {
        EngineHost.ClearScene();
        stageClearCount++;
        sceneDef = nextScene;
        GameHost.BuildStage();
    }
}

public static class PauseManager
{
    public static bool isPaused;
}

public static class Language
{
    internal static readonly Dictionary<string, string> overlay = new();

    public static string GetString(string token) => token != null && overlay.TryGetValue(token, out string text) ? text : token;
}

public static class Chat
{
    public class SimpleChatMessage
    {
        public string baseToken;
    }

    static readonly List<string> log = new();

    public static IReadOnlyList<string> readOnlyLog => log;

    public static void SendBroadcastChat(SimpleChatMessage message) => AddMessage(message.baseToken);

    public static void AddMessage(string message) => log.Add(Language.GetString(message));
}
