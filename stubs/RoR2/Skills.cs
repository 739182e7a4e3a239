// Stand-in for Risk of Rain 2: skill defs and families, plain, for this mod's code to run.
using EntityStates;
using UnityEngine;

namespace RoR2.Skills;

public class SkillFamily : ScriptableObject
{
    public struct Variant
    {
        public SkillDef skillDef;
    }

    public Variant[] variants = new Variant[0];

    /// <summary>
    /// The default is always the first variant here; the game's family picks the variant at its
    /// defaultVariantIndex.
    /// </summary>
    public SkillDef defaultSkillDef => variants.Length > 0 ? variants[0].skillDef : null;
}

public class SkillDef : ScriptableObject
{
    public string skillName, skillNameToken, skillDescriptionToken, activationStateMachineName;
    public string[] keywordTokens;
    public Sprite icon;
    public SerializableEntityStateType activationState;
    public InterruptPriority interruptPriority;
    public float baseRechargeInterval;
    public int baseMaxStock, rechargeStock, requiredStock, stockToConsume;
    public bool fullRestockOnAssign, mustKeyPress, isCombatSkill, cancelSprintingOnActivation, forceSprintDuringState;

    public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;

    public virtual EntityState InstantiateNextState(GenericSkill skillSlot)
    {
        EntityState state = activationState.Instantiate();
        if (state is BaseSkillState skillState)
            skillState.activatorSkillSlot = skillSlot;
        return state;
    }

    internal virtual void OnFixedUpdate(GenericSkill skillSlot) { }
}

// Hands its states steps 0..stepCount-1 in turn; back to 0 once idle for longer than stepGraceDuration.
public class SteppedSkillDef : SkillDef
{
    public interface IStepSetter
    {
        void SetStep(int i);
    }

    public int stepCount;
    public float stepGraceDuration;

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
