/*
 * Gives each survivor a generic template: a static instance typed as the concrete survivor, plus
 * abstract names, values and setup steps to fill in. InitializeCharacter builds the body prefab by
 * hand. It clones the model from assetBundle under the body, adds a CharacterBody filled from
 * bodyInfo along with the core components, attaches a capsule hurt box, and sets up a
 * CharacterModel with renderer infos and item displays. It then registers the body and a new
 * SurvivorDef with Content. assetBundle must already be set when it runs, since the model and the
 * display are loaded from it.
 */
using R2API;
using RoR2;
using System.Collections.Generic;
using UnityEngine;

namespace JJBAMod.Modules.Characters
{
    // The template a survivor fills in: names, values and the setup steps.
    public abstract class SurvivorBase<T> where T : SurvivorBase<T>
    {
        /// <summary>
        /// Each constructor call overwrites this, so it holds the most recently constructed
        /// survivor of type T.
        /// </summary>
        public static T instance { get; private set; }

        protected SurvivorBase()
        {
            // The cast yields null when the object is not a T, so a subclass must name itself as T
            // for instance to be filled.
            instance = this as T;
        }

        public abstract string assetBundleName { get; }
        public abstract string bodyName { get; }
        public abstract string masterName { get; }
        public abstract string modelPrefabName { get; }
        public abstract string displayPrefabName { get; }
        public abstract string survivorTokenPrefix { get; }

        public abstract BodyInfo bodyInfo { get; }
        public abstract CustomRendererInfo[] customRendererInfos { get; }
        public abstract UnlockableDef characterUnlockableDef { get; }
        public abstract ItemDisplaysBase itemDisplays { get; }

        /// <summary>
        /// assetBundle is read by InitializeCharacter, which fills the other five properties below.
        /// </summary>
        public abstract AssetBundle assetBundle { get; protected set; }
        public abstract GameObject bodyPrefab { get; protected set; }
        public abstract CharacterBody prefabCharacterBody { get; protected set; }
        public abstract GameObject characterModelObject { get; protected set; }
        public abstract CharacterModel prefabCharacterModel { get; protected set; }
        public abstract GameObject displayPrefab { get; protected set; }

        /// <summary>
        /// Only the character is built here; the entity state machine, skill, skin and master steps
        /// are not called by this method.
        /// </summary>
        public virtual void Initialize()
        {
            InitializeCharacter();
        }

        // Builds and registers the body, its model, the display and the SurvivorDef.
        public virtual void InitializeCharacter()
        {
            BodyInfo info = bodyInfo;
            bodyPrefab = Prefabs.NewPrefab(info.bodyName);
            // The model clone is made with registration off, while the body prefab holding it
            // comes from Prefabs.NewPrefab.
            characterModelObject = PrefabAPI.InstantiateClone(assetBundle.LoadAsset<GameObject>(modelPrefabName), modelPrefabName, false);
            // Passing false keeps the model's local position, rotation and scale under the body
            // instead of its world placement.
            characterModelObject.transform.SetParent(bodyPrefab.transform, false);
            Asset.ConvertAllRenderersToHopooShader(characterModelObject);

            CharacterBody body = prefabCharacterBody = bodyPrefab.AddComponent<CharacterBody>();
            body.baseNameToken = info.bodyNameToken;
            body.subtitleNameToken = info.subtitleNameToken;
            body.portraitIcon = info.characterPortrait;
            body.bodyColor = info.bodyColor;
            body.defaultCrosshairPrefab = info.crosshair;
            body.preferredPodPrefab = info.podPrefab;
            body.baseMaxHealth = info.maxHealth;
            body.baseRegen = info.healthRegen;
            body.baseArmor = info.armor;
            body.baseDamage = info.damage;
            body.baseAttackSpeed = info.attackSpeed;
            body.baseCrit = info.crit;
            body.baseMoveSpeed = info.moveSpeed;
            body.baseJumpCount = info.jumpCount;

            HealthComponent health = bodyPrefab.AddComponent<HealthComponent>();
            bodyPrefab.AddComponent<TeamComponent>();
            bodyPrefab.AddComponent<CharacterMotor>();
            bodyPrefab.AddComponent<CharacterDirection>().targetTransform = characterModelObject.transform;
            bodyPrefab.AddComponent<InputBankTest>();
            bodyPrefab.AddComponent<SkillLocator>();
            bodyPrefab.AddComponent<ModelLocator>().modelTransform = characterModelObject.transform;

            // The capsule is 1.8 tall and centred 0.9 above the model's origin, so it spans from
            // the feet to 1.8 up, on the entityPrecise layer.
            GameObject hurtBoxObject = Prefabs.NewPrefab("MainHurtBox");
            hurtBoxObject.transform.SetParent(characterModelObject.transform, false);
            hurtBoxObject.transform.localPosition = new Vector3(0f, 0.9f, 0f);
            hurtBoxObject.layer = LayerIndex.entityPrecise.intVal;
            CapsuleCollider capsule = hurtBoxObject.AddComponent<CapsuleCollider>();
            capsule.radius = 0.4f;
            capsule.height = 1.8f;
            // The main hurt box is tied to the body's HealthComponent, and it is flagged as the
            // bullseye.
            body.mainHurtBox = hurtBoxObject.AddComponent<HurtBox>();
            body.mainHurtBox.healthComponent = health;
            body.mainHurtBox.isBullseye = true;

            prefabCharacterModel = characterModelObject.AddComponent<CharacterModel>();
            prefabCharacterModel.body = body;
            prefabCharacterModel.baseRendererInfos = RendererInfos();
            // Item displays are optional; a survivor that returns null gets none.
            itemDisplays?.SetItemDisplays(prefabCharacterModel);

            GameObject display = assetBundle.LoadAsset<GameObject>(displayPrefabName);
            // When the bundle has no display prefab, displayPrefab is left as it is, and the
            // SurvivorDef takes that value.
            if (display)
            {
                displayPrefab = PrefabAPI.InstantiateClone(display, displayPrefabName, false);
                Asset.ConvertAllRenderersToHopooShader(displayPrefab);
            }

            Content.AddBodyPrefab(bodyPrefab);

            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            // Both the asset name and the cached name come from bodyName.
            survivorDef.name = survivorDef.cachedName = bodyName;
            survivorDef.bodyPrefab = bodyPrefab;
            survivorDef.displayPrefab = displayPrefab;
            survivorDef.primaryColor = info.bodyColor;
            // Every survivor token is built from survivorTokenPrefix plus a fixed suffix: a prefix
            // of "X_" gives "X_NAME", "X_DESCRIPTION", "X_OUTRO_FLAVOR" and "X_OUTRO_FAILURE".
            survivorDef.displayNameToken = survivorTokenPrefix + "NAME";
            survivorDef.descriptionToken = survivorTokenPrefix + "DESCRIPTION";
            survivorDef.outroFlavorToken = survivorTokenPrefix + "OUTRO_FLAVOR";
            survivorDef.mainEndingEscapeFailureFlavorToken = survivorTokenPrefix + "OUTRO_FAILURE";
            survivorDef.desiredSortPosition = info.sortPosition;
            survivorDef.unlockableDef = characterUnlockableDef;
            Content.AddSurvivorDef(survivorDef);
        }

        // customRendererInfos, found through the model's ChildLocator.
        private CharacterModel.RendererInfo[] RendererInfos()
        {
            // Without a ChildLocator no child can be found, so every entry is logged and skipped.
            ChildLocator childLocator = characterModelObject.GetComponent<ChildLocator>();
            List<CharacterModel.RendererInfo> infos = new List<CharacterModel.RendererInfo>();
            foreach (CustomRendererInfo custom in customRendererInfos)
            {
                Transform child = childLocator ? childLocator.FindChild(custom.childName) : null;
                Renderer renderer = child ? child.GetComponent<Renderer>() : null;
                // A missing child or renderer is logged and skipped, so the array can be shorter
                // than customRendererInfos.
                if (!renderer)
                {
                    Log.Warning("no renderer " + custom.childName + " on " + modelPrefabName);
                    continue;
                }
                infos.Add(new CharacterModel.RendererInfo
                {
                    renderer = renderer,
                    defaultMaterial = custom.material ? custom.material : renderer.sharedMaterial,
                    ignoreOverlays = custom.ignoreOverlays,
                });
            }
            return infos.ToArray();
        }

        public abstract void InitializeEntityStateMachines();
        public abstract void InitializeSkills();
        public abstract void InitializeSkins();
        public abstract void InitializeCharacterMaster();
    }
}
