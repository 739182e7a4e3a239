// Stand-in for Risk of Rain 2: the run and its stages, scenes, pausing, chat and language, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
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

        public SceneEntry[] sceneEntries = new SceneEntry[0];
    }

    // The stages: two starting scenes, then a loop of the others.
    public static class SceneCatalog
    {
        static readonly SceneDef[] scenes = new[] { "golemplains", "blackbeach", "goolake", "frozenwall", "dampcavesimple", "skymeadow" }
            .Select(name =>
            {
                SceneDef scene = ScriptableObject.CreateInstance<SceneDef>();
                scene.name = scene.cachedName = name;
                return scene;
            }).ToArray();

        internal static readonly SceneCollection startingScenes = Collection(scenes.Take(2));

        // The order stages follow; the second starting scene stands in the first's place.
        internal static SceneDef[] loop => scenes.Where((s, i) => i != 1).ToArray();

        static SceneCollection Collection(IEnumerable<SceneDef> defs)
        {
            SceneCollection collection = ScriptableObject.CreateInstance<SceneCollection>();
            collection.sceneEntries = defs.Select(d => new SceneCollection.SceneEntry { sceneDef = d }).ToArray();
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

        public SceneDef nextStageScene
        {
            get
            {
                SceneDef[] loop = SceneCatalog.loop;
                return loop[(Mathf.Max(0, Array.IndexOf(loop, sceneDef)) + 1) % loop.Length];
            }
        }

        void Awake() => instance = this;

        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        // Clears the scene, counts a clear, builds the next stage and respawns the players from their masters.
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

    public class Language
    {
        // R2API LanguageAPI's strings.
        internal static readonly Dictionary<string, string> overlay = new Dictionary<string, string>();

        public static string GetString(string token) => token != null && overlay.TryGetValue(token, out string text) ? text : token;
    }

    public abstract class ChatMessageBase
    {
        public abstract string ConstructChatString();
    }

    public static class Chat
    {
        public class SimpleChatMessage : ChatMessageBase
        {
            public string baseToken;
            public string[] paramTokens;

            public override string ConstructChatString()
            {
                string text = Language.GetString(baseToken);
                return paramTokens == null || paramTokens.Length == 0 ? text : string.Format(text, paramTokens.Select(Language.GetString).ToArray());
            }
        }

        static readonly List<string> log = new List<string>();

        public static IReadOnlyList<string> readOnlyLog => log;

        public static event Action onChatChanged;

        public static void SendBroadcastChat(ChatMessageBase message) => AddMessage(message.ConstructChatString());

        public static void AddMessage(string message)
        {
            log.Add(Language.GetString(message));
            onChatChanged?.Invoke();
        }
    }
}
