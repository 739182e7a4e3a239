// Stand-in for Risk of Rain 2: skills, skill slots and families, and the entity state machines, plain, for this mod's code to run.
using System;
using System.Collections.Generic;
using EntityStates;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }

    public class SkillLocator : MonoBehaviour
    {
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken, skillDescriptionToken, keywordToken;
            public Sprite icon;
        }

        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;
    }

    // A skill slot: its family's default def or the strongest (then latest) override, its stock and recharge.
    public class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority { Default, Upgrade }

        public string skillName;
        public bool hideInCharacterSelect;
        public SkillFamily _skillFamily;
        public int stock;
        internal float rechargeStopwatch, stepIdle;
        internal int step;
        List<(object source, SkillDef def, SkillOverridePriority priority)> overrides = new List<(object, SkillDef, SkillOverridePriority)>();
        SkillDef current;
        bool assigned;

        public SkillFamily skillFamily => _skillFamily;
        public CharacterBody characterBody => GetComponent<CharacterBody>();

        public SkillDef skillDef
        {
            get
            {
                if (!assigned)
                    Assign();
                return current;
            }
        }

        int maxStock => skillDef ? skillDef.baseMaxStock : 0;
        internal EntityStateMachine stateMachine => skillDef ? EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName) : null;

        void Awake() => Assign();

        void Assign()
        {
            assigned = true;
            SkillDef next = _skillFamily ? _skillFamily.defaultSkillDef : null;
            SkillOverridePriority best = SkillOverridePriority.Default;
            bool any = false;
            foreach (var o in overrides)
                if (!any || o.priority >= best)
                {
                    next = o.def;
                    best = o.priority;
                    any = true;
                }
            if (next == current)
                return;
            current = next;
            stock = current && current.fullRestockOnAssign ? maxStock : Mathf.Min(stock, maxStock);
            rechargeStopwatch = 0f;
            step = 0;
        }

        public void SetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            if (overrides.Exists(o => o.source == source && o.def == skillDef && o.priority == priority))
                return;
            overrides.Add((source, skillDef, priority));
            Assign();
        }

        public void UnsetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
        {
            if (overrides.RemoveAll(o => o.source == source && o.def == skillDef && o.priority == priority) > 0)
                Assign();
        }

        public bool IsReady() => skillDef && skillDef.IsReady(this);

        // Runs the skill's state on its machine when ready and the machine can be interrupted at its priority.
        public bool ExecuteIfReady()
        {
            if (!IsReady())
                return false;
            EntityStateMachine machine = stateMachine;
            if (!machine || !(machine.CanInterruptState(skillDef.interruptPriority) || machine.IsInMainState()))
                return false;
            skillDef.OnExecute(this);
            return true;
        }

        void FixedUpdate()
        {
            SkillDef def = skillDef;
            if (!def)
                return;
            def.OnFixedUpdate(this);
            if (stock >= maxStock)
            {
                rechargeStopwatch = 0f;
                return;
            }
            rechargeStopwatch += Time.fixedDeltaTime;
            float interval = def.baseRechargeInterval * (characterBody ? characterBody.cooldownScale : 1f);
            if (rechargeStopwatch < interval)
                return;
            rechargeStopwatch -= interval;
            stock = Mathf.Min(maxStock, stock + def.rechargeStock);
        }
    }

    // Runs one EntityState at a time: the next one (set by SetNextState) takes over at the machine's next step.
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType, mainStateType;
        public EntityState state { get; private set; }
        EntityState nextState;

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            foreach (EntityStateMachine machine in gameObject.GetComponents<EntityStateMachine>())
                if (machine.customName == customName)
                    return machine;
            return null;
        }

        static EntityState Make(SerializableEntityStateType type) =>
            type.stateType != null ? (EntityState)Activator.CreateInstance(type.stateType) : new Idle();

        public void SetNextState(EntityState newNextState) => nextState = newNextState;

        public void SetNextStateToMain() => SetNextState(Make(mainStateType));

        public bool CanInterruptState(InterruptPriority interruptPriority)
        {
            EntityState s = nextState ?? state;
            return s == null || s.GetMinimumInterruptPriority() <= interruptPriority;
        }

        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            if (!CanInterruptState(interruptPriority))
                return false;
            SetNextState(newNextState);
            return true;
        }

        internal bool IsInMainState() => (nextState ?? state)?.GetType() == mainStateType.stateType;

        void Start()
        {
            if (state == null && nextState == null)
                nextState = Make(initialStateType.stateType != null ? initialStateType : mainStateType);
            Advance();
        }

        void Advance()
        {
            while (nextState != null)
            {
                EntityState next = nextState;
                nextState = null;
                state?.OnExit();
                state = next;
                next.outer = this;
                next.OnEnter();
            }
        }

        void FixedUpdate()
        {
            Advance();
            state?.FixedUpdate();
        }

        void Update()
        {
            Advance();
            state?.Update();
        }
    }
}

namespace RoR2.Skills
{
    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
        }

        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;

        public SkillDef defaultSkillDef => variants != null && defaultVariantIndex < variants.Length ? variants[defaultVariantIndex].skillDef : null;
    }

    public class SkillDef : ScriptableObject
    {
        public string skillName, skillNameToken, skillDescriptionToken;
        public string[] keywordTokens = new string[0];
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority = InterruptPriority.Any;
        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public bool fullRestockOnAssign = true, mustKeyPress, isCombatSkill = true, cancelSprintingOnActivation = true, forceSprintDuringState;

        public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;

        public virtual EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            EntityState state = activationState.stateType != null ? (EntityState)Activator.CreateInstance(activationState.stateType) : new Idle();
            if (state is BaseSkillState skillState)
                skillState.activatorSkillSlot = skillSlot;
            return state;
        }

        internal void OnExecute(GenericSkill skillSlot)
        {
            skillSlot.stateMachine.SetNextState(InstantiateNextState(skillSlot));
            skillSlot.stock -= stockToConsume;
        }

        internal virtual void OnFixedUpdate(GenericSkill skillSlot) { }
    }

    // Hands its states their step (0..stepCount-1) in turn; the step goes back to 0 once the skill has been idle
    // for longer than stepGraceDuration.
    public class SteppedSkillDef : SkillDef
    {
        public interface IStepSetter
        {
            void SetStep(int i);
        }

        public int stepCount = 2;
        public float stepGraceDuration = 0.1f;

        public override EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            EntityState state = base.InstantiateNextState(skillSlot);
            if (state is IStepSetter setter)
                setter.SetStep(skillSlot.step);
            skillSlot.step = (skillSlot.step + 1) % Mathf.Max(1, stepCount);
            skillSlot.stepIdle = 0f;
            return state;
        }

        internal override void OnFixedUpdate(GenericSkill skillSlot)
        {
            EntityStateMachine machine = skillSlot.stateMachine;
            if (machine && machine.state != null && machine.state.GetType() == activationState.stateType)
                skillSlot.stepIdle = 0f;
            else if ((skillSlot.stepIdle += Time.fixedDeltaTime) > stepGraceDuration)
                skillSlot.step = 0;
        }
    }
}
