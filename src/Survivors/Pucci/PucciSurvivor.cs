/*
 * Builds the Pucci survivor on top of SurvivorBase. It loads the asset bundle and stops early when
 * the bundle lacks the model prefab; otherwise the base class builds the body and this class fills
 * it in. InitializeCharacter runs the Pucci module inits, then entity state machines, skills,
 * skins and the AI master. It ends with extra body setup that scales the model, attaches the stand
 * and adds the evolution, acceleration, tracking and soundbank components. Skill defs name the
 * "Body", "Weapon" and "Weapon2" machines created here, and the stand specials and ultimates are
 * also kept in two public static arrays indexed 0 to 2.
 */
using BepInEx.Configuration;
using EntityStates;
using JJBAMod.Modules;
using JJBAMod.Modules.Characters;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Pucci.Components;
using JJBAMod.Survivors.Pucci.SkillStates;
using RoR2;
using RoR2.Skills;
using RoR2.WwiseUtils;
using System.Collections.Generic;
using UnityEngine;
using static JJBAMod.Modules.Skills;
using static JJBAMod.Modules.SkillDefInfo;

namespace JJBAMod.Survivors.Pucci
{
    public class PucciSurvivor : SurvivorBase<PucciSurvivor>
    {
        /// <summary>
        /// Prefix of every language token this survivor uses; for example PUCCI_PREFIX + "NAME"
        /// gives "TELTELIX_PUCCI_NAME".
        /// </summary>
        public const string PUCCI_PREFIX = "TELTELIX_PUCCI_";
        /// <summary>
        /// The model and display prefab scales are multiplied by this value in AdditionalBodySetup,
        /// not set to it, so a prefab already at scale 1 ends at 1.34.
        /// </summary>
        public const float modelScale = 1.34f;

        public override string assetBundleName => "jjbapucci";
        public override string bodyName => "TeltelixPucciBody";
        public override string masterName => "TeltelixPucciMonsterMaster";
        public override string modelPrefabName => "mdlPucci";
        public override string displayPrefabName => "PucciDisplay";
        public override string survivorTokenPrefix => PUCCI_PREFIX;

        /// <summary>True once the built asset bundle actually carries pucci.</summary>
        public bool Available => assetBundle && assetBundle.Contains(modelPrefabName);

        /// <summary>
        /// A new BodyInfo is built on each read; the portrait uses the second icon name when the
        /// first is missing from the bundle.
        /// </summary>
        public override BodyInfo bodyInfo => new BodyInfo
        {
            bodyName = bodyName,
            bodyNameToken = PUCCI_PREFIX + "NAME",
            subtitleNameToken = PUCCI_PREFIX + "SUBTITLE",
            characterPortrait = Icon<Texture>("texPucciIcon", "texHenryIcon"),
            bodyColor = new Color(0.55f, 0.85f, 0.55f),
            sortPosition = 102f,

            crosshair = Modules.Asset.LoadCrosshair("Standard"),
            podPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod"),

            maxHealth = 120f,
            healthRegen = 1.5f,
            armor = 0f,

            moveSpeed = 7.5f,

            jumpCount = 1,

            cameraParamsVerticalOffset = 1.7f,
            cameraParamsDepth = -12f,
        };

        /// <summary>
        /// Renderer infos come from the model's ChildLocator rather than a fixed list: every child
        /// whose name starts with "Mesh" gets one entry.
        /// </summary>
        public override CustomRendererInfo[] customRendererInfos
        {
            get
            {
                // Before the model object exists, or when it has no ChildLocator, an empty array
                // is returned instead of throwing.
                var childLocator = characterModelObject ? characterModelObject.GetComponent<ChildLocator>() : null;
                if (!childLocator) return new CustomRendererInfo[0];
                List<CustomRendererInfo> infos = new List<CustomRendererInfo>();
                foreach (ChildLocator.NameTransformPair pair in childLocator.transformPairs)
                {
                    // The prefix test is case-sensitive: children named "MeshBody", "MeshCoat" and
                    // "Head" yield two entries, in locator order.
                    if (pair.name.StartsWith("Mesh"))
                        infos.Add(new CustomRendererInfo { childName = pair.name });
                }
                return infos.ToArray();
            }
        }

        public override UnlockableDef characterUnlockableDef => null;

        public override ItemDisplaysBase itemDisplays => null;

        public override AssetBundle assetBundle { get; protected set; }

        public override GameObject bodyPrefab { get; protected set; }

        public override CharacterBody prefabCharacterBody { get; protected set; }

        public override GameObject characterModelObject { get; protected set; }

        public override CharacterModel prefabCharacterModel { get; protected set; }

        public override GameObject displayPrefab { get; protected set; }

        // stand specials: 0 White Snake, 1 C-Moon, 2 Made in Heaven
        public static readonly SkillDef[] standSpecialDefs = new SkillDef[3];
        // ultimates, one per stand special
        public static readonly SkillDef[] ultimateDefs = new SkillDef[3];

        /// <summary>
        /// Only available while the universe reset has not been used yet.
        /// </summary>
        public class UniverseResetSkillDef : StandSkillDef
        {
            /// <summary>
            /// Adds one condition to the base stand check: the skill stays usable only while a
            /// PucciEvolution on the body reports ResetUsed as false. A body without that component
            /// is not blocked by this extra check.
            /// </summary>
            protected override bool StandAvailable(GenericSkill skillSlot)
            {
                var evo = skillSlot.characterBody ? skillSlot.characterBody.GetComponent<PucciEvolution>() : null;
                return base.StandAvailable(skillSlot) && (!evo || !evo.ResetUsed);
            }
        }

        /// <summary>
        /// Loads an asset by name and retries with the fallback name when the first lookup finds
        /// nothing. If both names are missing, the result is null, so callers get no icon.
        /// </summary>
        private T Icon<T>(string name, string fallback) where T : UnityEngine.Object
        {
            T icon = assetBundle.LoadAsset<T>(name);
            if (!icon) icon = assetBundle.LoadAsset<T>(fallback);
            return icon;
        }

        public override void Initialize()
        {
            // The bundle has to be loaded before Available is read, because Available looks in it
            // for the model prefab.
            assetBundle = Modules.Asset.LoadAssetBundle(assetBundleName);

            // Returning here skips base.Initialize, so none of the character setup in this class
            // runs.
            if (!Available)
            {
                Log.Warning("the asset bundle has no pucci in it yet, skipping him (rebuild it with Tools/build_bundle.sh)");
                return;
            }

            base.Initialize();
        }

        public override void InitializeCharacter()
        {
            // Base setup runs before the Pucci-specific steps below, which all read the prefab
            // properties.
            base.InitializeCharacter();

            PucciStates.Init();
            PucciTokens.Init();
            // PucciAssets has to be initialised before AdditionalBodySetup, which takes the stand
            // model from PucciAssets.standModels[0].
            PucciAssets.Init(assetBundle);
            PucciEvolution.Init();

            // Creates the "Body", "Weapon" and "Weapon2" machines that the skill defs below name
            // as their activation machines.
            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();
            InitializeCharacterMaster();

            AdditionalBodySetup();
        }

        private void AdditionalBodySetup()
        {
            // The scale is multiplied rather than assigned, so this setup must run once per prefab
            // or the scaling compounds.
            characterModelObject.transform.localScale *= modelScale;
            if (displayPrefab)
            {
                displayPrefab.transform.localScale *= modelScale;
                // The 70 degree yaw is multiplied on the left, so it turns the display about its
                // parent's up axis on top of the rotation it already has.
                displayPrefab.transform.localRotation = Quaternion.Euler(0f, 70f, 0f) * displayPrefab.transform.localRotation;
            }
            // Registers the "SwordHitbox" child under a hitbox group named "SwordGroup" on the
            // model.
            Prefabs.SetupHitBoxGroup(characterModelObject, "SwordGroup", "SwordHitbox");

            // AkGameObj is added only when missing, so a prefab that already carries one does not
            // get a second.
            if (!bodyPrefab.GetComponent<AkGameObj>()) bodyPrefab.AddComponent<AkGameObj>();

            // his stand
            Stands.AddStandUser(bodyPrefab, bodyName, new StandDefinition
            {
                standNameToken = PUCCI_PREFIX + "STAND_NAME",
                color = new Color(0.65f, 0.95f, 0.65f),
                standModelPrefab = PucciAssets.standModels[0],
                modelScale = 1.29f,
                actionModelScale = 1.5f,
                standOffset = new Vector3(0.7f, 0f, -1f),
                standoffFromTarget = 1.3f,
                hitboxCenter = new Vector3(0f, 0f, 1.2f),
                hitboxSize = new Vector3(3.3f, 3.3f, 3.5f),
                maxGauge = 130f,
            });

            // the universe can reset
            bodyPrefab.AddComponent<PucciEvolution>();
            bodyPrefab.AddComponent<PucciAcceleration>();
            // The stand's lock-on reach is set to the punch lock-on range from PucciStaticValues.
            bodyPrefab.AddComponent<StandTracker>().maxTrackingDistance = PucciStaticValues.punchLockOnRange;

            // The display prefab may be absent; the null check skips it, so only existing prefabs
            // get a SoundbankLoader with the vanilla soundbank list.
            foreach (GameObject body in new[] { bodyPrefab, displayPrefab })
            {
                if (!body) continue;
                SoundbankLoader soundbank = body.AddComponent<SoundbankLoader>();
                soundbank.soundbankStrings = SharedEffects.vanillaSoundbanks;
            }
        }

        public override void InitializeEntityStateMachines()
        {
            // Existing machines are removed first, so only the three added below exist on the
            // body.
            Prefabs.ClearEntityStateMachines(bodyPrefab);
            // The "Body" machine gets GenericCharacterMain and SpawnTeleporterState. The utility
            // dash runs on this machine, so it shares a machine with movement.
            Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(GenericCharacterMain), typeof(SpawnTeleporterState));
            // Punches run on "Weapon" while the disc, rush, stand specials and ultimates run on
            // "Weapon2". Because these are separate machines, a punch combo and a Weapon2 skill
            // can run at the same time.
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon");
            Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon2");
        }

        public override void InitializeSkills()
        {
            // Existing GenericSkills are cleared so that each slot below is created exactly once.
            Skills.ClearGenericSkills(bodyPrefab);

            bodyPrefab.GetComponent<SkillLocator>().passiveSkill = new SkillLocator.PassiveSkill
            {
                enabled = true,
                skillNameToken = PUCCI_PREFIX + "PASSIVE_NAME",
                skillDescriptionToken = PUCCI_PREFIX + "PASSIVE_DESCRIPTION",
                keywordToken = "KEYWORD_JJBA_STAND",
                icon = Icon<Sprite>("texPucciPassive", "texPassiveIcon"),
            };

            // Primary: stepped stand punches
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Primary, false);
            // The SteppedSkillDef cycles the PucciPunch state through its steps.
            SteppedSkillDef punchSkill = Skills.CreateSkillDef<SteppedSkillDef>(new SkillDefInfo
            (
                "PucciStandStrike",
                PUCCI_PREFIX + "PRIMARY_PUNCH_NAME",
                PUCCI_PREFIX + "PRIMARY_PUNCH_DESCRIPTION",
                Icon<Sprite>("texPucciPrimary", "texPrimaryIcon"),
                new EntityStates.SerializableEntityStateType(typeof(SkillStates.PucciPunch)),
                "Weapon"
            ));
            // There are three punch steps; stepGraceDuration is the 0.5 s window in which the
            // combo keeps its current step before resetting.
            punchSkill.stepCount = 3;
            punchSkill.stepGraceDuration = 0.5f;
            Skills.AddPrimarySkills(bodyPrefab, punchSkill);

            // Secondary: disc throw
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Secondary, false);
            // The disc has two charges, regains one every 3.5 s and spends one per throw.
            // mustKeyPress false lets a held button keep throwing while stock remains.
            SkillDef discSkill = Skills.CreateSkillDef(new SkillDefInfo
            {
                skillName = "PucciDiscThrow",
                skillNameToken = PUCCI_PREFIX + "SECONDARY_DISC_NAME",
                skillDescriptionToken = PUCCI_PREFIX + "SECONDARY_DISC_DESCRIPTION",
                skillIcon = Icon<Sprite>("texPucciSecondary", "texSecondaryIcon"),

                activationState = new EntityStates.SerializableEntityStateType(typeof(SkillStates.DiscThrow)),
                activationStateMachineName = "Weapon2",
                interruptPriority = InterruptPriority.Skill,

                baseRechargeInterval = 3.5f,
                baseMaxStock = 2,
                rechargeStock = 1,
                requiredStock = 1,
                stockToConsume = 1,

                fullRestockOnAssign = true,
                mustKeyPress = false,
                isCombatSkill = true,
                cancelSprintingOnActivation = true
            });
            Skills.AddSecondarySkills(bodyPrefab, discSkill);

            // Utility: stand dash
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Utility, false);
            // A stand skill on the "Body" machine with PrioritySkill, so it can cut into states
            // that allow that priority; its gauge cost is set below.
            StandSkillDef standDash = CreateSkillDef<StandSkillDef>(new Modules.SkillDefInfo
            {
                skillName = "PucciStandCharge",
                skillNameToken = PUCCI_PREFIX + "UTILITY_DASH_NAME",
                skillDescriptionToken = PUCCI_PREFIX + "UTILITY_DASH_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texPucciUtility", "texUtilityIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SkillStates.PucciDash)),
                activationStateMachineName = "Body",
                interruptPriority = InterruptPriority.PrioritySkill,
                baseRechargeInterval = 6f,
                baseMaxStock = 1,
                fullRestockOnAssign = true,
                isCombatSkill = true,
                forceSprintDuringState = true,
            });
            // standCost is not part of SkillDefInfo, so it is assigned on the def after creation.
            standDash.standCost = PucciStaticValues.dashStandCost;
            Skills.AddUtilitySkills(bodyPrefab, standDash);

            // Special: RUSH
            Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, SkillSlot.Special, false);
            // The rush shares "Weapon2" with the disc throw, so the two cannot run at the same
            // time.
            StandSkillDef rushSkill = CreateSkillDef<StandSkillDef>(new Modules.SkillDefInfo
            {
                skillName = "PucciStandBarrage",
                skillNameToken = PUCCI_PREFIX + "SPECIAL_RUSH_NAME",
                skillDescriptionToken = PUCCI_PREFIX + "SPECIAL_RUSH_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texPucciSpecial", "texSpecialIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SkillStates.PucciRush)),
                activationStateMachineName = "Weapon2",
                interruptPriority = InterruptPriority.Skill,

                baseRechargeInterval = 9f,
                baseMaxStock = 1,

                fullRestockOnAssign = true,
                isCombatSkill = true,
                cancelSprintingOnActivation = true
            });
            rushSkill.standCost = PucciStaticValues.rushStandCost;
            Skills.AddSpecialSkills(bodyPrefab, rushSkill);

            // stand specials, each with its ultimate
            string[] standSpecialNames = { "WHITESNAKE", "CMOON", "MIH" };
            // Each pass builds stand special j and its ultimate. For example, j = 1 yields the
            // token "TELTELIX_PUCCI_STANDSPECIAL_CMOON_NAME" and the skill name
            // "PucciStandSpecial1". All three specials enter the same PucciStandSpecial state.
            for (int j = 0; j < standSpecialNames.Length; j++)
            {
                SkillDefInfo sInfo = new SkillDefInfo
                {
                    skillName = "PucciStandSpecial" + j,
                    skillNameToken = PUCCI_PREFIX + "STANDSPECIAL_" + standSpecialNames[j] + "_NAME",
                    skillDescriptionToken = PUCCI_PREFIX + "STANDSPECIAL_" + standSpecialNames[j] + "_DESCRIPTION",
                    keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                    skillIcon = Icon<Sprite>("texPucciStandSpecial" + j, "texPucciSecondary"),
                    activationState = new EntityStates.SerializableEntityStateType(typeof(SkillStates.PucciStandSpecial)),
                    activationStateMachineName = "Weapon2",
                    interruptPriority = InterruptPriority.Skill,

                    baseRechargeInterval = PucciStaticValues.standSpecialCooldown,
                    baseMaxStock = 1,

                    fullRestockOnAssign = true,
                    mustKeyPress = true,
                    isCombatSkill = true,
                    cancelSprintingOnActivation = true
                };
                StandSkillDef standSpecialDef = CreateSkillDef<StandSkillDef>(sInfo);
                standSpecialDef.standCost = PucciStaticValues.standSpecialCost;
                // After creation, index 2 is changed to cost 1 gauge, recharge in 0.3 s, leave
                // sprinting on and not count as a combat skill.
                if (j == 2)
                {
                    standSpecialDef.standCost = 1f;
                    standSpecialDef.baseRechargeInterval = 0.3f;
                    standSpecialDef.cancelSprintingOnActivation = false;
                    standSpecialDef.isCombatSkill = false;
                }
                standSpecialDefs[j] = standSpecialDef;

                StandSkillDef ult;
                // Only index 2 gets a UniverseResetSkillDef, so only that ultimate is blocked once
                // the reset has been used. The other two are plain StandSkillDefs that enter the
                // same PucciUltimate state.
                if (j == 2)
                {
                    ult = CreateSkillDef<UniverseResetSkillDef>(new Modules.SkillDefInfo
                    {
                        skillName = "PucciUltimate" + j,
                        skillNameToken = PUCCI_PREFIX + "ULTIMATE_" + standSpecialNames[j] + "_NAME",
                        skillDescriptionToken = PUCCI_PREFIX + "ULTIMATE_" + standSpecialNames[j] + "_DESCRIPTION",
                        keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                        skillIcon = Icon<Sprite>("texPucciMadeInHeaven", "texSpecialIcon"),
                        activationState = new EntityStates.SerializableEntityStateType(typeof(PucciUltimate)),
                        activationStateMachineName = "Weapon2",
                        interruptPriority = InterruptPriority.Skill,

                        baseRechargeInterval = PucciStaticValues.ultimateCooldown,
                        baseMaxStock = 1,

                        fullRestockOnAssign = true,
                        mustKeyPress = true,
                        isCombatSkill = true,
                        cancelSprintingOnActivation = true
                    });
                }
                else
                {
                    // Index 0 uses the "texPucciUltimate" icon and index 1 uses "texPucciCMoon";
                    // both fall back to "texSpecialIcon".
                    ult = CreateSkillDef<StandSkillDef>(new Modules.SkillDefInfo
                    {
                        skillName = "PucciUltimate" + j,
                        skillNameToken = PUCCI_PREFIX + "ULTIMATE_" + standSpecialNames[j] + "_NAME",
                        skillDescriptionToken = PUCCI_PREFIX + "ULTIMATE_" + standSpecialNames[j] + "_DESCRIPTION",
                        keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                        skillIcon = Icon<Sprite>(j == 0 ? "texPucciUltimate" : "texPucciCMoon", "texSpecialIcon"),
                        activationState = new EntityStates.SerializableEntityStateType(typeof(PucciUltimate)),
                        activationStateMachineName = "Weapon2",
                        interruptPriority = InterruptPriority.Skill,

                        baseRechargeInterval = PucciStaticValues.ultimateCooldown,
                        baseMaxStock = 1,

                        fullRestockOnAssign = true,
                        mustKeyPress = true,
                        isCombatSkill = true,
                        cancelSprintingOnActivation = true
                    });
                }
                // Every ultimate, including the UniverseResetSkillDef, pays the same
                // ultimateStandCost.
                ult.standCost = PucciStaticValues.ultimateStandCost;
                ultimateDefs[j] = ult;
            }

            // Only index 0 of each array is placed on the body here. The White Snake special goes
            // in through ExtraSkills, and its ultimate becomes the sole entry of a new
            // "HeavensPlan" skill family.
            ExtraSkills.AddStandSpecial(bodyPrefab, standSpecialDefs[0]);
            GenericSkill heavensSkill = Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, "HeavensPlan", "Ultimate", false);
            Skills.AddSkillToFamily(heavensSkill.skillFamily, ultimateDefs[0]);
            // The new GenericSkill is stored in the ExtraSkills slots for this body.
            ExtraSkills.Slots(bodyPrefab).skill = heavensSkill;
        }

        public override void InitializeSkins()
        {
            // Adds one skin, built from the model's base renderer infos, and makes it the
            // controller's only skin.
            ModelSkinController skinController = prefabCharacterModel.gameObject.AddComponent<ModelSkinController>();

            SkinDef defaultSkin = Skins.CreateSkinDef("DEFAULT_SKIN", Icon<Sprite>("texPucciSkin", "texMainSkin"),
                prefabCharacterModel.baseRendererInfos,
                prefabCharacterModel.gameObject);

            skinController.skins = new SkinDef[] { defaultSkin };
        }

        public override void InitializeCharacterMaster()
        {
            // Creating the AI master is handed to PucciAI, keyed by masterName.
            PucciAI.Init(bodyPrefab, masterName);
        }
    }
}
