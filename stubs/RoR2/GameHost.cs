// Stand-in for Risk of Rain 2: the host's side of the game (loading content, runs, stages, monsters), plain, for this mod's code to run.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Audio;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using UnityEngine;

namespace RoR2
{
    public static class GameHost
    {
        static GameObject monsterMaster;

        // The player's master: kept through stage changes, until the next run.
        public static CharacterMaster player { get; private set; }

        // Runs the content pack providers to their end, then catalogues the game's and their content in order.
        public static void LoadContent()
        {
            List<IContentPackProvider> providers = ContentManager.Collect();
            var packs = new List<ContentPack>();
            foreach (IContentPackProvider provider in providers)
                Finish(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
            foreach (IContentPackProvider provider in providers)
            {
                var args = new GetContentPackAsyncArgs();
                Finish(provider.GenerateContentPackAsync(args));
                packs.Add(args.output);
            }
            foreach (IContentPackProvider provider in providers)
                Finish(provider.FinalizeAsync(new FinalizeAsyncArgs()));
            BuffCatalog.Init(RoR2Content.Buffs.all.Concat(packs.SelectMany(p => p.buffDefs)));
            BodyCatalog.bodyPrefabs = packs.SelectMany(p => p.bodyPrefabs).ToArray();
            MasterCatalog.masterPrefabs = packs.SelectMany(p => p.masterPrefabs).ToArray();
            NetworkSoundEventCatalog.Init(packs.SelectMany(p => p.networkSoundEventDefs));
        }

        static void Finish(IEnumerator routine)
        {
            while (routine != null && routine.MoveNext())
                if (routine.Current is IEnumerator inner)
                    Finish(inner);
        }

        // A fresh run on the first stage with the player's body (the named body prefab) at the origin.
        public static CharacterBody StartRun(string bodyName)
        {
            if (Run.instance)
                Object.DestroyImmediate(Run.instance.gameObject);
            if (player)
                Object.DestroyImmediate(player.gameObject);
            EngineHost.ClearScene();
            Run run = new GameObject("Run").AddComponent<Run>();
            Object.DontDestroyOnLoad(run.gameObject);
            run.sceneDef = SceneCatalog.FindSceneDef("golemplains");
            GameObject master = new GameObject("PlayerMaster");
            Object.DontDestroyOnLoad(master);
            player = master.AddComponent<CharacterMaster>();
            player.bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
            player.teamIndex = TeamIndex.Player;
            player.isPlayer = true;
            BuildStage();
            return player.GetBody();
        }

        // Counts a clear and goes on to the run's next stage.
        public static void ClearStage()
        {
            if (Run.instance)
                Run.instance.AdvanceStage(Run.instance.nextStageScene);
        }

        // The stage: a sun, a main camera, and the player's body at the origin.
        internal static void BuildStage()
        {
            Light sun = new GameObject("Sun").AddComponent<Light>();
            sun.type = LightType.Directional;
            sun.intensity = 1f;
            sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
            GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 4f, -10f);
            if (player)
                player.SpawnBody(Vector3.zero, Quaternion.identity);
        }

        // A plain monster standing at the position; a champion has five times the health.
        public static CharacterBody SpawnMonster(Vector3 position, bool champion)
        {
            if (!monsterMaster)
                monsterMaster = BuildMonster();
            CharacterBody body = Object.Instantiate(monsterMaster).GetComponent<CharacterMaster>().SpawnBody(position, Quaternion.identity);
            body.isChampion = champion;
            if (champion)
            {
                body.baseMaxHealth *= 5f;
                body.RecalculateStats();
            }
            return body;
        }

        static GameObject NewPrefab(string name)
        {
            GameObject temp = new GameObject(name);
            GameObject prefab = Object.InstantiatePrefab(temp, name);
            Object.DestroyImmediate(temp);
            return prefab;
        }

        static GameObject BuildMonster()
        {
            GameObject bodyPrefab = NewPrefab("MonsterBody");
            CharacterBody body = bodyPrefab.AddComponent<CharacterBody>();
            body.baseNameToken = "MONSTER_BODY_NAME";
            body.baseMaxHealth = 300f;
            body.baseRegen = 0f;
            HealthComponent health = bodyPrefab.AddComponent<HealthComponent>();
            bodyPrefab.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            bodyPrefab.AddComponent<CharacterMotor>();
            bodyPrefab.AddComponent<CharacterDirection>();
            bodyPrefab.AddComponent<InputBankTest>();
            bodyPrefab.AddComponent<SkillLocator>();
            EntityStateMachine machine = bodyPrefab.AddComponent<EntityStateMachine>();
            machine.customName = "Body";
            machine.initialStateType = machine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));
            GameObject hurtBoxObject = NewPrefab("HurtBox");
            hurtBoxObject.transform.SetParent(bodyPrefab.transform, false);
            hurtBoxObject.layer = LayerIndex.entityPrecise.intVal;
            CapsuleCollider capsule = hurtBoxObject.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 1f, 0f);
            capsule.radius = 0.5f;
            capsule.height = 2f;
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = health;
            hurtBox.isBullseye = true;
            body.mainHurtBox = hurtBox;

            GameObject masterPrefab = NewPrefab("MonsterMaster");
            CharacterMaster master = masterPrefab.AddComponent<CharacterMaster>();
            master.bodyPrefab = bodyPrefab;
            master.teamIndex = TeamIndex.Monster;
            masterPrefab.AddComponent<BaseAI>();
            return masterPrefab;
        }
    }
}
