// Stand-in for Risk of Rain 2: skill slots and the entity state machines, plain, for this mod's code to run.
using System.Collections.Generic;
using EntityStates;
using RoR2.Skills;
using UnityEngine;

namespace RoR2;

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

public class GenericSkill : MonoBehaviour
{
    public enum SkillOverridePriority { Upgrade }

    public string skillName;
    public bool hideInCharacterSelect;
    public SkillFamily _skillFamily;
    public int stock;
    internal float rechargeStopwatch, stepIdle;
    internal int step;
    List<(object source, SkillDef def)> overrides = new();
    SkillDef current;
    bool assigned;

    public SkillFamily skillFamily => _skillFamily;
    public CharacterBody characterBody => GetComponent<CharacterBody>();

    public SkillDef skillDef => assigned ? current : Assign();

    int maxStock => skillDef ? skillDef.baseMaxStock : 0;
    internal EntityStateMachine stateMachine => skillDef ? EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName) : null;

    void Awake() => Assign();

    // The latest override, else the family's default.
    SkillDef Assign()
    {
        assigned = true;
        SkillDef next = overrides.Count > 0 ? overrides[overrides.Count - 1].def : _skillFamily ? _skillFamily.defaultSkillDef : null;
        if (next == current)
            return current;
        current = next;
        stock = current && current.fullRestockOnAssign ? maxStock : Mathf.Min(stock, maxStock);
        rechargeStopwatch = 0f;
        step = 0;
        return current;
    }

    /// <summary>
    /// priority is ignored here: the override set last wins, while the game ranks overrides by
    /// priority before picking one.
    /// </summary>
    public void SetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
    {
        if (overrides.Exists(o => o.source == source && o.def == skillDef))
            return;
        overrides.Add((source, skillDef));
        Assign();
    }

    public void UnsetSkillOverride(object source, SkillDef skillDef, SkillOverridePriority priority)
    {
        if (overrides.RemoveAll(o => o.source == source && o.def == skillDef) > 0)
            Assign();
    }

    public bool IsReady() => skillDef && skillDef.IsReady(this);

    // When ready, and its machine can be interrupted at the skill's priority.
    public bool ExecuteIfReady()
    {
        EntityStateMachine machine = IsReady() ? stateMachine : null;
        if (!machine || !(machine.CanInterruptState(skillDef.interruptPriority) || machine.IsInMainState()))
            return false;
        machine.SetNextState(skillDef.InstantiateNextState(this));
        stock -= skillDef.stockToConsume;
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
        // The game also takes off flat cooldown reduction and floors the scaled interval at half a
        // second, never above the base; here it is only base times cooldownScale, so a 4 s skill
        // at cooldownScale 0.1 recharges in 0.4 s, where the game gives 0.5 s.
        float interval = def.baseRechargeInterval * (characterBody ? characterBody.cooldownScale : 1f);
        if (rechargeStopwatch < interval)
            return;
        rechargeStopwatch -= interval;
        stock = Mathf.Min(maxStock, stock + def.rechargeStock);
    }
}

// One state at a time: the next one set takes over at the machine's next step.
public class EntityStateMachine : MonoBehaviour
{
    public string customName;
    public SerializableEntityStateType initialStateType, mainStateType;
    public EntityState state { get; private set; }
    EntityState nextState;

    public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
        System.Array.Find(gameObject.GetComponents<EntityStateMachine>(), machine => machine.customName == customName);

    public void SetNextState(EntityState newNextState) => nextState = newNextState;

    public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate());

    public bool CanInterruptState(InterruptPriority interruptPriority) =>
        (nextState ?? state) is not EntityState s || s.GetMinimumInterruptPriority() <= interruptPriority;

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
            nextState = (initialStateType.stateType != null ? initialStateType : mainStateType).Instantiate();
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
