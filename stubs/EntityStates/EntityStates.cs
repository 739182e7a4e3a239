// Stand-in for Risk of Rain 2: entity states (the base states, a body's main, spawn and stun states), plain, for this mod's code to run.
using System;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates;

public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Frozen, Death }

public struct SerializableEntityStateType(Type stateType)
{
    public Type stateType { get; } = stateType;

    internal EntityState Instantiate() => stateType != null ? (EntityState)Activator.CreateInstance(stateType) : new Idle();
}

public class EntityState
{
    public EntityStateMachine outer;
    protected float fixedAge;

    protected GameObject gameObject => outer.gameObject;
    protected Transform transform => outer.transform;
    protected CharacterBody characterBody => GetComponent<CharacterBody>();
    protected CharacterMotor characterMotor => GetComponent<CharacterMotor>();
    protected CharacterDirection characterDirection => GetComponent<CharacterDirection>();
    protected InputBankTest inputBank => GetComponent<InputBankTest>();
    /// <summary>
    /// Always true in this stub; in the game it is true only on the side that has authority over
    /// the body.
    /// </summary>
    protected bool isAuthority => true;

    public virtual void OnEnter() { }
    public virtual void OnExit() { }
    public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
    public virtual void Update() { }
    public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
    public virtual void OnSerialize(NetworkWriter writer) { }
    public virtual void OnDeserialize(NetworkReader reader) { }

    protected T GetComponent<T>() where T : Component => outer.GetComponent<T>();

    protected Transform GetModelTransform() => GetComponent<ModelLocator>()?.modelTransform;

    Animator modelAnimator => GetModelTransform() is Transform model && model ? model.gameObject.GetComponentInChildren<Animator>() : null;

    protected void PlayAnimation(string layerName, string animationStateName)
    {
        Animator animator = modelAnimator;
        if (animator)
            animator.Play(animationStateName, animator.GetLayerIndex(layerName));
    }

    protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
    {
        SetPlaybackRate(playbackRateParam, duration);
        PlayAnimation(layerName, animationStateName);
    }

    protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration)
    {
        Animator animator = SetPlaybackRate(playbackRateParam, duration);
        if (animator)
            animator.CrossFadeInFixedTime(animationStateName, crossfadeDuration, animator.GetLayerIndex(layerName));
    }

    Animator SetPlaybackRate(string playbackRateParam, float duration)
    {
        Animator animator = modelAnimator;
        // The rate set here is 1/duration, so a clip ends on time only if it is one second long;
        // the game divides the clip's own length by the duration.
        if (animator)
            animator.SetFloat(playbackRateParam, duration > 0f ? 1f / duration : 1f);
        return animator;
    }
}

public class BaseState : EntityState
{
    protected float damageStat, attackSpeedStat = 1f, moveSpeedStat;

    public override void OnEnter()
    {
        base.OnEnter();
        if (characterBody)
            (damageStat, attackSpeedStat, moveSpeedStat) = (characterBody.damage, characterBody.attackSpeed, characterBody.moveSpeed);
    }

    protected Ray GetAimRay() => inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);

    /// <summary>
    /// This stub turns the body to the aim once and ignores duration and snap; the game keeps the
    /// body facing its aim for the given duration.
    /// </summary>
    protected void StartAimMode(float duration, bool snap)
    {
        if (characterDirection && inputBank)
            characterDirection.forward = inputBank.aimDirection;
    }

    protected bool RollCrit() => characterBody && characterBody.RollCrit();

    protected TeamIndex GetTeam() => GetComponent<TeamComponent>()?.teamIndex ?? TeamIndex.None;

    // No player camera to kick here.
    protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax) { }
}

public class BaseSkillState : BaseState
{
    public GenericSkill activatorSkillSlot;
}

public class Idle : EntityState
{
    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
}

// Walks along the move vector, faces it, and uses the skills whose buttons are down (just pressed, if they must be).
public class GenericCharacterMain : BaseState
{
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        InputBankTest input = inputBank;
        if (!input)
            return;
        if (characterMotor)
            characterMotor.moveDirection = input.moveVector;
        if (characterDirection && input.moveVector.sqrMagnitude > 0f)
            characterDirection.forward = input.moveVector;
        SkillLocator skills = GetComponent<SkillLocator>();
        if (!skills)
            return;
        Use(skills.primary, input.skill1);
        Use(skills.secondary, input.skill2);
        Use(skills.utility, input.skill3);
        Use(skills.special, input.skill4);
    }

    static void Use(GenericSkill skill, InputBankTest.ButtonState button)
    {
        if (skill && skill.skillDef && (skill.skillDef.mustKeyPress ? button.justPressed : button.down))
            skill.ExecuteIfReady();
    }

    public override void OnExit()
    {
        if (characterMotor)
            characterMotor.moveDirection = Vector3.zero;
        base.OnExit();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
}

// The body's arrival: it stands a moment, then goes to its main state.
public class SpawnTeleporterState : BaseState
{
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (fixedAge >= 0.5f)
            outer.SetNextStateToMain();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Frozen;
}

public class StunState : BaseState
{
    public float stunDuration = 1f;

    public override void OnEnter()
    {
        base.OnEnter();
        if (characterMotor)
            characterMotor.moveDirection = Vector3.zero;
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (fixedAge >= stunDuration)
            outer.SetNextStateToMain();
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Pain;
}
