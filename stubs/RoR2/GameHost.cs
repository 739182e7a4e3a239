// Stand-in for Risk of Rain 2: the host's side of the game (loading content, runs, stages, monsters), plain, for this mod's code to run.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Audio;
using RoR2.CharacterAI;
using RoR2.ContentManagement;
using UnityEngine;

namespace RoR2;

public static class GameHost
{
    static GameObject monsterMaster;

    public static CharacterMaster player { get; private set; }

    // Runs the providers to their end, then catalogues the game's content and theirs.
    public static void LoadContent()
    {
        List<IContentPackProvider> providers = ContentManager.Collect();
        providers.ForEach(provider => Finish(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs())));
        List<ContentPack> packs = providers.ConvertAll(provider =>
        {
            var args = new GetContentPackAsyncArgs();
            Finish(provider.GenerateContentPackAsync(args));
            return args.output;
        });
        providers.ForEach(provider => Finish(provider.FinalizeAsync(new FinalizeAsyncArgs())));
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

    // A fresh run on the first stage, the player's body (the named prefab) at the origin.
    public static void StartRun(string bodyName)
    {
        if (Run.instance)
            Object.DestroyImmediate(Run.instance.gameObject);
        if (player)
            Object.DestroyImmediate(player.gameObject);
        EngineHost.ClearScene();
        Run run = new GameObject("Run").AddComponent<Run>();
        Object.DontDestroyOnLoad(run.gameObject);
        // Every run here starts on golemplains, while the game picks its first stage at random
        // from the run's starting scene group.
        run.sceneDef = SceneCatalog.FindSceneDef("golemplains");
        player = new GameObject("PlayerMaster").AddComponent<CharacterMaster>();
        Object.DontDestroyOnLoad(player);
        player.bodyPrefab = BodyCatalog.FindBodyPrefab(bodyName);
        player.teamIndex = TeamIndex.Player;
        player.isPlayer = true;
        BuildStage();
    }

    public static void ClearStage()
    {
        SceneDef[] loop = SceneCatalog.loop;
        if (Run.instance)
            Run.instance.AdvanceStage(loop[(Mathf.Max(0, System.Array.IndexOf(loop, Run.instance.sceneDef)) + 1) % loop.Length]);
    }

    internal static void BuildStage()
    {
        Light sun = new GameObject("Sun").AddComponent<Light>();
        sun.type = LightType.Directional;
        sun.transform.rotation = Quaternion.Euler(50f, -30f, 0f);
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0f, 4f, -10f);
        if (player)
            player.SpawnBody(Vector3.zero, Quaternion.identity);
    }

    // A plain monster at the position; a champion has five times the health.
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

    // Out of the scene: no messages.
    internal static GameObject NewPrefab(string name) => new(name, false) { isPrefab = true };

    static GameObject BuildMonster()
    {
        GameObject bodyPrefab = NewPrefab("MonsterBody");
        CharacterBody body = bodyPrefab.AddComponent<CharacterBody>();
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
        hurtBoxObject.AddComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
        HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
        hurtBox.healthComponent = health;
        body.mainHurtBox = hurtBox;

        GameObject masterPrefab = NewPrefab("MonsterMaster");
        CharacterMaster master = masterPrefab.AddComponent<CharacterMaster>();
        master.bodyPrefab = bodyPrefab;
        master.teamIndex = TeamIndex.Monster;
        masterPrefab.AddComponent<BaseAI>();
        return masterPrefab;
    }
}
